using System;
using System.Collections.Generic;
using UnityEngine;

namespace frima.localization.driver
{
	/// <summary>
	/// The texts of one language file: a section's file, or in single-file mode one file whose
	/// entries name their section.
	/// </summary>
	public class LocalizationTable : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string m_Section;
			public string m_Key;
			public string m_Text;
		}

		[SerializeField]
		private List<Entry> m_Entries = new List<Entry>();

		public List<Entry> Entries
		{
			get { return m_Entries; }
		}
	}
}
