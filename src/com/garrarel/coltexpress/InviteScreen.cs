/*
 * Lets the player pick friends to invite to a match. Awake loads the friend list and subscribes to
 * lobby player-info replies, and Start builds one scroll list element per friend and asks the
 * lobby for each one's info. Each reply stores a profile and may start an avatar download, whose
 * GET_AVATAR report from CDCore then sets the matching element's icon. Clicking elements adds or
 * removes ids in the invite list, and SendInvite hands that list to the matchmaking screen and
 * closes this one.
 */
using System;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.@async;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
   public class InviteScreen : MonoBehaviour, ICDReportListener
   {
		#region members

		public GameObject m_AddBtn;
		public TextMeshProUGUI m_AddBtnTxt;

		public BasicScrollList m_ScrollList;

		private List<IPlayer> m_FavoriteList = new List<IPlayer>();
		private List<int> m_PlayerToInvite = new List<int>();

		/// <summary>
		/// Seats to fill by invitation: the game's player count minus the local player, so 4
		/// players gives 3.
		/// </summary>
		private int m_NbPlayersToInvite;
		private int m_NbCurrentPlayerInvited;

		private Dictionary<int, InviteFavoriteElement> m_ElementsAdded;

        #endregion

        #region Unity callbacks

        private void Awake()
        {
	        m_FavoriteList = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
	        // Clears invite ids left on the lobby game by an earlier invite.
	        MonoSingleton<DoWOnlineManager>.Instance.Lobby.Game.m_invitedPlayersID = null;
	        
	        // Removed again in OnDestroy so the lobby stops calling back into a destroyed screen.
	        MonoSingleton<DoWOnlineManager>.Instance.Lobby.OnPlayerInfoRequested += OnPlayerInfoReceived;
        }

        private void Start()
        {
	        m_NbPlayersToInvite = MonoSingleton<Game>.Instance.Setup.NumberOfPlayers - 1;
	        m_NbCurrentPlayerInvited = 0;

	        // Shows progress such as "0/3" when nothing is selected yet.
	        m_AddBtnTxt.text = m_NbCurrentPlayerInvited  + "/" + m_NbPlayersToInvite;
	        MonoSingleton<CDCore>.Instance.Register(this);

	        m_ElementsAdded = new Dictionary<int, InviteFavoriteElement>();
	        
	        //fill list
	        for (int i = 0; i < m_FavoriteList.Count; i++)
	        {
		        GameObject go = m_ScrollList.AddElement(false);
		        InviteFavoriteElement ife = go.GetComponent<InviteFavoriteElement>();
		        ife.SetElement(m_FavoriteList[i], i);
		        ife.OnElementClicked += AddPlayerForInvite;
		        // Keyed by element data id; Add throws if two friends produce the same id.
		        m_ElementsAdded.Add(ife.m_Data.m_Id, ife);
		        // Replies arrive later through OnPlayerInfoReceived, not as a return value.
		        MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(ife, m_FavoriteList[i].w_w_w_id, m_FavoriteList[i].name);

	        }

	        // Starts disabled; only AddPlayerForInvite can turn it on.
	        m_AddBtn.GetComponent<ButtonIgloo>().interactable = false;
        }

        private void OnDestroy()
        {
	        MonoSingleton<DoWOnlineManager>.Instance.Lobby.OnPlayerInfoRequested -= OnPlayerInfoReceived;
	        
	        // CDCore may already be gone during shutdown, so unregistering is skipped then.
	        if (MonoSingleton<CDCore>.IsInstantiated)
		        MonoSingleton<CDCore>.Instance.Unregister(this);
        }

        #endregion
        
        #region req/res from dow
        
		private void OnPlayerInfoReceived(LobbyPlayerInfoRequest aPlayerInfo)
		{
			SetPlayerInfoCoroutine(aPlayerInfo);
		}

		private void SetPlayerInfoCoroutine(LobbyPlayerInfoRequest aPlayerInfo)
		{
			LobbyProfileData lp = new LobbyProfileData(aPlayerInfo.player);
			
			// Overwrites any profile already stored for the same id.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[lp.Player_WWW_ID] = lp;

			// Download the avatar
			if (aPlayerInfo.player.avatar.image != string.Empty)
			{
				MonoSingleton<DoWOnlineManager>.Instance.FetchPlayerAvatar(aPlayerInfo.player);
			}
		}
		
        #endregion
        
        
		#region player selection

		private void AddPlayerForInvite(int aId, bool aInvite)
		{
			if (aInvite)
			{
				m_PlayerToInvite.Add(aId);
				m_NbCurrentPlayerInvited ++;
			}
			else
			{
				// Only the first matching id is removed; an id not in the list changes nothing, so
				// the count stays equal to the list length.
				int nbDel = m_PlayerToInvite.FindIndex(T => T == aId);
				if ( nbDel >= 0)
				{
					m_PlayerToInvite.RemoveAt(nbDel);
					m_NbCurrentPlayerInvited--;
				}
			}

			// Exact equality: with 3 seats, selecting 4 friends disables the button again.
			if (m_NbCurrentPlayerInvited == m_NbPlayersToInvite)
			{
				m_AddBtn.GetComponent<ButtonIgloo>().interactable = true;
			}
			else
			{
				m_AddBtn.GetComponent<ButtonIgloo>().interactable = false;
			}

			m_AddBtnTxt.text = m_NbCurrentPlayerInvited  + "/" + m_NbPlayersToInvite;


		}

		#endregion
		
		#region CDReportListener

		public void OnReport(CDDispatch aCDDispatch)
		{
			switch (aCDDispatch.m_DispatchID)
			{
				case CDDispatchId.GET_AVATAR:
				{
					// Params hold whether the download worked, the player id, and the texture when
					// it worked.
					bool valid = (bool)aCDDispatch.m_Params[0];
					int id = (int)aCDDispatch.m_Params[1];
					if (valid)
					{
						MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[id].ProfileIcon = (Texture2D)aCDDispatch.m_Params[2];
					}

					// Runs even after a failed download, so the element is refreshed from the
					// stored profile either way.
					OnProfileAvatarLoaded(id);
				}
				break;
			}
		}

		private void OnProfileAvatarLoaded(int aPlayerWWW_ID)
		{
			// Searches the scroll items by id and updates every item carrying it.
			for (int i = 0; i < m_ScrollList.Items.Count; i ++)
			{
				var ife = m_ScrollList.Items[i].GetComponent<InviteFavoriteElement>();
				if (aPlayerWWW_ID == ife.m_Data.m_Id)
				{
					ife.SetIcon(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[aPlayerWWW_ID]);
				}
			}
		}
		#endregion

		#region UICallbacks

		public void SendInvite()
		{
			Dictionary<string, string> aValues = new Dictionary<string, string>();
			aValues["Action"] = "Invite";
			aValues["friend_count"] = m_PlayerToInvite.Count.ToString();
			// Logs the invite action and how many friends were selected before handing the list
			// on.
			MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.FriendManagement, aValues);
			

			Screen_Matchmaking sm = (Screen_Matchmaking)ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen);
			sm.SendInvitation(m_PlayerToInvite);
			MonoSingleton<Game>.Instance.HideScreen(EScreen.InviteScreen);
		}

		public void Cancel()
		{
			Screen_Matchmaking sm = (Screen_Matchmaking)ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen);
			MonoSingleton<Game>.Instance.HideScreen(EScreen.InviteScreen);
			// The invite screen is hidden before the matchmaking screen returns to the menu.
			sm.GoBackToMenu();
		}
		
		#endregion
	}
}
