/*
 * Rules screen with a row of toggle buttons, each tied to one page of localized text. Picking a
 * toggle hides every page and highlight, then shows only the chosen one. The back button returns
 * to whichever screen was passed through InitInfos, or to the option screen when none was.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;
using System;

using TMPro;

namespace com.garrarel.coltexpress
{
    public class RulesScreen : UIScreen
    {
        /// <summary>
        /// Start fills entries 0 to 4 by fixed index, so the list needs at least five entries in
        /// that order.
        /// </summary>
        public List<ToggleStruct> m_ToggleData;

        private EScreen m_PreviousScreen = EScreen.None;

        private void Start()
        {
            m_ToggleData[0].m_TextMesh.text = LocalizationUtil.LocalizeString(ELocalizationSection.Rules, "RULES_BODY_GAME");
            m_ToggleData[1].m_TextMesh.text = LocalizationUtil.LocalizeString(ELocalizationSection.Rules, "RULES_BODY_ACTIONS");
            m_ToggleData[2].m_TextMesh.text = LocalizationUtil.LocalizeString(ELocalizationSection.Rules, "RULES_BODY_BANDITS");
            m_ToggleData[3].m_TextMesh.text = LocalizationUtil.LocalizeString(ELocalizationSection.Rules, "RULES_BODY_ROUND");
            m_ToggleData[4].m_TextMesh.text = LocalizationUtil.LocalizeString(ELocalizationSection.Rules, "RULES_BODY_KARMARANK");

            // Opens on the first page.
            OnClickToggleButton(0);
        }

        public override void InitInfos(object aInfos)
        {
            // Info that is not an EScreen is ignored, and the previous screen stays as it was.
            if (aInfos.GetType() == typeof(EScreen))
                m_PreviousScreen = (EScreen)aInfos;
        }
        #region Buttons Presses

        public void OnClickBack()
        {
            MonoSingleton<Game>.Instance.HideScreen(EScreen.RulesScreen);

            if (m_PreviousScreen == EScreen.None)
                MonoSingleton<Game>.Instance.ShowScreen(EScreen.OptionScreen, EScreenMap.Value[EScreen.OptionScreen].m_Layer);
            else
                MonoSingleton<Game>.Instance.ShowScreen(m_PreviousScreen);

            // Cleared so a later opening without an EScreen falls back to the option screen.
            m_PreviousScreen = EScreen.None;
        }

        public void OnClickToggleButton(int aIndex)
        {
            // Hiding every page first leaves exactly one page and one highlight visible after
            // SelectPage.
            ResetAll();
            SelectPage(aIndex);
            StartCoroutine(MonoSingleton<Game>.Instance.WaitForUnloadAsset(null));
        }

        #endregion Buttons Presses

        #region Private Method

        private void SelectPage(int aIndex)
        {
            m_ToggleData[aIndex].m_HighlightImage.gameObject.SetActive(true);
            m_ToggleData[aIndex].m_PageText.SetActive(true);
        }

        private void ResetAll()
        {
            for (int i = 0; i < m_ToggleData.Count; i++)
            {
                m_ToggleData[i].m_HighlightImage.gameObject.SetActive(false);
                m_ToggleData[i].m_PageText.SetActive(false);
            }
        }

        #endregion Private Method

        #region

        /// <summary>
        /// Each entry pairs a toggle button with its highlight image and page object; m_TextMesh
        /// receives the localized body text in Start.
        /// </summary>
        [Serializable]
        public struct ToggleStruct
        {
            public string           Identifiant;
            public ButtonIgloo      m_Button;
            public Image            m_HighlightImage;
            public GameObject       m_PageText;
            public TextMeshProUGUI  m_TextMesh;
        };

        #endregion
    }
}
