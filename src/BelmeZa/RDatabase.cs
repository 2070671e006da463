using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The table of the assets that the code names by guid: each guid with its resource path.
    /// </summary>
    public class RDatabase : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string m_Guid;
            public string m_Path;
        }

        [SerializeField]
        private List<Entry> m_Entries = new List<Entry>();

        public List<Entry> Entries
        {
            get { return m_Entries; }
        }
    }
}
