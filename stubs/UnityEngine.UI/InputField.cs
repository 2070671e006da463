// Stand-in for Unity's UnityEngine.UI.InputField (engine not rebuilt): an editable text; keeps its text and settings, a change invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] private Text m_TextComponent;
		[SerializeField] private ContentType m_ContentType;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			set { m_ContentType = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); }
		}

		public string text
		{
			get { return m_Text; }
			// Unlike Unity, which also filters new text by the content type's character rules,
			// this stub only trims it to the character limit; contentType is merely stored.
			set
			{
				string newText = value ?? string.Empty;
				if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
				{
					newText = newText.Substring(0, m_CharacterLimit);
				}
				if (m_Text == newText)
				{
					return;
				}
				m_Text = newText;
				if (m_TextComponent != null)
				{
					m_TextComponent.text = m_Text;
				}
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
