/*
 * Registers the component with the InputManager singleton on Start and removes it on destroy, so
 * the manager can call OnBackButtonPressed, which clicks the assigned or same-object Button when
 * it is usable.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace allalor.coltexpress.input
{
    public class BackButtonHandler : MonoBehaviour
    {
        #region PROPERTIES

        /// <summary>
        /// Optional button component that will be automatically invoked if it is assigned.
        /// </summary>
        public Button m_Button;

        #endregion

        #region Unity callbacks

        /// <summary>
        /// Overrides must call base.Start, or the handler is never registered.
        /// </summary>
        protected virtual void Start()
        {
            MonoSingleton<InputManager>.Instance.AddBackButtonHandler(this);
        }

        protected virtual void OnDestroy()
        {
            if (MonoSingleton<InputManager>.IsInstantiated)
            {
                MonoSingleton<InputManager>.Instance.RemoveBackButtonHandler(this);
            }
        }

        #endregion

        #region PUBLIC METHODS

        public virtual bool OnBackButtonPressed()
        {
            if (m_Button == null)
            {
                // Falls back to a Button on this GameObject and keeps it for later calls.
                m_Button = gameObject.GetComponent<Button>();
            }

            if (m_Button == null)
            {
                return false;
            }

            if (m_Button.isActiveAndEnabled && m_Button.onClick != null && m_Button.interactable)
            {
                m_Button.onClick.Invoke();
            }

            // True whenever a Button exists, even if it was inactive or non-interactable and not
            // clicked.
            return true;
        }

        #endregion
    }
}
