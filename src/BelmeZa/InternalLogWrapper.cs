namespace BelmeZa
{
    /// <summary>
    /// A named logger: every line is prefixed with the logger name in brackets.
    /// </summary>
    public class InternalLogWrapper
    {
        private readonly string m_Name;

        public InternalLogWrapper(string aName)
        {
            m_Name = aName;
        }

        public void Warn(object aMessage)
        {
            UnityEngine.Debug.LogWarning("[" + m_Name + "] " + aMessage);
        }
    }
}
