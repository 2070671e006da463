/*
 * Base component for an on-screen keyboard that gathers a string through UI navigation events. A
 * caller opens a session with RequestInput, passing a callback and an optional validator. The
 * keyboard then activates itself and takes the EventSystem selection, and subclasses handle move,
 * submit and cancel by editing m_Result and the caret. Confirm ends the session only for non-empty
 * text that passes the validator, Cancel ends it unconditionally with a null result, and both hand
 * the selection back. The bounds helpers wrap row and key indices over a jagged key grid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelmeZa.Extension.Unity;

namespace BelmeZa
{
    public abstract class CheatKeyboard : UnityBehaviour, ISubmitHandler, ICancelHandler, IMoveHandler
    {
        /// <summary>
        /// Dead zone for move vectors: an axis component must exceed 0.3 in magnitude to count as a
        /// direction.
        /// </summary>
        protected const float AXIS_MOVE_TRESHOLD = 0.3f;

        public bool AllowFloatingPoint { get; set; }
        public bool IsUpper { get; protected set; }

        protected Color m_KeyActiveColor = Color.red;
        protected Color m_KeyInactiveColor = Color.gray;
        /// <summary>
        /// Insertion index into m_Result, kept within 0..m_Result.Length by MoveCarret and set to
        /// the end when a session starts.
        /// </summary>
        protected int m_CarretPosition;
        /// <summary>
        /// Whatever was selected before the keyboard took focus; the selection goes back to it when
        /// the keyboard closes.
        /// </summary>
        protected GameObject m_LastFocusGo;
        /// <summary>
        /// Filled by DetermineMoveOrientation with at most two entries, the horizontal one first,
        /// then the vertical one.
        /// </summary>
        protected List<MoveDirection> m_MoveDirectionList = new List<MoveDirection>(2);
        protected StringBuilder m_Result = new StringBuilder("");

        private Action<string> m_Callback;
        private Predicate<string> m_Validator;

        private Text m_Display;

        protected abstract void Init();

        public abstract void OnMove(AxisEventData aAxisData);
        public abstract void OnSubmit(BaseEventData aEventData);
        public abstract void OnCancel(BaseEventData aEventData);

        protected virtual void Awake()
        {
            m_Display = transform.FindChildByNameExt("Display").GetComponentInChildren<Text>();
        }

        public virtual void RequestInput(Action<string> aCallback, Predicate<string> aValidator = null, string aDefaultValue = null)
        {
            m_Callback = aCallback;
            m_Validator = aValidator;

            gameObject.SetActive(true);
            // The buffer is emptied and seeded with the default before Init, so subclasses start
            // from the caller's text; the caret then goes to the end, e.g. default "12" gives
            // position 2.
            m_Result.Remove(0, m_Result.Length);
            if (aDefaultValue != null)
            {
                m_Result.Append(aDefaultValue);
            }
            Init();
            UpdateDisplay();
            m_CarretPosition = m_Result.Length;
            OnFocusChanged(true);
            UpdateDisplay();
        }

        public virtual void Confirm()
        {
            // An empty buffer is ignored: the session stays open and the callback is not called.
            if (m_Result.Length == 0)
            {
                return;
            }

            // With no validator, any non-empty text is accepted; on rejection only a warning is
            // logged and the keyboard stays open for further editing.
            if (m_Validator == null || m_Validator(m_Result.ToString()) == true)
            {
                gameObject.SetActive(false);
                OnFocusChanged(false);
                // The callback runs after the selection has been restored, so a selection made
                // inside it is not overwritten here.
                m_Callback(m_Result.ToString());
            }
            else
            {
                global::Debug.LogWarning("Invalid input");
            }
        }

        public virtual void Cancel()
        {
            gameObject.SetActive(false);
            OnFocusChanged(false);
            // Null tells callers the input was cancelled, since Confirm never passes a null or
            // empty string.
            m_Callback(null);
        }

        protected virtual void UpdateDisplay()
        {
            m_Display.text = m_Result.ToString();
        }

        protected virtual void OnFocusChanged(bool aFocusGained)
        {
            if (aFocusGained)
            {
                // The current selection is recorded before it is replaced, so losing focus can
                // restore it.
                m_LastFocusGo = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(m_LastFocusGo);
            }
        }

        protected void DetermineMoveOrientation(AxisEventData aEventData)
        {
            m_MoveDirectionList.Clear();

            // Both axes are tested independently, so (0.5, -0.6) yields Right then Down, while
            // (0.2, 0.9) yields only Up.
            if (Mathf.Abs(aEventData.moveVector.x) > AXIS_MOVE_TRESHOLD)
            {
                m_MoveDirectionList.Add(aEventData.moveVector.x > 0 ? MoveDirection.Right : MoveDirection.Left);
            }
            if (Mathf.Abs(aEventData.moveVector.y) > AXIS_MOVE_TRESHOLD)
            {
                m_MoveDirectionList.Add(aEventData.moveVector.y > 0 ? MoveDirection.Up : MoveDirection.Down);
            }
        }

        /// <summary>
        /// x indexes rows and y indexes keys within a row. Stepping past either end of the rows
        /// wraps to the other end, and y is clamped to the new row's last key: on a 4-row grid, x =
        /// -1 becomes 3, and y = 7 becomes 4 if that row has 5 keys.
        /// </summary>
        protected Vector2 CheckForXKeyboardBounds(Vector2 aCurrent, CheatKeyboardKey[][] aKeyboard)
        {
            Vector2 xResult = aCurrent;

            if (xResult.x < 0)
            {
                xResult.x = aKeyboard.Length - 1;
                xResult.y = Mathf.Min(xResult.y, aKeyboard[(int)xResult.x].Length - 1);
            }
            else if (xResult.x >= aKeyboard.Length)
            {
                xResult.x = 0;
                xResult.y = Mathf.Min(xResult.y, aKeyboard[(int)xResult.x].Length - 1);
            }
            return xResult;
        }

        /// <summary>
        /// Wraps y within the current row: past the end goes to 0, below 0 goes to the last key. x
        /// must already be a valid row index, so CheckForXKeyboardBounds has to run first.
        /// </summary>
        protected Vector2 CheckForYKeyboardBounds(Vector2 aCurrent, CheatKeyboardKey[][] aKeyboard)
        {
            Vector2 xResult = aCurrent;

            if (xResult.y >= aKeyboard[(int)xResult.x].Length)
            {
                xResult.y = 0;
            }
            else if (xResult.y < 0)
            {
                xResult.y = aKeyboard[(int)xResult.x].Length - 1;
            }
            return xResult;
        }

        public virtual void MoveCarret(int aDirection)
        {
            m_CarretPosition += aDirection;
            // The caret may sit just after the last character but never beyond it; with length 3,
            // position 3 plus 1 stays 3.
            m_CarretPosition = Mathf.Clamp(m_CarretPosition, 0, m_Result.Length);
        }
    }
}
