/*
 * Builds and drives one row of the cheat menu from uGUI controls: a name label, a shortcut label,
 * an OK button, and one argument editor, which is a toggle, a scrollbar slider or an input field.
 * The constructor creates every control once under a background image and hides them all. The
 * Create methods then reveal what a given cheat needs, and HideCheatLineDisplay hides everything
 * again so the row can be reused. Each editor writes changes straight into the cheat's
 * m_ParameterValue array at its index, while FetchArgument reads the active editor directly.
 * OnSubmit, OnMove and the keyboard openers let a controller operate the row through the shared
 * keyboards on CheatControllerInput.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    public class CheatLineDisplayUGui
    {
        public GameObject m_Parent;
        public Text m_LabelCheatName;
        public Text m_LabelShortcutName;
        public Text m_ArgumentName;
        public Text m_ScrollbarValue;

        public Scrollbar m_Scrollbar;
        public Toggle m_Toggle;
        public InputField m_InputField;
        public Button m_OkButton;


        public List<CheatLineDisplayUGui> m_LinkedCheatLineDisplay;
        /// <summary>
        /// The argument editor currently shown, or null; FetchArgument, OnSubmit, OnMove and
        /// GetComponentToHighlight branch on its exact runtime type.
        /// </summary>
        public UIBehaviour m_CheatArgumentUi;

        /// <summary>
        /// Base sizes scaled by the zoom factor; font sizes are truncated to int, e.g. 18 × 1.25 =
        /// 22.5 becomes 22.
        /// </summary>
        private const float LABEL_SIZE = 30;
        private const float INPUT_LABEL_SIZE = 18;
        private const float ARGUMENT_LABEL_SIZE = 20;
        private const float TOGGLE_SIZE = 40;

        public Image m_BackGround;

        /// <summary>
        /// True while a shared keyboard is open for this row's input field; OnSubmit checks it so a
        /// second keyboard is not opened.
        /// </summary>
        bool m_IsSelected = false;
        /// <summary>
        /// Parameter type of the argument being edited, set by CreateArgumentsDisplay; every parse
        /// and conversion branch tests it.
        /// </summary>
        Type m_CurrentArgumentType = null;

        public CheatLineDisplayUGui(RectTransform aRectParent, float aZoomFactor, Sprite aSprite, Material aMaterial)
        {
            m_BackGround = UGuiFactory.CreateImage2D("CheatEntry", aRectParent, aSprite, aMaterial);
            m_BackGround.color = new Color(0.9f, 0.9f, 0.9f, 1);
            m_Parent = m_BackGround.gameObject;

            RectTransform xBackGroundRect = m_Parent.GetComponent<RectTransform>();

            m_LabelCheatName = UGuiFactory.CreateLabel("CheatName", "CheatName", (int)(LABEL_SIZE * aZoomFactor), xBackGroundRect);
            m_LabelCheatName.alignment = TextAnchor.MiddleLeft;
            // Controls are placed by anchor fractions of the background, e.g. the name label spans
            // 2% to 60% of its width and its full height.
            UGuiFactory.SnapToAnchorBounds(m_LabelCheatName.GetComponent<RectTransform>(), new Vector2(0.02f, 0.0f), new Vector2(0.6f, 1.0f));
            m_LabelCheatName.gameObject.SetActive(false);

            m_LabelShortcutName = UGuiFactory.CreateLabel("CheatShortcut", "alt + F4", (int)(LABEL_SIZE * aZoomFactor), xBackGroundRect);
            m_LabelShortcutName.alignment = TextAnchor.MiddleRight;
            UGuiFactory.SnapToAnchorBounds(m_LabelShortcutName.GetComponent<RectTransform>(), new Vector2(0.625f, 0.0f), new Vector2(0.94f, 1.0f));
            m_LabelShortcutName.gameObject.SetActive(false);

            m_ArgumentName = UGuiFactory.CreateLabel("ArgumentName", "aArgument", (int)(ARGUMENT_LABEL_SIZE * aZoomFactor), xBackGroundRect);
            m_ArgumentName.alignment = TextAnchor.MiddleRight;
            UGuiFactory.SnapToAnchorBounds(m_ArgumentName.GetComponent<RectTransform>(), new Vector2(0.02f, 0.25f), new Vector2(0.28f, 0.75f));
            m_ArgumentName.gameObject.SetActive(false);
            m_ArgumentName.verticalOverflow = VerticalWrapMode.Truncate;
            m_ArgumentName.resizeTextMinSize = 1;

            m_ScrollbarValue = UGuiFactory.CreateLabel("ScrollbarValue", "0", (int)(ARGUMENT_LABEL_SIZE * aZoomFactor), xBackGroundRect);
            m_ScrollbarValue.alignment = TextAnchor.MiddleCenter;
            UGuiFactory.SnapToAnchorBounds(m_ScrollbarValue.GetComponent<RectTransform>(), new Vector2(0.5f, 0.05f), new Vector2(0.7f, 0.3f));
            m_ScrollbarValue.gameObject.SetActive(false);
            m_ScrollbarValue.verticalOverflow = VerticalWrapMode.Truncate;
            m_ScrollbarValue.resizeTextMinSize = 1;

            m_OkButton = UGuiFactory.CreateButtonWithLabel("CheatButton", "OK", (int)(LABEL_SIZE * aZoomFactor), xBackGroundRect, aSprite, aMaterial);
            UGuiFactory.SnapToAnchorBounds(m_OkButton.GetComponent<RectTransform>(), new Vector2(0.82f, 0.05f), new Vector2(0.94f, 0.95f));
            m_OkButton.gameObject.SetActive(false);

            m_Scrollbar = UGuiFactory.CreateScrollbar("Scrollbar", aSprite, aMaterial, Scrollbar.Direction.LeftToRight, xBackGroundRect);
            UGuiFactory.SnapToAnchorBounds(m_Scrollbar.GetComponent<RectTransform>(), new Vector2(0.3f, 0.3f), new Vector2(0.94f, 0.7f));
            m_Scrollbar.gameObject.SetActive(false);

            m_Toggle = UGuiFactory.CreateToggle("Toggle", aSprite, aMaterial, xBackGroundRect);
            // The toggle is pinned to a single anchor point with a fixed zoomed size instead of
            // stretching, and is offset right and down by half its size; at zoom 1 this is a 40×40
            // box offset by (20, -20).
            RectTransform xRect = m_Toggle.GetComponent<RectTransform>();
            xRect.anchorMin = new Vector2(0.3f, 0.8f);
            xRect.anchorMax = new Vector2(0.3f, 0.8f);
            xRect.anchoredPosition = new Vector3((TOGGLE_SIZE * aZoomFactor) / 2, (TOGGLE_SIZE * aZoomFactor) / -2);
            xRect.sizeDelta = new Vector2(TOGGLE_SIZE * aZoomFactor, TOGGLE_SIZE * aZoomFactor);
            m_Toggle.gameObject.SetActive(false);

            m_InputField = UGuiFactory.CreateInputField("InputField", (int)(INPUT_LABEL_SIZE * aZoomFactor), aSprite, aMaterial, xBackGroundRect);
            UGuiFactory.SnapToAnchorBounds(m_InputField.GetComponent<RectTransform>(), new Vector2(0.3f, 0.2f), new Vector2(0.94f, 0.8f));
            m_InputField.gameObject.SetActive(false);

            m_LinkedCheatLineDisplay = new List<CheatLineDisplayUGui>();
        }

        public void CreateShortcutCheatLineDisplay(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            m_Parent.SetActive(true);
            m_LabelCheatName.text = aMethodCheat.m_Cheat.Title;
            m_LabelCheatName.gameObject.SetActive(true);
            m_LabelShortcutName.gameObject.SetActive(true);
            // Joins the manager's two keys and the cheat's own key with " + "; the cast requires
            // the cheat attribute to be a CheatKeyCodeAttribute.
            string xShortcut = MonoSingleton<AbstractCheatManager>.Instance.m_FirstKey + " + " + MonoSingleton<AbstractCheatManager>.Instance.m_SecondKey + " + " + ((CheatKeyCodeAttribute)aMethodCheat.m_Cheat).Key;
            m_LabelShortcutName.text = xShortcut;
        }

        public void CreateButtonCheatLineDisplay(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            m_Parent.SetActive(true);
            m_LabelCheatName.text = aMethodCheat.m_Cheat.Title;
            // No click listener is attached here; HideCheatLineDisplay removes any listeners added
            // elsewhere.
            m_OkButton.gameObject.SetActive(true);
            m_LabelCheatName.gameObject.SetActive(true);
        }

        /// <summary>
        /// Bool parameters get the toggle. Numeric types get the slider only when the attribute's
        /// type is exactly CheatSliderAttribute (a subclass does not match), and otherwise an input
        /// field limited to integers or decimals. Strings get a free-text field. Other types keep
        /// the toggle as the editor without any setup.
        /// </summary>
        public void CreateArgumentsDisplay(AbstractCheatManager.MethodCheat aMethodCheat, Type aType, string aArgumentName, int aParameterIndex)
        {
            m_ArgumentName.gameObject.SetActive(true);
            m_ArgumentName.text = aArgumentName;
            m_CurrentArgumentType = aType;
            UIBehaviour xCurrentUiElement = m_Toggle;

            if (m_CurrentArgumentType == typeof(bool))
            {
                xCurrentUiElement = SetupBoolDisplay(aMethodCheat.m_ParameterValue, aParameterIndex);
            }
            else if (m_CurrentArgumentType == typeof(short) || m_CurrentArgumentType == typeof(int) || m_CurrentArgumentType == typeof(long) || m_CurrentArgumentType == typeof(float))
            {
                if (aMethodCheat.m_Cheat.GetType() == typeof(CheatSliderAttribute))
                {
                    xCurrentUiElement = SetupSliderDisplay(aMethodCheat, aParameterIndex);
                }
                else
                {
                    InputField.ContentType xContentType = (m_CurrentArgumentType == typeof(float) ? InputField.ContentType.DecimalNumber : InputField.ContentType.IntegerNumber);
                    xCurrentUiElement = SetupInputFieldDisplay(aMethodCheat.m_ParameterValue, aParameterIndex, xContentType);
                }
            }
            else if (m_CurrentArgumentType == typeof(string))
            {
                xCurrentUiElement = SetupInputFieldDisplay(aMethodCheat.m_ParameterValue, aParameterIndex, InputField.ContentType.Standard);
            }

            if (xCurrentUiElement != null)
            {
                xCurrentUiElement.gameObject.SetActive(true);
            }

            m_CheatArgumentUi = xCurrentUiElement;
        }

        protected UIBehaviour SetupBoolDisplay(object[] aParamValueTab, int aParameterIndex)
        {
            // The toggle is reused every time the row is set up, so old listeners are dropped;
            // otherwise they would still write into a previous cheat's array.
            m_Toggle.onValueChanged.RemoveAllListeners();
            object xObj = aParamValueTab[aParameterIndex];
            // A parameter that has not been set yet starts as false.
            xObj = xObj ?? false;
            m_Toggle.isOn = (bool)xObj;
            // The listener is added after isOn is set, so the initial value is not written back;
            // every later change stores the new bool in the parameter slot.
            m_Toggle.onValueChanged.AddListener((bool param0) =>
            {
                aParamValueTab[aParameterIndex] = Convert.ChangeType(m_Toggle.isOn, typeof(object));
            });
            return m_Toggle;
        }

        protected UIBehaviour SetupInputFieldDisplay(object[] aParamValueTab, int aParameterIndex, InputField.ContentType aContentType)
        {
            m_InputField.onValueChanged.RemoveAllListeners();
            m_InputField.contentType = aContentType;
            // Cleared first, so a null parameter shows an empty field rather than text left over
            // from an earlier setup.
            m_InputField.text = "";

            if (aParamValueTab[aParameterIndex] != null)
            {
                if (m_CurrentArgumentType == typeof(string))
                {
                    m_InputField.text = (string)aParamValueTab[aParameterIndex];
                }
                else if (m_CurrentArgumentType == typeof(int))
                {
                    m_InputField.text = ((int)aParamValueTab[aParameterIndex]).ToString();
                }
                else if (m_CurrentArgumentType == typeof(short))
                {
                    m_InputField.text = ((short)aParamValueTab[aParameterIndex]).ToString();
                }
                else if (m_CurrentArgumentType == typeof(long))
                {
                    m_InputField.text = ((long)aParamValueTab[aParameterIndex]).ToString();
                }
                else if (m_CurrentArgumentType == typeof(float))
                {
                    m_InputField.text = ((float)aParamValueTab[aParameterIndex]).ToString();
                }
            }
            // Every keystroke or programmatic text change re-parses the field into the parameter
            // slot.
            m_InputField.onValueChanged.AddListener((string param0) =>
            {
                OnInputFieldValueChanged(aParamValueTab, aParameterIndex);
            });
            return m_InputField;
        }

        /// <summary>
        /// Stores the text converted to the parameter's type. Unparseable text, such as an empty
        /// field or a lone "-", stores 0, because TryParse sets its out value to zero on failure.
        /// </summary>
        protected void OnInputFieldValueChanged(object[] aParamValueTab, int aParameterIndex)
        {
            if (m_CurrentArgumentType == typeof(string))
            {
                aParamValueTab[aParameterIndex] = Convert.ChangeType(m_InputField.text, typeof(object));
            }
            else if (m_CurrentArgumentType == typeof(int))
            {
                int xResult;
                int.TryParse(m_InputField.text, out xResult);
                aParamValueTab[aParameterIndex] = Convert.ChangeType(xResult, typeof(object));
            }
            else if (m_CurrentArgumentType == typeof(short))
            {
                short xResult;
                short.TryParse(m_InputField.text, out xResult);
                aParamValueTab[aParameterIndex] = Convert.ChangeType(xResult, typeof(object));
            }
            else if (m_CurrentArgumentType == typeof(long))
            {
                long xResult;
                long.TryParse(m_InputField.text, out xResult);
                aParamValueTab[aParameterIndex] = Convert.ChangeType(xResult, typeof(object));
            }
            else if (m_CurrentArgumentType == typeof(float))
            {
                float xResult;
                float.TryParse(m_InputField.text, out xResult);
                aParamValueTab[aParameterIndex] = Convert.ChangeType(xResult, typeof(object));
            }
        }

        /// <summary>
        /// The scrollbar's 0..1 value maps linearly onto MinSlider..MaxSlider, so with a range of
        /// 10..50 a value of 0.25 shows and stores 20. Integer types are truncated, e.g. 27.9
        /// becomes 27.
        /// </summary>
        protected UIBehaviour SetupSliderDisplay(AbstractCheatManager.MethodCheat aMethodCheat, int aParameterIndex)
        {
            m_Scrollbar.onValueChanged.RemoveAllListeners();
            object[] xParamValueTab = aMethodCheat.m_ParameterValue;
            CheatSliderAttribute xSlider = (CheatSliderAttribute)aMethodCheat.m_Cheat;
            // The scrollbar starts at the stored parameter's position, or at the attribute's
            // DefaultValue when nothing is stored. The label is written here because the listener
            // added below only reacts to later changes.
            m_Scrollbar.value = ComputeSliderDefaultValue(xSlider, xParamValueTab[aParameterIndex]);
            m_ScrollbarValue.gameObject.SetActive(true);
            m_ScrollbarValue.text = (xSlider.MinSlider + m_Scrollbar.value * (xSlider.MaxSlider - xSlider.MinSlider)).ToString();
            m_Scrollbar.onValueChanged.AddListener((float param0) =>
            {
                m_ScrollbarValue.text = (xSlider.MinSlider + m_Scrollbar.value * (xSlider.MaxSlider - xSlider.MinSlider)).ToString();
                float xValue = xSlider.MinSlider + m_Scrollbar.value * (xSlider.MaxSlider - xSlider.MinSlider);

                if (m_CurrentArgumentType == typeof(int))
                {
                    xParamValueTab[aParameterIndex] = Convert.ChangeType((int)xValue, typeof(object));
                }
                else if (m_CurrentArgumentType == typeof(short))
                {
                    xParamValueTab[aParameterIndex] = Convert.ChangeType((short)xValue, typeof(object));
                }
                else if (m_CurrentArgumentType == typeof(long))
                {
                    xParamValueTab[aParameterIndex] = Convert.ChangeType((long)xValue, typeof(object));
                }
                else if (m_CurrentArgumentType == typeof(float))
                {
                    xParamValueTab[aParameterIndex] = Convert.ChangeType(xValue, typeof(object));
                }
            });
            return m_Scrollbar;
        }

        /// <summary>
        /// Inverse of the slider mapping, (value - MinSlider) / (MaxSlider - MinSlider), so 20 in
        /// 10..50 gives 0.25. A null argument returns DefaultValue unchanged, without that
        /// normalisation.
        /// </summary>
        public float ComputeSliderDefaultValue(CheatSliderAttribute aSliderAttribute, object aArgument)
        {
            float xResult = 0;
            if (aArgument == null)
            {
                xResult = aSliderAttribute.DefaultValue;
            }
            else if (m_CurrentArgumentType == typeof(short))
            {
                xResult = ((short)aArgument - aSliderAttribute.MinSlider) / (aSliderAttribute.MaxSlider - aSliderAttribute.MinSlider);
            }
            else if (m_CurrentArgumentType == typeof(int))
            {
                xResult = ((int)aArgument - aSliderAttribute.MinSlider) / (aSliderAttribute.MaxSlider - aSliderAttribute.MinSlider);
            }
            else if (m_CurrentArgumentType == typeof(long))
            {
                xResult = ((long)aArgument - aSliderAttribute.MinSlider) / (aSliderAttribute.MaxSlider - aSliderAttribute.MinSlider);
            }
            else if (m_CurrentArgumentType == typeof(float))
            {
                xResult = ((float)aArgument - aSliderAttribute.MinSlider) / (aSliderAttribute.MaxSlider - aSliderAttribute.MinSlider);
            }
            return xResult;
        }

        public void HideCheatLineDisplay()
        {
            // Restores the constructed state so the row can be reused: every control is hidden, OK
            // listeners are removed and the editor reference is dropped. Toggle, field and
            // scrollbar listeners remain until the next setup call removes them.
            m_Parent.gameObject.SetActive(false);

            m_InputField.gameObject.SetActive(false);
            m_LabelCheatName.gameObject.SetActive(false);
            m_LabelShortcutName.gameObject.SetActive(false);
            m_OkButton.gameObject.SetActive(false);
            m_OkButton.onClick.RemoveAllListeners();
            m_Scrollbar.gameObject.SetActive(false);
            m_Toggle.gameObject.SetActive(false);
            m_ArgumentName.gameObject.SetActive(false);
            m_ScrollbarValue.gameObject.SetActive(false);

            m_LinkedCheatLineDisplay.Clear();
            m_CheatArgumentUi = null;

        }

        /// <summary>
        /// Reads from the active editor rather than from m_ParameterValue, and needs a prior
        /// CreateArgumentsDisplay because m_CheatArgumentUi is dereferenced. An editor of any other
        /// type yields the int 0.
        /// </summary>
        public object FetchArgument(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            Type xType = m_CheatArgumentUi.GetType();

            if (xType == typeof(Scrollbar))
            {
                return FetchScrollbarArgument(aMethodCheat);
            }
            else if (xType == typeof(InputField))
            {
                return FetchInputFieldArgument();
            }
            else if (xType == typeof(Toggle))
            {
                return m_Toggle.isOn;
            }
            return 0;
        }

        private object FetchScrollbarArgument(AbstractCheatManager.MethodCheat aMethodCheat)
        {
            CheatSliderAttribute xSlider = (CheatSliderAttribute)aMethodCheat.m_Cheat;
            // Uses the same mapping as the slider listener; float parameters get this float
            // unconverted.
            float xFloatValue = xSlider.MinSlider + m_Scrollbar.value * (xSlider.MaxSlider - xSlider.MinSlider);
            if (m_CurrentArgumentType == typeof(short))
            {
                return (short)xFloatValue;
            }
            else if (m_CurrentArgumentType == typeof(int))
            {
                return (int)xFloatValue;
            }
            else if (m_CurrentArgumentType == typeof(long))
            {
                return (long)xFloatValue;
            }
            return xFloatValue;
        }

        private object FetchInputFieldArgument()
        {
            // A failed parse returns 0, as in OnInputFieldValueChanged; for any other type, string
            // included, the raw text is returned.
            if (m_CurrentArgumentType == typeof(short))
            {
                short xValue;
                short.TryParse(m_InputField.text, out xValue);
                return xValue;
            }
            else if (m_CurrentArgumentType == typeof(int))
            {
                int xValue;
                int.TryParse(m_InputField.text, out xValue);
                return xValue;
            }
            else if (m_CurrentArgumentType == typeof(long))
            {
                long xValue;
                long.TryParse(m_InputField.text, out xValue);
                return xValue;
            }
            else if (m_CurrentArgumentType == typeof(float))
            {
                float xValue;
                float.TryParse(m_InputField.text, out xValue);
                return xValue;
            }
            return m_InputField.text;
        }

        /// <summary>
        /// Priority: a visible OK button is clicked. Otherwise an input field that is not already
        /// being edited opens a keyboard, and a toggle is flipped; a scrollbar does nothing on
        /// submit.
        /// </summary>
        public void OnSubmit(BaseEventData aEventData)
        {
            if (m_OkButton.isActiveAndEnabled)
            {
                m_OkButton.onClick.Invoke();
                return;
            }
            else if (m_CheatArgumentUi)
            {
                Type xType = m_CheatArgumentUi.GetType();
                if (xType == typeof(InputField) && !m_IsSelected)
                {
                    // Integer and decimal fields go to the number keyboard, all others to the word
                    // keyboard.
                    if (!m_IsSelected && m_InputField.contentType == InputField.ContentType.IntegerNumber || m_InputField.contentType == InputField.ContentType.DecimalNumber)
                    {
                        OpenNumKeyboard();
                        return;
                    }
                    else
                    {
                        OpenStringKeyboard();
                        return;
                    }
                }
                else if (xType == typeof(Toggle))
                {
                    m_Toggle.isOn = !m_Toggle.isOn;
                }
            }
        }

        /// <summary>
        /// Does nothing when no number keyboard is registered; decimal fields allow a point. The
        /// field's text seeds the keyboard. On confirm, the result replaces the text, which fires
        /// the field's listener and so updates the parameter. On cancel, null leaves the text as it
        /// was. m_IsSelected is cleared in both cases.
        /// </summary>
        protected void OpenNumKeyboard()
        {
            if (!CheatControllerInput.s_NumKeyboard)
            {
                return;
            }
            m_IsSelected = true;
            bool xFloatingPoint = (m_InputField.contentType == InputField.ContentType.DecimalNumber);
            CheatControllerInput.s_NumKeyboard.AllowFloatingPoint = xFloatingPoint;
            CheatControllerInput.s_NumKeyboard.RequestInput((string xResult) =>
            {
                if (xResult != null)
                {
                    m_InputField.text = xResult;
                }
                m_IsSelected = false;
            }, (string aToValidate) =>
            {
                // Non-null text goes to NumKeyboardValidation: for an int, "12" passes and "3.5"
                // fails; for a short, "40000" fails as out of range.
                return aToValidate != null ? NumKeyboardValidation(aToValidate) : true;
            }, m_InputField.text);
        }

        protected bool NumKeyboardValidation(string aToValidate)
        {
            if (m_CurrentArgumentType == typeof(short))
            {
                short xTmp;
                return short.TryParse(aToValidate, out xTmp);
            }
            if (m_CurrentArgumentType == typeof(int))
            {
                int xTmp;
                return int.TryParse(aToValidate, out xTmp);
            }
            if (m_CurrentArgumentType == typeof(long))
            {
                long xTmp;
                return long.TryParse(aToValidate, out xTmp);
            }
            if (m_CurrentArgumentType == typeof(float))
            {
                float xTmp;
                return float.TryParse(aToValidate, out xTmp);
            }
            // Non-numeric parameter types never validate.
            return false;
        }
        /// <summary>
        /// Opens the shared word keyboard with no validator, so any non-empty text is accepted;
        /// like the number keyboard, it is skipped when none is registered.
        /// </summary>
        protected void OpenStringKeyboard()
        {
            if (!CheatControllerInput.s_WordKeyboard)
            {
                return;
            }
            m_IsSelected = true;
            CheatControllerInput.s_WordKeyboard.RequestInput((string xResult) =>
            {
                if (xResult != null)
                {
                    m_InputField.text = xResult;
                }
                m_IsSelected = false;
            }, null, m_InputField.text);
        }

        public void OnCancel(BaseEventData aEventData)
        {
        }

        /// <summary>
        /// Returns true only when the move adjusted the slider; for other editors it returns false,
        /// leaving the move unhandled.
        /// </summary>
        public bool OnMove(AxisEventData aEventData)
        {
            if (m_CheatArgumentUi && m_CheatArgumentUi.GetType() == typeof(Scrollbar))
            {
                OnMoveScrollbar(aEventData);
                return true;
            }
            return false;
        }

        private void OnMoveScrollbar(AxisEventData aEventData)
        {
            // Each horizontal move shifts the value by a tenth of the horizontal axis magnitude,
            // so a full deflection of 1 moves 0.1 of the range and 0.5 moves 0.05. Up and Down are
            // ignored, and the scrollbar keeps its value within 0..1.
            switch (aEventData.moveDir)
            {
                case MoveDirection.Right:
                    m_Scrollbar.value += 0.1f * Mathf.Abs(aEventData.moveVector.x);
                    break;

                case MoveDirection.Left:
                    m_Scrollbar.value -= 0.1f * Mathf.Abs(aEventData.moveVector.x);
                    break;

                default:
                    break;
            }
        }

        public bool GetIsSelected()
        {
            return m_IsSelected;
        }

        /// <summary>
        /// Uses the same priority as OnSubmit: the OK button, then the argument editor, then the
        /// whole row's background.
        /// </summary>
        public RectTransform GetComponentToHighlight()
        {
            if (m_OkButton.isActiveAndEnabled)
            {
                return m_OkButton.GetComponent<RectTransform>();
            }
            else if (m_CheatArgumentUi)
            {
                return m_CheatArgumentUi.GetComponent<RectTransform>();
            }
            return m_BackGround.rectTransform;
        }
    }
}
