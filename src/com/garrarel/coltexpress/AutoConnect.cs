using System;
using System.Collections;
using System.Collections.Generic;
using com.zenmerix.async;
using UnityEngine;
using BelmeZa;

namespace com.garrarel.coltexpress
{
    /// <summary>
    /// This class will check for network availability (inside a coroutine). Once it detects,
    /// a network is available, and that the player has a valid array of credentials on file,
    /// it will automagically try to connect the player.
    /// </summary>
    [FrimaManager]
    public class AutoConnect : MonoSingleton<AutoConnect>
    {
        public float TimeBetweenConnection = 30;
        private YieldInstruction m_wait;


        private void Start()
        {
            // The first attempt is made at launch (the launcher creates this manager); later ones
            // after the server connection reports it cannot reconnect.
            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.CantReconnectToServerEvent += OnDisconnectFromServerEvent;
            TryAutoConnect();
        }


        protected override void Init()
        {
            // The delay is read once here, so changing TimeBetweenConnection afterwards does not
            // affect later retries.
            m_wait = new WaitForSeconds(TimeBetweenConnection);
        }

        private void OnDisconnectFromServerEvent()
        {
            TryAutoConnect();
        }

        /// <summary>
        /// This method try an auto connection if all the condition are achieved
        /// </summary>
        private void TryAutoConnect()
        {
            // 1. First check to see if we ea´re already connected
            if (MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected)
            {
                return;
            }

            // 2. Check to see if we have login and password saved (from a previous relationship with the server)
            if (LoginAndPasswordAreSaved() == false)
            {
                return;
            }

            // 3. Ping server to see if he is reachable
            MonoSingleton<NetworkChecker>.Instance.Ping(OnPingRequestCompleted);
        }

        private void OnPingRequestCompleted(bool success)
        {
            if (success) // Server reachable
            {
                // 4. Authenticate the user
                AuthenticateUser();
            }
            else // Server unreachable or network anavailable
            {
                // Try again to connect later
                StartCoroutine(WaitAndPingCoroutine());
            }
        }

        /// <summary>
        /// This method will create an active session with the help of previously saved login and password
        /// </summary>
        private void AuthenticateUser()
        {
            // Skips the attempt when the connection is already logging in or further along, so no
            // second set of handlers is attached.
            if (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState < ConnectionState.LoggingIn)
            {
                // Create a session with login and password in guest account
                MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent += OnUserAuthenticationSuccess;
                MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent += OnUserAuthenticationFailed;

                // To avoid some boucle, let's use the ping loop to check if network is available
                MonoSingleton<NetworkChecker>.Instance.AttachPingLoopListener(OnNetworkCheckLoop);

                // Once connected, the saved login and password sign in
                MonoSingleton<DoWOnlineManager>.Instance.Menu.ConnectedToServerEvent -= OnConnectedToServer;
                MonoSingleton<DoWOnlineManager>.Instance.Menu.ConnectedToServerEvent += OnConnectedToServer;
                MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.Connect(true);
                
            }
        }

        private void OnConnectedToServer()
        {
            MonoSingleton<DoWOnlineManager>.Instance.Menu.ConnectedToServerEvent -= OnConnectedToServer;
            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticateUser(MonoSingleton<Savegame>.Instance.GetGameData<string>(SaveGameKey.ONLINE__LOGIN), MonoSingleton<Savegame>.Instance.GetGameData<string>(SaveGameKey.ONLINE__PASSWORD));
        }

        private void OnNetworkCheckLoop(bool aNetworkAvailable)
        {
            if (!aNetworkAvailable)
            {
                // Stop monitoring network, we don't need anymore. Try again later
                MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
                MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent -= OnUserAuthenticationSuccess;
                MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent -= OnUserAuthenticationFailed;
                MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated -= OnRestAPIUserAuthenticated;
                StartCoroutine(WaitAndPingCoroutine());
            }
        }

        void OnUserAuthenticationSuccess(AsyncConnectedRequest request)
        {
            // Avoid the popup warning that the player is already connected from another location
            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.DuplicateSession(false);
            // The account manager login runs second; its result decides whether another retry is
            // scheduled.
            MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated += OnRestAPIUserAuthenticated;
            MonoSingleton<DoWAccountManager>.Instance.Connect();
            
            // Detach events
            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent -= OnUserAuthenticationSuccess;
            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent -= OnUserAuthenticationFailed;
            
        }

        void OnUserAuthenticationFailed(AsyncConnectionErrorRequest error)
        {
			Debug.Log("LoginPopup::OnUserAuthentificationFailed");
            // Detach events
            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent -= OnUserAuthenticationSuccess;
            MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent -= OnUserAuthenticationFailed;
            // Detach to avoid any loop
            MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);

            // Try again later
            StartCoroutine(WaitAndPingCoroutine());
        }

        void OnRestAPIUserAuthenticated(bool aSuccess)
        {
            // Detach event
            MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated -= OnRestAPIUserAuthenticated;
            // And, detach ping loop
            MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);

            if (!aSuccess)
            {
                // Try again later
                StartCoroutine(WaitAndPingCoroutine());
            }
        }
        /// <summary>
        /// Every failure path comes back through here, so retries repeat every
        /// TimeBetweenConnection seconds, 30 by default, until a login succeeds or the
        /// preconditions fail.
        /// </summary>
        private IEnumerator WaitAndPingCoroutine()
        {
            yield return m_wait;
            TryAutoConnect();
        }
        /// <summary>
        /// A simple test to see if login AND password are OK
        /// </summary>
        private bool LoginAndPasswordAreSaved()
        {
            // Existence is checked before reading so GetGameData is never asked for a missing key;
            // an empty saved value also counts as absent.
            if (MonoSingleton<Savegame>.Instance.GameDataExist("login") == false)
            {
                return false;
            }

            if (MonoSingleton<Savegame>.Instance.GameDataExist("password") == false)
            {
                return false;
            }

            string login = MonoSingleton<Savegame>.Instance.GetGameData<string>("login");
            if (String.IsNullOrEmpty(login))
            {
                return false;
            }

            string password = MonoSingleton<Savegame>.Instance.GetGameData<string>("password");
            if (String.IsNullOrEmpty(password))
            {
                return false;
            }

            return true;
        }
    }
}
