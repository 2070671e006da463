using BelmeZa;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The bar at the top of the menus: the signed-in player's name, profile, chat (online, after
	/// the login popup) with its notification, options, and in a debug build the debug top menu.
	/// </summary>
	public class Screen_MenuTop : UIScreen
	{
		public GameObject m_ChatNotification;
		public GameObject m_DebugButton;

		public TextMeshProUGUI m_PlayerName;

		private void Awake()
		{
			m_DebugButton.SetActive(Debug.isDebugBuild);
			DoWOnlineManager.Instance.Lobby.OnMessageRecieved += Lobby_OnMessageRecieved;
		}

		private new void OnDestroy()
		{
			if (DoWOnlineManager.IsInstantiated)
			{
				DoWOnlineManager.Instance.Lobby.OnMessageRecieved -= Lobby_OnMessageRecieved;
			}
			base.OnDestroy();
		}

		private void Update()
		{
			m_PlayerName.text = DoWOnlineManager.Instance.PlayerIsConnected ? DoWOnlineManager.Instance.Persistence.ConnectedPlayer.name : string.Empty;
		}

		public void ActivateChatNotification(bool aActive)
		{
			m_ChatNotification.SetActive(aActive);
		}

		/// <summary>
		/// A chat line newer than the last one the lobby showed lights the notification while the
		/// lobby is closed.
		/// </summary>
		private void Lobby_OnMessageRecieved(ChatEntry aEntry)
		{
			if (!ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.LobbyScreen].m_Screen) && aEntry.DateTime.Ticks > Savegame.Instance.GetGameData<long>("LastChatNotification"))
			{
				ActivateChatNotification(true);
			}
		}

		public void OnClickProfile()
		{
			Game.Instance.ShowScreen(EScreen.ProfileScreen);
		}

		public void OnClickChat()
		{
			Game.Instance.ShowLoginPopup(() => Game.Instance.ShowScreen(EScreen.LobbyScreen));
		}

		public void OnClickOptions()
		{
			if (!ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.OptionScreen].m_Screen))
			{
				Game.Instance.ShowScreen(EScreen.OptionScreen);
			}
		}

		public void OnClickDebug()
		{
			Game.Instance.ShowScreen(EScreen.MenuTopDebugScreen);
		}
	}
}
