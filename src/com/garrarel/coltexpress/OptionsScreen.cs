/*
 * An options screen that opens the rules, settings, legal, support and tutorial screens, opens
 * configured external links, and shows a login or logout entry that follows the player's online
 * state. Awake builds the panels and subscribes to screen loading, to the network checker's ping
 * loop and to the dispatch core; OnDestroy detaches the ping listener and the dispatch
 * registration. m_IsOnline is the shared state: InitPanel reads it from the online manager,
 * OnReport and OnLogoutConfirm set it, Update polls it while online, and UpdateLoginBtn turns it
 * into the visible panels. While this screen is open, the camera of the menu screen beneath it is
 * turned off. OnClickBack turns that camera back on, or returns to the main menu, before hiding
 * this screen.
 */
using UnityEngine;
using BelmeZa;
using System;
using TMPro;
using com.zenmerix;
using UnityEngine.EventSystems;
using com.garrarel.coltexpress.templates.Story;
using BelmeZa.Extension.Unity;
using System.Linq;

namespace com.garrarel.coltexpress
{     
    public class OptionsScreen : UIScreen, ICDReportListener
    {
        [Header("Activable Panel")]
        public GameObject m_LeftButtonsEnable;
        public GameObject m_LeftButtonsDisable;

        [Header("Login")]
        public GameObject LoginPanelEnable;
        public GameObject LogoutPanelEnable;
        public GameObject LoginPanelDisable;
        public GameObject LogoutPanelDisable;

        [Header("Button")]
        public GameObject m_SupportButton;
        
        [Header("Version")]
        public TextMeshProUGUI m_TextMeshVersion;

        // ----------------------------------------------
        //     MEMBERS
        // ----------------------------------------------
        private float m_DelayCheckOnline = 0.5f;
        /// <summary>
        /// Cached online state; the half-second polling countdown above runs only while this is
        /// true.
        /// </summary>
        private Boolean m_IsOnline;
        /// <summary>
        /// Set once a login or logout starts from this screen; OnClickBack then returns to the main
        /// menu from the custom game or story screen instead of restoring that screen's camera.
        /// </summary>
        private bool m_LoggedInOrOut;
        private void Awake()
        {
            m_LoggedInOrOut = false;

            // Subscribed before anything else so this screen receives its own load event; the
            // handler then unsubscribes itself.
            ScreenManager.OnScreenLoaded += ScreenManager_OnScreenLoaded;
            InitPanel();

            // With no network at all, both the login and logout panels stay hidden.
            if (NetworkChecker.Instance.IsConnected)
            {
                UpdateLoginBtn();
            }
            else
            {
                this.LoginPanelEnable.SetActive(false);
                this.LoginPanelDisable.SetActive(false);
                this.LogoutPanelEnable.SetActive(false);
                this.LogoutPanelDisable.SetActive(false);
            }

			// Ping results keep the panels in step with network availability; the listener is
			// detached in OnDestroy.
			NetworkChecker.Instance.AttachPingLoopListener(OnNetworkCheckLoop);
            RegisterEvents();
        }

        void Start()
        {
            StartCoroutine(Game.Instance.WaitForUnloadAsset());
        }

        /// <summary>
        /// While online, polls the online manager every half second. The countdown drops by each
        /// frame's delta time and, once below zero, resets to 0.5 and checks; at 60 frames a second
        /// that is a check about every 30 frames. A lost connection sets the state to offline,
        /// which stops polling until OnReport or InitPanel marks the player online again.
        /// </summary>
        void Update()
        {
            if (m_IsOnline)
            {
                if (m_DelayCheckOnline < 0)
                {
                    m_DelayCheckOnline = 0.5f;

                    if (DoWOnlineManager.Instance.PlayerIsConnected == false)
                    {
                        m_IsOnline = false;
                        InitPanel();
                        UpdateLoginBtn();
                    }
                   
                }

                m_DelayCheckOnline -= Time.deltaTime;
            }
        }

        void OnDestroy()
        {
            // Detaches only while the checker instance still exists.
            if (NetworkChecker.IsInstantiated)
            {
                NetworkChecker.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
            }

			UnregisterEvents();
        }

