// Stand-in for TextMesh Pro's TMPro.TMP_Text: base of the TextMesh Pro texts; keeps its text and settings (nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

		private readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		public virtual TextAlignmentOptions alignment
		{
			get { return m_textAlignment; }
			set { m_textAlignment = value; }
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				m_TextInfo.characterCount = m_text.Length;
				m_TextInfo.lineCount = m_text.Length == 0 ? 0 : m_text.Split('\n').Length;
				return m_TextInfo;
			}
		}
	}
}
