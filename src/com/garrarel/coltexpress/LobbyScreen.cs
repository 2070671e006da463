/*
 * Lobby overlay with chat, favorites and ignore panels that switch the title tab sprites and the
 * ChatUI content. On awake it shows chat and subscribes to screen-load events; when its own load
 * is reported it unsubscribes and turns off the camera of the first open screen among main menu,
 * classic, custom and story. Going back turns that same screen's camera on, checked in the same
 * order, before hiding the lobby.
 */
using System;
using DorreZo.UI;
using BelmeZa;
using Fabric;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	public class LobbyScreen : UIScreen
	{
		public GameObject[] m_Panel;
		public ImageIgloo[] m_TitleImagePanel;
		public string m_TitleImageSelected;
		public string m_TitleImageDeselected;

		public ChatUI m_Content;

		/// <summary>
		/// Last panel set through ActivatePanel; starts as Chat because Awake calls ShowChat.
		/// </summary>
		public ELobbyPanel m_CurrentPanel;
		float m_DelayUpdateStatus;

		private void Awake()
		{
			// Removed either on the first matching load or in OnDestroy; removing a handler that
			// is no longer attached does nothing for C# events.
			ScreenManager.OnScreenLoaded += ScreenManager_OnScreenLoaded;
			ShowChat();
		}

		public void OnDestroy()
		{
			ScreenManager.OnScreenLoaded -= ScreenManager_OnScreenLoaded;
		}

		private void ScreenManager_OnScreenLoaded(RData arg1, UIScreen arg2)
		{
			// The event fires for every screen load, so only the load of this lobby instance is
			// handled.
			if (arg2 == this)
			{
				ScreenManager.OnScreenLoaded -= ScreenManager_OnScreenLoaded;

				// Play
				if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen))
				{
					var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen);
					(playScreen as MainMenuScreen).SetCamera(false);
				}
				// Classic
				else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen))
				{
					var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen);
					(playScreen as ClassicModeScreenController).SetCamera(false);
				}
				// Custom
				else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen))
				{
					var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen);
					(playScreen as CustomGameScreen).SetCamera(false);
				}
				// Story
				else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen))
				{
					var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen);
					(playScreen as StoryScreen).SetCamera(false);
				}
			}
		}

		public void ShowChat()
		{
			ActivatePanel(ELobbyPanel.Chat);
			m_Content.SetChatPanel();
		}

		public void ShowFavorites()
		{
			ActivatePanel(ELobbyPanel.Favorites);
			m_Content.SetFavoritePanel();
		}

		public void ShowIgnore()
		{
			ActivatePanel(ELobbyPanel.Ignore);
			m_Content.SetIgnorePanel();
		}

		private void ActivatePanel(ELobbyPanel aPanel)
		{
			m_CurrentPanel = aPanel;
			// Every tab image is shown and given the deselected sprite, then only the chosen one
			// gets the selected sprite; m_TitleImagePanel is indexed by each enum value's int, so
			// it needs an entry for every ELobbyPanel value.
			foreach (ELobbyPanel button in Enum.GetValues(typeof (ELobbyPanel)))
			{
				int id = (int) button;
				ImageIgloo panelToDisplay = m_TitleImagePanel[id];
				panelToDisplay.gameObject.SetActive(true);
				panelToDisplay.ChangeSprite(m_TitleImageDeselected);
			}

			int index = (int)aPanel;
			ImageIgloo imageToDisplay = m_TitleImagePanel[index];
			imageToDisplay.ChangeSprite(m_TitleImageSelected);
		}

		public void OnBackToMenuClick()
		{
			Debug.Log("Screen_Lobby.OnBackToMenuClick()");
			
			// Play
			if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen))
			{
				var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MainMenuScreen).m_Screen);
				(playScreen as MainMenuScreen).SetCamera(true);
			}
			else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen))
			{
				var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen);
				(playScreen as ClassicModeScreenController).SetCamera(true);
			}
			else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen))
			{
				var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CustomGameScreen).m_Screen);
				(playScreen as CustomGameScreen).SetCamera(true);
			}
			else if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen))
			{
				var playScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.StoryScreen).m_Screen);
				(playScreen as StoryScreen).SetCamera(true);
			}
			
			// The lobby is hidden only after the camera is restored; only the first matching
			// screen in the chain gets its camera back, in the same order used when it was turned
			// off.
			Game.Instance.HideScreen(EScreen.LobbyScreen);
		}
	}
}
