// Stand-in for TextMesh Pro's TMPro.TMP_InputField: an editable text; keeps its text and settings, a change invokes onValueChanged, leaving the field onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] protected TMP_Text m_TextComponent;
		[SerializeField] protected int m_CharacterLimit;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public TMP_Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>
		/// onEndEdit has no setter in this stub, unlike TextMesh Pro's TMP_InputField, whose
		/// onEndEdit can also be assigned.
		/// </summary>
		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); }
		}

		public string text
		{
			get { return m_Text; }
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
