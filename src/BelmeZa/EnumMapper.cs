/*
 * Maps values of the enum type T to values of U in an asset, kept as two parallel serialized
 * lists. After each deserialization the key list is reconciled with the enum's current values, new
 * entries get default values, and the lists are rebuilt into the dictionary that the indexer
 * reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    [Serializable]
    public abstract class EnumMapper<T, U> : ScriptableObject, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Entry i of m_SerializedU is the value for key m_SerializedT[i], and UpdateFromEnum keeps
        /// both lists the same length.
        /// </summary>
        [SerializeField]
        protected List<T> m_SerializedT = new List<T>();
        [SerializeField]
        protected List<U> m_SerializedU = new List<U>();

        public U this[T aKey]
        {
            get
            {
                return m_Mapping[aKey];
            }
        }

        private Dictionary<T, U> m_Mapping = new Dictionary<T, U>();

        public void OnAfterDeserialize()
        {
            // This runs first so that the loop below reads lists of equal length that match the
            // enum.
            UpdateFromEnum();

            m_Mapping = new Dictionary<T, U>(m_SerializedT.Count);
            for (var i = 0; i < m_SerializedT.Count; i++)
                m_Mapping.Add(m_SerializedT[i], m_SerializedU[i]);
        }

        private void UpdateFromEnum()
        {
            var values = Enum.GetValues(typeof(T));
            // A copy is iterated because matching keys are removed from m_SerializedT inside the
            // loop.
            var currentKeys = new List<T>(m_SerializedT);

            // Remove orphaned keys
            foreach (var key in currentKeys)
            {
                var found = false;
                foreach (var value in values)
                {
                    if (value.Equals(key))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    var idx = m_SerializedT.IndexOf(key);
                    m_SerializedT.RemoveAt(idx);
                    m_SerializedU.RemoveAt(idx);
                }
            }

            // Add new values
            var index = 0;
            foreach (var value in values)
            {
                if (!m_SerializedT.Contains((T)value))
                {
                    // Inserts at the key's position in enum order: with enum A, B, C and keys [A,
                    // C], B goes to index 1 and its value defaults.
                    m_SerializedT.Insert(index, (T)value);
                    // Appends when the value list is too short to insert at index.
                    if (m_SerializedU.Count <= index)
                        m_SerializedU.Add(default(U));
                    else
                        m_SerializedU.Insert(index, default(U));
                }
                index++;
            }

            // Make the value list as long as the key list
            if (m_SerializedU.Count > m_SerializedT.Count)
            {
                m_SerializedU.RemoveRange(m_SerializedT.Count, m_SerializedU.Count - m_SerializedT.Count);
            }
            else
            {
                var toFill = m_SerializedT.Count - m_SerializedU.Count;
                for (var i = 0; i < toFill; i++)
                {
                    m_SerializedU.Add(default(U));
                }
            }
        }

        public void OnBeforeSerialize() { }
    }
}
