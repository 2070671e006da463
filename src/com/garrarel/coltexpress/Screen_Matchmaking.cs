/*
 * Drives the matchmaking lobby screen. It joins or creates an online game from the infos passed
 * in, mirrors the lobby's player list into a fixed set of slot widgets, and moves on to character
 * selection or straight into the game once the server starts it. Awake subscribes to lobby,
 * connection, app-pause and network-ping events, and OnDestroy removes each of them again. Lobby
 * and server handlers share one sequence: add players to m_Players keyed by w_w_w_id, call
 * UpdatePlayers to rebuild the shared game setup and seats, then call UpdateSlots to blank the
 * unused slots. A 30-second invitation countdown is started by SendInvitation and cancelled by
 * StartGame; if it runs out, the screen returns to the menu and shows a popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.zenmerix;
using com.zenmerix.async;
using BelmeZa;

namespace com.garrarel.coltexpress
{
    public class Screen_Matchmaking : UIScreen
    {
		/// <summary>
		/// Seconds the invitation countdown runs before the screen leaves the lobby. The countdown
		/// subtracts Time.deltaTime, so this is scaled game time.
		/// </summary>
		private const int INVITATION_TIMEOUT = 30;

		#region INTERNALS

		/// <summary>
		/// w_w_w_id of the player last shown in the details panel, or -1 until a name is clicked.
		/// Players_LobbyPlayerInfoEvent refreshes the panel only for this id.
		/// </summary>
		[NonSerialized] private int m_CurrentPlayerId = -1;

        //MANAGEMENT VARIABLE
        public RectTransform PlayerListPanel;
        public RectTransform PlayerListItems;
        public RectTransform PlayerDetailsPanel;
        public MatchMakingGameDetails GameDetailsPanel;
        public GameObject m_PlayButton;
        public PlayerDetails PlayerDetails;
        /// <summary>
        /// Fixed pool of slot widgets. FindFreeSlot hands them out to players, and the slot loops
        /// index them up to Game.Instance.Setup.NumberOfPlayers, so the array needs at least that
        /// many entries.
        /// </summary>
        public MatchMaking_Player_Item[] PlayerSlot;
        public GameObject[] m_LeftArrow;
        public GameObject[] m_RightArrow;

        public GameObject m_StartAnimation;
        public CanvasGroup m_BackButton;

		/// <summary>
		/// Handle of the running invitation countdown, kept so StartGame can stop it. It is null
		/// when no countdown is running.
		/// </summary>
		private Coroutine m_InvitationTimeoutCoroutine = null;

		// Avoid BackButton
		private Boolean m_GameStarted;

        /// <summary>
        /// Maps each player's w_w_w_id to the slot widget showing them. Entries come only from
        /// AddPlayer, which skips ids already present. They leave through ClearPlayers or
        /// Lobby_OnPlayerExitWaitingGame, and both unhook OnPlayerClick first.
        /// </summary>
        private Dictionary<Int32, MatchMaking_Player_Item> m_Players;

        private int m_MaxPlayers = 0;

        /// <summary>
        /// Returns the live dictionary itself, so callers see later changes and can alter it.
        /// </summary>
        public Dictionary<Int32, MatchMaking_Player_Item> Players { get { return m_Players; } }
		#endregion

        #region INTERFACE
        private void Awake()
        {
			// Marks the session as a quick-match lobby with no initialized game before any handler
			// can run. OnDestroy clears InQuickMatchLobby again.
			DoWOnlineManager.Instance.Lobby.Gameplay.GameIsInitialized = false;
			DoWOnlineManager.Instance.Lobby.Gameplay.InQuickMatchLobby = true;

            m_GameStarted = false;

            m_Players = new Dictionary<Int32, MatchMaking_Player_Item>(6);

            // The details panel starts empty; the lobby handlers fill in variants and options once
            // the game configuration is known.
            GameDetailsPanel.SetVariants(new List<EGameVariantType>());
            GameDetailsPanel.SetOptions(new List<EGameOption>());

            Game.Instance.HideScreen(EScreen.MenuTopScreen);

            // The invite screen is hidden only when the screen manager actually holds it.
            RDataAndLayer invScreen = EScreenMap.Value[EScreen.InviteScreen];
            if (BelmeZa.ScreenManager.Instance.ContainsScreen(invScreen.m_Screen))
            {
                Game.Instance.HideScreen(EScreen.InviteScreen);
            }

			Game.Instance.Setup.LaunchMethod = ELaunchMethod.Matchmaking;

            ShowGameDetails();

            if(m_BackButton != null)
            {
                // The back button starts usable at full opacity. ServerConnection_OnGameCreated
                // blocks it and dims it to 0.75 once the server creates the game.
                m_BackButton.interactable = m_BackButton.blocksRaycasts = true;
                m_BackButton.alpha = 1.0f;
            }

			ApplicationManager.Instance.ApplicationPaused += ApplicationPaused;
			ApplicationManager.Instance.ApplicationResumed += ApplicationResumed;

			// Event subscribtion to update matchmaking lists
			DoWOnlineManager.Instance.ServerConnection.GameCreatedEvent += ServerConnection_OnGameCreated;
			DoWOnlineManager.Instance.ServerConnection.InvitationAnsweredEvent += ServerConnection_InvitationAnswered;

			// Observer Subscribe to Lobby Methods
			DoWOnlineManager.Instance.Lobby.OnGameCreated += Lobby_OnGameCreated;
			DoWOnlineManager.Instance.Lobby.OnAvailableGamesUpdated += Lobby_OnAvailableGamesUpdated;
			DoWOnlineManager.Instance.ServerConnection.LobbyNewPlayerEvent += Lobby_OnNewPlayerJoinWaitingGame;
			DoWOnlineManager.Instance.Lobby.OnPlayerExitWaitingGame += Lobby_OnPlayerExitWaitingGame;
			DoWOnlineManager.Instance.Lobby.Players.LobbyPlayerInfoEvent += Players_LobbyPlayerInfoEvent;

			// Observer subscribe to connection events
			DoWOnlineManager.Instance.ServerConnection.PlayerReplacedEvent += DoWOnlineManager_ServerConnection_OnPlayerReplacedHandler;

			// Event subscribtion to start game
			DoWOnlineManager.Instance.Lobby.Gameplay.OnGameStarted += OnGameStartedHandler;

			NetworkChecker.Instance.AttachPingLoopListener(OnNetworkCheckLoop);
        }

        public void OnDestroy()
        {
			// Each manager is checked with IsInstantiated, and each sub-object for null, before
			// unsubscribing. This keeps teardown from reaching into managers that no longer exist.
			if(ApplicationManager.IsInstantiated)
			{
				ApplicationManager.Instance.ApplicationPaused -= ApplicationPaused;
				ApplicationManager.Instance.ApplicationResumed -= ApplicationResumed;
			}

			if(DoWOnlineManager.IsInstantiated)
			{
				DoWOnlineManager.Instance.Lobby.Gameplay.InQuickMatchLobby = false;

				if (DoWOnlineManager.Instance.ServerConnection != null)
				{
					DoWOnlineManager.Instance.ServerConnection.GameCreatedEvent -= ServerConnection_OnGameCreated;
					DoWOnlineManager.Instance.ServerConnection.InvitationAnsweredEvent -= ServerConnection_InvitationAnswered;
					DoWOnlineManager.Instance.ServerConnection.PlayerReplacedEvent -= DoWOnlineManager_ServerConnection_OnPlayerReplacedHandler;
					DoWOnlineManager.Instance.ServerConnection.LobbyNewPlayerEvent -= Lobby_OnNewPlayerJoinWaitingGame;
				}

				if (DoWOnlineManager.Instance.Lobby != null)
				{
					DoWOnlineManager.Instance.Lobby.OnGameCreated -= Lobby_OnGameCreated;
					DoWOnlineManager.Instance.Lobby.OnAvailableGamesUpdated -= Lobby_OnAvailableGamesUpdated;
					DoWOnlineManager.Instance.Lobby.OnPlayerExitWaitingGame -= Lobby_OnPlayerExitWaitingGame;
					DoWOnlineManager.Instance.Lobby.Gameplay.OnGameStarted -= OnGameStartedHandler;

					if (DoWOnlineManager.Instance.Lobby.Players != null)
					{
						DoWOnlineManager.Instance.Lobby.Players.LobbyPlayerInfoEvent -= Players_LobbyPlayerInfoEvent;
					}
				}
			}

			if(NetworkChecker.IsInstantiated)
			{
				NetworkChecker.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
			}
			base.OnDestroy();
        }

		private void ApplicationPaused()
		{
			Debug.Log("Screen_Matchmaking::ApplicationPaused");
		}
        
        private void ApplicationResumed()
        {
            Debug.Log("Screen_Matchmaking::ApplicationResumed");

            // On resume, BacktoMenu is handed to the reconnection popup as its callback instead of
            // leaving the lobby here.
            DoWOnlineManager.Instance.ShowReconnectionPopup(BacktoMenu);
        }
        
		/// <summary>
		/// Stores the game details in persistence first, because every join call below reads
		/// game_id from there.
		/// </summary>
		public override void InitInfos(System.Object aInfos)
		{
			// Memorize information for persistence loader (send back game details)
			DoWOnlineManager.Instance.Persistence.CurrentGameDetails = ((ScreenMatchMakingInfos)aInfos).Details;
			// A private game forces the InvitationGame option on, and that option alone routes the
			// join to JoinInvitationGame.
			if(((ScreenMatchMakingInfos)aInfos).PrivateGame && !Game.Instance.Setup.OptionIsActive(EGameOption.InvitationGame) )
			{
				Game.Instance.Setup.Options.Add(EGameOption.InvitationGame);
			}

			// Without the invitation option there are two cases. A game_id above 0 joins that game
			// with the password, or an empty string if none. A game_id of 0 or less calls JoinGame
			// with the password alone, which may be null.
			if(Game.Instance.Setup.Options.Contains(EGameOption.InvitationGame))
			{
				Game.Instance.MatchMaking.JoinInvitationGame(DoWOnlineManager.Instance.Persistence.CurrentGameDetails.game_id);
			}
			else if(DoWOnlineManager.Instance.Persistence.CurrentGameDetails.game_id > 0L && !Game.Instance.Setup.Options.Contains(EGameOption.InvitationGame))
			{
				Game.Instance.MatchMaking.JoinGame(DoWOnlineManager.Instance.Persistence.CurrentGameDetails.game_id, ((ScreenMatchMakingInfos)aInfos).Password ?? string.Empty);
			}
			else
			{
				Game.Instance.MatchMaking.JoinGame(((ScreenMatchMakingInfos)aInfos).Password);
			}

			base.InitInfos(aInfos);
		}

        /// <summary>
        /// Detaches itself before reporting the disconnect. A run of failed pings therefore raises
        /// OnDisconnectedFromServerEvent once rather than on every loop.
        /// </summary>
        public void OnNetworkCheckLoop(Boolean aNetworkAvailable)
        {
            if(aNetworkAvailable == false)
            {
                NetworkChecker.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
                Game.Instance.OnDisconnectedFromServerEvent();
            }
        }

		/// <summary>
		/// Cancels the invitation countdown on every call. It then asks the gameplay layer to start
		/// with the current player count, but only when this client hosts matchmaking or
		/// aForceStart is set. waitTest forces the start when the first player has been replaced by
		/// a bot.
		/// </summary>
		private void StartGame(Boolean aForceStart)
		{
            Debug.Log("1 - Screen_MatchMaking::StartGame()");

			if(m_InvitationTimeoutCoroutine != null)
			{
				StopCoroutine(m_InvitationTimeoutCoroutine);
				m_InvitationTimeoutCoroutine = null;
			}

            Debug.Log("2 - Screen_MatchMaking::StartGame()");

            if(Game.Instance.MatchMaking.IsHostMatchMaking() || aForceStart)
			{
                Debug.Log("3 - Screen_MatchMaking::StartGame()");

				DoWOnlineManager.Instance.Lobby.Gameplay.StartGame(m_Players.Count);
			}
		}

		// Now that setup is received => launch game
		public void TriggerGameTransition()
		{
			StartCoroutine(TriggerGameTransitionCoroutine());
		}

		/// <summary>
		/// Shows the start animation for 2.5 seconds of scaled time, then creates the game directly
		/// with MatchMakingScreen as the origin. It is used when characters are random and no
		/// selection screen is needed.
		/// </summary>
		public IEnumerator TriggerGameTransitionCoroutine()
		{
			m_StartAnimation.SetActive(true);

			yield return new WaitForSeconds(2.5f);

			m_StartAnimation.SetActive(false);

			Debug.Log("DistantGameplayLogic - MessageType.GameRandomCharacterStarted");
			Debug.Log("Screen_MatchMaking::TriggerGameTransitionCoroutine() -------> L213");

			Game.Instance.CreateGame(EScreen.MatchMakingScreen);
        }
        #endregion

        #region HANDLERS

        /// <summary>
        /// Runs when the server reports the game created. It locks the lobby, replaces the local
        /// list with the server's players, picks the Start state and asks to start.
        /// </summary>
        private void ServerConnection_OnGameCreated(GameCreatedRequest obj)
		{
            Debug.Log("Screen_Matchmaking::ServerConnection_OnGameCreated");

			// m_GameStarted is set only when a back button exists. While it is true,
			// Lobby_OnAvailableGamesUpdated stops overwriting the list.
			if (m_BackButton != null)
			{
				m_BackButton.interactable = m_BackButton.blocksRaycasts = false;
				m_BackButton.alpha = 0.75f;

                m_GameStarted = true;
			}

			Debug.Log("Screen_Matchmaking.ServerConnection_OnGameCreated()");
			DoWOnlineManager.Instance.Persistence.CurrentGameDetails = obj.details;

			// Reset players
			Debug.Log("> m_Players.Count: " + m_Players.Count);

			// Cleared first so players absent from the server's list are dropped. AddPlayer with
			// aJoining false then re-adds the rest.
			ClearPlayers();

			List<com.zenmerix.Player> tPlayerList = obj.details.players;

			for (Int32 i = 0; i < tPlayerList.Count; ++i)
			{
				Debug.Log("  + players[" + i + "] = " + tPlayerList[i].name);
				AddPlayer(tPlayerList[i], false);
			}

			UpdatePlayers();

			UpdateSlots(m_Players.Count);

			// The Start state chosen here is what waitTest later checks before forcing a start.
			if (Game.Instance.Setup.IsOnline)
			{
				// Get saved config
				GameConfiguratonData tConfig = Game.Instance.MatchMaking.GetGameConfiguration((GameDetails)DoWOnlineManager.Instance.Persistence.CurrentGameDetails);

				if(Game.Instance.MatchMaking.IsPrivateGame(tConfig))
				{
					Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.StartPrivateGame);
				}
				else
				{
					Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.StartPublicGame);
				}
			}

			// With no players the handler logs an error and returns without calling StartGame, so
			// the matchmaking state stays where it was set above.
			if (DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players.Count > 0)
			{
				Debug.Log("Player " + DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players[0].id +
					" should start the game (" + DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players[0].name + ")");
			}
			else
			{
				Debug.LogError("Game details returned with 0 players");
				return;
			}

			// Only the host actually triggers the gameplay start; other clients just cancel their
			// invitation countdown here.
			StartGame(false);
		}

		/// <summary>
		/// Random-character games skip character selection and go straight to CreateGame. Otherwise
		/// the id from GetFirstToSelectCharacter is passed to the selection screen.
		/// </summary>
		private void OnGameStartedHandler()
		{
			Debug.Log("Screen_MatchMaking::OnGameStartedHandler()");

			int firstToSelectCharacter = DoWOnlineManager.Instance.Lobby.Gameplay.GetFirstToSelectCharacter();

			if(Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
			{
				TriggerGameTransition();
			}
			else
			{
				TriggerCharacterSelectionScreenTransition(firstToSelectCharacter);
			}
        }

		/// <summary>
		/// Rebuilds the list from the stored game details with aJoining true, so other players
		/// without a recorded acceptance show the Public_Wait4Player prefab. The invitee then gets
		/// the green check if they accepted, and UpdatePlayers runs again to re-sync setup and
		/// seats.
		/// </summary>
		private void ServerConnection_InvitationAnswered(InvitationAnsweredRequest obj)
		{
			Debug.Log("Screen_Matchmaking::ServerConnection_InvitationAnswered");

			// Reset player names when game details received
			UpdatePlayerList(DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players, true);

			com.zenmerix.Player tAnsweredPlayer = obj.invitee;

			// make green check appear on player who accepted invitation
			if (obj.accept)
			{
				m_Players[tAnsweredPlayer.w_w_w_id].Prefab = MatchMaking_Player_Item.PrefabType.PlayerNotYou_GreenCheck;
			}

			UpdatePlayers();
		}

        /// <summary>
        /// Unlike UpdatePlayerList, this adds to the existing list without clearing it, so players
        /// absent from gameDetail stay; AddPlayer ignores duplicates. The saved configuration then
        /// fills the details panel and selects the Wait state for a private or public game.
        /// </summary>
        private void Lobby_OnGameCreated(GameDetails gameDetail)
        {
			Debug.Log("Screen_Matchmaking.Lobby_OnGameCreated()");

			foreach (com.zenmerix.Player p in gameDetail.players)
            {
				AddPlayer(p, false);
			}

			UpdatePlayers();
			UpdateSlots(m_Players.Count);

			// Get saved config
			GameConfiguratonData tConfig = Game.Instance.MatchMaking.GetGameConfiguration((GameDetails)DoWOnlineManager.Instance.Persistence.CurrentGameDetails);

			GameDetailsPanel.SetVariants(tConfig.variantes);
			GameDetailsPanel.SetOptions(tConfig.options);

			if(Game.Instance.MatchMaking.IsPrivateGame(tConfig))
			{
				Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.WaitPrivateGame);
			}
			else
			{
				Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.WaitPublicGame);
			}
		}

		/// <summary>
		/// Scans the published game list for the game stored in persistence and rebuilds the player
		/// list from it with aJoining false. Once the server has created the game, these updates
		/// are ignored.
		/// </summary>
		private void Lobby_OnAvailableGamesUpdated(GameList gameList)
        {
			Debug.Log("Screen_Matchmaking::Lobby_OnAvailableGamesUpdated");

            if(m_GameStarted == false)
            {
                foreach (var t in gameList.games)
                {
                    if (DoWOnlineManager.Instance.Persistence.CurrentGameDetails != null && DoWOnlineManager.Instance.Persistence.CurrentGameDetails.game_id == t.game_id)
                    {
                        List<com.zenmerix.Player> tPlayers = t.players;
                        UpdatePlayerList(tPlayers);
                    }
                }
            }
        }
        
        /// <summary>
        /// Blanks the departed player's slot first, then unhooks and removes their entry. The back
        /// button is re-enabled at full opacity even if ServerConnection_OnGameCreated had locked
        /// it; m_GameStarted stays set.
        /// </summary>
        private void Lobby_OnPlayerExitWaitingGame(com.zenmerix.Player player)
        {
			Debug.Log("Screen_Matchmaking.Lobby_OnPlayerExitWaitingGame()");

			ResetSlot(FindPlayerSlot(player));

            if (player != null)
            {
				if (m_Players[player.w_w_w_id] != null)
                {
					m_Players[player.w_w_w_id].OnNameClicked -= OnPlayerClick;
					m_Players.Remove(player.w_w_w_id);
				}
			}

			if (m_BackButton != null)
			{
				m_BackButton.interactable = m_BackButton.blocksRaycasts = true;
				m_BackButton.alpha = 1.0f;
			}
		}
        
        /// <summary>
        /// Same merge as Lobby_OnGameCreated, fed from the game carried by the new-player request.
        /// </summary>
        private void Lobby_OnNewPlayerJoinWaitingGame(LobbyNewPlayerRequest playerRequest)
        {
			Debug.Log("Screen_Matchmaking.Lobby_OnNewPlayerJoinWaitingGame()");

			foreach (var p in playerRequest.game.players)
            {
				AddPlayer(p, false);
			}

			UpdatePlayers();
			UpdateSlots(m_Players.Count);

			// Get saved config
			GameConfiguratonData tConfig = Game.Instance.MatchMaking.GetGameConfiguration((GameDetails)DoWOnlineManager.Instance.Persistence.CurrentGameDetails);

			GameDetailsPanel.SetVariants(tConfig.variantes);
			GameDetailsPanel.SetOptions(tConfig.options);

			if (Game.Instance.MatchMaking.IsPrivateGame(tConfig))
			{
				Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.WaitPrivateGame);
			}
			else
			{
				Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.WaitPublicGame);
			}
		}

		/// <summary>
		/// Ignores info for anyone but the player whose details are on screen.
		/// </summary>
		private void Players_LobbyPlayerInfoEvent(LobbyPlayerInfoRequest playerInfoRequest)
		{
			Debug.Log("Screen_Matchmaking.Players_LobbyPlayerInfoEvent()");

			if (m_CurrentPlayerId == playerInfoRequest.player.w_w_w_id)
			{
				PlayerDetails.SetPlayer(playerInfoRequest.player);
			}
        }

        private void DoWOnlineManager_ServerConnection_OnPlayerReplacedHandler(PlayerReplacedRequest replace)
		{
			Debug.Log("Screen_Matchmaking.DoWOnlineManager_ServerConnection_OnPlayerReplacedHandler()");

			// The actual update is deferred to waitTest.
			StartCoroutine(waitTest(replace));
        }

		/// <summary>
		/// After a 0.5-second wait, marks the replaced player as a bot, treating player_id as a
		/// 1-based position: player_id 3 sets players[2].is_bot. If players[0], the player logged
		/// as the one who should start, is now a bot while matchmaking is still in a Start state,
		/// the next human in the list may force the start.
		/// </summary>
		private IEnumerator waitTest(PlayerReplacedRequest replace)
        {
			yield return new WaitForSeconds(0.5f);

			DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players[replace.player_id - 1].is_bot = true;

			if (DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players[0].is_bot)
			{
				// If still in the StartGame state => resume process
				if (Game.Instance.MatchMaking.m_State == MatchMakingManager.EMatchMakingState.StartPrivateGame ||
					Game.Instance.MatchMaking.m_State == MatchMakingManager.EMatchMakingState.StartPublicGame)
				{
					// The loop stops at the first human player after index 0. The start is forced
					// only when that player is the connected player.
					for (int i = 1; i < DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players.Count; ++i)
					{
						if (!DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players[i].is_bot)
						{
							if (DoWOnlineManager.Instance.Persistence.CurrentGameDetails.players[i].w_w_w_id == DoWOnlineManager.Instance.Persistence.ConnectedPlayer.w_w_w_id)
							{
								StartGame(true);

								break;
							}
							break;
						}
					}
				}
			}
		}

        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Rebuilds with aJoining false, so other players without an acceptance get the
        /// PlayerJoining prefab.
        /// </summary>
        private void UpdatePlayerList(List<com.zenmerix.Player> players)
		{
			UpdatePlayerList(players, false);
		}

        /// <summary>
        /// Full rebuild. It unhooks and drops every entry, re-adds the given players in order,
        /// re-syncs setup and seats, then blanks the slots past the player count.
        /// </summary>
        private void UpdatePlayerList(List<com.zenmerix.Player> players, Boolean aJoining)
        {
			Debug.Log("Screen_Matchmaking.UpdatePlayerList()");

			ClearPlayers();

            foreach (var p in players)
			{
				AddPlayer(p, aJoining);
			}

			UpdatePlayers();
			UpdateSlots(m_Players.Count);
		}

        private void ClearPlayers()
        {
			Debug.Log("Screen_Matchmaking.ClearPlayers()");

            foreach (KeyValuePair<int, MatchMaking_Player_Item> tPair in m_Players)
            {
				tPair.Value.OnNameClicked -= OnPlayerClick;
            }

			m_Players.Clear();
		}

        /// <summary>
        /// Duplicate ids are skipped entirely, so an existing entry keeps its slot, name and
        /// prefab. A null player is logged and ignored.
        /// </summary>
        private void AddPlayer(com.zenmerix.Player player, Boolean aJoining)
        {
			if (player == null)
			{
				Debug.LogError("Screen_Matchmaking.AddPlayer: player is null!");
				return;
			}

			Debug.Log("Screen_Matchmaking.AddPlayer()");

			// Check if the player is already in my list
			if (!m_Players.ContainsKey(player.w_w_w_id))
			{
				// The slot is the first PlayerSlot not already held by a listed player. More
				// distinct players than PlayerSlot.Length throws an index exception.
				m_Players[player.w_w_w_id] = FindFreeSlot();

				m_Players[player.w_w_w_id].Name = player.name;
				m_Players[player.w_w_w_id].Player = player;

				m_Players[player.w_w_w_id].OnNameClicked += OnPlayerClick;

				// The connected player gets the PlayerIsYou_GreenCheck prefab. Others get a green
				// check only if their id is in InvitationAcceptedByPlayers.
				if (player.w_w_w_id == DoWOnlineManager.Instance.Persistence.ConnectedPlayer.w_w_w_id)
				{
					m_Players[player.w_w_w_id].Prefab = MatchMaking_Player_Item.PrefabType.PlayerIsYou_GreenCheck;
				}
				else
				{
					// In the fallback branch, aJoining true maps to Public_Wait4Player and false
					// maps to PlayerJoining.
					if (DoWOnlineManager.Instance.Persistence != null &&
						DoWOnlineManager.Instance.Persistence.InvitationAcceptedByPlayers != null &&
						DoWOnlineManager.Instance.Persistence.InvitationAcceptedByPlayers.Contains(player.w_w_w_id))
					{
						// the player has accepted invitation
						m_Players[player.w_w_w_id].Prefab = MatchMaking_Player_Item.PrefabType.PlayerNotYou_GreenCheck;
					}
					else
					{
						// keep the invitation icon until he answers
						m_Players[player.w_w_w_id].Prefab = aJoining ?
                            MatchMaking_Player_Item.PrefabType.Public_Wait4Player : MatchMaking_Player_Item.PrefabType.PlayerJoining;
					}
				}
			}
		}
        
        /// <summary>
        /// Returns the first PlayerSlot entry not yet used as a value in m_Players, scanning in
        /// array order. A slot freed by a departure is therefore reused before later ones.
        /// </summary>
        private MatchMaking_Player_Item FindFreeSlot()
        {
            for (int i = 0; i < PlayerSlot.Length; ++i)
            {
                if (!m_Players.ContainsValue(PlayerSlot[i]))
                {
                    return PlayerSlot[i];
                }
            }
            return PlayerSlot[m_Players.Count];
        }

        private void ResetSlots(Int32 startIndex = 0)
        {
			Debug.Log("Screen_Matchmaking.ResetSlots: from " + startIndex + " to " + Game.Instance.Setup.NumberOfPlayers);

			for (int i = startIndex; i < Game.Instance.Setup.NumberOfPlayers; ++i)
			{
				PlayerSlot[i].Prefab = MatchMaking_Player_Item.PrefabType.Public_Wait4Player;
				PlayerSlot[i].Player = null;
				PlayerSlot[i].Number = i + 1;
			}
        }
        
        /// <summary>
        /// Ignores -1, the not-found result of FindPlayerSlot, and any index at or beyond
        /// NumberOfPlayers. Otherwise it restores the waiting prefab, clears the player and
        /// renumbers the slot as aSlot + 1.
        /// </summary>
        private void ResetSlot(Int32 aSlot)
        {
			if(aSlot < 0) return;

			if (aSlot < Game.Instance.Setup.NumberOfPlayers)
            {
				PlayerSlot[aSlot].Prefab = MatchMaking_Player_Item.PrefabType.Public_Wait4Player;
				PlayerSlot[aSlot].Player = null;
				PlayerSlot[aSlot].Number = aSlot + 1;
			}
		}
        
        /// <summary>
        /// Blanks every slot from startIndex up to NumberOfPlayers - 1, and slots below startIndex
        /// keep what AddPlayer set. Callers pass m_Players.Count: with 3 players and
        /// NumberOfPlayers 4, only index 3 becomes a waiting slot numbered 4.
        /// </summary>
        private void UpdateSlots(Int32 startIndex = 0)
        {
			Debug.Log("Screen_Matchmaking.UpdateSlots: from " + startIndex + " to " + Game.Instance.Setup.NumberOfPlayers);

            for (int i = startIndex; i < Game.Instance.Setup.NumberOfPlayers; ++i)
            {
				PlayerSlot[i].Prefab = MatchMaking_Player_Item.PrefabType.Public_Wait4Player;
				PlayerSlot[i].Player = null;
				PlayerSlot[i].Number = i + 1;
            }
        }

        /// <summary>
        /// Linear search by w_w_w_id over the players attached to slots. It returns -1 when no slot
        /// holds the player.
        /// </summary>
        private Int32 FindPlayerSlot(com.zenmerix.Player player)
        {
            Int32 tSlot = -1;
            for (int i = 0; i < PlayerSlot.Length; ++i)
            {
                if (PlayerSlot[i].Player != null && player.w_w_w_id == PlayerSlot[i].Player.w_w_w_id)
                {
                    return i;
                }
            }
            return tSlot;
        }

        /// <summary>
        /// Rebuilds the shared game setup from m_Players. It clears Characters, DowPlayers,
        /// DowPlayersById and the seat list, collects each item's player, then passes that list to
        /// RefreshPlayerSeat with an empty id list.
        /// </summary>
        public void UpdatePlayers()
		{
			Int32 tCount = 0;

			Game.Instance.Setup.Characters.Clear();
			Game.Instance.Setup.DowPlayers.Clear();
			Game.Instance.Setup.DowPlayersById.Clear();

			DoWOnlineManager.Instance.Lobby.Gameplay.PlayersSeats.Clear();
			List<com.zenmerix.Player> tPlayers = new List<com.zenmerix.Player>();

			foreach (KeyValuePair<Int32, MatchMaking_Player_Item> tItem in m_Players)
			{
				if (tItem.Value != null && tItem.Value.Player != null)
				{
					if (tItem.Value.Player != null)
						Debug.Log("playerName=" + tItem.Value.Name + ", w_w_w_id=" + tItem.Value.Player.w_w_w_id);
					else
						Debug.Log("playerName=" + tItem.Value.Name + ",with playerItem.Value.Player null");
					tPlayers.Add(tItem.Value.Player);
					// This map is keyed by Player.id, not by w_w_w_id.
					Game.Instance.Setup.DowPlayersById.Add(tItem.Value.Player.id, tItem.Value.Player);

					// Display player name
					tItem.Value.Number = tCount + 1;
					tItem.Value.Name = tItem.Value.Name;
				}
				else
				{
					Debug.LogError("player " + tItem.Key + " : playerItem.Value is null!");
				}
				++tCount;
			}

			DoWOnlineManager.Instance.Lobby.Gameplay.DistantGameplayComponent.RefreshPlayerSeat(tPlayers, new List<Int32>(0));
        }

        /// <summary>
        /// The two details panels and the two arrow sets are exclusive: player details show the
        /// left arrows, game details show the right arrows.
        /// </summary>
        public void ShowPlayerDetails()
        {
			ActivateArrow(true);

			GameDetailsPanel.gameObject.SetActive(false);
			PlayerDetailsPanel.gameObject.SetActive(true);
        }

        public void ShowGameDetails()
        {
			ActivateArrow(false);

			GameDetailsPanel.gameObject.SetActive(true);
			PlayerDetailsPanel.gameObject.SetActive(false);
        }

        private void ActivateArrow(Boolean aLeft)
        {
            for (int i = 0; i < m_LeftArrow.Length; ++i)
            {
				m_LeftArrow[i].SetActive(aLeft);
            }

			for (int j = 0; j < m_RightArrow.Length; ++j)
			{
				m_RightArrow[j].SetActive(!aLeft);
			}
		}

		private void OnGameplaySceneLoaded(String newScene)
		{
			BelmeZa.ScreenManager.OnLevelChanged -= OnGameplaySceneLoaded;

            Debug.Log("Screen_MatchMaking::OnGameplaySceneLoaded() -------> L619");

            Game.Instance.CreateGame(EScreen.None);
		}

		private void OnTransitionInDone(RData aTriggeringScreenRData, UIScreen aTriggeringScreen)
		{
			RDataAndLayer defaultTransition = EScreenMap.Value[EScreen.DefaultTransition];

			if (aTriggeringScreenRData.Equals(defaultTransition.m_Screen))
			{
				BelmeZa.ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;

				Game.Instance.ShowScreen(EScreen.GameLoadingScreen);

                RDataAndLayer bg = EScreenMap.Value[EScreen.Background];
                Game.Instance.HideScreen(EScreen.Background, bg.m_Layer);

                Game.Instance.HideScreen(EScreen.MenuTopScreen);

                Game.Instance.HideScreen(EScreen.MatchMakingScreen);
			}
		}

		public void TriggerCharacterSelectionScreenTransition(Int32 aFirstPlayer)
        {
            Debug.Log("Screen_Matchmaking::TriggerCharacterSelectionScreenTransition()");

            StartCoroutine(TransitionCharacterScreenAnimationCoroutine(aFirstPlayer));
        }

        /// <summary>
        /// Uses the same 2.5-second start animation as TriggerGameTransitionCoroutine, but ends by
        /// switching to the character selection screen with aFirstPlayer as its info.
        /// </summary>
        public IEnumerator TransitionCharacterScreenAnimationCoroutine(Int32 aFirstPlayer)
        {
            Debug.Log("Screen_Matchmaking::TransitionCharacterScreenAnimationCoroutine()");

            m_StartAnimation.SetActive(true);

            yield return new WaitForSeconds(2.5f);

            m_StartAnimation.SetActive(false);

			Game.Instance.ChangeScreen(EScreen.CharacterSelectionScreen, aFirstPlayer);
            Debug.Log("Screen_Matchmaking::TransitionCharacterScreenAnimationCoroutine : " + aFirstPlayer);
			Debug.Log("<color=green>" + Game.Instance.Setup.OnlineStartingPlayerId + " will start the match</color> ");
			Debug.Log("<color=green>" + aFirstPlayer + " will choose his character</color> ");
		}

        //Called from UnityEditor
        public void OnPlayerClick(com.zenmerix.Player player)
        {
            SetPlayerDetails(player);
        }

        /// <summary>
        /// Recording the id lets later LobbyPlayerInfoEvent updates for the same player refresh the
        /// panel. The panel itself is not brought to the front here.
        /// </summary>
        private void SetPlayerDetails(com.zenmerix.Player player)
        {
			m_CurrentPlayerId = player.w_w_w_id;
			PlayerDetails.SetPlayer(player);
        }

		/// <summary>
		/// Invitation games first leave the invitation lobby with the stored game details and the
		/// invited ids; every path then returns to the menu.
		/// </summary>
		public void OnBackToMenuClick()
		{
			if (Game.Instance.Setup.OptionIsActive(EGameOption.InvitationGame))
			{
				DoWOnlineManager.Instance.Lobby.LeaveInvitationGameLobby(
					DoWOnlineManager.Instance.Persistence.CurrentGameDetails,
					DoWOnlineManager.Instance.Lobby.Game.m_invitedPlayersID);
			}
			GoBackToMenu();
		}

		public void GoBackToMenu()
		{
			BacktoMenu();
		}

		/// <summary>
		/// Leaves matchmaking, resets the state to None and the game setup, and clears quick play
		/// before swapping screens, so the classic-mode screen opens on a reset setup.
		/// </summary>
		private void BacktoMenu()
        {
            Debug.Log("Screen_MatchMaking::BackToMenu()");

            Game.Instance.MatchMaking.LeaveMatchMaking();

            // Back to initial state
            Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.None);

            // Reset generic characters
            Game.Instance.Setup.ResetGameValue();

            // Reset quick play mode
            Game.Instance.Setup.IsQuickPlay = false;

            Game.Instance.ShowScreen(EScreen.ClassicModeScreen);
            Game.Instance.HideScreen(EScreen.MatchMakingScreen);
        }
	
		//Called from UnityEditor
		public void SendInvitation(List<Int32> aPlayerList)
		{
			// Send invitation to setupped players
			Game.Instance.MatchMaking.SetupInvitationMatchMaking(aPlayerList);

			// The countdown starts only after the invitation is set up, and StartGame is what
			// cancels it.
			StartInvitationTimer();
		}

		public void StartInvitationTimer()
		{
			m_InvitationTimeoutCoroutine = StartCoroutine(StartInvitationTimer_Coroutine());
		}

		/// <summary>
		/// Counts down INVITATION_TIMEOUT seconds one frame at a time. It then leaves through
		/// OnBackToMenuClick, which also leaves the invitation lobby when that option is set, and
		/// shows a popup with no cancel button.
		/// </summary>
		IEnumerator StartInvitationTimer_Coroutine()
		{
			Single tTimer = INVITATION_TIMEOUT;

			while(tTimer > 0.0f)
			{
				tTimer -= Time.deltaTime;
				yield return null;
			}

            OnBackToMenuClick();

			GenericPopupScreenInfos tInfos = new GenericPopupScreenInfos();

            tInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
			tInfos.Desc = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_INVITE_QUIT_LOBBY_DESC"));
			tInfos.DisplayCamcelBtn = false;

			Game.Instance.ShowScreen(EScreen.GenericPopupScreen, tInfos);
		}
		#endregion
	}
}
