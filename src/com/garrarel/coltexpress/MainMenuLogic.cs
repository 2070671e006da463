/*
 * Connects the server connection to the main menu. Init subscribes four private handlers to the
 * ServerConnection events and Dispose removes them, so Init must run before any connection events
 * are seen. Connect and Disconnect check the online manager's connection state first, and
 * AuthenticateUser sends the credentials with the stored session unless the user is already
 * authenticated. The handlers keep Persistence and IsAuthenticated in step with the connection,
 * then queue this class's own events on the event manager. On connect, disconnect and login they
 * also broadcast a report through CDCore.
 */
using System;
using RentaBex.PlayReal.ColtExpress.Domain.DataModel;
using RentaBex.PlayReal.Plugin.Logic;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using BelmeZa;
using com.zenmerix.async;
using com.zenmerix.game.push;

namespace com.garrarel.coltexpress
{
    [Serializable]
    public class MainMenuLogic : LogicBase, IDisposable
    {
        //--Fields--
        public bool IsAuthenticated;

        //--Constructor--
        public MainMenuLogic(ServerConnection serverConnection, Persistence persistence) : base(serverConnection, persistence)
        {
        }

        //--Events--
        public event Action ConnectedToServerEvent;
        public event Action DisconnectedFromServerEvent;
        public event Action<AsyncConnectedRequest> AuthenticatedEvent;
        public event Action<AsyncConnectionErrorRequest> AuthenticationFailedEvent;


        //--API--
        public void Init()
        {
     	    //--> Connection settings
            ServerConnection.ConnectedToServerEvent += this.ServerConnection_ConnectedToServerEvent;
            ServerConnection.DisconnectedFromServerEvent += this.ServerConnection_DisconnectedFromServerEvent;
            ServerConnection.AsyncConnectedEvent += this.ServerConnection_AsyncConnectedEvent;
            ServerConnection.AsyncConnectionErrorEvent += this.ServerConnection_AsyncConnectionErrorEvent;
        }

        public void Connect()
        {
            // Compares by enum order, so any state before Connected starts a connection, while
            // Connected or any later state does nothing.
            if (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState < ConnectionState.Connected)
            {
                ServerConnection.Connect(true);
            }
        }

        public void Disconnect()
        {
            Debug.Log("MainMenuLogic::Disconnect");
            // IsInstantiated is checked first so Instance is read only when the manager exists.
            // Only an Authenticated connection is closed; one that is merely connected is left
            // open.
            if (MonoSingleton<DoWOnlineManager>.IsInstantiated && MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState == ConnectionState.Authenticated)
            {
                ServerConnection.Disconnect();
            }
        }

        public void AuthenticateUser(string login, string password)
        {
            // Repeat calls after a successful login are ignored. The disconnect and error handlers
            // reset the flag, which allows another attempt.
            if (IsAuthenticated == true)
                return;

            ServerConnection.AuthenticateUser(login, password, Persistence.Session, Devices.Type.mobileGeneric, null);
        }

        //--Event Callback & Broadcast--
        private void ServerConnection_ConnectedToServerEvent()
        {
            if (ConnectedToServerEvent != null)
            {
                // Subscribers are not called here; the event is queued on the event manager and
                // runs when that queue is dispatched.
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(ConnectedToServerEvent);
            }

            MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.SERVER_CONNECTION_CONNECTED);
        }

        private void ServerConnection_DisconnectedFromServerEvent()
        {
            // Session, player, flag and lobby are cleared before listeners are notified, so they
            // see the logged-out state.
            Persistence.Session = null;
            Persistence.ConnectedPlayer = null;
            IsAuthenticated = false;

            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Dispose();

            if (DisconnectedFromServerEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(DisconnectedFromServerEvent);
            }

            MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.SERVER_CONNECTION_DISCONNECTED);
        }

        private void ServerConnection_AsyncConnectedEvent(AsyncConnectedRequest asyncConnectedRequest)
        {
            Persistence.Session = asyncConnectedRequest.session;
            Persistence.ConnectedPlayer = asyncConnectedRequest.player;
            IsAuthenticated = true;

			// Starts the already-in-game check on the Game singleton's coroutine runner.
			MonoSingleton<Game>.Instance.StartCoroutine(MonoSingleton<DoWOnlineManager>.Instance.Lobby.CheckAlreadyInGame());

            MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.USER_LOGGED_IN, new object[] { asyncConnectedRequest.player });

            if (AuthenticatedEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(AuthenticatedEvent, asyncConnectedRequest);
            }
        }

        private void ServerConnection_AsyncConnectionErrorEvent(AsyncConnectionErrorRequest asyncConnectionErrorRequest)
        {
            // A failed attempt leaves Persistence as it was; only the flag is cleared and the
            // error code is logged.
            IsAuthenticated = false;
            Debug.Log(string.Format("User connection error : {0}", asyncConnectionErrorRequest.code));

            if (AuthenticationFailedEvent != null)
            {
                RentaBex.Common.Plugin.Manager.Event.EventManager.Instance.QueueEvent(AuthenticationFailedEvent, asyncConnectionErrorRequest);
            }
        }


        //--Dispose--
        public void Dispose()
        {
            // Removing handlers that were never added, for example when Init was not called, has
            // no effect on C# events.
            if (ServerConnection != null)
            {
                ServerConnection.ConnectedToServerEvent -= this.ServerConnection_ConnectedToServerEvent;
                ServerConnection.DisconnectedFromServerEvent -= this.ServerConnection_DisconnectedFromServerEvent;
                ServerConnection.AsyncConnectedEvent -= this.ServerConnection_AsyncConnectedEvent;
                ServerConnection.AsyncConnectionErrorEvent -= this.ServerConnection_AsyncConnectionErrorEvent;
            }
        }
    }
}
