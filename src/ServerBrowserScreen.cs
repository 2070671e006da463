/*
 * Shows the open online games as a list that refreshes on a timer, and takes a click on a game
 * through seat, ignore-list and password checks before the matchmaking screen opens. Start
 * registers a network ping listener and puts matchmaking into server search. Update counts down
 * and calls UpdateGameList, which rebuilds the scroll list; each element calls back into
 * OnJoinGameClick. A click ends in an error popup, a chain of ignore-player confirmations, the
 * password panel, or the login popup, whose callback opens the matchmaking screen. The game
 * waiting for a password is kept in m_GameAskingPassword until OK or Cancel is pressed.
 */
using UnityEngine;
using com.zenmerix;
using com.zenmerix.async;
using BelmeZa;
using System.Collections.Generic;
using System;
using System.Linq;
using com.garrarel.coltexpress;
using PlayRealDTO;
using TMPro;

public class ServerBrowserScreen : UIScreen
{
	public BasicScrollList m_GamesScrollList;
	public AutoLocalization m_NoGameLabel;
	public GameObject m_PasswordPanel;
	public TMP_InputField m_PasswordInput;
    /// <summary>
    /// Set only while the password panel is open; OK and Cancel both clear it, so a second OK press
    /// joins nothing.
    /// </summary>
    private GameDetails m_GameAskingPassword;
    private List<GameDetails> m_GamesAvaible;
    /// <summary>
    /// Nothing in this class sets it to false, so the list keeps refreshing for as long as the
    /// screen exists.
    /// </summary>
    private bool m_UpdateGameList = true;
    /// <summary>
    /// Seconds left before the next refresh. Start sets it to zero, so the first Update refreshes
    /// at once.
    /// </summary>
    private float m_DelayUpdateGameList;
   
