/*
 * A login screen for entering credentials, connecting and authenticating against the online
 * server, and listing the lobby's online players and open games as plain text. Start restores the
 * saved login and password into the input fields and subscribes to lobby and connection events,
 * which OnDestroy removes again. OnLoginClick copies the fields into m_userName and m_password and
 * moves the connection forward according to its current state. Once connected, OnConnectedToServer
 * authenticates with those values and saves them. OnLogoutClick disconnects, keeps the saved login
 * but clears the saved password, and empties both text lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using com.zenmerix;
using com.zenmerix.async;
using RentaBex.PlayReal.Plugin.Utilities;
using RentaBex.PlayReal.Plugin.Network;
using BelmeZa;
using TMPro;

namespace com.garrarel.coltexpress
{   
    public class MenuTopDebugScreen : UIScreen
    {
        public InputField m_Login;
        public InputField m_Password;
        public TextMeshProUGUI m_Players;
        public TextMeshProUGUI m_Games;
        /// <summary>
        /// Credentials captured from the input fields; OnConnectedToServer sends and saves these
        /// values, not the current field text.
        /// </summary>
        private string m_userName;
        private string m_password;

        // ----------------------------------------------
        //	CONSTRUCT DESTRUCT UPDATE
        // ----------------------------------------------
        void Start()
        {
            string login    = Savegame.Instance.GetGameData<string>("login");
            string password = Savegame.Instance.GetGameData<string>("password");
            m_Login.text    = login;
            m_userName      = m_Login.text;
            m_Password.text = password;
            
            // Asks the lobby game for an update only when a player is already connected.
            if (DoWOnlineManager.Instance.PlayerIsConnected)
            {
                DoWOnlineManager.Instance.Lobby.Game.WhatsNewPussycat();
            }

            // Every subscription here must be removed in OnDestroy, or the manager keeps calling
            // into a destroyed screen.
            DoWOnlineManager.Instance.Lobby.Game.LobbyOpenGameListEvent += Game_LobbyOpenGameListEvent;
            DoWOnlineManager.Instance.Lobby.Players.RefreshLobbyPlayerListEvent += Players_RefreshLobbyPlayerListEvent;

            DoWOnlineManager.Instance.Menu.ConnectedToServerEvent += OnConnectedToServer;
            DoWOnlineManager.Instance.Menu.DisconnectedFromServerEvent += OnDisconnectedFromServer;
        }

        void OnDestroy()
        {                 
            DoWOnlineManager.Instance.Lobby.Game.LobbyOpenGameListEvent -= Game_LobbyOpenGameListEvent;
            DoWOnlineManager.Instance.Lobby.Players.RefreshLobbyPlayerListEvent -= Players_RefreshLobbyPlayerListEvent;
            DoWOnlineManager.Instance.Menu.ConnectedToServerEvent -= OnConnectedToServer;
            DoWOnlineManager.Instance.Menu.DisconnectedFromServerEvent -= OnDisconnectedFromServer;
        }

        
        // ----------------------------------------------
        //	METHODES
        // ----------------------------------------------
        
        void Players_RefreshLobbyPlayerListEvent()
        {
            // A null list leaves the previous text as it was; an empty list clears it; otherwise
            // the list is written one name per line.
            List<IPlayer> onlinePlayers = DoWOnlineManager.Instance.Lobby.Players.GetOnlinePlayers();
            
            if(onlinePlayers != null)
            {
                this.m_Players.text = string.Empty;

                foreach (IPlayer p in onlinePlayers)
                {
                    this.m_Players.text += (p.name + "\n");
                }
            }
        }

        /// <summary>
        /// Rebuilds the games text from scratch. Each game gets a header with its name, id and
        /// player limits, then one indented line per player, then a separator line.
        /// </summary>
        void Game_LobbyOpenGameListEvent(com.zenmerix.async.GameList gameList)
        {
            this.m_Games.text = string.Empty;

            foreach(com.zenmerix.async.GameDetails gameDetail in gameList.games)
            {
                this.m_Games.text += string.Format("{0}: {1}\n\tPlayer: Min:{2}, Max:{3}\n"
                                                  ,gameDetail.configuration.name
                                                  ,gameDetail.game_id
                                                  ,gameDetail.configuration.min_players
                                                  ,gameDetail.configuration.max_players);
                
                foreach(com.zenmerix.Player player in gameDetail.players)
                {
                    this.m_Games.text += string.Format("\t\t{0} ({1}): {2}\n"
                                                      ,player.name
                                                      ,player.id
                                                      ,player.w_w_w_id);
                }

                // The list is non-empty whenever this loop body runs, so the separator follows
                // every game.
                if(gameList.games.Count > 0)
                {
                    this.m_Games.text += "-----------------------------------------------------\n";
                }
            }

        }
        
        // Player is now connected to server. Authenticate to process login
        private void OnConnectedToServer()
        {
            DoWOnlineManager.Instance.Menu.AuthenticateUser(m_userName, m_password);

            // Credentials are saved as soon as authentication is requested, whatever its result.
            Savegame.Instance.SetGameData<string>("login", m_userName, SaveData.ESaveType.Local);
            Savegame.Instance.SetGameData<string>("password", m_password, SaveData.ESaveType.Local);
        }
        
        // ----------------------------------------------
        // 	button callback
        // ----------------------------------------------
        private void OnDisconnectedFromServer()
        {

        }
        
        /// <summary>
        /// Relies on the ordering of ConnectionState. Any state below Connected starts a new
        /// connection, and its connected event later triggers authentication. Connected
        /// authenticates at once, and Authenticated calls the menu Connect instead. Any other state
        /// at or above Connected does nothing.
        /// </summary>
        public void OnLoginClick()
        {
            m_userName = this.m_Login.text;
            m_password = this.m_Password.text;

            if (DoWOnlineManager.Instance.ServerConnection.ConnectionState < ConnectionState.Connected)
            {
                DoWOnlineManager.Instance.ServerConnection.Connect(true);
            }
            else if (DoWOnlineManager.Instance.ServerConnection.ConnectionState == ConnectionState.Authenticated)
            {
                DoWOnlineManager.Instance.Menu.Connect();
            }
            else if (DoWOnlineManager.Instance.ServerConnection.ConnectionState == ConnectionState.Connected)
            {
                OnConnectedToServer();
            }
        }

        /// <summary>
        /// Clears only the password, both in the field and in the save, so the login stays filled
        /// in for next time.
        /// </summary>
        public void OnLogoutClick()
        {
            Debug.Log("MenuTopDebugScreen::OnLogoutClick");

            DoWOnlineManager.Instance.Menu.Disconnect();

            m_password = string.Empty;
            m_Password.text = string.Empty;

            Savegame.Instance.SetGameData<String>("login", m_userName, SaveData.ESaveType.Local);
            Savegame.Instance.SetGameData<String>("password", string.Empty, SaveData.ESaveType.Local);
            
            m_Games.text = string.Empty;
            m_Players.text = string.Empty;
        }
        
        public void OnBackClick()
        {
            Game.Instance.HideScreen(EScreen.MenuTopDebugScreen);
        }
    }
}
