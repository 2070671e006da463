/*
 * LobbyProfileData holds what one player's lobby profile card shows. Its constructors, when the
 * player is online, subscribe to DoWAccountManager's public profile callback and request that
 * player's game data, which later fills Trophy and TrophyCompletion. LobbyProfile is the Unity
 * component that draws one card. SetPlayerInfo resets the widgets, computes live presence, and
 * fills rank, karma, avatar, trophy and the favorite and ignore toggles. It registers with CDCore
 * for its lifetime and redraws when save data, player info or an avatar for m_PlayerID is
 * dispatched. The toggles call LobbyPlayersLogic through DoWOnlineManager, raise the matching
 * event, and keep favorite and ignore mutually exclusive.
 */
using System;
using System.Collections.Generic;
using com.zenmerix;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	public class LobbyProfileData
	{
		public EAchievementCompletion TrophyCompletion = EAchievementCompletion.None;
		public string PlayerName;
		public string Ranking;
		public string Trophy;
		public int Karma;
		public Status Status;
		public Texture2D ProfileIcon;
		/// <summary>
		/// -1 is what the parameterless constructor leaves when no player is attached.
		/// </summary>
		public int Player_WWW_ID;
		public int nb_games;
		public SaveData PlayerSaveData;
		String m_ProfileIconName;
		
		public LobbyProfileData()
		{
			PlayerName = string.Empty;
			Ranking = string.Empty;
			Trophy = string.Empty;
			Karma = 0;
			Status = Status.Offline;
			ProfileIcon = null;
			Player_WWW_ID = -1;
		}
		/// <summary>
		/// Status is always Offline here. When the player is online, a game data request is sent so
		/// the trophy can be filled in later by the callback.
		/// </summary>
		public LobbyProfileData(String aName, int aWWWId)
		{
			PlayerName = aName;
			Ranking = string.Empty;
			Trophy = string.Empty;
			Karma = 0;
			Status = Status.Offline;
			ProfileIcon = null;
			Player_WWW_ID = aWWWId;

			if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.isPlayerOnline(Player_WWW_ID))
			{
				BelmeZa.MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData += DoWAccountManager_OnGetPublicProfileGameData;
				BelmeZa.MonoSingleton<DoWAccountManager>.Instance.GetPlayerGameData(Player_WWW_ID);
			}
		}
		
		public LobbyProfileData(com.zenmerix.Player aPlayerInfo)
		{
			Player_WWW_ID = aPlayerInfo.w_w_w_id;
			PlayerName = aPlayerInfo.name;
			Trophy = string.Empty;
			nb_games = aPlayerInfo.nb_games;
			// The "#" format rounds to a whole number and prints nothing for zero: 1234 gives
			// "1234", while 0 gives an empty string inside the localized label.
			Ranking = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_RANKING"), aPlayerInfo != null ? aPlayerInfo.rank_score.ToString("#") : "0");
			Karma = aPlayerInfo.karma;

			if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.isPlayerOnline(aPlayerInfo.w_w_w_id))
			{
				BelmeZa.MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData += DoWAccountManager_OnGetPublicProfileGameData;
				BelmeZa.MonoSingleton<DoWAccountManager>.Instance.GetPlayerGameData(aPlayerInfo.w_w_w_id);
				// IsPlayerBusy returns -1 for a player who isn't busy, and any other value marks
				// the player Busy. Busy versus Online is only decided for players already found
				// online.
				if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.IsPlayerBusy(aPlayerInfo.w_w_w_id) != -1)
				{
					Status = Status.Busy;
				}
				else
				{
					Status = Status.Online;
				}
			}
			else
			{
				Status = Status.Offline;
			}
		}
		
		/// <summary>
		/// Every LobbyProfileData shares the same DoWAccountManager callback, so each instance
		/// ignores replies for other ids. It unsubscribes only on its own reply. Trophy is cleared
		/// before the lookup, so a reply with no selected achievement leaves it empty.
		/// </summary>
		private void DoWAccountManager_OnGetPublicProfileGameData(bool aSucess, SaveData aData, int aID)
		{
			if (Player_WWW_ID != aID)
			{
				return;
			}
			BelmeZa.MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData -= DoWAccountManager_OnGetPublicProfileGameData;
			Trophy = string.Empty;
			TrophyCompletion = EAchievementCompletion.None;
			SelectedAchievementData tAchievementData = AchievementManager.GetSelectedAchievementData(aData);
			if (tAchievementData == null)
			{
				return;;
			}
			
			Trophy = tAchievementData.AchievementName;
			TrophyCompletion = tAchievementData.Completion;
		}
		
	}
	
	public class LobbyProfile : MonoBehaviour, ICDReportListener
	{
		public event System.Action< com.zenmerix.IPlayer > AddToFavoriteListEvent;
		public event System.Action< com.zenmerix.IPlayer > AddToIgnoreListEvent;
		public event System.Action< com.zenmerix.IPlayer > RemoveFromFavoriteListEvent;
		public event System.Action< com.zenmerix.IPlayer > RemoveFromIgnoreListEvent;

		#region Variables
		
		[SerializeField] private GameObject m_FavoriteIgnoreContainer;
		[SerializeField] private GameObject m_FavoriteBtnCheck;
		[SerializeField] private GameObject m_IgnoreBtnCheck;
		
		[SerializeField] private TextMeshProUGUI m_PlayerName;
		[SerializeField] private ChatMessageProfileIcon m_ProfileIcon;
		[SerializeField] private TextMeshProUGUI m_Ranking;
		[SerializeField] private TextMeshProUGUI m_Success;
		[SerializeField] private GameObject m_SuccessParent;
		[SerializeField] private GameObject[] m_SuccessIcon;
		
		/// <summary>
		/// Set by SetPlayerInfo and used by OnReport to ignore dispatches about other players.
		/// </summary>
		public int m_PlayerID;
		
		/// <summary>
		/// These mirror the two check marks. SetFavoriteAndIgnoredBtn sets them from the lobby
		/// lists, and the toggle methods flip them.
		/// </summary>
		private bool m_isFavorite;
		private bool m_isIgnored;
		
		#endregion
		
		#region Init
		
		/// <summary>
		/// Registering in Awake and unregistering in OnDestroy ties dispatch delivery to this
		/// object's lifetime.
		/// </summary>
		private void Awake()
		{
			RegisterEvents();
		}
		
		public void OnDestroy()
		{
			UnregisterEvents();
		}
		
		private void RegisterEvents()
		{
			MonoSingleton<CDCore>.Instance.Register(this);
		}
		
		private void UnregisterEvents()
		{
			// Skips unregistering when the CDCore singleton no longer exists, for example during
			// teardown.
			if(MonoSingleton<CDCore>.IsInstantiated)
			{
				MonoSingleton<CDCore>.Instance.Unregister(this);
			}
		}
		
		/// <summary>
		/// Parameter layouts by dispatch: GET_SAVEDATA is [success, player id], PLAYER_INFO_UPDATE
		/// is [player], and GET_AVATAR is [success, player id, texture]. Each case acts only when
		/// the id matches m_PlayerID.
		/// </summary>
		public void OnReport( CDDispatch aDispatch )
		{
			switch( aDispatch.m_DispatchID )
			{
				case CDDispatchId.GET_SAVEDATA:
					Boolean tSucess = (bool)aDispatch.m_Params[0];
				
					if( tSucess)
					{
						Int32 tDoWPlayerID = (int)aDispatch.m_Params[1];
					
						if( m_PlayerID == tDoWPlayerID )
						{
							SetPlayerInfo( MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[ tDoWPlayerID ] );
						}
					}
					break;
				case CDDispatchId.PLAYER_INFO_UPDATE:
					IPlayer tDoWPlayer = (com.zenmerix.Player)aDispatch.m_Params[0];
					if( m_PlayerID == tDoWPlayer.w_w_w_id )
					{
						SetPlayerInfo( MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[ m_PlayerID ] );
						// If the cached profile still has no icon, GET_AVATAR is broadcast for
						// this player. The answer returns as a GET_AVATAR dispatch handled in the
						// case below.
						if(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[ m_PlayerID ].ProfileIcon == null)
						{
							MonoSingleton<CDCore>.Instance.BroadcastCommand( CDDispatchId.GET_AVATAR, new object[] { tDoWPlayer } );
						}
					}
					break;
					
				case CDDispatchId.GET_AVATAR :
					Boolean tSucessGetAvatar = (bool)aDispatch.m_Params[0];
				
					if( tSucessGetAvatar)
					{
						Int32 tDoWPlayerID = (int)aDispatch.m_Params[1];
					
						if( m_PlayerID == tDoWPlayerID )
						{
							Texture2D tProfileIcon = (Texture2D)aDispatch.m_Params[2];
							if( tProfileIcon != null )
							{
								// Swaps the placeholder icon for the received texture in the round
								// button's RawImage.
								m_ProfileIcon.m_Ico.gameObject.SetActive( false );
								m_ProfileIcon.m_RoundButton.GetComponentInChildren<RawImage>().enabled = true;
								m_ProfileIcon.m_RoundButton.GetComponentInChildren<RawImage>().texture = tProfileIcon;
							}
						}
					}
					break;
			}
		}
		#endregion

		/// <summary>
		/// Widgets are first reset to offline defaults (placeholder icon, no texture, offline
		/// label, all karma markers off), then overwritten if the player is not offline. m_PlayerID
		/// must be set before SetStatus, which reads it. The recomputed live status is also written
		/// back into aPlayerInfo.
		/// </summary>
		public void SetPlayerInfo( LobbyProfileData aPlayerInfo )
		{
			m_PlayerID = aPlayerInfo.Player_WWW_ID;;
			m_PlayerName.text = aPlayerInfo.PlayerName;
			aPlayerInfo.Status = SetStatus();
			m_Success.gameObject.SetActive(aPlayerInfo.Status != Status.Offline);
			m_ProfileIcon.m_Ico.gameObject.SetActive(true);
			m_ProfileIcon.m_RoundButton.GetComponentInChildren<RawImage>().texture = null;
			m_ProfileIcon.m_RoundButton.GetComponentInChildren<RawImage>().enabled = false;
			m_Ranking.text = LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_OFFLINE");

			foreach (var aKarma in m_ProfileIcon.m_Karma)
			{
				aKarma.SetActive(false);
			}
			
			if (aPlayerInfo.Status != Status.Offline)
			{
				m_Ranking.text = aPlayerInfo.Ranking;
				SetKarma(aPlayerInfo.Karma);
				if (aPlayerInfo.ProfileIcon != null)
				{
					m_ProfileIcon.m_Ico.gameObject.SetActive(false);
					m_ProfileIcon.m_RoundButton.GetComponentInChildren<RawImage>().enabled = true;
					m_ProfileIcon.m_RoundButton.GetComponentInChildren<RawImage>().texture = aPlayerInfo.ProfileIcon;
				}
			}
			
			// For the connected player, the trophy comes from the local AchievementManager rather
			// than from fetched data.
			if(m_PlayerID == MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
			{
				AchievementData tAchievementData = MonoSingleton<AchievementManager>.Instance.GetSelectedAchievementData();
				
				if (tAchievementData != null)
				{
					aPlayerInfo.Trophy = LocalizationUtil.LocalizeAchivementTrophy(tAchievementData.m_Achievement);
					aPlayerInfo.TrophyCompletion = tAchievementData.GetCompletion();
				}
			}
			
			SetSucess(aPlayerInfo.Trophy, aPlayerInfo.TrophyCompletion);
			SetFavoriteAndIgnoredBtn();
		}

		/// <summary>
		/// Karma picks one of five markers in steps of 20, clamped to indices 0 to 4. For example,
		/// 45 gives 2, 130 gives 6 and then 4, and -5 floors to -1 and then 0.
		/// </summary>
		private void SetKarma(float karma)
		{
			int tKarmaLevel = Mathf.FloorToInt(karma / 20);
			if(tKarmaLevel < 0)
			{
				tKarmaLevel = 0;
			}
			if(tKarmaLevel >= 5)
			{
				tKarmaLevel = 4;
			}
			
			m_ProfileIcon.m_Karma[tKarmaLevel].SetActive(true);
		}
		
		/// <summary>
		/// On the player's own profile the favorite and ignore buttons are hidden. Friend is tested
		/// before ignore, so a player in both lists shows only as favorite.
		/// </summary>
		private void SetFavoriteAndIgnoredBtn()
		{
			if(m_PlayerID == MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
			{
				EnableFavoriteIgnoreBtn (false);
				return;
			}
		
			EnableFavoriteIgnoreBtn(true);
			
			List<IPlayer> tFriends = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
			List<IPlayer> tIgnore = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
			if(tFriends.Find(T => T.w_w_w_id == m_PlayerID) != null)
			{
				m_isFavorite = true;
				m_isIgnored = false;
			}
			else if(tIgnore.Find(x => x.w_w_w_id == m_PlayerID) != null)
			{
				m_isFavorite = false;
				m_isIgnored = true;
			}
			else
			{
				m_isFavorite = false;
				m_isIgnored = false;
			}

			m_FavoriteBtnCheck.SetActive(m_isFavorite);
			m_IgnoreBtnCheck.SetActive(m_isIgnored);
		}
	

		/// <summary>
		/// Adding a favorite while the player is ignored calls ToggleIgnoreList, which takes the
		/// remove path and cannot loop back here.
		/// </summary>
		public void ToggleFavoriteList() 
		{
			m_isFavorite = !m_isFavorite;
			AddToFavorite(m_isFavorite);
			m_FavoriteBtnCheck.SetActive(m_isFavorite);
		}
		
		public void ToggleIgnoreList()
		{
			m_isIgnored = !m_isIgnored;
			AddToIgnoreList(m_isIgnored);
			m_IgnoreBtnCheck.SetActive(m_isIgnored);
		}
		
		/// <summary>
		/// A throwaway Player carrying the id and displayed name is passed to event subscribers.
		/// When adding, the server request goes out before the event. When removing, the event
		/// fires first.
		/// </summary>
		private void AddToFavorite(bool aAddToList)
		{
			IPlayer tTempPlayer = new com.zenmerix.Player();
			tTempPlayer.w_w_w_id = m_PlayerID;
			tTempPlayer.name = m_PlayerName.text;

			if(aAddToList == true)
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AddToBuddyList(m_PlayerID);
				AddToFavoriteListEvent.Invoke(tTempPlayer);

				if (m_isIgnored)
				{
					ToggleIgnoreList();
				}
			}
			else
			{
				RemoveFromFavoriteListEvent.Invoke(tTempPlayer);
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.RemoveFromBuddyList(m_PlayerID);
			}
		}
		
		/// <summary>
		/// Mirrors AddToFavorite. Ignoring a player who is a favorite also removes the favorite
		/// through ToggleFavoriteList's remove path.
		/// </summary>
		private void AddToIgnoreList(bool aAddToList)
		{
			IPlayer tTempPlayer = new com.zenmerix.Player();
			tTempPlayer.w_w_w_id = m_PlayerID;
			tTempPlayer.name = m_PlayerName.text;

			if(aAddToList == true)
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AddToIgnoreList(m_PlayerID);
				AddToIgnoreListEvent.Invoke(tTempPlayer);

				if (m_isFavorite)
				{
					ToggleFavoriteList();
				}
			}
			else
			{
				MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.RemoveFromIgnoreList(m_PlayerID);
				RemoveFromIgnoreListEvent.Invoke(tTempPlayer);
			}
		}
		
		private void EnableFavoriteIgnoreBtn(bool aEnable)
		{
			m_FavoriteIgnoreContainer.SetActive(aEnable);
		}
		
		/// <summary>
		/// Shows exactly one of the online, busy and offline indicators and returns the status so
		/// the caller can store it. Any other value is logged as an error and leaves the indicators
		/// unchanged.
		/// </summary>
		Status SetStatus( )
		{
			Status tCurrentPlayerState = GetPresentStatus();
			
			switch(tCurrentPlayerState)
			{
				case Status.Online:
				m_ProfileIcon.m_OnlineStatus.SetActive( true );
				m_ProfileIcon.m_OfflineStatus.SetActive( false );
				m_ProfileIcon.m_BusyStatus.SetActive( false );
				break;
				
				case Status.Busy:
				m_ProfileIcon.m_OnlineStatus.SetActive( false );
				m_ProfileIcon.m_BusyStatus.SetActive( true );
				m_ProfileIcon.m_OfflineStatus.SetActive( false );
				break;
				
				case Status.Offline:
				m_ProfileIcon.m_OnlineStatus.SetActive( false );
				m_ProfileIcon.m_BusyStatus.SetActive( false );
				m_ProfileIcon.m_OfflineStatus.SetActive( true );
				break;
				
				default:
				Debug.LogError("Invalid status type: " + tCurrentPlayerState.ToString());
				break;
			}

			return tCurrentPlayerState;
		}
		
		/// <summary>
		/// Busy takes priority over online. Otherwise presence comes from the cached lobby list,
		/// which reads Offline before any list has arrived.
		/// </summary>
		private Status GetPresentStatus()
		{
			if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.IsPlayerBusy(m_PlayerID) != -1)
			{
				return Status.Busy;
			}
			else
			{
				return MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.isPlayerOnline(m_PlayerID) ? Status.Online : Status.Offline;
			}
			
		}
		
		/// <summary>
		/// A null or empty trophy hides the whole section. Otherwise only the icon whose index
		/// equals the completion's numeric value is shown; a completion value of 2, for example,
		/// activates only m_SuccessIcon[2].
		/// </summary>
		private void SetSucess(String aAchievement, EAchievementCompletion aCompletion)
		{
			Boolean tShowAchievement = !String.IsNullOrEmpty(aAchievement);
			m_SuccessParent.SetActive(tShowAchievement);
			m_Success.gameObject.SetActive(tShowAchievement);
			m_Success.text = aAchievement;
		
			if (tShowAchievement)
			{
				for (int i = 0; i < m_SuccessIcon.Length; i++)
				{
					m_SuccessIcon[i].SetActive(i == (Int32)aCompletion);
				}
			}
		}
	}
}