	void Start()
	{
        NetworkChecker.Instance.AttachPingLoopListener(OnNetworkCheckLoop);
        Game.Instance.Setup.IsServerBrowser = true;
        Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.SearchServer);
        m_DelayUpdateGameList = 0;
	}

    void Update()
    {
        if(m_UpdateGameList)
        {
            m_DelayUpdateGameList -= Time.deltaTime;
            if(m_DelayUpdateGameList <= 0)
            {
                // The countdown is reset to the configured delay rather than added to it, so a
                // long frame never causes extra refreshes. For example, with a delay of 5 and a
                // countdown that reaches -0.3, the next refresh still comes 5 seconds later.
                m_DelayUpdateGameList = ApplicationManager.Instance.Configuration.ServerBrowserConfig.DelayRefresh;
                UpdateGameList();
            }
        }
    }


    public void OnDestroy()
    {
        if(NetworkChecker.IsInstantiated)
        {
            NetworkChecker.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
        }
        
    }

    private void UpdateGameList()
    {
        Debug.Log("ServerBrowserScreen::UpdateGameList");
        // Invitation matches are removed before sorting and display, so the empty label reflects
        // the matches open to everyone and those with a password only.
        m_GamesAvaible = Game.Instance.MatchMaking.GetGamesWithoutInvitationGames(Game.Instance.MatchMaking.GetAllGames());
        Debug.Log("ServerBrowserScreen::UpdateGameList find " + m_GamesAvaible.Count +" Game open"); 
        m_GamesAvaible = SortServers(m_GamesAvaible);
        // The label follows the count before the ignore filter below, so it stays hidden when
        // games exist but all of them are filtered out.
        m_NoGameLabel.gameObject.SetActive(m_GamesAvaible.Count <= 0);
        // The list is rebuilt from nothing on every refresh, so positions start again at zero.
        m_GamesScrollList.ClearList();

        foreach(GameDetails game in m_GamesAvaible)
        {
            int ignoreStatus = HasIgnoreInGame(game);
            // A game with ignored players is shown only when the configuration allows it.
            if(ignoreStatus <= 0 ||
              (ignoreStatus > 0 && ApplicationManager.Instance.Configuration.ServerBrowserConfig.DisplayGameWithIgnorePlayer))
            {
                GameObject temp = m_GamesScrollList.AddElement(false);
                ServerBrowserElement.ServerBrowserElementData data = new ServerBrowserElement.ServerBrowserElementData();
                data.Details = game;
                // The index of the element just added; it counts shown games only, not all the
                // sorted games.
                data.ListPosition = m_GamesScrollList.Items.Count - 1;
                data.ClickAction += OnJoinGameClick;
                data.HasIgnore = ignoreStatus > 0;
                data.HasFriends = HasFriendInGame(game) > 0;
                temp.GetComponent<ServerBrowserElement>().SetElement(data);
            }
        }
    }

    private List<GameDetails> SortServers(List<GameDetails> aServers)
    {
       // Sort keys, in order: friend count (highest first), fill ratio (for example 3/4 = 0.75
       // comes before 2/4 = 0.5), minimum karma (highest first), minimum rank score (highest
       // first), then the first player's name in ascending order. The last key reads players[0],
       // so each game is expected to have at least one player. The friend list is fetched again
       // each time a game's key is computed.
       return aServers.OrderByDescending(x => HasFriendInGame(x))
                       .ThenByDescending(x => ((float)x.players.Count) / ((float)x.configuration.max_players))
                       .ThenByDescending(x => x.configuration.min_karma)
                       .ThenByDescending(x => x.configuration.min_rankscore)
                       .ThenBy(x => x.players[0].name)
                       .ToList();
    }

    private int HasFriendInGame(GameDetails aDetails)
    {
        // Players are matched by w_w_w_id. Every matching pair counts, so a friend who appears
        // twice adds two.
        List<com.zenmerix.IPlayer> friends =  DoWOnlineManager.Instance.Lobby.Players.GetFriendsPlayers();
        int friendNb = 0;
        for(int i=0;i<aDetails.players.Count;i++)
        {
            for(int j=0;j<friends.Count;j++)
            {
                if(aDetails.players[i].w_w_w_id == friends[j].w_w_w_id)
                {
                    friendNb++;
                }
            }
        }
        return friendNb;
    }

    private int HasIgnoreInGame(GameDetails aDetails)
    {
        // Works like HasFriendInGame, but against the ignore list. Callers use the result both as
        // a count and as a yes/no.
        List<com.zenmerix.IPlayer> ignorePlayers = DoWOnlineManager.Instance.Lobby.Players.GetIgnoredPlayers();
        int ignoreNumber = 0;
        for (int i = 0; i < aDetails.players.Count; i++)
        {
            for (int j = 0; j < ignorePlayers.Count; j++)
            {
                if (aDetails.players[i].w_w_w_id == ignorePlayers[j].w_w_w_id)
                {
                    ignoreNumber++;
                }
            }
        }
        return ignoreNumber;
    }

    /// <summary>
    /// Returns the ignore-list entries found in the game, in the order of the game's players. The
    /// list is new each call, so ValidationIgnorePlayer can safely remove items from it.
    /// </summary>
    public List<IPlayer> GetIgnorePlayer(GameDetails aDetails)
    {
        List<com.zenmerix.IPlayer> ignorePlayers = new List<IPlayer>();
        List<com.zenmerix.IPlayer> onlIgnorePlayers = DoWOnlineManager.Instance.Lobby.Players.GetIgnoredPlayers();
        for (int i = 0; i < aDetails.players.Count; i++)
        {
            for (int j = 0; j < onlIgnorePlayers.Count; j++)
            {

                if (aDetails.players[i].w_w_w_id == onlIgnorePlayers[j].w_w_w_id)
                {
                    ignorePlayers.Add(onlIgnorePlayers[j]);
                }
            }
        }
        return ignorePlayers;
    }

    private bool StillAvaibleGame(GameDetails aDetails)
    {
        // True while a seat is free; for example, 3 of 4 players gives true and 4 of 4 gives
        // false.
        if (aDetails.players.Count < aDetails.configuration.max_players)
        {
            return true;
        }
        return false;
    }

    public void OnNetworkCheckLoop(bool aNetworkAvailable)
    {
        if (!aNetworkAvailable)
        {
            // The listener is detached before the disconnect is handled, so later ping results do
            // not trigger it again.
            NetworkChecker.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
            Game.Instance.OnDisconnectedFromServerEvent();
        }
    }

    /// <summary>
    /// A match with a password asks for it first.
    /// </summary>
    private void JoinGame(GameDetails aGameToJoin)
    {
        // A game marked @private asks for a password. The input is cleared, and the join continues
        // in OnPasswordOkClick.
        if (aGameToJoin.configuration.@private)
        {
            m_GameAskingPassword = aGameToJoin;
            m_PasswordInput.text = string.Empty;
            m_PasswordPanel.SetActive(true);
            return;
        }
        JoinGame(aGameToJoin, string.Empty);
    }

    public void OnPasswordOkClick()
    {
        GameDetails lGame = m_GameAskingPassword;
        // The field is cleared before joining, so a repeated OK press cannot start a second join.
        m_GameAskingPassword = null;
        m_PasswordPanel.SetActive(false);
        if (lGame != null)
        {
            JoinGame(lGame, m_PasswordInput.text);
        }
    }

    public void OnPasswordCancelClick()
    {
        m_GameAskingPassword = null;
        m_PasswordPanel.SetActive(false);
    }

    private void JoinGame(GameDetails aGameToJoin, string aPassword)
    {
        // The screen change happens only inside the login popup's callback.
        Game.Instance.ShowLoginPopup(delegate {
            ScreenManager.Instance.HideScreen(this);
        
            Game.Instance.Setup.IsOnline = true;

            ScreenMatchMakingInfos infos = new ScreenMatchMakingInfos();
            // PrivateGame stays false even for a password game; the password is passed in
            // infos.Password.
            infos.PrivateGame = false;
            infos.Details = aGameToJoin;
            infos.Password = aPassword;

            Game.Instance.ChangeScreen(EScreen.MatchMakingScreen, infos);
        });
    }

    public void OnJoinGameClick(GameDetails aGameToJoin)
    {
        Debug.Log("ServerBrowserScreen::OnJoinGameClick " + aGameToJoin.game_id);
        // This check uses the details from the last refresh, which can be up to one refresh delay
        // old.
        if (StillAvaibleGame(aGameToJoin))
        {
            int ignorePlayerNb = HasIgnoreInGame(aGameToJoin);

            if(ignorePlayerNb > 0)
            {
                // If joining games with ignored players is not allowed, the click does nothing.
                if(ApplicationManager.Instance.Configuration.ServerBrowserConfig.CanJoinGameWithIgnorePlayer)
                {
                    ValidationIgnorePlayer(aGameToJoin, GetIgnorePlayer(aGameToJoin));
                }
                else
                {
                    //Ignored Game!
                    return;
                }
            }
            else
            {
                JoinGame(aGameToJoin);
            }
        }
        else
        {
            // A full game shows an error popup with only an OK button.
            ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.ErrorPopupScreen].m_Screen, delegate(UIScreen screen)
            {
                ErrorPopup errorPopup = screen as ErrorPopup;

                errorPopup.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
                errorPopup.Text = LocalizationUtil.LocalizeString(ELocalizationSection.ServerBrowser,"LABEL_SERVER_BROWSER_NOGAMES");
                errorPopup.SetCancelButtonActive(false);
            });
        }
    }

    /// <summary>
    /// Shows one confirmation per ignored player, naming the first player left in the list. Each OK
    /// removes that player and calls this method again; the OK for the last player calls JoinGame,
    /// which may still ask for a password. For example, with two ignored players the order is:
    /// popup for the first, OK, popup for the second, OK, join. Only OK continues the chain, and
    /// the caller's list is changed in place.
    /// </summary>
    private void ValidationIgnorePlayer(GameDetails aGameToJoin,List<IPlayer> aIgnorePlayers )
    {
        if(aIgnorePlayers.Count > 0)
        {
            ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.ErrorPopupScreen].m_Screen, delegate(UIScreen screen)
                    {
            
                        ErrorPopup errorPopup = screen as ErrorPopup;
                        errorPopup.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
                        errorPopup.Text = String.Format(LocalizationUtil.LocalizeString(ELocalizationSection.ServerBrowser, "LABEL_SERVER_BROWSER_IGNOREJOIN"), aIgnorePlayers[0].name);
                        errorPopup.OnOkClick += delegate(){
                            if(aIgnorePlayers.Count == 1)
                            {
                                JoinGame(aGameToJoin);
                            }
                            else
                            {
                                aIgnorePlayers.RemoveAt(0);
                                ValidationIgnorePlayer(aGameToJoin, aIgnorePlayers);
                            }
                        };
                   });
        }
        else
        {
           Debug.LogError("ServerBrowserScreen::ValidationIgnorePlayer no find ignore player, wierd!!!!!"); 
        }
        
    }

	/// <summary>
	/// The ping listener stays attached here and is removed only in OnDestroy.
	/// </summary>
	public void OnBackClick()
	{
		Debug.Log("ServerBrowserScreen::OnBackClick");
		m_GamesScrollList.ClearList();
        Game.Instance.Setup.ResetGameValue();
        Game.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.None);
        Game.Instance.Setup.IsOnline = false;
		ScreenManager.Instance.HideScreen(this);
	}

}
