using System;
using BelmeZa;
using UnityEngine;

namespace allalor.coltexpress.input
{
    /// <summary>
    /// Used on object when they need to intercept input by default.
    /// </summary>
    public class ClickDetector : MonoBehaviour
    {
        #region PUBLIC VARIABLES

        public GameObject TargetObject;

        public EInputSelectionOrder SelectionOrder;

        [BitMask]
        public ESelectionTriggerType SelectionTriggers;

        #endregion

        #region DELEGATES

        /// <summary>
        /// Commited when the TouchUp of TouchInfo is detected.
        /// </summary>
        public event Action<TouchInfo> OnTouchUpDetection;

        /// <summary>
        /// Commited when the TouchDown of TouchInfo is detected.
        /// </summary>
        public event Action<TouchInfo> OnTouchDownDetection;

        /// <summary>
        /// Commited when the TouchMove of TouchInfo is detected.
        /// </summary>
        public event Action<TouchInfo> OnTouchMoveDetection;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Used to know if the detector is currently blocked.
        /// </summary>
        public bool IsInputBlocked { get; private set; }
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Set the target of this instance of CLickDetection.
        /// </summary>
        /// <param name="aTargetObject">Target we want to catch touch input on</param>
        public void SetTargetObject(GameObject aTargetObject)
        {
            TargetObject = aTargetObject;
        }

        /// <summary>
        /// Remove all callbacks and target GameObject of the instance.
        /// </summary>
        public void Clear()
        {
            TargetObject = null;
            // Setting the events to null drops every subscriber at once, including ones added by
            // other objects.
            OnTouchUpDetection = null;
            OnTouchDownDetection = null;
            OnTouchMoveDetection = null;
        }

        #endregion

        #region INPUT EVENTS

        public void OnTouchUp(TouchInfo aTouchInfo)
        {
            if (IsInputBlocked)
            {
                return;
            }
            
            if (OnTouchUpDetection == null)
            {
                return;
            }
            
            // A release over the interface still counts when the detector is Exposed; any other
            // selection order ignores it.
            if (aTouchInfo.m_IsOverGUI && SelectionOrder != EInputSelectionOrder.Exposed)
            {
                return;
            }
            // A release 50 or more units from where the touch began is treated as a drag, not a
            // tap, for example a release 60 units away is dropped.
            if(aTouchInfo.DistanceFromStartPos >= 50f)
            {
                return;
            }

            // Reached only when the detector is unblocked, has a listener, and the touch passes
            // the interface and distance checks.
            OnTouchUpDetection(aTouchInfo);
        }

        public void OnTouchMove(TouchInfo aTouchInfo)
        {
            if (IsInputBlocked)
            {
                return;
            }
            
            if (OnTouchMoveDetection == null)
            {
                return;
            }

            // Moves are not filtered by interface or distance, unlike presses and releases.
            OnTouchMoveDetection(aTouchInfo);
        }

        public void OnTouchDown(TouchInfo aTouchInfo)
        {
            if (IsInputBlocked)
            {
                return;
            }
            
            if (OnTouchDownDetection == null)
            {
                return;
            }

            // Presses over the interface are always ignored, with no exception for Exposed as
            // there is for releases.
            if (aTouchInfo.m_IsOverGUI)
            {
                return;
            }

            // The press limit is tighter than the release limit: under 20 units from the start and
            // under 50 units travelled on screen.
            if (aTouchInfo.m_ScreenDistanceTraveled >= 50f ||
                aTouchInfo.DistanceFromStartPos >= 20f
            )
            {
                return;
            }

            OnTouchDownDetection(aTouchInfo);
        }
        
        /// <summary>
        /// Block the current input detection. This will not stop input detection detected duirng MonoSingleton type or declared type.
        /// To disable the component complete, you do not use this method but BlockInputDetection from InputManager.
        /// </summary>
        public void BlockInputDetection()
        {
            // Only this detector's own handlers are silenced; subscriptions and TargetObject stay
            // as they are.
            IsInputBlocked = true;
        }

        /// <summary>
        /// Unblock the current input detection.
        /// </summary>
        public void UnblockInputDetection()
        {
            IsInputBlocked = false;
        }

        #endregion
    }
}
