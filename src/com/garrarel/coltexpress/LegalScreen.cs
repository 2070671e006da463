/*
 * Shows legal texts in tabs: each entry of m_ToggleData pairs a tab button with a highlight image
 * and a scroll view of text pages. Start fills the pages of tabs 1 and 2 from localized strings,
 * then opens the tab index stored by InitInfos, so that index only takes effect if InitInfos runs
 * first. Opening a tab hides every highlight and scroll view and shows only the chosen one. While
 * scrolling, OnScrollValueChanged switches each page's object on or off by comparing its position
 * with the viewport, and OnClickBack returns to the remembered screen or to options.
 */
using System.Collections.Generic;
using DorreZo.UI;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace com.garrarel.coltexpress
{
    public class LegalScreen : UIScreen
    {
        #region Class

        [System.Serializable]
        public struct ToggleStruct
        {
            [HideInInspector]
            public string Identifiant;

            public ButtonIgloo m_Button;
            public Image m_HighlightImage;
            public ScrollRect m_ScrollRect;
            public List<LayoutElementDummy> m_PagesData;
        }

        #endregion

        public List<ToggleStruct> m_ToggleData;
        private EScreen m_PreviousScreen = EScreen.None;

        private int m_ForcedStartingTabIndex;

        public Camera m_cam;

        private int m_CurrentIndex;

        private void Start()
        {
            // Tab 0 keeps its authored text; tabs 1 and 2 each need at least four pages. Literal
            // backslash-n sequences in the localized strings become real line breaks.
            m_ToggleData[1].m_PagesData[0].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_TERM_OF_USE_1").Replace("\\n", "\n");
            m_ToggleData[1].m_PagesData[1].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_TERM_OF_USE_1B").Replace("\\n", "\n");
            m_ToggleData[1].m_PagesData[2].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_TERM_OF_USE_2").Replace("\\n", "\n");
            m_ToggleData[1].m_PagesData[3].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_TERM_OF_USE_2B").Replace("\\n", "\n");

            m_ToggleData[2].m_PagesData[0].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_PRIVACY_POLICY_1").Replace("\\n", "\n");
            m_ToggleData[2].m_PagesData[1].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_PRIVACY_POLICY_1B").Replace("\\n", "\n");
            m_ToggleData[2].m_PagesData[2].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_PRIVACY_POLICY_2").Replace("\\n", "\n");
            m_ToggleData[2].m_PagesData[3].m_Target.text = LocalizationUtil.LocalizeString(ELocalizationSection.Legal, "LEGAL_PRIVACY_POLICY_2B").Replace("\\n", "\n");

            OnClickToggleButton(m_ForcedStartingTabIndex);
        }

        public override void InitInfos(object aInfos)
        {
            m_ForcedStartingTabIndex = 0;

            // Exact type check: anything but a List<int> leaves the tab at 0 and m_PreviousScreen
            // unchanged, and a null aInfos throws on GetType.
            if (aInfos.GetType() == typeof(List<int>))
            {
                var infos = aInfos as List<int>;

                if (infos.Count >= 1) // previous screen
                {
                    // Example: a list {screenId, 2} returns to that screen on back and opens tab
                    // 2; a one-element list opens tab 0.
                    m_PreviousScreen = (EScreen) infos[0];

                    if (infos.Count >= 2) // optional selected tab id
                    {
                        m_ForcedStartingTabIndex = infos[1];
                    }
                }
            }
        }

        public void OnClickBack()
        {
            Game.Instance.HideScreen(EScreen.LegalScreen);

            // None means no caller was recorded, so back goes to the options screen on its mapped
            // layer.
            if (m_PreviousScreen == EScreen.None)
            {
                Game.Instance.ShowScreen(EScreen.OptionScreen, EScreenMap.Value[EScreen.OptionScreen].m_Layer);
            }
            else
            {
                Game.Instance.ShowScreen(m_PreviousScreen);
            }

            // Cleared so a later opening without infos does not return to an earlier caller.
            m_PreviousScreen = EScreen.None;

            m_ForcedStartingTabIndex = 0;
        }

        public void OnClickToggleButton(int aIndex)
        {
            m_CurrentIndex = aIndex;
            
            // Everything is hidden first, so exactly one highlight and one scroll view stay
            // active.
            ResetAll();
            SelectPage(aIndex);
        }

        private void SelectPage(int aIndex)
        {
            m_ToggleData[aIndex].m_HighlightImage.gameObject.SetActive(true);
            m_ToggleData[aIndex].m_ScrollRect.gameObject.SetActive(true);
            StartCoroutine(Game.Instance.WaitForUnloadAsset(null));
        }

        private void ResetAll()
        {
            for (int i = 0; i < m_ToggleData.Count; i++)
            {
                m_ToggleData[i].m_HighlightImage.gameObject.SetActive(false);
                m_ToggleData[i].m_ScrollRect.gameObject.SetActive(false);
            }
        }

        public void OnScrollValueChanged()
        {
            // toggle is a copy of the struct, but its fields are references, so SetActive calls
            // through it reach the real objects.
            var toggle = m_ToggleData[m_CurrentIndex];
            
            var visibleHeight = toggle.m_ScrollRect.viewport.rect.height;
            
            // The pages' shared parent is the scrolled content; its anchored y is used as the
            // scroll offset that page tops are compared against.
            RectTransform rectTransform = toggle.m_PagesData[0].gameObject.transform.parent.gameObject.GetComponent<RectTransform>();
            var scrollbarPosition = rectTransform.anchoredPosition.y;
            
            var i = 0;
            var count = toggle.m_PagesData.Count;
            
            for (; i < count; i++)
            {
                var data = toggle.m_PagesData[i];
                var text = data.m_Target;

                if(text.isActiveAndEnabled)
                {
                    // Uses the text's own rect while it is shown, otherwise the page container's
                    // rect.
                    rectTransform = text.rectTransform;
                }
                else
                {
                    rectTransform = data.GetComponent<RectTransform>();
                }
                
                // Page top as a positive distance down the content: anchored y -300, pivot 0.5,
                // height 200 gives -(-300 + 100) = 200.
                var textTop = -(rectTransform.anchoredPosition.y + (rectTransform.pivot.y * rectTransform.sizeDelta.y));
                float textHeight = rectTransform.sizeDelta.y;
                
                // With offset 500 and viewport 400: a page from 200 to 400 lies above and is set
                // active, one from 450 to 650 touches the top edge and is set inactive, and one
                // starting at 950 ends the loop.
                if (textTop < scrollbarPosition)
                {
                    if (textTop + textHeight < scrollbarPosition)
                    {
                        //text is above viewport
                        data.gameObject.SetActive(true);
                    }
                    else
                    {
                        //text is intersecting with viewport top edge
                        data.gameObject.SetActive(false);
                    }
                }
                else if (scrollbarPosition + visibleHeight >= textTop)
                {
                    data.gameObject.SetActive(false);
                }
                else // text must be below the viewport bottom edge
                {
                    break;
                }
            }

            // Resumes at the page where the loop broke, activating it and every later page; if no
            // break happened, i equals count and nothing runs.
            for (; i < count; i++)
            {
                toggle.m_PagesData[i].gameObject.SetActive(true);
            }
        }
        
    }
}