        // ----------------------------------------------
        //     CALLBACKS
        // ----------------------------------------------
        private void ScreenManager_OnScreenLoaded(RData arg1, UIScreen arg2)
        {
            // Acts only on this screen's own load, then unsubscribes so it runs once. It turns off
            // the camera of the first screen found, checking main menu, classic mode, custom game
            // and story in that order. OnClickBack checks in a different order when turning a
            // camera back on.
            if (arg2 == (UIScreen)this)
            {
                ScreenManager.OnScreenLoaded -= ScreenManager_OnScreenLoaded;

                if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen))
                {
                    (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen) as MainMenuScreen).SetCamera(false);
                }
                else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen))
                {
                    (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen) as ClassicModeScreenController).SetCamera(false);
                }
                else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen))
                {
                    (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen) as CustomGameScreen).SetCamera(false);
                }
                else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen))
                {
                    (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen) as StoryScreen).SetCamera(false);
                }
            }
        }

        /// <summary>
        /// Refreshes the version text and re-reads the online state but leaves the login panels
        /// alone, so callers that need the panels updated call UpdateLoginBtn afterwards. The left
        /// buttons are enabled only when one of the four menu screens is loaded.
        /// </summary>
        private void InitPanel()
        {
            this.m_TextMeshVersion.text = MonoSingleton<ApplicationManager>.Instance.Configuration.GetBuildVersion();

            m_IsOnline = DoWOnlineManager.Instance.PlayerIsConnected;

            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.MainMenuScreen].m_Screen) ||
                ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.StoryScreen].m_Screen) ||
                ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.ClassicModeScreen].m_Screen) ||
                ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.CustomGameScreen].m_Screen))
            {
                m_LeftButtonsEnable.SetActive(true);
                m_LeftButtonsDisable.SetActive(false);
            }
            else
            {
                m_LeftButtonsEnable.SetActive(false);
                m_LeftButtonsDisable.SetActive(true);
            }
        }

        /// <summary>
        /// The login pair shows when offline and the logout pair when online; both pairs are never
        /// visible together.
        /// </summary>
        private void UpdateLoginBtn()
        {
            LoginPanelEnable.SetActive(!m_IsOnline);
            LoginPanelDisable.SetActive(!m_IsOnline);

            LogoutPanelEnable.SetActive(m_IsOnline);
            LogoutPanelDisable.SetActive(m_IsOnline);
        }

        /// <summary>
        /// Closes any open tooltip first, then shows a tooltip anchored at the tutorial button's
        /// local position, with a delay if requested.
        /// </summary>
        private void ShowToolTipForTutorial(bool aUseDelay)
        {
            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.TooltipPopup].m_Screen))
            {
                ScreenManager.Instance.gameObject.GetComponent<TooltipManager>().HideTooltip(true);
            }

            TooltipPopupinfos infos = new TooltipPopupinfos();
            infos.ShowErrorPanel = true;
            infos.UseDelay = aUseDelay;
            infos.TitleKeyLocalization = "+Title Tooltip+";
            infos.DescriptionKeyLocalization = "+Desc Tooltip+";
            infos.LocalPosition = transform.FindChildByNameExt("PNL_BTNTutorial").FindChildByNameExt("PNL_Button").GetComponent<RectTransform>().localPosition;
            
            ScreenManager.Instance.gameObject.GetComponent<TooltipManager>().ShowTooltip(infos);
        }
        
        /// <summary>
        /// Works like the tutorial tooltip but is anchored at the login button panel.
        /// </summary>
        private void ShowToolTipForLogInOut(bool aUseDelay)
        {
            if (ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.TooltipPopup].m_Screen))
            {
                ScreenManager.Instance.gameObject.GetComponent<TooltipManager>().HideTooltip(true);
            }

            TooltipPopupinfos infos = new TooltipPopupinfos();
            infos.ShowErrorPanel = true;
            infos.UseDelay = aUseDelay;
            infos.TitleKeyLocalization = "+Title Tooltip+";
            infos.DescriptionKeyLocalization = "+Desc Tooltip+";
            infos.LocalPosition = transform.FindChildByNameExt("PNL_BTNLogIn").GetComponent<RectTransform>().localPosition;
            
            ScreenManager.Instance.gameObject.GetComponent<TooltipManager>().ShowTooltip(infos);
        }

        // ----------------------------------------------
        //     METHODES
        // ----------------------------------------------
        public void OnClickRules()
        {
            // Hides this screen before showing the target on its own layer; settings and legal
            // follow the same pattern.
            Game.Instance.HideScreen(EScreen.OptionScreen);
            Game.Instance.ShowScreen(EScreen.RulesScreen, EScreenMap.Value[EScreen.RulesScreen].m_Layer);
        }

        public void OnClickSettings()
        {
            Game.Instance.HideScreen(EScreen.OptionScreen);
            Game.Instance.ShowScreen(EScreen.SettingScreen, EScreenMap.Value[EScreen.SettingScreen].m_Layer);
        }

        public void OnClickLegal()
        {
            Game.Instance.HideScreen(EScreen.OptionScreen);
            Game.Instance.ShowScreen(EScreen.LegalScreen, EScreenMap.Value[EScreen.LegalScreen].m_Layer);
        }

        public void OnClickSupport()
        {
            // Sets the support language to the current localization language before opening the
            // FAQ.
            string _LanguageCode = LocalizationUtil.s_CurrentLanguage.ToFullCode();
            Helpshift.HelpshiftSdk.getInstance().setSDKLanguage(_LanguageCode);

            Helpshift.HelpshiftSdk.getInstance().showFAQs();
        }
        
        public void OnClickTutorial()
        {
            // Sets up an offline story game that starts at chapter 0 with the tutorial story
            // template; First throws if no such template exists. CreateGame receives this screen's
            // id.
            Game.Instance.Setup.CurrentChapterIndex = 0;
            Game.Instance.Setup.GameMode = EGameMode.Story;
            Game.Instance.Setup.StoryTemplate = TemplateManager.Instance.GetTemplateListByType<TStory>().First(s => s.storyType == (int)EStoryType.Tutorial);
            Game.Instance.Setup.IsOnline = false;
            Debug.Log("OptionsScreen::OnClickTutorial() -------> L218");

            Game.Instance.CreateGame(EScreen.OptionScreen);
        }

        // This method is triggered when we click on the button to login into the game
        public void OnClickLogInOut()
        {
            // Set before branching, so even a cancelled logout popup makes OnClickBack return to
            // the main menu.
            m_LoggedInOrOut = true;
            Debug.Log("OptionsScreen::OnClickLogInOut");

            if (m_IsOnline)
            {
                // When online, asks for confirmation with OnLogoutConfirm as the OK callback; the
                // logout itself happens only there.
                GenericPopupScreenInfos infos = new GenericPopupScreenInfos();
                infos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.Options, "LABEL_OPTIONS_LOGOUT");
                infos.Desc = LocalizationUtil.LocalizeString(ELocalizationSection.Options, "LABEL_OPTIONS_LOGOUT_POPUP");
                infos.CancelText = LocalizationUtil.LocalizeString(ELocalizationSection.Options, "LABEL_OPTIONS_LOGOUT_CANCEL_BTN");
                infos.OkText = LocalizationUtil.LocalizeString(ELocalizationSection.Options, "LABEL_OPTIONS_LOGOUT_CONFIRM_BTN");

                infos.OKCallback = () => OnLogoutConfirm();
                Game.Instance.ShowScreen(EScreen.GenericPopupScreen, (object)infos, EScreenMap.Value[EScreen.GenericPopupScreen].m_Layer);
            }
            else // We are not connected, display login popup
            {
                Game.Instance.ShowScreen(EScreen.LoginPopup, EScreenMap.Value[EScreen.LoginPopup].m_Layer);
            }
        }

        public void OnClickBack()
        {
            // Restores the screen beneath. The custom game and story screens return to the main
            // menu if a login or logout started here, and otherwise get their camera back. The
            // main menu and classic mode screens always get their camera back. Only the first
            // screen found, in the order checked, is handled, and this screen is hidden last in
            // every case.
            if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen)) 
            {
                if (m_LoggedInOrOut)
                {
                    Game.Instance.HideScreen(EScreen.CustomGameScreen);
                    Game.Instance.ShowScreen(EScreen.MainMenuScreen);
                }
                else
                {
                    (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen) as CustomGameScreen).SetCamera(true);

                }
            }
            else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen)) 
            {
                if(m_LoggedInOrOut)
                {
                    Game.Instance.HideScreen(EScreen.StoryScreen);
                    Game.Instance.ShowScreen(EScreen.MainMenuScreen);
                }
                else
                {
                    (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen) as StoryScreen).SetCamera(true);
                }
            }
            else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen)) 
            {
                (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen) as MainMenuScreen).SetCamera(true);
            }
            else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen))
            {
                (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen) as ClassicModeScreenController).SetCamera(true);
            }
            
            Game.Instance.HideScreen(EScreen.OptionScreen);
        }

        public void OnClickTutorialDisable()
        {
            // Clicking a disabled button shows its explanatory tooltip with a delay.
            ShowToolTipForTutorial(true);
        }

        public void OnClickLogInOutDisable()
        {
            ShowToolTipForLogInOut(true);
        }

        public void OnClickYoutube()
        {
            // Each link button opens a URL taken from the application configuration; the last one
            // gets its URL through a method on its configuration entry.
            Application.OpenURL(MonoSingleton<ApplicationManager>.Instance.Configuration.URLConfig.m_URLYoutube);
        }

        public void OnClickFacebook()
        {
            Application.OpenURL(MonoSingleton<ApplicationManager>.Instance.Configuration.URLConfig.m_URLFacebook);
        }

        public void OnClickInstagram()
        {
            Application.OpenURL(MonoSingleton<ApplicationManager>.Instance.Configuration.URLConfig.m_URLInstagram);
        }

        public void OnClickTwitter()
        {
            Application.OpenURL(MonoSingleton<ApplicationManager>.Instance.Configuration.URLConfig.m_URLTwitter.GetURLTwitter());
        }
        
        public void OnPointerEnterTutorial(BaseEventData eventData)
        {
        }

        public void OnPointerExitTutorial(BaseEventData eventData)
        {
        }

        public void OnPointerEnterLogInOut(BaseEventData eventData)
        {
        }

        public void OnPointerExitLogInOut(BaseEventData eventData)
        {
        }

        // ----------------------------------------------
        //     PRIVATE METHODES
        // ----------------------------------------------
        private void OnLogoutConfirm()
        {
            Debug.Log("OptionsScreen::OnLogoutConfirm");

            // Clears the saved password, runs the game's manual logout, and disconnects from the
            // online server and the account. It then updates the panels locally without waiting
            // for a dispatch.
            Savegame.Instance.SetGameData<String>("password", string.Empty, SaveData.ESaveType.Local);
            Game.Instance.ManualLougOut();
            DoWOnlineManager.Instance.Menu.Disconnect();
            DoWAccountManager.Instance.Disconnect();

            m_IsOnline = false;

            UpdateLoginBtn();
        }

        private void DisconnectedFromServerEvent()
        {
            Debug.Log("OptionsScreen::DisconnectedFromServerEvent");

            InitPanel();
            UpdateLoginBtn();
        }

        private void ConnectedToServerEvent()
        {
            Debug.Log("OptionsScreen::ConnectedToServerEvent");

            InitPanel();      
            UpdateLoginBtn();
        }

        private void OnNetworkCheckLoop(bool aNetworkAvailable)
        {
            // When the network is down, all four login panels are hidden, and InitPanel alone
            // keeps them hidden because it never calls UpdateLoginBtn. When it is available, the
            // online state is re-read and the matching pair is shown.
            if (!aNetworkAvailable)
            {
                this.LoginPanelEnable.SetActive(false);
                this.LoginPanelDisable.SetActive(false);
                this.LogoutPanelEnable.SetActive(false);
                this.LogoutPanelDisable.SetActive(false);

                Debug.Log("OptionsScreen::DisconnectedFromServerEvent");

                InitPanel();
            }
            else
            {
                Debug.Log("OptionsScreen::ConnectedToServerEvent");

                InitPanel();
                UpdateLoginBtn();
            }
        }

		private void RegisterEvents()
		{
			// Registering routes dispatches to OnReport; this is undone in OnDestroy through
			// UnregisterEvents.
			CDCore.Instance.Register(this);
        }

		private void UnregisterEvents()
		{
			if (CDCore.IsInstantiated)
			{
				CDCore.Instance.Unregister(this);
			}
        }

		public void OnReport(CDDispatch aDispatch)
		{
			// Maps connection dispatches to the online flag: a failure, disconnect or logout
			// dispatch shows the login entry, and authentication success shows the logout entry.
			// Other dispatches are ignored.
			switch (aDispatch.m_DispatchID)
			{
				case CDDispatchId.SERVER_CONNECTION_FAILED:
                case CDDispatchId.SERVER_CONNECTION_DISCONNECTED:
                case CDDispatchId.SERVER_AUTHENTIFICATED_FAILED:
                case CDDispatchId.USER_LOGGED_OUT:
                {
                    m_IsOnline = false;
                    UpdateLoginBtn();
                }
				break;
	
				case CDDispatchId.SERVER_AUTHENTIFICATED_SUCESS:
				{
                    m_IsOnline = true;
                    UpdateLoginBtn();
                }
				break;
			}
		}
    }
}
