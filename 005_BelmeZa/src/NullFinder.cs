using System;

namespace BelmeZa
{
    public class NullFinderResult
    {
        public NullFinderResult()
        {
        
        }
        /// <summary>
        /// Both counters start at zero.
        /// </summary>
        public int m_NullFound;
        public int m_InjectDone;
    }

    /// <summary>
    /// Can mark only fields; any option left unset in the attribute usage stays false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializableOptions: Attribute
    {
        public bool RequireNotNull { get; set; }
        
        public bool AutoInjectFromScene { get; set; }
        public bool AutoInjectFromGameObject { get; set; }
        public bool AutoInjectFromChildren { get; set; }
    
        public bool FindAll { get; set; }
        public bool ContentsNotNull { get; set; }

        public SerializableOptions()
        {

        }
    }
}
