using System;
using System.Collections.Generic;
using frima.localization.driver.configuration;

namespace frima.localization.driver
{
	/// <summary>
	/// Holds the texts of the current language, by section and key, and tells listeners when the
	/// language changes.
	/// </summary>
	public class LocalizationDriver
	{
		private readonly LocalizationDriverConfiguration m_Config = new LocalizationDriverConfiguration();
		private readonly Dictionary<string, Dictionary<string, string>> m_Sections = new Dictionary<string, Dictionary<string, string>>();
		private string m_Language;

		public event Action<string, string, string> OnLanguageChangeFailure;
		public event Action OnLanguageChangeInProgress;
		public event Action<string, string> OnLanguageChanged;

		public LocalizationDriverConfiguration Config
		{
			get { return m_Config; }
		}

		/// <summary>
		/// The language's short code. Setting another one raises OnLanguageChanged with the
		/// previous and the new code.
		/// </summary>
		public string Language
		{
			get { return m_Language; }
			set
			{
				if (value == m_Language)
				{
					return;
				}
				string xPrevious = m_Language;
				m_Language = value;
				if (OnLanguageChanged != null)
				{
					OnLanguageChanged(xPrevious, value);
				}
			}
		}

		/// <summary>
		/// Null when the section is not loaded or has no such key.
		/// </summary>
		public string GetString(string aSection, string aKey)
		{
			Dictionary<string, string> xTexts;
			string xText;
			if (m_Sections.TryGetValue(aSection, out xTexts) && xTexts.TryGetValue(aKey, out xText))
			{
				return xText;
			}
			return null;
		}

		public void LoadSection(string aSection, Action<bool> aOnDone)
		{
			throw new NotImplementedException();
		}

		public void LoadFile(string aFileName, Action<bool> aOnDone)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// False when the section was not loaded.
		/// </summary>
		public bool RemoveSection(string aSection)
		{
			return m_Sections.Remove(aSection);
		}
	}
}
