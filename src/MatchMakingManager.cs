/*
 * Finds, joins or creates online games in a lobby for the local player, and records how far that
 * process has got in a state field. Entry points such as JoinGame, JoinInvitationGame and the
 * Setup*MatchMaking methods read the lobby's game list and narrow it through filter methods that
 * each take a list and return a list. They then either join the first remaining game whose
 * configuration name equals AppName or create a new game from the current setup. Options and
 * variants are stored as serialized bytes in each game's configuration and are decoded on demand,
 * by the filters and by SetupGameOptions. Shared mutable state includes the static AppName, the
 * stored password and player count, and the one-shot callbacks used by ChangeState.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using BelmeZa;
using com.zenmerix.async;
using System.Collections.Generic;
using System.Linq;
using ColtExpressDTO;
using RentaBex.PlayReal.Plugin.Network;
using com.zenmerix;
using com.garrarel.coltexpress;

/// <summary>
/// Lobby handlers are attached from a coroutine after start-up. When the application is paused, any
/// waiting game is left.
/// </summary>
public class MatchMakingManager : MonoBehaviour {
	
	/// <summary>
	/// AppName is both the name given to games this class creates and the only name GetAllGames
	/// keeps, so it splits the lobby into separate pools; MatchMakingFilter can narrow it further.
	/// </summary>
	protected static string AppName = Application.productName;


    /// <summary>
    /// In this class, code sets None, CreatePublicGame, CreatePrivateGame, JoinLobbyPrivateGame and
    /// JoinLobbyPublicGame, and LeaveMatchMaking acts only on the two Wait stages.
    /// </summary>
    public enum EMatchMakingState {
        None,

        ChooseCharacter,
        SearchServer,

        CreatePrivateGame,
        JoinLobbyPrivateGame,
        WaitPrivateGame,
        StartPrivateGame,
        PlayPrivateGame,

        CreatePublicGame,
        JoinLobbyPublicGame,
        WaitPublicGame,
        StartPublicGame,
        PlayPublicGame
    }

    /// <summary>
    /// Written only through ChangeStateSimple, which every transition path ends with.
    /// </summary>
    public EMatchMakingState m_State { get; private set; }

    /// <summary>
    /// Player count of the game being joined. SetupGameOptions copies it into the setup, so it must
    /// be set before that call or overwritten afterwards, as SetupGameToJoin does.
    /// </summary>
    private int m_MaxPlayers;
    /// <summary>
    /// Password used by custom matchmaking and forwarded to the lobby by CreateNewGame;
    /// SetupQuickMatchMaking resets it to null.
    /// </summary>
    private string m_Password;

    /// <summary>
    /// One-shot transition callbacks and their payloads. EndState and StartState each invoke their
    /// callback at most once and then clear it, so a callback set for one ChangeState never fires
    /// on a later one.
    /// </summary>
    private Action<EMatchMakingState, System.Object> m_CallbackEndState;
    private Action<EMatchMakingState, System.Object> m_CallbackStartState;
    private System.Object m_RawDataEndState;
    private System.Object m_RawDataStartState;

    /// <summary>
    /// Rebuilds AppName from the product name on every call, so filters don't stack: a filter
    /// "test" gives productName + "_test", and a null or empty filter restores the plain product
    /// name.
    /// </summary>
    public static void MatchMakingFilter(string filter)
	{
		AppName = Application.productName;
		if (!string.IsNullOrEmpty(filter))
		{
			AppName = AppName + "_" + filter;
		}
	}

    public bool IsHostMatchMaking()
    {
        if (MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails != null)
        {
            // The host is taken to be the first entry in the current game's player list. With no
            // current game the answer is false.
            return (MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id == MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails.players[0].w_w_w_id);
        }
        return false;
    }

	void Start ()
    {
        // Records None directly without running transition callbacks. The online manager may not
        // exist yet, so its hooks are attached by the coroutine.
        ChangeStateSimple(EMatchMakingState.None);
        StartCoroutine(WaitIntManager());
	}



    /// <summary>
    /// The IsInstantiated checks keep teardown from reaching a singleton that is already gone; each
    /// handler is detached only when its owner exists.
    /// </summary>
    public void OnDestroy()
    {
        if (MonoSingleton<DoWOnlineManager>.IsInstantiated)
        {
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.OnJoinGameDenied -= DoWOnlineManager_Lobby_OnJoinGameDenied;
        }

        if (MonoSingleton<ApplicationManager>.IsInstantiated)
        {
            MonoSingleton<ApplicationManager>.Instance.ApplicationPaused -= ApplicationManager_ApplicationPaused;
            MonoSingleton<ApplicationManager>.Instance.ApplicationResumed -= ApplicationManager_ApplicationResumed;
        }
    }

    /// <summary>
    /// Polls once per frame until the online manager exists, then attaches the lobby and server
    /// handlers.
    /// </summary>
    IEnumerator WaitIntManager()
    {
        while (!MonoSingleton<DoWOnlineManager>.IsInstantiated)
        {
            yield return new WaitForEndOfFrame();
        }

        
        MonoSingleton<DoWOnlineManager>.Instance.Lobby.OnJoinGameDenied += DoWOnlineManager_Lobby_OnJoinGameDenied;
        MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.GameCreatedEvent += DoWOnlineManager_ServerConnection_OnGameCreated;

        // Pause and resume handlers are attached one second after the lobby handlers, so a pause
        // in that window is not seen here.
        yield return new WaitForSeconds(1);
        MonoSingleton<ApplicationManager>.Instance.ApplicationPaused += ApplicationManager_ApplicationPaused;
        MonoSingleton<ApplicationManager>.Instance.ApplicationResumed += ApplicationManager_ApplicationResumed;
    }

    #region StateManager

    /// <summary>
    /// Sets the state without running any transition callbacks; every ChangeState path finishes
    /// here.
    /// </summary>
    public void ChangeStateSimple(EMatchMakingState aNextState)
    {
        Debug.Log("MatchMakingManager::ChangeStateSimple previus:" + m_State + " next:" + aNextState);
        m_State = aNextState;
    }

    /// <summary>
    /// Stores the payloads handed to the end and start callbacks, then continues through the
    /// callback overload, which continues through the bool overload.
    /// </summary>
    public void ChangeState(EMatchMakingState aNextState, System.Action<EMatchMakingState, System.Object> aEndCallback, System.Object aRawDataEnd, System.Action<EMatchMakingState, System.Object> aStartCallback, System.Object aRawDataStart, bool aEndStartInSameFrame)
    {
        m_RawDataEndState = aRawDataEnd;
        m_RawDataStartState = aRawDataStart;
        ChangeState(aNextState, aEndCallback, aStartCallback, aEndStartInSameFrame);
    }

    public void ChangeState(EMatchMakingState aNextState, System.Action<EMatchMakingState, System.Object> aEndCallback, System.Action<EMatchMakingState, System.Object> aStartCallback, bool aEndStartInSameFrame)
    {
        m_CallbackEndState = aEndCallback;
        m_CallbackStartState = aStartCallback;
        ChangeState(aNextState, aEndStartInSameFrame);
    }

    /// <summary>
    /// In the same-frame path the old state's end callback runs first, then the new state's start
    /// callback, and only then does m_State change, so during the start callback m_State still
    /// holds the old value. In the deferred path the end callback runs at once, because a coroutine
    /// runs up to its first yield inside StartCoroutine, and the start callback runs at end of
    /// frame. A second ChangeState in between replaces the stored start callback.
    /// </summary>
    public void ChangeState(EMatchMakingState aNextState, bool aEndStartInSameFrame)
    {
        Debug.Log("MatchMakingManager::ChangeState previus:" + m_State + " next:" + aNextState);

        if (aEndStartInSameFrame)
        {
            EndState(m_State);
            StartState(aNextState);
            ChangeStateSimple(aNextState);
        }
        else
        {
            StartCoroutine(WaitStateTransition(aNextState));
        }
    }

    private IEnumerator WaitStateTransition(EMatchMakingState aNextState)
    {
        EndState(m_State);
        yield return new WaitForEndOfFrame();
        StartState(aNextState);
        ChangeStateSimple(aNextState);
    }

    /// <summary>
    /// Receives the outgoing state, while StartState receives the incoming one. Each payload is
    /// cleared together with its callback.
    /// </summary>
    private void EndState(EMatchMakingState aState)
    {
        if (m_CallbackEndState != null)
        {
            m_CallbackEndState(aState, m_RawDataEndState);
        }

        m_CallbackEndState = null;
        m_RawDataEndState = null;
    }

    private void StartState(EMatchMakingState aState)
    {
        if (m_CallbackStartState != null)
        {
            m_CallbackStartState(aState, m_RawDataStartState);
        }

        m_CallbackStartState = null;
        m_RawDataStartState = null;
    }

    #endregion
    #region action

    /// <summary>
    /// A custom game with a password is created at once, to be joined with that password.
    /// </summary>
    public void JoinGame(string aPassword = null)
    {
        Debug.Log("MatchMakingManager::JoinGame");
        // The password stays stored for the custom path, where a non-empty value makes
        // SetupCustomMatchMaking create a game without searching. The quick path clears it.
        m_Password = aPassword;
        if (Game.Instance.Setup.IsQuickPlay)
        {
            SetupQuickMatchMaking();
        }
        else
        {
            SetupCustomMatchMaking();
        }
    }

    /// <summary>
    /// Joins a listed game by id. A game missing from the AppName-filtered list falls back to quick
    /// matchmaking, which drops the password. SetupGameOptions runs with the previous m_MaxPlayers,
    /// and SetupGameToJoin then resets the player count from the game itself.
    /// </summary>
    public void JoinGame(long aGameId, string aPassword = "")
    {
        Debug.Log("MatchMakingManager::JoinGame " + aGameId);
        GameDetails gameDetails = FindGameById(aGameId);
        if (gameDetails != null)
        {
            SetupGameOptions(gameDetails);
            SetupGameToJoin(gameDetails, aPassword);
        }
        else
        {
            SetupQuickMatchMaking();
        }
    }

    public void JoinInvitationGame(long aGameId)
    {
        Debug.Log("MatchMakingManager::SetupCustomMatchMaking " + aGameId);
        // Ids of zero or below open the invite screen instead of joining anything.
        if (aGameId > 0)
        {
            // A game missing from the lobby list keeps the invitation's own details.
            GameDetails invitedGame = FindGameById(aGameId);
            if (invitedGame != null)
            {
                MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails = invitedGame;
            }
            // A null player list means SetupInvitationMatchMaking never creates a game from here;
            // when the connection is authenticated it joins the current game details.
            SetupInvitationMatchMaking(null);
        }
        else
        {
            MonoSingleton<Game>.Instance.ShowScreen(EScreen.InviteScreen);
        }
    }

#endregion

    /// <summary>
    /// Returns an empty list while the lobby has no game list. Otherwise it keeps only games whose
    /// configuration name equals AppName, so games made under another filter are invisible.
    /// </summary>
    public List<GameDetails> GetAllGames()
    {
        var list = new List<GameDetails>();
        if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.GameList != null)
        {
            list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.GameList.games.FindAll(o => o.configuration.name == AppName);
        }
        return list;
    }

	/// <summary>
	/// Uses the configuration's private flag, while GetGamesWithoutInvitationGames looks at the
	/// decoded option names instead.
	/// </summary>
	public List<GameDetails> GetGameWithoutPrivateGames(List<GameDetails> aGames){
		List<GameDetails> listGamesWithoutPrivateGames = new List<GameDetails> ();

		for (var i = 0; i < aGames.Count; i++) {
			if(!aGames[i].configuration.@private)
			{
				listGamesWithoutPrivateGames.Add(aGames[i]);
			}
		}
		return listGamesWithoutPrivateGames;
	}
	
	/// <summary>
	/// Every game but the invitation games: a game with a password is private too, but it is
	/// listed, and its password asked.
	/// </summary>
	public List<GameDetails> GetGamesWithoutInvitationGames(List<GameDetails> aGames)
	{
		// Decodes every game's configuration bytes on each call and keeps those without the
		// InvitationGame option.
		return aGames.FindAll(g => !IsPrivateGame(GetGameConfiguration(g)));
	}

	/// <summary>
	/// The complement of GetGameWithoutPrivateGames: keeps only games whose private flag is set, in
	/// input order.
	/// </summary>
	public List<GameDetails> GetPrivateGames(List<GameDetails> aGames){
		List<GameDetails> listPrivateGames = new List<GameDetails> ();

		for (var i = 0; i < aGames.Count; i++) {
			if(aGames[i].configuration.@private)
			{
				listPrivateGames.Add(aGames[i]);
			}
		}
		return listPrivateGames;
	}
	
	/// <summary>
	/// Deserializes the configuration's data bytes. Filters call this once per game on every call,
	/// with no caching.
	/// </summary>
	public GameConfiguratonData GetGameConfiguration(GameDetails aGameDetails){
		GameConfiguratonData gameData = ByteConverter.ByteArrayToObject<GameConfiguratonData>(aGameDetails.configuration.data);		
		return gameData;
	}
	
	/// <summary>
	/// Searches only AppName games; the first match wins and null means not listed.
	/// </summary>
	public GameDetails FindGameById(long aGameId)
	{
		List<GameDetails> players = GetAllGames ();
		for (var i = 0; i < players.Count; i++) {
			if(players[i].game_id == aGameId)
			{
				return players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// With the default avoid id of 0, only a game whose id is 0 is dropped.
	/// </summary>
	private List<GameDetails> FindGameToJoinWithoutAvoidGame(List<GameDetails> games, long gameIdToAvoid)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinWithoutAvoidGame left " + games.Count + " games before apply filter");
		List<GameDetails> listGameWithoutAvoidGame = new List<GameDetails> ();
		for (var i = 0; i < games.Count; i++) {
						if(games[i].game_id == gameIdToAvoid)
			{
				continue;
			}
			listGameWithoutAvoidGame.Add(games[i]);
		}
		return listGameWithoutAvoidGame;
	}
	
	/// <summary>
	/// Reads at most the first two variant names. A game is kept when each of them is None or
	/// active in the local setup, so extra local variants never exclude a game. Example: a game
	/// with one variant A is kept when A and B are active locally, and dropped when only B is.
	/// Enum.Parse throws for a name that isn't an EGameVariantType, and that exception reaches the
	/// caller.
	/// </summary>
	private List<GameDetails> FindGameToJoinByVariant(List<GameDetails> games, GameSetup aSetup)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinByVariant left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
		GameConfiguratonData gameData;
		EGameVariantType 	variant1, variant2;
		for (var i = 0; i < games.Count; i++) {
			gameData = GetGameConfiguration(games[i]);
			
			if(gameData.variantes.Length > 0) 
			{
				variant1 = (EGameVariantType)Enum.Parse(typeof(EGameVariantType), gameData.variantes[0]);			
				if(gameData.variantes.Length > 1)
				{
					variant2 = (EGameVariantType)Enum.Parse(typeof(EGameVariantType), gameData.variantes[1]);			
				}
				else
				{
					variant2 = EGameVariantType.None;
				}
			}
			else
			{
				variant1 = EGameVariantType.None;	
				variant2 = EGameVariantType.None;	
			}
			       
			if(variant1 != EGameVariantType.None && !Game.Instance.Setup.VariantIsActive(variant1))
			{
				continue;
			}
			if(variant2 != EGameVariantType.None && !Game.Instance.Setup.VariantIsActive(variant2))
			{
				continue;
			}
			
			listBestGame.Add(games[i]);
		}

        return listBestGame;
	}
	
	/// <summary>
	/// Keeps a game only when its rated flag equals the local RankedGame option, so ranked and
	/// unranked players never meet.
	/// </summary>
	private List<GameDetails> FindGameToJoinByRankedGame(List<GameDetails> games, GameSetup aSetup)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinByRankedGame left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
		for (var i = 0; i < games.Count; i++) {
			if(games[i].configuration.rated != Game.Instance.Setup.OptionIsActive(EGameOption.RankedGame))
			{
				continue;
			}
			listBestGame.Add(games[i]);
		}

		return listBestGame;
	}
	
	/// <summary>
	/// Same equality rule as the ranked filter, applied to the decoded randomCharacter flag and the
	/// local RandomCharacters option.
	/// </summary>
	private List<GameDetails> FindGameToJoinByRandomChar(List<GameDetails> games, GameSetup aSetup)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinByRandomChar left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
		GameConfiguratonData gameData;

		for (var i = 0; i < games.Count; i++) {
			gameData = GetGameConfiguration(games[i]);
			
			if(gameData.randomCharacter != Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
			{
				continue;
			}
			listBestGame.Add(games[i]);
		}

		return listBestGame;
	}
	
	/// <summary>
	/// Keeps a game only when max_players &lt;= N and min_players &gt;= N, for the local player
	/// count N. With N = 4, a game with min 4 and max 4 passes, while min 2 and max 4 fails because
	/// 2 &lt; 4.
	/// </summary>
	private List<GameDetails> FindGameToJoinByNbPlayer(List<GameDetails> games, GameSetup aSetup)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinByNbPlayer left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
		for (var i = 0; i < games.Count; i++) {
			if(games[i].configuration.max_players > Game.Instance.Setup.NumberOfPlayers || games[i].configuration.min_players  < Game.Instance.Setup.NumberOfPlayers)
			{
				continue;
			}
			listBestGame.Add(games[i]);
		}
		
		return listBestGame;
	}
	
	private List<GameDetails> FindGameToJoinByRank(List<GameDetails> games, GameSetup aSetup)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinByRank left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
		for (var i = 0; i < games.Count; i++) {
			// A min_rankscore of 0 or below sets no requirement. Above 0, the player needs a rank
			// score of at least that value and must also pass PlayerHasEnoughRankedGame. Example:
			// a minimum of 1200 rejects a player at 1100.
			if(games[i].configuration.min_rankscore > 0 && (MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.rank_score < games[i].configuration.min_rankscore || !MonoSingleton<DoWOnlineManager>.Instance.PlayerHasEnoughRankedGame))
			{
				continue;
			}
			listBestGame.Add(games[i]);
		}
		
		return listBestGame;
	}
	
	private List<GameDetails> FindGameToJoinByKarma(List<GameDetails> games, GameSetup aSetup)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameToJoinByKarma left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
        var connectedPlayer = MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer;

        for (var i = 0; i < games.Count; i++) {
			// Equal values pass: a game with min_karma 50 is kept for a player whose karma is 50.
			if(games[i].configuration.min_karma > connectedPlayer.karma)
			{
				continue;
			}
			listBestGame.Add(games[i]);
		}
		
		return listBestGame;
	}

	private List<GameDetails> FindGameWithFavoritPlayer(List<GameDetails> games)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameWithFavoritPlayer left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();

        return listBestGame;
	}
	
	private List<GameDetails> FindGameWithoutFavoritPlayer(List<GameDetails> games)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameWithoutFavoritPlayer left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();

        return listBestGame;
	}
	
	private List<GameDetails> FindGameWithIgnorePlayer(List<GameDetails> games)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameWithIgnorePlayer left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();

        return listBestGame;
	}
	
	/// <summary>
	/// Drops every game that holds any player from the ignore list. The inner loop keeps scanning
	/// after a hit, which does not change the result.
	/// </summary>
	private List<GameDetails> FindGameWithoutIgnorePlayer(List<GameDetails> games)
	{
        UnityEngine.Debug.Log("MatchMakingManager::FindGameWithoutIgnorePlayer left " + games.Count + " games before apply filter");

        List<GameDetails> listBestGame = new List<GameDetails>();
		
		List<IPlayer> ignoredPlayers = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
		bool needToIgnore = false;
		
		for(int i=0; i<games.Count; i++)
		{
			needToIgnore = false;
			
			for(int j=0; j<games[i].players.Count; j++)
			{
				if(ignoredPlayers.Find (T => T.w_w_w_id == games[i].players[j].w_w_w_id) != null)
				{
					needToIgnore = true;
				}
			}
			
			if(!needToIgnore)
			{
				listBestGame.Add(games[i]);
			}
		}
		
		return listBestGame;
	}

    #region filter

    /// <summary>
    /// Orders ascending by max_players and reverses the result when aIncreasing is true. OrderBy
    /// keeps input order among ties, and the reversal flips those too.
    /// </summary>
    public List<GameDetails> SortGamesByNbPlayer(List<GameDetails> aGames, bool aIncreasing)
    {
        UnityEngine.Debug.Log("MatchMakingManager::SortGamesByNbPlayer");

        var newGames = new List<GameDetails>();
        newGames = aGames.OrderBy(x => x.configuration.max_players).ToList();
        if (aIncreasing)
        {
            newGames.Reverse();
        }
        return newGames;
    }

    /// <summary>
    /// Matches by substring, so any option string containing the InvitationGame name counts. A game
    /// with no options gives false.
    /// </summary>
    public bool IsPrivateGame(GameConfiguratonData aConfig)
    {
        for (int i = 0; i < aConfig.options.Length; i++)
        {
            if (aConfig.options[i].Contains(EGameOption.InvitationGame.ToString()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Quick matching filters in this order: public games, the avoided id, ignored players, rank,
    /// karma, and finally games that already hold the local player. Unlike custom matching, it does
    /// not compare player count, ranked flag, variants or random characters.
    /// </summary>
    private List<GameDetails> FindQuickGameToJoin(long gameToavoid = 0)
    {
        UnityEngine.Debug.Log("MatchMakingManager::FindQuickGameToJoin");

        var connectedPlayer = MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer;
        List<GameDetails> listBestGame = GetGameWithoutPrivateGames(GetAllGames());
        listBestGame = FindGameToJoinWithoutAvoidGame(listBestGame, gameToavoid);
        listBestGame = FindGameWithoutIgnorePlayer(listBestGame);
        listBestGame = FindGameToJoinByRank(listBestGame, MonoSingleton<Game>.Instance.Setup);
        listBestGame = FindGameToJoinByKarma(listBestGame, MonoSingleton<Game>.Instance.Setup);
        listBestGame = RemoveLocalPlayerGames(listBestGame);
        return listBestGame;
    }

    /// <summary>
    /// Mutates and returns the same list it receives. The busy check also has a side effect: any
    /// value other than -1 is sent back in a leave request before filtering.
    /// </summary>
    private List<GameDetails> RemoveLocalPlayerGames(List<GameDetails> availableGames)
    {
        var gamesWhereLocalPlayerIs = new List<GameDetails>();
        var playerState = MonoSingleton<DoWOnlineManager>.Instance.Lobby.IsPlayerBusy(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id);

        if (playerState != -1)//Le player est deja dans un jeu. Player a quitter l'application sans doublé clicker sur home alors on peut le forcer a quittter le match
        {
            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.LobbyLeaveGameRequest(playerState);
        }

        // Matches are collected first and removed afterwards, because removing from a List inside
        // its own foreach throws InvalidOperationException.
        foreach (var g in availableGames)
        {
            foreach (var player in g.players)
            {
                if (player.w_w_w_id == MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
                {
                    gamesWhereLocalPlayerIs.Add(g);
                    break;
                }
            }
        }

        if (gamesWhereLocalPlayerIs.Count > 0)
        {
            foreach (var g in gamesWhereLocalPlayerIs)
            {
                availableGames.Remove(g);
            }
            gamesWhereLocalPlayerIs.Clear();
        }

        return availableGames;
    }


    /// <summary>
    /// Checks each public AppName game against the local setup; a game passes only when every check
    /// holds. Each game is tested inside its own try block, so an exception while decoding or
    /// parsing one game logs and skips only that game.
    /// </summary>
    private List<GameDetails> FindCustomGameToJoin()
    {
        GameDetails game;
        UnityEngine.Debug.Log("MatchMakingManager::FindCustomGameToJoin");

        var connectedPlayer = MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer;
        List<GameDetails> games = GetGameWithoutPrivateGames(GetAllGames());

        UnityEngine.Debug.Log("MatchMakingManager::FindCustomGameToJoin nb game find: " + games.Count);

        List<GameDetails> listBestGame = new List<GameDetails>();

        GameConfiguratonData gameData;
        EGameVariantType variant1, variant2;
        // Rank threshold looked up by the setup's RankCategory; every player already in a
        // candidate game must reach it.
        var minRank = MonoSingleton<ApplicationManager>.Instance.Configuration.GameOptionRankConfig.Ranks[Game.Instance.Setup.RankCategory];
        bool playersAccepted = true;

        for (var i = 0; i < games.Count; i++)
        {
            try
            {
                playersAccepted = true;
                game = games[i];
                UnityEngine.Debug.Log("MatchMakingManager::FindCustomGameToJoin GameID: " + game.game_id);

                // Same player-count rule as FindGameToJoinByNbPlayer: the game's min and max must
                // both equal the local count.
                if (game.configuration.max_players > Game.Instance.Setup.NumberOfPlayers || game.configuration.min_players < Game.Instance.Setup.NumberOfPlayers)
                    continue;
                UnityEngine.Debug.Log("MatchMakingManager::FindCustomGameToJoin Nb Player ok");

                // Unlike FindGameToJoinByRank, this applies even when the minimum is 0 and does
                // not check the count of ranked games played.
                if (MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.rank_score < game.configuration.min_rankscore)
                    continue;
                UnityEngine.Debug.Log("MatchMakingManager::FindCustomGameToJoin rank score ok");

                if (game.configuration.min_karma > connectedPlayer.karma)
                    continue;
                UnityEngine.Debug.Log("Screen_Matchmaking::FindCustomGameToJoin karma ok");

                // Karma is checked both ways: the player must meet the game's minimum, and that
                // minimum must be at least the local MinKarma. Example: a local MinKarma of 30
                // rejects a game whose min_karma is 20, even for a player with 100.
                if (Game.Instance.Setup.MinKarma > game.configuration.min_karma)
                    continue;
                UnityEngine.Debug.Log("Screen_Matchmaking::FindCustomGameToJoin karma min ok");

                // A single failing player rejects the game. playersAccepted is reset at the top of
                // each iteration, so one game's result does not carry over to the next.
                for (var j = 0; j < game.players.Count; j++)
                {
                    if (game.players[j].rank_score < minRank)
                    {
                        playersAccepted = false;
                    }
                    if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers().Find(T => T.w_w_w_id == game.players[j].w_w_w_id) != null)
                    {
                        playersAccepted = false;
                    }
                    if (game.players[j].karma < Game.Instance.Setup.MinKarma)
                    {
                        playersAccepted = false;
                    }
                };

                if (playersAccepted == false)
                    continue;
                // Decoding happens only after the cheaper field checks have passed.
                gameData = ByteConverter.ByteArrayToObject<GameConfiguratonData>(game.configuration.data);

                if (gameData.variantes.Length > 0)
                {
                    variant1 = (EGameVariantType)Enum.Parse(typeof(EGameVariantType), gameData.variantes[0]);
                    if (gameData.variantes.Length > 1)
                    {
                        variant2 = (EGameVariantType)Enum.Parse(typeof(EGameVariantType), gameData.variantes[1]);
                    }
                    else
                    {
                        variant2 = EGameVariantType.None;
                    }
                }
                else
                {
                    variant1 = EGameVariantType.None;
                    variant2 = EGameVariantType.None;
                }

                if (game.configuration.rated != Game.Instance.Setup.OptionIsActive(EGameOption.RankedGame))
                    continue;
                UnityEngine.Debug.Log("Screen_Matchmaking::FindCustomGameToJoin same option : RankedGame ");

                if (gameData.randomCharacter != Game.Instance.Setup.OptionIsActive(EGameOption.RandomCharacters))
                    continue;
                UnityEngine.Debug.Log("Screen_Matchmaking::FindCustomGameToJoin same option : RandomCharacters ");

                if (variant1 != EGameVariantType.None && !Game.Instance.Setup.VariantIsActive(variant1))
                    continue;
                UnityEngine.Debug.Log("Screen_Matchmaking::FindCustomGameToJoin same variant: " + variant1.ToString());

                if (variant2 != EGameVariantType.None && !Game.Instance.Setup.VariantIsActive(variant2))
                    continue;
                UnityEngine.Debug.Log("Screen_Matchmaking::FindCustomGameToJoin same variant: " + variant2.ToString());

                listBestGame.Add(game);
            }
            catch (Exception x)
            {
                Debug.LogError("Failed to parse a gameData :" + x.Message);
            }
        }

        listBestGame = RemoveLocalPlayerGames(listBestGame);
        return listBestGame;
    }

    #endregion

    /// <summary>
    /// Forces quick play and four players before searching, so the quick filter chain is the one
    /// used in the ternary below.
    /// </summary>
    public void SetupQuickMatchMaking(long aGameToavoid = 0)
    {
        Debug.Log("MatchMakingManager.SetupQuickMatchMaking()");
        m_Password = null;
        Game.Instance.Setup.IsQuickPlay = true;
        Game.Instance.Setup.NumberOfPlayers = 4;

        List<GameDetails> listGameFounded = (Game.Instance.Setup.IsQuickPlay ? FindQuickGameToJoin(aGameToavoid) : FindCustomGameToJoin());

        bool tmpAutomatchAlwaysCreate = false;
        bool tmpAutomatchFindGameFirst = false;
        // With both flags false, this reduces to: a non-null list with no AppName game leads to
        // creating, and otherwise the first AppName game is joined. Every candidate comes from
        // GetAllGames, so an empty list means create.
        if (listGameFounded != null && (listGameFounded.Find(o => o.configuration.name == AppName) == null && !tmpAutomatchFindGameFirst || tmpAutomatchAlwaysCreate))
        {
            ChangeStateSimple(EMatchMakingState.CreatePublicGame);
            // DateTime millisecond is between 0 and 999, and it seeds RandomUtils before the
            // random variant is picked.
            RandomUtils.Seed = DateTime.Now.Millisecond;
            AddRandomVariant();
            // Quick games are created with only the RankedGame option and the setup's variants,
            // after a random unlocked variant is set; m_Password is null here.
            CreateNewGame(null, new List<EGameOption>() { EGameOption.RankedGame }, Game.Instance.Setup.Variant);
        }
        else
        {
            Debug.Log("A Game was found");

            if (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState == ConnectionState.Authenticated)
            {
                if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.GameList != null)
                {
                    GameDetails gameDetails = listGameFounded.Find(o => o.configuration.name == AppName);

                    try
                    {
                        SetupGameOptions(gameDetails);
                        SetupGameToJoin(gameDetails);
                    }
                    catch (System.IO.EndOfStreamException)
                    {
                        RandomUtils.Seed = DateTime.Now.Millisecond;
                        AddRandomVariant();
                        CreateNewGame(null, new List<EGameOption>() { EGameOption.RankedGame }, Game.Instance.Setup.Variant);
                    }
                }
                else
                {
                    Debug.LogError("DoWOnlineManager.Instance.Lobby.GameList is null!!");
                }
            }
            else
            {
                Debug.LogError("DoWOnlineManager.Instance.IsConnectedToServer is false!!");
            }
        }
    }

    public void SetupCustomMatchMaking(long aGameToavoid = 0)
    {
        Debug.Log("MatchMakingManager:;SetupCustomMatchMaking");

        // A stored password always creates a new game with the setup's options; CreateNewGame
        // passes m_Password to the lobby.
        if (!string.IsNullOrEmpty(m_Password))
        {
            ChangeStateSimple(EMatchMakingState.CreatePublicGame);
            RandomUtils.Seed = DateTime.Now.Millisecond;
            CreateNewGame(null, Game.Instance.Setup.Options, Game.Instance.Setup.Variant);
            return;
        }

        List<GameDetails> listGameFounded = FindCustomGameToJoin();

        bool tmpAutomatchAlwaysCreate = false;
        bool tmpAutomatchFindGameFirst = false;
        if (listGameFounded != null && (listGameFounded.Find(o => o.configuration.name == AppName) == null && !tmpAutomatchFindGameFirst || tmpAutomatchAlwaysCreate))
        {
            ChangeStateSimple(EMatchMakingState.CreatePublicGame);
            RandomUtils.Seed = DateTime.Now.Millisecond;
            CreateNewGame(null, Game.Instance.Setup.Options, Game.Instance.Setup.Variant);
        }
        else
        {
            Debug.Log("A Game was found");
            if (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState == ConnectionState.Authenticated)
            {
                if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.GameList != null)
                {
                    GameDetails gameDetails = listGameFounded.Find(o => o.configuration.name == AppName);
                    // If the chosen game already holds the local player, a new game is created
                    // instead of joining it.
                    foreach (var item2 in gameDetails.players)
                    {
                        if (item2.w_w_w_id == MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
                        {
                            RandomUtils.Seed = DateTime.Now.Millisecond;
                            CreateNewGame(null, Game.Instance.Setup.Options, Game.Instance.Setup.Variant);
                            return;
                        }
                    }

                    try
                    {
                        SetupGameOptions(gameDetails);
                        SetupGameToJoin(gameDetails);
                    }
                    catch (System.IO.EndOfStreamException)
                    {
                        RandomUtils.Seed = DateTime.Now.Millisecond;
                        CreateNewGame(null, Game.Instance.Setup.Options, Game.Instance.Setup.Variant);
                    }
                }
                else
                {
                    Debug.LogError("DoWOnlineManager.Instance.Lobby.GameList is null!!");
                }
            }
            else
            {
                Debug.LogError("DoWOnlineManager.Instance.IsConnectedToServer is false!!");
            }
        }
    }

    /// <summary>
    /// Two cases: a current game id of -1 with a player list creates a private game for those ids;
    /// otherwise, when authenticated, the current game details are joined.
    /// </summary>
    public void SetupInvitationMatchMaking(List<int> aPlayerList)
    {
        Debug.Log("Screen_Matchmaking.SetupCustomMatchMaking()");

        IGameDetails aDetails = MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails;

        if (aDetails.game_id == -1 && aPlayerList != null)
        {
            ChangeStateSimple(EMatchMakingState.CreatePrivateGame);
            RandomUtils.Seed = DateTime.Now.Millisecond;
            CreateNewGame(aPlayerList, Game.Instance.Setup.Options, Game.Instance.Setup.Variant);
        }
        else if (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState == ConnectionState.Authenticated)
        {
            ChangeStateSimple(EMatchMakingState.JoinLobbyPrivateGame);

            // Set before SetupGameOptions, because that method copies m_MaxPlayers into the setup.
            m_MaxPlayers = aDetails.configuration.max_players;

            SetupGameOptions(aDetails);

            List<com.zenmerix.Player> playerList = aDetails.players;
            if (playerList.Count == 0)
            {
                Debug.LogError("No player in invitation game. Cannot retrieve password");
                return;
            }
            // The join password is the first listed player's id written as decimal text; with no
            // players the join is abandoned above.
            var inGamePass = playerList[0].w_w_w_id.ToString();
            // This cast throws InvalidCastException when the current details are a different
            // IGameDetails implementation.
            GameDetails gameDetails = (GameDetails)aDetails;
            SetupGameToJoin(gameDetails, inGamePass);

        }
        else
        {
            Debug.LogError("DoWOnlineManager.Instance.IsConnectedToServer is false!!");
        }

    }

    /// <summary>
    /// Each option and variant name goes through Enum.Parse, which throws for an unknown name.
    /// Because the assignments come after both loops, a throw leaves the setup unchanged. The lists
    /// are replaced, not merged.
    /// </summary>
    private void SetupGameOptions(IGameDetails aGameDetails)
    {
        GameConfiguratonData gameData = ByteConverter.ByteArrayToObject<GameConfiguratonData>(aGameDetails.configuration.data);

        List<EGameOption> options = new List<EGameOption>();
        List<EGameVariantType> variants = new List<EGameVariantType>();

        for (int i = 0; i < gameData.options.Length; i++)
        {
            options.Add((EGameOption)Enum.Parse(typeof(EGameOption), gameData.options[i]));
        }
        for (int i = 0; i < gameData.variantes.Length; i++)
        {
            variants.Add((EGameVariantType)Enum.Parse(typeof(EGameVariantType), gameData.variantes[i]));
        }

        Game.Instance.Setup.Options = options;
        Game.Instance.Setup.Variant = variants;

        // Takes whatever m_MaxPlayers holds at call time, so callers set it first or overwrite
        // NumberOfPlayers afterwards.
        Game.Instance.Setup.NumberOfPlayers = m_MaxPlayers;
        Game.Instance.Setup.IsOnline = true;
        Game.Instance.Setup.GameMode = EGameMode.Classic;
    }

    /// <summary>
    /// Records the details as the current game before the join request is sent. The state becomes
    /// JoinLobbyPublicGame for invitation joins too.
    /// </summary>
    private void SetupGameToJoin(GameDetails aDetails, string password = "")
    {
        ChangeStateSimple(EMatchMakingState.JoinLobbyPublicGame);

        MonoSingleton<DoWOnlineManager>.Instance.Persistence.CurrentGameDetails = aDetails;
        MonoSingleton<DoWOnlineManager>.Instance.Lobby.Game.JoinGame(aDetails, password);

        // Both the stored count and the setup follow the game's max_players, which overrides what
        // SetupGameOptions copied.
        m_MaxPlayers = aDetails.configuration.max_players;
        Game.Instance.Setup.NumberOfPlayers = aDetails.configuration.max_players;

        Debug.Log("m_MaxPlayers=" + m_MaxPlayers);
        var logStr = "players in this game : ";
        foreach (var pl in aDetails.players)
        {
            logStr += (pl.name + ", ");
        }
        Debug.Log(logStr);
    }

    private IEnumerator SetupCustomMatchMakingCoroutine(long gameToavoid = 0)
    {
        yield return new WaitForSeconds(1);
        SetupCustomMatchMaking(gameToavoid);
    }

    private IEnumerator SetupQuickMatchMakingCoroutine(long gameToavoid = 0)
    {
        yield return new WaitForSeconds(1);
        SetupQuickMatchMaking(gameToavoid);
    }

    /// <summary>
    /// The starting player and all characters are chosen before CreateGame, because both are sent
    /// with it. The first player to choose a character is the same as the starting player.
    /// </summary>
    private void CreateNewGame(List<int> aPlayerList, List<EGameOption> optionList, List<EGameVariantType> variantList)
    {
        UnityEngine.Debug.Log("MatchMakingManager::CreateNewGame");
        Game.Instance.Setup.OnlineStartingPlayerId = GetStartingPlayerId(Game.Instance.Setup.NumberOfPlayers);
        Game.Instance.Setup.OnlineFirstPlayerToChooseCharacterId = Game.Instance.Setup.OnlineStartingPlayerId;
        SelectAllRandomCharacters();
        UnityEngine.Debug.Log("MatchMakingManager::CreateNewGame ------- firstPlayer == " + Game.Instance.Setup.OnlineStartingPlayerId);

        MonoSingleton<DoWOnlineManager>.Instance.Lobby.CreateGame(AppName, Game.Instance.Setup.NumberOfPlayers, Game.Instance.Setup.OnlineStartingPlayerId, aPlayerList, 3600, variantList, optionList, Game.Instance.Setup.GetUnlockedWagon(), Game.Instance.Setup.Characters, (int)Game.Instance.Setup.SelectedEnvironment, m_Password);
    }

    /// <summary>
    /// Leaves only from the two waiting states; in any other state nothing is sent.
    /// </summary>
    public void LeaveMatchMaking()
    {
        Debug.Log("MatchMakingManager::LeaveMatchMaking() - L871");
        if (MonoSingleton<DoWOnlineManager>.IsInstantiated)
        {
            Debug.Log("MatchMakingManager::LeaveMatchMaking() - L875");
            switch (m_State)
            {
                case EMatchMakingState.WaitPrivateGame:
                case EMatchMakingState.WaitPublicGame:
                    Debug.Log("MatchMakingManager::LeaveMatchMaking() - L881");
                    Debug.Log("<color=yellow> A player leaving matchmaking </color>");
                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.Game.LeaveCurrentWaitingGame();
                    break;
            }
        }
    }

    private int GetStartingPlayerId(int playerCount)
    {
        Debug.Log("MatchMakingManager::GetStartingPlayerId(playerCount=" + playerCount + ")");
        int aRes = UnityRandom.Value.NextInt(1, playerCount + 1);
        Debug.Log("MatchMakingManager::GetStartingPlayerId -----> " + aRes);
        return aRes;
    }

    /// <summary>
    /// Clears both lists, then draws one character per player. Each pick goes into
    /// UnavailableCharacters before the next draw, so four players make four draws.
    /// </summary>
    private void SelectAllRandomCharacters()
    {
        UnityEngine.Debug.Log("MatchMakingManager::SelectAllRandomCharacters");
        MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.UnavailableCharacters.Clear();
        MonoSingleton<Game>.Instance.Setup.Characters.Clear();

        for (int i = 1; i <= MonoSingleton<Game>.Instance.Setup.NumberOfPlayers; ++i)
        {
            ECharacter random = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GetRandomCharacter();
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.UnavailableCharacters.Add(random);
            MonoSingleton<Game>.Instance.Setup.Characters.Add(random);
        }
    }

    private void AddRandomVariant()
    {
		MonoSingleton<Game>.Instance.Setup.SetRandomUnlockedVariant ();
    }
    #region service callback

    /// <summary>
    /// Pausing the application leaves a waiting game through LeaveMatchMaking.
    /// </summary>
    private void ApplicationManager_ApplicationPaused()
    {
        LeaveMatchMaking();
    }

    private void ApplicationManager_ApplicationResumed()
    {

    }

    /// <summary>
    /// The error text key is "LABEL_MATCH_" followed by the denial cause. It is resolved before the
    /// popup opens and captured by the callback.
    /// </summary>
    private void DoWOnlineManager_Lobby_OnJoinGameDenied(LobbyJoinDeniedRequest obj)
    {
        string StateErrorStr = LocalizationUtil.LocalizeString(ELocalizationSection.Online, "LABEL_MATCH_" + obj.cause);

        MonoSingleton<Game>.Instance.ShowScreen(EScreen.ErrorPopupScreen, delegate(BelmeZa.UIScreen screen)
        {
            ErrorPopup popup = screen as ErrorPopup;
            popup.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
            popup.Text = StateErrorStr;
            // With the cancel button hidden, OK is the only way out. It resets the state to None
            // and returns to the classic mode screen.
            popup.SetCancelButtonActive(false);
            popup.OnOkClick += () =>
			{
                ChangeStateSimple(EMatchMakingState.None);
				MonoSingleton<Game>.Instance.ChangeScreen(EScreen.ClassicModeScreen, delegate(BelmeZa.UIScreen screenClassic) {

                });
			};
			
		});
    }

    private void DoWOnlineManager_ServerConnection_OnGameCreated(GameCreatedRequest obj)
    {

    }
    #endregion
}
