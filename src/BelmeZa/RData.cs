using System;
using System.Collections;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A reference to an asset by its resource path (for a table entry, "table/key") or by a guid
    /// that RDatabaseManager turns into a path, loaded on first use of target. Two references to
    /// the same asset are equal.
    /// </summary>
    [Serializable]
    public class RData
    {
        [SerializeField]
        private string m_Path;

        [NonSerialized]
        private Type m_Type;

        [NonSerialized]
        private UnityEngine.Object m_Target;

        public RData(string aGuid)
        {
            m_Path = aGuid;
        }

        public RData(string aTable, string aKey, Type aType)
        {
            m_Path = aTable + "/" + aKey;
            m_Type = aType;
        }

        public static RData FromPath(string aPath, Type aType)
        {
            RData xData = new RData(aPath);
            xData.m_Type = aType;
            return xData;
        }

        /// <summary>
        /// True for a null reference, an empty path, or a path that names no asset.
        /// </summary>
        public static bool IsNullOrEmpty(RData aData)
        {
            return ReferenceEquals(aData, null) || string.IsNullOrEmpty(aData.m_Path) || aData.target == null;
        }

        /// <summary>
        /// The resource path, also when the reference was made from a guid.
        /// </summary>
        public string Path
        {
            get { return RDatabaseManager.GetPath(m_Path); }
        }

        public string name
        {
            get
            {
                string xPath = Path;
                int xSlash = xPath.LastIndexOf('/');
                return xSlash < 0 ? xPath : xPath.Substring(xSlash + 1);
            }
        }

        public UnityEngine.Object target
        {
            get
            {
                if (m_Target == null)
                {
                    m_Target = Resources.Load(Path, m_Type ?? typeof(UnityEngine.Object));
                }
                return m_Target;
            }
        }

        /// <summary>
        /// Loads the asset over a coroutine; yield on the result to wait for it.
        /// </summary>
        public Coroutine Load()
        {
            return RDatabaseManager.Instance.StartCoroutine(LoadRoutine());
        }

        private IEnumerator LoadRoutine()
        {
            if (target == null)
            {
                UnityEngine.Debug.LogWarning("RData: no asset at " + Path);
            }
            yield break;
        }

        /// <summary>
        /// Drops the loaded asset; the next use of target loads it again.
        /// </summary>
        public void Dispose()
        {
            m_Target = null;
        }

        public override bool Equals(object aOther)
        {
            RData xOther = aOther as RData;
            return !ReferenceEquals(xOther, null) && xOther.Path == Path;
        }

        public override int GetHashCode()
        {
            string xPath = Path;
            return xPath == null ? 0 : xPath.GetHashCode();
        }

        public static bool operator ==(RData aLeft, RData aRight)
        {
            return ReferenceEquals(aLeft, aRight) || (!ReferenceEquals(aLeft, null) && aLeft.Equals(aRight));
        }

        public static bool operator !=(RData aLeft, RData aRight)
        {
            return !(aLeft == aRight);
        }
    }
}
