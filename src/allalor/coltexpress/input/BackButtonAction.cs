using BelmeZa;
using UnityEngine;
using UnityEngine.Events;

namespace allalor.coltexpress.input
{
    /// <summary>
    /// Handler for when back button is pressed, defined by an action instead of the default button on the object.
    /// </summary>
    public class BackButtonAction : BackButtonHandler
    {
        #region PUBLIC METHODS

        /// <summary>
        /// Action (Optional) fired when back button is pressed. Defined through coding rather than being a button.
        /// </summary>
        public UnityEvent m_Action;

        /// <summary>
        /// Base Start runs first so the handler is registered with InputManager even if creating
        /// the event below fails.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (m_Action == null)
            {
                // Ensures an event always exists, so after Start the action path in
                // OnBackButtonPressed always wins over the button fallback.
                m_Action = new UnityEvent();
            }
        }

        public override bool OnBackButtonPressed()
        {
            if (m_Action != null)
            {
                m_Action.Invoke();
                // Reports the press as handled even when the event has no listeners.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        #endregion
    }
}
