/*
 * Init scans the assembly once for [Cheat] methods, keeping validations apart from cheats, and
 * builds a hidden panel whose first slot is the search field. Update watches the modifier keys to
 * toggle the panel and to fire shortcut cheats. ShowCheats rebuilds the rows from a pool that only
 * grows, placing row n in slot n + 1 below the search field. Running a cheat, from a shortcut or
 * from a row's OK button, invokes the static method with the values stored in its MethodCheat.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
    /// <summary>
    /// The cheat panel, built from code: a search field, then a CheatLineDisplayUGui row a cheat and
    /// a row an argument of it. It lists the static [Cheat] methods of the game whose title holds the
    /// searched text and whose validation, if any, allows them now. m_FirstKey, m_SecondKey and
    /// m_PanelKey held together open and close it.
    /// </summary>
    [FrimaManager]
    public class CheatManagerUGui : AbstractCheatManager
    {
        private const float LINE_HEIGHT = 60;
        private const float SEARCH_LABEL_SIZE = 30;

        public KeyCode m_PanelKey = KeyCode.C;
        public float m_ZoomFactor = 1;

        private readonly List<MethodCheat> m_Cheats = new List<MethodCheat>();
        /// <summary>
        /// Keyed by title; a second validation with the same title replaces the first.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> m_Validations = new Dictionary<string, MethodInfo>();
        private readonly List<CheatLineDisplayUGui> m_Lines = new List<CheatLineDisplayUGui>();
        private GameObject m_Panel;
        private RectTransform m_Content;
        private InputField m_Search;

        protected override void Init()
        {
            // Only the assembly that holds the concrete manager type is searched.
            foreach (Type xType in GetType().Assembly.GetTypes())
            {
                foreach (MethodInfo xMethod in xType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    CheatAttribute xCheat = xMethod.GetCustomAttribute<CheatAttribute>();
                    // Validations are kept apart and never listed or run as cheats.
                    if (xCheat != null && xCheat.IsValidation)
                    {
                        m_Validations[xCheat.Title] = xMethod;
                    }
                    else if (xCheat != null)
                    {
                        m_Cheats.Add(new MethodCheat(xMethod, xCheat));
                    }
                }
            }

            m_Panel = UGuiFactory.CreateBaseCanvas("CheatPanel", short.MaxValue);
            DontDestroyOnLoad(m_Panel);
            // The content holder is taken as the canvas's first child, where the rows and the
            // search field go.
            m_Content = (RectTransform)m_Panel.transform.GetChild(0);
            m_Search = UGuiFactory.CreateInputField("Search", (int)(SEARCH_LABEL_SIZE * m_ZoomFactor), null, null, m_Content);
            PlaceLine(m_Search.GetComponent<RectTransform>(), 0);
            // Every edit of the search text rebuilds the list.
            m_Search.onValueChanged.AddListener((string aText) => ShowCheats());
            m_Panel.SetActive(false);
        }

        private void Update()
        {
            // Nothing happens unless both modifier keys are held, neither the panel toggle nor any
            // shortcut.
            if (!Input.GetKey(m_FirstKey) || !Input.GetKey(m_SecondKey))
            {
                return;
            }
            if (Input.GetKeyDown(m_PanelKey))
            {
                m_Panel.SetActive(!m_Panel.activeSelf);
                ShowCheats();
            }
            // Shortcuts are checked whether the panel is open or not, and run with the argument
            // values last stored for the cheat.
            foreach (MethodCheat xCheat in m_Cheats)
            {
                CheatKeyCodeAttribute xShortcut = xCheat.m_Cheat as CheatKeyCodeAttribute;
                if (xShortcut != null && Input.GetKeyDown(xShortcut.Key) && IsValid(xCheat))
                {
                    Run(xCheat);
                }
            }
        }

        /// <summary>
        /// Rows are reused: all are hidden, then handed out in order to the cheats shown and their
        /// arguments.
        /// </summary>
        private void ShowCheats()
        {
            foreach (CheatLineDisplayUGui xLine in m_Lines)
            {
                xLine.HideCheatLineDisplay();
            }
            int xLineCount = 0;
            foreach (MethodCheat xCheat in m_Cheats)
            {
                // An empty search matches every title, as IndexOf of an empty string gives 0; a
                // cheat whose validation returns false is left out.
                if (xCheat.m_Cheat.Title.IndexOf(m_Search.text, StringComparison.OrdinalIgnoreCase) < 0 || !IsValid(xCheat))
                {
                    continue;
                }
                CheatLineDisplayUGui xLine = GetLine(xLineCount++);
                // Shortcut cheats get a single row and no argument rows.
                if (xCheat.m_Cheat is CheatKeyCodeAttribute)
                {
                    xLine.CreateShortcutCheatLineDisplay(xCheat);
                    continue;
                }
                xLine.CreateButtonCheatLineDisplay(xCheat);
                xLine.m_OkButton.onClick.AddListener(() => OnOkClick(xLine, xCheat));
                ParameterInfo[] xParameters = xCheat.m_Method.GetParameters();
                for (int i = 0; i < xParameters.Length; i++)
                {
                    // Argument rows come right after their cheat, one a parameter, in parameter
                    // order.
                    CheatLineDisplayUGui xArgumentLine = GetLine(xLineCount++);
                    xArgumentLine.m_Parent.SetActive(true);
                    xArgumentLine.CreateArgumentsDisplay(xCheat, xParameters[i].ParameterType, xParameters[i].Name, i);
                    xLine.m_LinkedCheatLineDisplay.Add(xArgumentLine);
                }
            }
        }

        private CheatLineDisplayUGui GetLine(int aIndex)
        {
            // Indexes are asked for in order from 0, so the pool grows by at most one row a call.
            if (aIndex == m_Lines.Count)
            {
                m_Lines.Add(new CheatLineDisplayUGui(m_Content, m_ZoomFactor, null, null));
                PlaceLine(m_Lines[aIndex].m_BackGround.rectTransform, aIndex + 1);
            }
            return m_Lines[aIndex];
        }

        private void PlaceLine(RectTransform aRect, int aIndex)
        {
            aRect.anchorMin = new Vector2(0, 1);
            aRect.anchorMax = new Vector2(1, 1);
            aRect.sizeDelta = new Vector2(0, LINE_HEIGHT * m_ZoomFactor);
            // Rows stack downward from the top edge: with a zoom of 1, slot 2 sits at y = -(2 +
            // 0.5) * 60 = -150.
            aRect.anchoredPosition = new Vector2(0, -(aIndex + 0.5f) * LINE_HEIGHT * m_ZoomFactor);
        }

        /// <summary>
        /// A validation is the [Cheat] of the same title with IsValidation set.
        /// </summary>
        private bool IsValid(MethodCheat aCheat)
        {
            MethodInfo xValidation;
            // A cheat with no validation is always valid; a validation is invoked without
            // arguments and its result cast to bool.
            return !m_Validations.TryGetValue(aCheat.m_Cheat.Title, out xValidation) || (bool)xValidation.Invoke(null, null);
        }

        private void OnOkClick(CheatLineDisplayUGui aLine, MethodCheat aCheat)
        {
            // Argument row i fills parameter slot i before the method runs.
            for (int i = 0; i < aLine.m_LinkedCheatLineDisplay.Count; i++)
            {
                aCheat.m_ParameterValue[i] = aLine.m_LinkedCheatLineDisplay[i].FetchArgument(aCheat);
            }
            Run(aCheat);
        }

        private void Run(MethodCheat aCheat)
        {
            UnityEngine.Debug.Log("Cheat: " + aCheat.m_Cheat.Category + "/" + aCheat.m_Cheat.Title);
            aCheat.m_Method.Invoke(null, aCheat.m_ParameterValue);
        }
    }
}
