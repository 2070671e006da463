/*
 * Stores a boolean and mirrors it into the animator's IsOnline parameter when an animator is
 * assigned. Calling SetToggleValue directly changes only the animator, not toggleValue.
 */
using UnityEngine;
using TMPro;
using BelmeZa;

namespace com.garrarel.coltexpress
{
    public class ClassicMenuToggleSwitch : MonoBehaviour
    {
        public Animator animator;

        private bool m_ToggleValue;
        public bool toggleValue
        {
            get
            {
                return m_ToggleValue;
            }
            set
            {
                m_ToggleValue = value;
                SetToggleValue(value);
            }
        }

        public void SetToggleValue(bool value)
        {
            if (animator != null)
            {
                animator.SetBool("IsOnline", value);
            }
        }
    }
}
