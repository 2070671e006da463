using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Owner of the data references: their loading coroutines run on it, and it turns the guids
    /// that the code names into resource paths through the table at Resources/RDatabase.
    /// </summary>
    public class RDatabaseManager : MonoSingleton<RDatabaseManager>
    {
        private const string DATABASE_PATH = "RDatabase";
        private const int GUID_LENGTH = 32;

        private static Dictionary<string, string> s_PathsByGuid;

        /// <summary>
        /// A guid listed in the table gives its path; any other text is a path already. An
        /// unlisted guid is logged and kept as it is, so it names no asset.
        /// </summary>
        public static string GetPath(string aPathOrGuid)
        {
            if (!IsGuid(aPathOrGuid))
            {
                return aPathOrGuid;
            }
            string xPath;
            if (PathsByGuid.TryGetValue(aPathOrGuid.ToLowerInvariant(), out xPath))
            {
                return xPath;
            }
            UnityEngine.Debug.LogWarning("RDatabaseManager: no asset for the guid " + aPathOrGuid);
            return aPathOrGuid;
        }

        public static bool IsGuid(string aText)
        {
            if (aText == null || aText.Length != GUID_LENGTH)
            {
                return false;
            }
            foreach (char xChar in aText)
            {
                if (!Uri.IsHexDigit(xChar))
                {
                    return false;
                }
            }
            return true;
        }

        private static Dictionary<string, string> PathsByGuid
        {
            get
            {
                if (s_PathsByGuid == null)
                {
                    RDatabase xDatabase = Resources.Load<RDatabase>(DATABASE_PATH);
                    if (xDatabase == null)
                    {
                        UnityEngine.Debug.LogError("RDatabaseManager: no table at Resources/" + DATABASE_PATH);
                        return new Dictionary<string, string>();
                    }
                    s_PathsByGuid = new Dictionary<string, string>();
                    foreach (RDatabase.Entry xEntry in xDatabase.Entries)
                    {
                        s_PathsByGuid[xEntry.m_Guid.ToLowerInvariant()] = xEntry.m_Path;
                    }
                }
                return s_PathsByGuid;
            }
        }
    }
}
