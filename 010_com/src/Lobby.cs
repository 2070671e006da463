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

	public Dictionary<int, LobbyProfileData> Profiles = new Dictionary<int, LobbyProfileData>();
	public List<ChatEntry> ChatMessageList = new List<ChatEntry>();
	public GameList GameList;
	public List<StatusReport> m_AllGameStatusReport;

	private readonly Persistence m_Persistence;
	private bool m_IsInitialized;

	public Lobby(ServerConnection aServerConnection, Persistence aPersistence)
	{
		m_Persistence = aPersistence;
		Players = new LobbyPlayersLogic(aServerConnection, aPersistence);
		Game = new LobbyGameLogic(aServerConnection, aPersistence);
		Chat = new ChatLogic(aServerConnection, aPersistence);
		Gameplay = new DistantGameplayLogic(aServerConnection, aPersistence);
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
		Players.Dispose();
		Game.Dispose();
		Chat.Dispose();
		Gameplay.Dispose();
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
			Game.ResumeSyncGame(m_AllGameStatusReport.Find(r => r.game_id == gameId));
		}
	}

	public void AskPlayerInfo(Component aRequester, int aWwwId, string aName)
	{
		if (!Profiles.ContainsKey(aWwwId))
		{
			Profiles[aWwwId] = new LobbyProfileData(aName, aWwwId);
		}
		Players.AskPlayerInfos(aWwwId);
	}

	public void AddPlayerProfile(com.zenmerix.Player aPlayer)
	{
		Profiles[aPlayer.w_w_w_id] = new LobbyProfileData(aPlayer);
	}

	public void UpdateAllPlayersProfilesStats()
	{
		foreach (int wwwId in new List<int>(Profiles.Keys))
		{
			Players.AskPlayerInfos(wwwId);
		}
	}

	public void DoWAccountManager_OnGetProfileGameData(bool aSuccess, SaveData aData, int aWwwId)
	{
		LobbyProfileData profile;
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
		data.seed = UnityEngine.Random.Range(0, int.MaxValue);
		data.randomCharacter = aOptions.Contains(EGameOption.RandomCharacters);
		data.Environment = aEnvironment;
		data.variantes = aVariants.ConvertAll(v => v.ToString()).ToArray();
		data.options = aOptions.ConvertAll(o => o.ToString()).ToArray();
		data.unlockedWagons = aUnlockedWagons.ConvertAll(w => w.ToString()).ToArray();
		data.OnlineStartingPlayer = aStartingPlayerId;
		data.SelectedCharacters = aCharacters.ConvertAll(c => (int)c).ToArray();

		GameConfiguration configuration = new GameConfiguration();
		configuration.name = aAppName;
		configuration.data = ByteConverter.ObjectToByteArray(data);
		configuration.rated = aOptions.Contains(EGameOption.RankedGame);
		configuration.min_players = aNbPlayers;
		configuration.max_players = aNbPlayers;
		configuration.turn_timeout = aTurnTimeout;
		bool invitation = aOptions.Contains(EGameOption.InvitationGame) && aInvitedPlayers != null;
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
			Chat.SendInvitationLeaveLobbyCommand(aGameDetails.game_id, aInvitedPlayers, m_Persistence.ConnectedPlayer.w_w_w_id);
		}
		Game.LeaveCurrentWaitingGame();
	}

	private void Players_LobbyPlayerInfoEvent(LobbyPlayerInfoRequest aRequest)
	{
		if (aRequest.player != null && !Profiles.ContainsKey(aRequest.player.w_w_w_id))
		{
			AddPlayerProfile(aRequest.player);
		}
		if (OnPlayerInfoRequested != null)
		{
			OnPlayerInfoRequested(aRequest);
		}
	}

	private void Game_LobbyOpenGameListEvent(GameList aGameList)
	{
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
		ChatMessageList.Add(aEntry);
		if (OnMessageRecieved != null)
		{
			OnMessageRecieved(aEntry);
		}
	}
}
