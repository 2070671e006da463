/*
 * Drives the profile screen, which switches by tab among the stats, achievements and unlockables
 * panels. Awake builds the achievement and unlockable scroll rows, opens the achievements panel
 * and listens for ScreenManager.OnScreenLoaded. When this screen's own load arrives, the handler
 * turns off the camera of the menu screen beneath it and stops listening. Start fills
 * PlayerDetails from the connected online player or from an offline profile. OnBackClick turns
 * that same camera back on and then hides this screen.
 */
using System;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class ProfileScreen : UIScreen
	{
		/// <summary>
		/// Each value's integer doubles as an index into m_Panels.
		/// </summary>
		private enum EPanel
		{
			Stats,
			Achievements,
			Unlockables
		}

		[Serializable]
		public struct PanelProfile
		{
			public string PanelName;

			public GameObject Panel;

			public ImageIgloo Tab;
		}

		/// <summary>
		/// The array must list the Stats, Achievements and Unlockables panels in that order,
		/// matching EPanel.
		/// </summary>
		public PanelProfile[] m_Panels;

		public string m_TitleImageSelected;

		public string m_TitleImageDeselected;

		public PlayerDetails PlayerDetails;

		public SnapingScrollList m_AchievementScrollList;

		public SnapingScrollList m_UnlockableScrollList;

		/// <summary>
		/// One unlockable row is built per entry, in list order.
		/// </summary>
		public System.Collections.Generic.List<UnlockableScrollListElementData> m_UnlockableData;

		[Header("Debug")]
		public bool m_ActiveDebug;

		/// <summary>
		/// ShowEditorDebug hides all four debug buttons during Awake.
		/// </summary>
		public GameObject m_BtnGet;

		public GameObject m_BtnGetPublic;

		public GameObject m_BtnPost;

		public GameObject m_BtnDelete;

		private void Awake()
		{
			ShowEditorDebug();
			// Eighteen rows are built, and row i shows achievement (EAchievement)i, so the enum
			// values 0 to 17 must all be valid achievements.
			System.Collections.Generic.List<GameObject> list = m_AchievementScrollList.AddElements(18);
			for (int i = 0; i < list.Count; i++)
			{
				list[i].GetComponent<ProfileAchievementElement>().SetElement(MonoSingleton<AchievementManager>.Instance.GetAchievementData((EAchievement)i));
			}
			list = m_UnlockableScrollList.AddElements(m_UnlockableData.Count);
			for (int j = 0; j < list.Count; j++)
			{
				list[j].GetComponent<UnlockableScrollListElement>().SetElement(m_UnlockableData[j]);
			}
			// The achievements panel is the one shown when the screen opens.
			ShowAchievements();
			ScreenManager.OnScreenLoaded += ScreenManager_OnScreenLoaded;
		}

		private void Start()
		{
			// An online player is shown when connected; otherwise the offline profile is shown.
			if (MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected)
			{
				PlayerDetails.SetPlayer(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer);
			}
			else
			{
				PlayerDetails.SetOfflinePlayer();
			}
		}

		private void ScreenManager_OnScreenLoaded(RData arg1, UIScreen arg2)
		{
			// The event fires for every screen load, so only this screen's load is handled, and
			// unsubscribing makes the handler run just once.
			if (arg2 == this)
			{
				ScreenManager.OnScreenLoaded -= ScreenManager_OnScreenLoaded;
				// The screens are checked in the order main menu, classic mode, custom game,
				// story. Only the first one found loaded has its camera turned off.
				if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen))
				{
					MainMenuScreen mainMenuScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen) as MainMenuScreen;
					mainMenuScreen.SetCamera(false);
				}
				else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen))
				{
					ClassicModeScreenController classicModeScreenController = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen) as ClassicModeScreenController;
					classicModeScreenController.SetCamera(false);
				}
				else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen))
				{
					CustomGameScreen customGameScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen) as CustomGameScreen;
					customGameScreen.SetCamera(false);
				}
				else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen))
				{
					StoryScreen storyScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen) as StoryScreen;
					storyScreen.SetCamera(false);
				}
			}
		}

		private void ShowStats()
		{
			ActivatePanel(EPanel.Stats);
		}

		private void ShowAchievements()
		{
			ActivatePanel(EPanel.Achievements);
		}

		private void ShowUnlockables()
		{
			ActivatePanel(EPanel.Unlockables);
		}

		public void OnClickStatOnline()
		{
			// Stats are not opened directly: ShowStats is handed to the login popup as its
			// callback.
			MonoSingleton<Game>.Instance.ShowLoginPopup(ShowStats);
		}

		public void OnClickAchievements()
		{
			ShowAchievements();
		}

		public void OnClickUnlockables()
		{
			ShowUnlockables();
		}

		public void OnBackClick()
		{
			// This uses the same check order as the load handler, so the camera turned off there
			// is the one turned back on here.
			if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen))
			{
				MainMenuScreen mainMenuScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen) as MainMenuScreen;
				mainMenuScreen.SetCamera(true);
			}
			else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen))
			{
				ClassicModeScreenController classicModeScreenController = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen) as ClassicModeScreenController;
				classicModeScreenController.SetCamera(true);
			}
			else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen))
			{
				CustomGameScreen customGameScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen) as CustomGameScreen;
				customGameScreen.SetCamera(true);
			}
			else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen))
			{
				StoryScreen storyScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen) as StoryScreen;
				storyScreen.SetCamera(true);
			}
			MonoSingleton<Game>.Instance.HideScreen(EScreen.ProfileScreen);
		}

		public void OnDebug_Get()
		{
		}

		public void OnDebug_GetPublic()
		{
		}

		private void ActivatePanel(EPanel aPanel)
		{
			Debug.Log("ProfileScreen::ActivatePanel > " + aPanel);
			// Every panel stays active. The selected one gets alpha 1 and takes input, while the
			// others get alpha 0 and ignore raycasts and interaction. For example, choosing
			// Unlockables shows index 2 and hides indexes 0 and 1.
			Array values = Enum.GetValues(typeof(EPanel));
			foreach (EPanel item in values)
			{
				int i = (int)item;
				string text = m_TitleImageDeselected;
				bool isSelected = false;
				if (aPanel == item)
				{
					text = m_TitleImageSelected;
					isSelected = true;
				}
				CanvasGroup component = m_Panels[i].Panel.GetComponent<CanvasGroup>();
				component.alpha = (isSelected ? 1 : 0);
				component.blocksRaycasts = isSelected;
				component.interactable = isSelected;
				// Only the selected panel's tab image is enabled.
				m_Panels[i].Tab.enabled = isSelected;
			}
		}

		private void ShowEditorDebug()
		{
			// The debug buttons are hidden whatever m_ActiveDebug holds.
			m_BtnGet.SetActive(false);
			m_BtnGetPublic.SetActive(false);
			m_BtnPost.SetActive(false);
			m_BtnDelete.SetActive(false);
		}
	}
}
