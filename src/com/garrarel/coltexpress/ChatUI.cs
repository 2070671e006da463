/*
 * Drives a lobby panel whose single scroll list shows chat messages, favorite players or ignored
 * players, depending on which of SetChatPanel, SetFavoritePanel or SetIgnorePanel last set
 * m_Panel. Awake subscribes to the lobby's incoming-message event and to the profile section's
 * favorite and ignore events, and OnDestroy removes those same handlers. The handlers change the
 * list only while their matching panel is shown. Start shows the connected player's profile and
 * begins a loop that refreshes profile stats every five seconds and reapplies row icons. Send
 * either posts the typed text to lobby chat or, on the player panels, uses it as a name filter.
 */
namespace com.garrarel.coltexpress
{
	using com.zenmerix;
	using BelmeZa;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class ChatUI : MonoBehaviour
	{
		public TMP_InputField m_MessageToSend;

		public BasicScrollList m_ChatMessageScrollList;

		public LobbyProfile m_ProfileSection;

		public AutoLocalization m_WritingBarPlaceHolder;

		public TMP_InputField m_InputField;

		/// <summary>
		/// Keeps its default value until a Set*Panel method assigns it, and Send and every event
		/// handler branch on it.
		/// </summary>
		private ELobbyPanel m_Panel;

		public ChatUI()
		{
		}

		private void Awake()
		{
			// Each handler added here is removed in OnDestroy with an equal delegate (same target
			// and method), so removal detaches it.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.OnMessageRecieved += new Action<ChatEntry>(OnMessageRecieved);
			this.m_ProfileSection.AddToFavoriteListEvent += new Action<IPlayer>(this.AddFavorite);
			this.m_ProfileSection.AddToIgnoreListEvent += new Action<IPlayer>(this.AddIgnore);
			this.m_ProfileSection.RemoveFromFavoriteListEvent += new Action<IPlayer>(this.RemoveFavorite);
			this.m_ProfileSection.RemoveFromIgnoreListEvent += new Action<IPlayer>(this.RemoveIgnore);
		}

		private void Start()
		{
			// The connected player's profile is registered before the lookup. If Profiles still
			// lacks its id, a fresh LobbyProfileData is built so the profile section always
			// receives data.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.AddPlayerProfile(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer);
			LobbyProfileData lobbyProfileData = null;
			if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles.ContainsKey(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id))
			{
				lobbyProfileData = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id];
			}
			else
			{
				lobbyProfileData = new LobbyProfileData(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer);
			}
			this.m_ProfileSection.SetPlayerInfo(lobbyProfileData);
			base.StartCoroutine(this.WaitForUpdatePlayers());
		}

		private void Update()
		{
			// GetKey stays true on every frame the key is held. The first frame with text sends it
			// and clears the field, so later frames take the else branch and only select the input
			// field.
			if ((Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter)) && !this.m_MessageToSend.text.Equals(string.Empty))
			{
				this.Send();
			}
			else if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
			{
				this.m_InputField.Select();
			}
		}

		private IEnumerator WaitForUpdatePlayers()
		{
			while (true)
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.UpdateAllPlayersProfilesStats();
				// The wait follows the stats request, so the icons applied below read Profiles
				// five seconds after it was asked to update.
				yield return new WaitForSeconds(5f);
				int rowIndex = 0;
				while (rowIndex < this.m_ChatMessageScrollList.Items.Count)
				{
					// Each row's icon comes from the Profiles entry keyed by that row's PlayerId.
					this.m_ChatMessageScrollList.Items[rowIndex].GetComponent<ChatMessageScrollListElement>().SetIcon(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[this.m_ChatMessageScrollList.Items[rowIndex].GetComponent<ChatMessageScrollListElement>().m_MessageInfo.PlayerId]);
					rowIndex++;
				}
			}
		}

		private void OnDestroy()
		{
			base.StopCoroutine(this.WaitForUpdatePlayers());
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.OnMessageRecieved -= new Action<ChatEntry>(this.OnMessageRecieved);
			this.m_ProfileSection.AddToFavoriteListEvent -= new Action<IPlayer>(this.AddFavorite);
			this.m_ProfileSection.AddToIgnoreListEvent -= new Action<IPlayer>(this.AddIgnore);
			this.m_ProfileSection.RemoveFromFavoriteListEvent -= new Action<IPlayer>(this.RemoveFavorite);
			this.m_ProfileSection.RemoveFromIgnoreListEvent -= new Action<IPlayer>(this.RemoveIgnore);
		}

		/// <summary>
		/// Acts only on the favorites panel. The player is appended only if no entry with the same
		/// w_w_w_id exists, and then the whole list is rebuilt sorted.
		/// </summary>
		private void AddFavorite(IPlayer aPlayer)
		{
			if (this.m_Panel == ELobbyPanel.Favorites)
			{
				List<IPlayer> friendsPlayers = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
				if (friendsPlayers.Find((IPlayer x) => x.w_w_w_id == aPlayer.w_w_w_id) == null)
				{
					friendsPlayers.Add(aPlayer);
				}
				this.UpdateScrollList(friendsPlayers);
			}
		}

		private void AddIgnore(IPlayer aPlayer)
		{
			if (this.m_Panel == ELobbyPanel.Ignore)
			{
				List<IPlayer> ignoredPlayers = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
				if (ignoredPlayers.Find((IPlayer x) => x.w_w_w_id == aPlayer.w_w_w_id) == null)
				{
					ignoredPlayers.Add(aPlayer);
				}
				this.UpdateScrollList(ignoredPlayers);
			}
		}

		/// <summary>
		/// Sorts the list, clears the rows, then adds one row per player and requests that player's
		/// info for the row. The player count is passed to each row.
		/// </summary>
		private void UpdateScrollList(List<IPlayer> aList)
		{
			aList = this.AlphaSortList(aList);
			this.m_ChatMessageScrollList.ClearList();
			for (int i = 0; i < aList.Count; i++)
			{
				// A row is added only when no row in Items already carries this player's id.
				if (this.m_ChatMessageScrollList.Items.FindAll((GameObject T) => T.GetComponent<ChatMessageScrollListElement>().m_MessageInfo.PlayerId == aList[i].w_w_w_id).Count == 0)
				{
					ChatMessageScrollListElement chatMessageScrollListElement = this.AddMessageToScrollList();
					chatMessageScrollListElement.SetElement(aList[i], aList.Count);
					MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(chatMessageScrollListElement, aList[i].w_w_w_id, aList[i].name);
				}
			}
		}

		private void RemoveFavorite(IPlayer aPlayer)
		{
			if (this.m_Panel == ELobbyPanel.Favorites)
			{
				List<IPlayer> friendsPlayers = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
				// FindIndex returns -1 when the player is absent. In that case nothing is removed,
				// but the list is still redrawn.
				int index = friendsPlayers.FindIndex((IPlayer x) => x.w_w_w_id == aPlayer.w_w_w_id);
				if (index >= 0)
				{
					friendsPlayers.RemoveAt(index);
				}
				this.UpdateScrollList(friendsPlayers);
			}
		}

		private void RemoveIgnore(IPlayer aPlayer)
		{
			if (this.m_Panel == ELobbyPanel.Ignore)
			{
				List<IPlayer> ignoredPlayers = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
				int index = ignoredPlayers.FindIndex((IPlayer x) => x.w_w_w_id == aPlayer.w_w_w_id);
				if (index >= 0)
				{
					ignoredPlayers.RemoveAt(index);
				}
				this.UpdateScrollList(ignoredPlayers);
			}
		}

		/// <summary>
		/// Sorts in place by name in ascending order, then reverses it, so the caller's list ends
		/// up in descending order. For example, Bea, Al, Cy sorts to Al, Bea, Cy and is returned as
		/// Cy, Bea, Al.
		/// </summary>
		private List<IPlayer> AlphaSortList(List<IPlayer> aList)
		{
			aList.Sort((IPlayer x, IPlayer y) => x.name.CompareTo(y.name));
			aList.Reverse();
			return aList;
		}

		private void ClearInputMessage()
		{
			this.m_MessageToSend.text = string.Empty;
		}

		/// <summary>
		/// New messages are appended only while the chat panel is visible; SetChatPanel rebuilds
		/// from ChatMessageList otherwise. The list's current count takes the place of the i + 1
		/// index that SetChatPanel passes.
		/// </summary>
		private void OnMessageRecieved(ChatEntry aMessage)
		{
			if (this.m_Panel == ELobbyPanel.Chat)
			{
				ChatMessageScrollListElement chatMessageScrollListElement = this.AddMessageToScrollList();
				chatMessageScrollListElement.SetElement(aMessage, MonoSingleton<DoWOnlineManager>.Instance.Lobby.ChatMessageList.Count);
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(chatMessageScrollListElement, aMessage.PlayerId, aMessage.PlayerName);
			}
		}

		private void OnMessageClicked(int aPlayerId)
		{
			this.m_ProfileSection.SetPlayerInfo(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[aPlayerId]);
		}

		/// <summary>
		/// Every row gets a click handler, so clicking any row shows the profile for the id the row
		/// reports.
		/// </summary>
		private ChatMessageScrollListElement AddMessageToScrollList()
		{
			GameObject gameObject = this.m_ChatMessageScrollList.AddElement(true);
			ChatMessageScrollListElement component = gameObject.GetComponent<ChatMessageScrollListElement>();
			component.OnElementClicked += new Action<int>(this.OnMessageClicked);
			return component;
		}

		/// <summary>
		/// Text that is empty after trimming returns early and leaves the field untouched. On the
		/// player panels the text is a case-insensitive substring filter: "al" matches both "Alice"
		/// and "Sal". These rows are built directly, without UpdateScrollList's duplicate-id check.
		/// Any send clears the input afterwards.
		/// </summary>
		public void Send()
		{
			string text = this.m_MessageToSend.text.Trim();
			if (text.Length <= 0)
			{
				return;
			}
			switch (this.m_Panel)
			{
			case ELobbyPanel.Chat:
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Chat.SendChatToLobby(text);
				break;
			case ELobbyPanel.Favorites:
			{
				this.m_ChatMessageScrollList.ClearList();
				List<IPlayer> list = this.AlphaSortList(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers());
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].name.ToLower().Contains(text.ToLower()))
					{
						ChatMessageScrollListElement chatMessageScrollListElement = this.AddMessageToScrollList();
						chatMessageScrollListElement.SetElement(list[i], MonoSingleton<DoWOnlineManager>.Instance.Lobby.ChatMessageList.Count);
						MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(chatMessageScrollListElement, list[i].w_w_w_id, list[i].name);
					}
				}
				break;
			}
			case ELobbyPanel.Ignore:
			{
				this.m_ChatMessageScrollList.ClearList();
				List<IPlayer> ignoredPlayers = this.AlphaSortList(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers());
				for (int j = 0; j < ignoredPlayers.Count; j++)
				{
					if (ignoredPlayers[j].name.ToLower().Contains(text.ToLower()))
					{
						ChatMessageScrollListElement element = this.AddMessageToScrollList();
						element.SetElement(ignoredPlayers[j], MonoSingleton<DoWOnlineManager>.Instance.Lobby.ChatMessageList.Count);
						MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(element, ignoredPlayers[j].w_w_w_id, ignoredPlayers[j].name);
					}
				}
				break;
			}
			}
			this.ClearInputMessage();
		}

		public void SetChatPanel()
		{
			// The top menu is fetched here and used below to turn off its chat notification.
			Screen_MenuTop topMenu = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MenuTopScreen].m_Screen) as Screen_MenuTop;
			this.m_WritingBarPlaceHolder.SetNewKey("LABEL_LOBBY_CHAT_TXTINPUT");
			this.m_Panel = ELobbyPanel.Chat;
			this.m_ChatMessageScrollList.ClearList();
			List<ChatEntry> chatMessageList = MonoSingleton<DoWOnlineManager>.Instance.Lobby.ChatMessageList;
			for (int i = 0; i < chatMessageList.Count; i++)
			{
				ChatMessageScrollListElement chatMessageScrollListElement = this.AddMessageToScrollList();
				// i + 1 gives each row a 1-based position in the message list.
				chatMessageScrollListElement.SetElement(chatMessageList[i], i + 1);
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(chatMessageScrollListElement, chatMessageList[i].PlayerId, chatMessageList[i].PlayerName);
			}
			topMenu.ActivateChatNotification(false);
			// The last message's timestamp is saved only when a message exists, since an empty
			// list has no last index.
			if (chatMessageList.Count != 0)
			{
				// The last message's DateTime ticks are stored locally as the point the chat was
				// last viewed.
				MonoSingleton<Savegame>.Instance.SetGameData<long>("LastChatNotification", chatMessageList[chatMessageList.Count - 1].DateTime.Ticks, SaveData.ESaveType.Local);
			}
		}

		public void SetFavoritePanel()
		{
			this.m_WritingBarPlaceHolder.SetNewKey("LABEL_LOBBY_FAV_TXTINPUT");
			this.m_Panel = ELobbyPanel.Favorites;
			this.m_ChatMessageScrollList.ClearList();
			List<IPlayer> list = this.AlphaSortList(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers());
			// An empty favorites list shows a popup and leaves the rows cleared, without calling
			// UpdateScrollList.
			if (list.Count == 0)
			{
				this.ShowNoFavoriteMessage();
				return;
			}
			this.UpdateScrollList(list);
		}

		private void ShowNoFavoriteMessage()
		{
			GenericPopupScreenInfos genericPopupScreenInfos = new GenericPopupScreenInfos();
			genericPopupScreenInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
			genericPopupScreenInfos.Desc = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_NEED_FRIENDS");
			genericPopupScreenInfos.DisplayCamcelBtn = false;
			// The popup is shown with its cancel button hidden and no callback.
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, genericPopupScreenInfos, null, EScreenMap.Value[EScreen.GenericPopupScreen].m_Layer, 0, false);
		}

		public void SetIgnorePanel()
		{
			// Reuses the favorites placeholder key. Unlike favorites, an empty ignore list shows
			// no popup, and sorting happens inside UpdateScrollList.
			this.m_WritingBarPlaceHolder.SetNewKey("LABEL_LOBBY_FAV_TXTINPUT");
			this.m_Panel = ELobbyPanel.Ignore;
			this.m_ChatMessageScrollList.ClearList();
			this.UpdateScrollList(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers());
		}
	}
}
