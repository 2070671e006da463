/*
 * Gathers the online lobby behind one object: the constructor builds the players, games, chat and
 * gameplay logic blocks plus the invitation manager, Init subscribes to their events and Dispose
 * unsubscribes and tears them down. Server answers arrive through those events and are turned into
 * shared state (Profiles, ChatMessageList, GameList) and into this class's own events for the
 * screens. Invitations travel as chat commands: incoming ones go to InviteManager, whose accept or
 * reject answers come back here and are sent to the other invited players. Init must run before
 * any event can arrive, and Dispose only acts after Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.garrarel.coltexpress;
using com.zenmerix;
using com.zenmerix.@async;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;

/// <summary>
/// Everything of the online lobby once the player is logged in: the logic blocks for players,
/// games, chat and the game being played, and what the screens read from them (open games,
/// chat lines, player profiles).
/// </summary>
public class Lobby : IDisposable
{
	public event Action<GameDetails> OnGameCreated;
	public event Action<GameList> OnAvailableGamesUpdated;
	public event Action<com.zenmerix.Player> OnPlayerExitWaitingGame;
	public event Action<LobbyJoinDeniedRequest> OnJoinGameDenied;
	public event Action<LobbyPlayerInfoRequest> OnPlayerInfoRequested;
	public event Action<ChatEntry> OnMessageRecieved;

	public LobbyPlayersLogic Players { get; private set; }
	public LobbyGameLogic Game { get; private set; }
	public ChatLogic Chat { get; private set; }
	public DistantGameplayLogic Gameplay { get; private set; }
	public InviteManager Invites { get; private set; }

	/// <summary>
	/// Keyed by the player's w_w_w_id; entries are added by AskPlayerInfo and replaced whenever the
	/// player's info comes in.
	/// </summary>
	public Dictionary<int, LobbyProfileData> Profiles = new Dictionary<int, LobbyProfileData>();
	public List<ChatEntry> ChatMessageList = new List<ChatEntry>();
	public GameList GameList;
	/// <summary>
	/// Only ever cleared in this class; CheckAlreadyInGame waits until it holds a list.
	/// </summary>
	public List<StatusReport> m_AllGameStatusReport;

	private readonly Persistence m_Persistence;
	/// <summary>
	/// Makes Init and Dispose idempotent, so a second call of either does not subscribe or
	/// unsubscribe the handlers twice.
	/// </summary>
	private bool m_IsInitialized;

	public Lobby(ServerConnection aServerConnection, Persistence aPersistence)
	{
		m_Persistence = aPersistence;
		Players = new LobbyPlayersLogic(aServerConnection, aPersistence);
		Game = new LobbyGameLogic(aServerConnection, aPersistence);
		Chat = new ChatLogic(aServerConnection, aPersistence);
		Gameplay = new DistantGameplayLogic(aServerConnection, aPersistence);
		Invites = new InviteManager();
	}

	public void Init()
	{
		if (m_IsInitialized)
		{
			return;
		}
		m_IsInitialized = true;
		Players.Init();
		Game.Init();
		Chat.Init();
		Gameplay.Init();
		Players.LobbyPlayerInfoEvent += Players_LobbyPlayerInfoEvent;
		Game.LobbyOpenGameListEvent += Game_LobbyOpenGameListEvent;
		Game.LobbyGameCreatedEvent += Game_LobbyGameCreatedEvent;
		Game.LobbyJoinDeniedEvent += Game_LobbyJoinDeniedEvent;
		Game.LobbyPlayerLeftGameEvent += Game_LobbyPlayerLeftGameEvent;
		Chat.ClientChatEvent += Chat_ClientChatEvent;
		Chat.ClientSendCommandChatEvent += Chat_ClientSendCommandChatEvent;
		Chat.ClientResponseCommandChatEvent += Chat_ClientResponseCommandChatEvent;
		Chat.ClientLeaveLobbyCommandChatEvent += Chat_ClientLeaveLobbyCommandChatEvent;
		Invites.SendAcceptInvitation += Invites_SendAcceptInvitation;
		Invites.SendRejectInvitation += Invites_SendRejectInvitation;
	}

	public void Dispose()
	{
		if (!m_IsInitialized)
		{
			return;
		}
		m_IsInitialized = false;
		Players.LobbyPlayerInfoEvent -= Players_LobbyPlayerInfoEvent;
		Game.LobbyOpenGameListEvent -= Game_LobbyOpenGameListEvent;
		Game.LobbyGameCreatedEvent -= Game_LobbyGameCreatedEvent;
		Game.LobbyJoinDeniedEvent -= Game_LobbyJoinDeniedEvent;
		Game.LobbyPlayerLeftGameEvent -= Game_LobbyPlayerLeftGameEvent;
		Chat.ClientChatEvent -= Chat_ClientChatEvent;
		Chat.ClientSendCommandChatEvent -= Chat_ClientSendCommandChatEvent;
		Chat.ClientResponseCommandChatEvent -= Chat_ClientResponseCommandChatEvent;
		Chat.ClientLeaveLobbyCommandChatEvent -= Chat_ClientLeaveLobbyCommandChatEvent;
		Invites.SendAcceptInvitation -= Invites_SendAcceptInvitation;
		Invites.SendRejectInvitation -= Invites_SendRejectInvitation;
		// The handlers are removed before the blocks are disposed, so a block being torn down
		// cannot call back into this lobby.
		Players.Dispose();
		Game.Dispose();
		Chat.Dispose();
		Gameplay.Dispose();
		// Cleared so that a later Init starts without the old game list or the old status reports,
		// and CheckAlreadyInGame waits again.
		GameList = null;
		m_AllGameStatusReport = null;
		ChatMessageList.Clear();
	}

	/// <summary>
	/// The id of the game the player is seated in, from the last status reports, or -1.
	/// </summary>
	public long IsPlayerBusy(int aWwwId)
	{
		if (m_AllGameStatusReport != null)
		{
			// The first report with status Playing that seats the player wins; reports of waiting
			// or finished games are skipped.
			foreach (StatusReport report in m_AllGameStatusReport)
			{
				if (report.status == GameStatus.Playing && report.players.Exists(p => p.w_w_w_id == aWwwId))
				{
					return report.game_id;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Once the status reports have come after the login, a game the player is still seated in is
	/// resumed.
	/// </summary>
	public IEnumerator CheckAlreadyInGame()
	{
		// Checks once per frame; disposing the lobby ends the wait, and the check after the loop
		// then stops the coroutine.
		while (m_IsInitialized && m_AllGameStatusReport == null)
		{
			yield return null;
		}
		if (!m_IsInitialized || m_Persistence.ConnectedPlayer == null)
		{
			yield break;
		}
		long gameId = IsPlayerBusy(m_Persistence.ConnectedPlayer.w_w_w_id);
		if (gameId != -1)
		{
			// The report is searched again by id so the whole report, not just the id, is handed
			// to ResumeSyncGame.
			Game.ResumeSyncGame(m_AllGameStatusReport.Find(r => r.game_id == gameId));
		}
	}

	public void AskPlayerInfo(Component aRequester, int aWwwId, string aName)
	{
		// A profile with only the name is stored at once, so screens have an entry to show before
		// the player's info arrives; an existing entry is kept.
		if (!Profiles.ContainsKey(aWwwId))
		{
			Profiles[aWwwId] = new LobbyProfileData(aName, aWwwId);
		}
		Players.AskPlayerInfos(aWwwId);
	}

	public void AddPlayerProfile(com.zenmerix.Player aPlayer)
	{
		// Replaces any existing entry as a whole, so fields loaded separately (icon, save data,
		// trophies) are lost unless the caller copies them back.
		Profiles[aPlayer.w_w_w_id] = new LobbyProfileData(aPlayer);
	}

	public void UpdateAllPlayersProfilesStats()
	{
		// Iterates over a copy of the keys, so Profiles can be changed while the requests go out.
		foreach (int wwwId in new List<int>(Profiles.Keys))
		{
			Players.AskPlayerInfos(wwwId);
		}
	}

	public void DoWAccountManager_OnGetProfileGameData(bool aSuccess, SaveData aData, int aWwwId)
	{
		LobbyProfileData profile;
		// Save data is kept only for a player who already has a profile; a failed load or an
		// unknown id leaves everything as it was.
		if (aSuccess && Profiles.TryGetValue(aWwwId, out profile))
		{
			profile.PlayerSaveData = aData;
		}
	}

	/// <summary>
	/// Builds the game's configuration from the setup and opens the game, as an invitation game
	/// when players are invited.
	/// </summary>
	public void CreateGame(string aAppName, int aNbPlayers, int aStartingPlayerId, List<int> aInvitedPlayers, int aTurnTimeout,
		List<EGameVariantType> aVariants, List<EGameOption> aOptions, List<EUnlockableWagonType> aUnlockedWagons,
		List<ECharacter> aCharacters, int aEnvironment, string aPassword)
	{
		GameConfiguratonData data = new GameConfiguratonData();
		// Random.Range with ints excludes the upper bound, so the seed lies in 0 to int.MaxValue -
		// 1.
		data.seed = UnityEngine.Random.Range(0, int.MaxValue);
		data.randomCharacter = aOptions.Contains(EGameOption.RandomCharacters);
		data.Environment = aEnvironment;
		// Variants, options and wagons travel as enum names and characters as their int values, so
		// renaming a member or changing a character's value alters what other clients read.
		data.variantes = aVariants.ConvertAll(v => v.ToString()).ToArray();
		data.options = aOptions.ConvertAll(o => o.ToString()).ToArray();
		data.unlockedWagons = aUnlockedWagons.ConvertAll(w => w.ToString()).ToArray();
		data.OnlineStartingPlayer = aStartingPlayerId;
		data.SelectedCharacters = aCharacters.ConvertAll(c => (int)c).ToArray();

		GameConfiguration configuration = new GameConfiguration();
		configuration.name = aAppName;
		configuration.data = ByteConverter.ObjectToByteArray(data);
		configuration.rated = aOptions.Contains(EGameOption.RankedGame);
		// Minimum and maximum are both set to aNbPlayers, fixing the game's player count.
		configuration.min_players = aNbPlayers;
		configuration.max_players = aNbPlayers;
		configuration.turn_timeout = aTurnTimeout;
		// Both the option and a list are needed: with InvitationGame but a null list, the game is
		// created as an ordinary online game.
		bool invitation = aOptions.Contains(EGameOption.InvitationGame) && aInvitedPlayers != null;
		// Example: no invitation and password "abc" gives a private game created through
		// CreateOnlineGame with "abc"; no invitation and a null password gives a public game with
		// an empty password.
		configuration.@private = invitation || !string.IsNullOrEmpty(aPassword);

		if (invitation)
		{
			Game.CreateInvitationGame(configuration, aInvitedPlayers);
		}
		else
		{
			Game.CreateOnlineGame(configuration, aPassword ?? string.Empty);
		}
	}

	/// <summary>
	/// Tells the invited players that this player left, then leaves the waiting game.
	/// </summary>
	public void LeaveInvitationGameLobby(IGameDetails aGameDetails, List<int> aInvitedPlayers)
	{
		if (aGameDetails != null && aInvitedPlayers != null && m_Persistence.ConnectedPlayer != null)
		{
			// The leave command is sent only when the game, the invited list and the connected
			// player are all known; the waiting game is left in every case.
			Chat.SendInvitationLeaveLobbyCommand(aGameDetails.game_id, aInvitedPlayers, m_Persistence.ConnectedPlayer.w_w_w_id);
		}
		Game.LeaveCurrentWaitingGame();
	}

	/// <summary>
	/// The player's profile is made again from his info (status, ranking, karma), keeping what was
	/// loaded for it; what shows him is told.
	/// </summary>
	private void Players_LobbyPlayerInfoEvent(LobbyPlayerInfoRequest aRequest)
	{
		LobbyProfileData known;
		// Read before AddPlayerProfile, because that call replaces the entry and would drop the
		// fields copied back below.
		Profiles.TryGetValue(aRequest.player.w_w_w_id, out known);
		AddPlayerProfile(aRequest.player);
		if (known != null)
		{
			LobbyProfileData profile = Profiles[aRequest.player.w_w_w_id];
			profile.ProfileIcon = known.ProfileIcon;
			profile.PlayerSaveData = known.PlayerSaveData;
			profile.Trophy = known.Trophy;
			profile.TrophyCompletion = known.TrophyCompletion;
		}
		// The dispatch broadcast goes out before this class's own event, so both kinds of listener
		// see the updated profile.
		BelmeZa.MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.PLAYER_INFO_UPDATE, aRequest.player);
		if (OnPlayerInfoRequested != null)
		{
			OnPlayerInfoRequested(aRequest);
		}
	}

	private void Game_LobbyOpenGameListEvent(GameList aGameList)
	{
		// Stored so that screens opened later can read the last open-game list without waiting for
		// the next update.
		GameList = aGameList;
		if (OnAvailableGamesUpdated != null)
		{
			OnAvailableGamesUpdated(aGameList);
		}
	}

	private void Game_LobbyGameCreatedEvent(LobbyGameCreatedRequest aRequest)
	{
		if (OnGameCreated != null)
		{
			OnGameCreated(aRequest.game);
		}
	}

	private void Game_LobbyJoinDeniedEvent(LobbyJoinDeniedRequest aRequest)
	{
		if (OnJoinGameDenied != null)
		{
			OnJoinGameDenied(aRequest);
		}
	}

	private void Game_LobbyPlayerLeftGameEvent(com.zenmerix.Player aPlayer)
	{
		if (OnPlayerExitWaitingGame != null)
		{
			OnPlayerExitWaitingGame(aPlayer);
		}
	}

	private void Chat_ClientChatEvent(ChatEntry aEntry)
	{
		// The history grows with every line until Dispose clears it.
		ChatMessageList.Add(aEntry);
		if (OnMessageRecieved != null)
		{
			OnMessageRecieved(aEntry);
		}
	}

	/// <summary>
	/// An invitation to this player, once the players' infos are in: queued and shown, its game
	/// named with its inviter.
	/// </summary>
	private void Chat_ClientSendCommandChatEvent(ChatLogic.ChatSendCommandEvent aEvent)
	{
		GameDetails details = new GameDetails();
		details.game_id = aEvent.gameId;
		// Only the host is put into the game's players; the whole list of invited players goes to
		// InviteManager separately, together with the players this player ignores.
		details.players.Add((com.zenmerix.Player)aEvent.players[aEvent.host]);
		Invites.AddInvitation(aEvent.players[aEvent.host], details, new List<IPlayer>(aEvent.players.Values), Players.GetIgnoredPlayers());
		Invites.ShowInvitation();
	}

	private void Chat_ClientResponseCommandChatEvent(ChatLogic.ChatResponseCommandEvent aEvent)
	{
		// Acceptances show nothing; only a declined invitation produces a popup.
		if (!aEvent.Accepted)
		{
			ShowInvitationRejected(aEvent, InviteManager.EInvitationRejectReason.Decline);
		}
	}

	private void Chat_ClientLeaveLobbyCommandChatEvent(ChatLogic.ChatInviteLeaveLobbyCommandEvent aEvent)
	{
		ShowInvitationRejected(aEvent, InviteManager.EInvitationRejectReason.LeaveLobby);
	}

	/// <summary>
	/// The others of the invitation are told that a player declined or left; he is not told himself.
	/// </summary>
	private void ShowInvitationRejected(ChatLogic.ChatInviteLeaveLobbyCommandEvent aEvent, InviteManager.EInvitationRejectReason aReason)
	{
		// aEvent.player is the id of the player who declined or left, also used to find him in
		// aEvent.players.
		if (aEvent.player != m_Persistence.ConnectedPlayer.w_w_w_id)
		{
			Invites.ShowInvitationRejectedPopup(aEvent.players[aEvent.player], aEvent.gameId, aReason);
		}
	}

	/// <summary>
	/// Takes the seat the invitation offers, tells the invitation's players and shows the waiting room.
	/// </summary>
	private void Invites_SendAcceptInvitation(IGameDetails aDetails, List<IPlayer> aInvitedPlayers)
	{
		// AcceptInvitation is given no game, so the invitation's details are stored in persistence
		// before it is called.
		m_Persistence.CurrentGameDetails = aDetails;
		Game.AcceptInvitation();
		// The answer carries every invited player's id so all of them learn that this player
		// accepted.
		Chat.SendInvitationResponseCommand(aDetails.game_id, aInvitedPlayers.ConvertAll(p => p.w_w_w_id), m_Persistence.ConnectedPlayer.w_w_w_id, true);
		ScreenMatchMakingInfos lInfos = new ScreenMatchMakingInfos();
		lInfos.PrivateGame = true;
		lInfos.Details = aDetails;
		com.garrarel.coltexpress.Game.Instance.HideScreen(EScreen.MenuTopScreen);
		com.garrarel.coltexpress.Game.Instance.ShowScreen(EScreen.MatchMakingScreen, lInfos, 10, false);
	}

	/// <summary>
	/// Declines without leaving the game the player may be in.
	/// </summary>
	private void Invites_SendRejectInvitation(IGameDetails aDetails, List<IPlayer> aInvitedPlayers)
	{
		// The decline goes straight to the server connection for the invitation's game only; the
		// others are then told with a false answer, which a client running this class shows as a
		// Decline popup.
		Game.ServerConnection.DeclineInvitation(aDetails.game_id);
		Chat.SendInvitationResponseCommand(aDetails.game_id, aInvitedPlayers.ConvertAll(p => p.w_w_w_id), m_Persistence.ConnectedPlayer.w_w_w_id, false);
	}
}
