using System;
using System.Collections.Generic;
using frima.localization.driver.configuration;
using UnityEngine;

namespace frima.localization.driver
{
	/// <summary>
	/// Holds the texts of the current language, by section and key, and tells listeners when the
	/// language changes. A language's texts are LocalizationTable assets under
	/// Resources/&lt;BaseResourcePath&gt;/&lt;language&gt;/: one a section ("Localization/en/Options"), or in
	/// single-file mode the named file. Sections asked for before any language is set are loaded
	/// when it is, and their callbacks answer then.
	/// </summary>
	public class LocalizationDriver
	{
		private readonly LocalizationDriverConfiguration m_Config = new LocalizationDriverConfiguration();
		private Dictionary<string, Dictionary<string, string>> m_Sections = new Dictionary<string, Dictionary<string, string>>();
		private readonly List<string> m_WantedSections = new List<string>();
		private readonly List<string> m_WantedFiles = new List<string>();
		private readonly List<Action<bool>> m_PendingLoads = new List<Action<bool>>();
		private string m_Language;

		public event Action<string, string, string> OnLanguageChangeFailure;
		public event Action OnLanguageChangeInProgress;
		public event Action<string, string> OnLanguageChanged;

		public LocalizationDriverConfiguration Config
		{
			get { return m_Config; }
		}

		/// <summary>
		/// The language's short code. Setting another one loads every section and file asked for
		/// so far in that language; when all are there it raises OnLanguageChanged with the
		/// previous and the new code, otherwise OnLanguageChangeFailure with the first missing
		/// one, and the previous language and texts stay.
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
				if (OnLanguageChangeInProgress != null)
				{
					OnLanguageChangeInProgress();
				}
				Dictionary<string, Dictionary<string, string>> xSections = new Dictionary<string, Dictionary<string, string>>();
				string xFailed = null;
				foreach (string xSection in m_WantedSections)
				{
					if (!LoadInto(xSections, value, xSection, xSection))
					{
						xFailed = xSection;
						break;
					}
				}
				if (xFailed == null)
				{
					foreach (string xFile in m_WantedFiles)
					{
						if (!LoadInto(xSections, value, xFile, null))
						{
							xFailed = xFile;
							break;
						}
					}
				}
				if (xFailed != null)
				{
					AnswerPendingLoads(false);
					if (OnLanguageChangeFailure != null)
					{
						OnLanguageChangeFailure(xPrevious, value, xFailed);
					}
					return;
				}
				m_Sections = xSections;
				m_Language = value;
				AnswerPendingLoads(true);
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
			Load(m_WantedSections, aSection, aSection, aOnDone);
		}

		/// <summary>
		/// Loads a file that holds several sections, each entry naming its own.
		/// </summary>
		public void LoadFile(string aFileName, Action<bool> aOnDone)
		{
			Load(m_WantedFiles, aFileName, null, aOnDone);
		}

		/// <summary>
		/// False when the section was not loaded.
		/// </summary>
		public bool RemoveSection(string aSection)
		{
			m_WantedSections.Remove(aSection);
			return m_Sections.Remove(aSection);
		}

		private void Load(List<string> aWanted, string aFileName, string aSection, Action<bool> aOnDone)
		{
			if (!aWanted.Contains(aFileName))
			{
				aWanted.Add(aFileName);
			}
			if (m_Language == null)
			{
				m_PendingLoads.Add(aOnDone);
				return;
			}
			bool xLoaded = LoadInto(m_Sections, m_Language, aFileName, aSection);
			if (aOnDone != null)
			{
				aOnDone(xLoaded);
			}
		}

		/// <summary>
		/// Reads one file of the language; aSection names the section of all its entries, or null
		/// when each entry names its own. False when the file is missing.
		/// </summary>
		private bool LoadInto(Dictionary<string, Dictionary<string, string>> aSections, string aLanguage, string aFileName, string aSection)
		{
			LocalizationTable xTable = Resources.Load<LocalizationTable>(m_Config.BaseResourcePath + "/" + aLanguage + "/" + aFileName);
			if (xTable == null)
			{
				return false;
			}
			foreach (LocalizationTable.Entry xEntry in xTable.Entries)
			{
				string xSection = aSection ?? xEntry.m_Section;
				Dictionary<string, string> xTexts;
				if (!aSections.TryGetValue(xSection, out xTexts))
				{
					xTexts = new Dictionary<string, string>();
					aSections[xSection] = xTexts;
				}
				xTexts[xEntry.m_Key] = xEntry.m_Text;
			}
			if (aSection != null && !aSections.ContainsKey(aSection))
			{
				aSections[aSection] = new Dictionary<string, string>();
			}
			return true;
		}

		private void AnswerPendingLoads(bool aLoaded)
		{
			Action<bool>[] xPending = m_PendingLoads.ToArray();
			m_PendingLoads.Clear();
			foreach (Action<bool> xOnDone in xPending)
			{
				if (xOnDone != null)
				{
					xOnDone(aLoaded);
				}
			}
		}
	}
}
