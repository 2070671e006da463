using System.Reflection;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Base of the cheat panel. Shortcut cheats run on m_FirstKey, m_SecondKey and the cheat's own
    /// key held together.
    /// </summary>
    public abstract class AbstractCheatManager : MonoSingleton<AbstractCheatManager>
    {
        /// <summary>
        /// One cheat method with the argument values picked for it so far, one slot a parameter.
        /// </summary>
        public class MethodCheat
        {
            public CheatAttribute m_Cheat;
            public MethodInfo m_Method;
            public object[] m_ParameterValue;

            public MethodCheat(MethodInfo aMethod, CheatAttribute aCheat)
            {
                m_Method = aMethod;
                m_Cheat = aCheat;
                m_ParameterValue = new object[aMethod.GetParameters().Length];
            }
        }

        public KeyCode m_FirstKey = KeyCode.LeftControl;
        public KeyCode m_SecondKey = KeyCode.LeftShift;
    }
}
