/*
 * Holds one TCP connection to the game server. Each public request method fills a request object
 * and writes it to the current client, while a background thread started by Connect opens the
 * socket, resends any stored sign-in, reads incoming requests and raises the matching event
 * through EventManager's queue. A run number, bumped under m_Lock by Connect and Disconnect, tells
 * each thread whether it still owns the connection. After construction every ConnectionState
 * change is made under m_Lock. A lost connection is reopened only while auto-reconnect is on and
 * the session has not been taken over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using com.zenmerix;
using com.zenmerix.@async;
using com.zenmerix.game.push;
using RentaBex.Common.Plugin.Manager.Event;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using RentaBex.PlayReal.Plugin.Domain.Message;

namespace RentaBex.PlayReal.Plugin.Network
{
	/// <summary>
	/// The client side of the game server protocol: requests go out as the com.zenmerix.async
	/// request objects, and each request the server sends back is raised as the matching event.
	/// A thread of its own connects and reads; the events are queued on the EventManager, so their
	/// listeners run on the main loop.
	/// </summary>
	public class ServerConnection
	{
		/// <summary>
		/// Retries after a failed open: with 3, Run tries up to four opens in a row before giving
		/// up.
		/// </summary>
		private const int ReconnectAttempts = 3;
		/// <summary>
		/// Milliseconds slept before each retry, as Thread.Sleep takes them.
		/// </summary>
		private const int ReconnectDelay = 1000;

		/// <summary>
		/// Shared by every instance and by the static Send and Serialize.
		/// </summary>
		private static readonly PlayRealSerializer s_Serializer = new PlayRealSerializer();

		/// <summary>
		/// Guards m_Client, m_Run, m_SignIn and the state changes, which both caller threads and
		/// the connection thread make.
		/// </summary>
		private readonly object m_Lock = new object();
		/// <summary>
		/// The open connection, or null while none is open; Send(object) drops requests when it is
		/// null.
		/// </summary>
		private TcpClient m_Client;
		/// <summary>
		/// Connect gives each thread a new value and Disconnect bumps it: after Connect (1) then
		/// Disconnect (2), thread 1 sees 2 != 1 at its next check and returns.
		/// </summary>
		private int m_Run;
		private bool m_AutoReconnect;
		/// <summary>
		/// Set through DuplicateSession, cleared by a successful sign-in; while set, a lost
		/// connection is not reopened.
		/// </summary>
		private bool m_SessionTakenOver;
		/// <summary>
		/// The last sign-in, resent on every open; cleared by Disconnect and by a connection error,
		/// and given the server's session on success.
		/// </summary>
		private AsyncAuthRequest m_SignIn;

		#region Connection

		/// <summary>
		/// The connection events are queued from the connection thread or Disconnect;
		/// ConnectedToServerEvent follows every successful open, reconnections included.
		/// </summary>
		public event Action ConnectedToServerEvent;
		public event Action DisconnectedFromServerEvent;
		public event Action CantReconnectToServerEvent;
		/// <summary>
		/// ConnectionState is already Authenticated when this event is queued.
		/// </summary>
		public event Action<AsyncConnectedRequest> AsyncConnectedEvent;
		public event Action<AsyncConnectionErrorRequest> AsyncConnectionErrorEvent;
		public event Action<ErrorRequest> ErrorEvent;

		#endregion

		#region Lobby

		public event Action<LobbyEnteredRequest> LobbyEnteredEvent;
		public event Action<List<SmallPlayer>> LobbyPlayerListEvent;
		public event Action<LobbyPlayerInfoRequest> LobbyPlayerInfoEvent;
		/// <summary>
		/// Receives an empty GameList when the reply carries none, so listeners get no null.
		/// </summary>
		public event Action<GameList> LobbyGameListEvent;
		public event Action<LobbyGameCreatedRequest> LobbyGameCreatedEvent;
		public event Action<LobbyNewPlayerRequest> LobbyNewPlayerEvent;
		public event Action<LobbyJoinDeniedRequest> LobbyJoinDeniedEvent;
		public event Action<LobbyPlayerLeftGameRequest> LobbyPlayerLeftGameEvent;
		/// <summary>
		/// The state moves to InGame before this event is queued.
		/// </summary>
		public event Action<GameCreatedRequest> GameCreatedEvent;
		public event Action<InvitationAnsweredRequest> InvitationAnsweredEvent;
		public event Action<List<StatusReport>> GameStatusReportAllEvent;
		public event Action<StatusReport> GameStatusReportEvent;

		#endregion

		#region Buddies and ignores

		public event Action<AsyncBuddyListContentRequest> AsyncBuddyListContentEvent;
		public event Action<AsyncBuddyAddedRequest> AsyncBuddyAddedEvent;
		public event Action<AsyncBuddyRemovedRequest> AsyncBuddyRemovedEvent;
		public event Action<AsyncIgnoreListContentRequest> AsyncIgnoreListContentEvent;
		public event Action<AsyncIgnoreAddedRequest> AsyncIgnoreAddedEvent;
		public event Action<AsyncIgnoreRemovedRequest> AsyncIgnoreRemovedEvent;

		#endregion

		#region Chat

		public event Action<ClientChatRequest> ClientChatEvent;
		public event Action<ClientChatBlockedRequest> ClientChatBlockedEvent;
		public event Action<ClientChatHistoryRequest> ClientChatHistoryEvent;

		#endregion

		#region Game

		public event Action<ActionRequiredRequest> ActionRequiredEvent;
		/// <summary>
		/// Carries the data that a MultiCastDataRequest sent to this seat.
		/// </summary>
		public event Action<ClientDataRequest> ClientDataEvent;
		public event Action<PlayerTimeoutRequest> PlayerTimeoutEvent;
		public event Action<PlayerReplacedRequest> PlayerReplacedEvent;
		public event Action<PlayerPresenceUpdateRequest> PlayerPresenceUpdateEvent;
		/// <summary>
		/// The state leaves InGame before this event is queued.
		/// </summary>
		public event Action<GameAbortedRequest> GameAbortedEvent;

		#endregion

		/// <summary>
		/// EnterLobbyRequest compares it with &lt;, so it relies on every state before
		/// Authenticated being declared before it.
		/// </summary>
		public ConnectionState ConnectionState { get; private set; }

		public string Host { get; private set; }

		public int Port { get; private set; }

		/// <summary>
		/// Only stores the address; nothing is opened until Connect.
		/// </summary>
		public ServerConnection(string aHost, int aPort)
		{
			Host = aHost;
			Port = aPort;
			ConnectionState = ConnectionState.Disconnected;
		}

		#region Requests

		/// <summary>
		/// Connects on the connection's thread. With aAutoReconnect, a lost connection is opened again
		/// and signed in again; after ReconnectAttempts failed tries, CantReconnectToServerEvent.
		/// </summary>
		public void Connect(bool aAutoReconnect)
		{
			lock (m_Lock)
			{
				// Any other state means a run is already connecting or connected, and reconnect
				// attempts keep the state at Connecting, so a second call is ignored.
				if (ConnectionState != ConnectionState.Disconnected)
				{
					return;
				}
				m_AutoReconnect = aAutoReconnect;
				ConnectionState = ConnectionState.Connecting;
				// The new run number is captured by the thread's lambda, so that thread can later
				// tell whether a newer Connect or a Disconnect has replaced it.
				int lRun = ++m_Run;
				Thread lThread = new Thread(() => Run(lRun));
				// A background thread does not keep the process alive on exit.
				lThread.IsBackground = true;
				lThread.Start();
			}
		}

		/// <summary>
		/// Signs out, closes the connection and stops reconnecting.
		/// </summary>
		public void Disconnect()
		{
			TcpClient lClient;
			lock (m_Lock)
			{
				// Bumping the run stops the connection thread at its next check, whether it is
				// opening, reading or about to retry.
				m_Run++;
				// With the sign-in cleared, a later Connect does not sign in until
				// AuthenticateUser is called again.
				m_SignIn = null;
				lClient = m_Client;
				m_Client = null;
				ConnectionState = ConnectionState.Disconnected;
			}
			// The write and dispose happen outside m_Lock. With no open client, for example while
			// still connecting, nothing is sent and no disconnect event is raised.
			if (lClient != null)
			{
				Send(lClient, new AsyncDisconnectRequest());
				// Disposing ends the blocked read on the connection thread, which then sees an
				// outdated run and returns without raising a second disconnect event.
				lClient.Dispose();
				Raise(DisconnectedFromServerEvent);
			}
		}

		/// <summary>
		/// Whether the account's session was taken over by a sign-in elsewhere: until the next sign-in,
		/// a lost connection is not opened and signed in again, so the two places do not keep taking
		/// the session from each other.
		/// </summary>
		public void DuplicateSession(bool aTakenOver)
		{
			// Not locked; Run reads it after a lost connection, and a successful sign-in resets
			// it.
			m_SessionTakenOver = aTakenOver;
		}

		/// <summary>
		/// Signs in now, or as soon as connected; the sign-in is sent again after a reconnection.
		/// </summary>
		public void AuthenticateUser(string aLogin, string aPassword, Session aSession, Devices.Type aDeviceType, PartnerToken aPartnerToken)
		{
			AsyncAuthRequest lRequest = new AsyncAuthRequest();
			lRequest.login = aLogin;
			lRequest.password = aPassword;
			lRequest.session = aSession;
			TcpClient lClient;
			lock (m_Lock)
			{
				// Kept even without a connection, so Run sends it as soon as one opens and again
				// after each reconnection.
				m_SignIn = lRequest;
				lClient = m_Client;
				if (lClient == null)
				{
					// Without a client the state stays as it is; Run sets LoggingIn when it sends
					// the stored request.
					return;
				}
				// LoggingIn lasts until AsyncConnectedRequest makes it Authenticated or
				// AsyncConnectionErrorRequest puts it back to Connected.
				ConnectionState = ConnectionState.LoggingIn;
			}
			Send(lClient, lRequest);
		}

		/// <summary>
		/// Without a signed-in connection there is no lobby to enter: the request is dropped (a
		/// solo game's result screen asks for it on its way back to the menu).
		/// </summary>
		public void EnterLobbyRequest()
		{
			if (ConnectionState < ConnectionState.Authenticated)
			{
				return;
			}
			// Like every request method, this writes to the current client and silently drops the
			// request when none is open.
			Send(new EnterLobbyRequest());
		}

		public void ExitLobbyRequest()
		{
			Send(new ExitLobbyRequest());
		}

		public void WhatsNewPussycat(long? aGameId = null)
		{
			WhatsNewPussycatRequest lRequest = new WhatsNewPussycatRequest();
			lRequest.game_id = aGameId;
			Send(lRequest);
		}

		public void AskPlayerInfoRequest(int aWwwId)
		{
			AskPlayerInfoRequest lRequest = new AskPlayerInfoRequest();
			lRequest.w_w_w_id = aWwwId;
			Send(lRequest);
		}

		public void AsyncBuddyListRequest()
		{
			Send(new AsyncBuddyListRequest());
		}

		public void AsyncIgnoreListRequest()
		{
			Send(new AsyncIgnoreListRequest());
		}

		/// <summary>
		/// The buddy and ignore methods send one management request each, Add and Remove differing
		/// only in the operation field.
		/// </summary>
		public void AddBuddy(int aWwwId)
		{
			AsyncBuddyManagementRequest lRequest = new AsyncBuddyManagementRequest();
			lRequest.operation = AsyncBuddyManagementRequest.Operation.Add;
			lRequest.player_id = aWwwId;
			Send(lRequest);
		}

		public void RemoveBuddy(int aWwwId)
		{
			AsyncBuddyManagementRequest lRequest = new AsyncBuddyManagementRequest();
			lRequest.operation = AsyncBuddyManagementRequest.Operation.Remove;
			lRequest.player_id = aWwwId;
			Send(lRequest);
		}

		public void AddToIgnore(int aWwwId)
		{
			AsyncIgnoreManagementRequest lRequest = new AsyncIgnoreManagementRequest();
			lRequest.operation = AsyncIgnoreManagementRequest.Operation.Add;
			lRequest.player_id = aWwwId;
			Send(lRequest);
		}

		public void RemoveFromIgnore(int aWwwId)
		{
			AsyncIgnoreManagementRequest lRequest = new AsyncIgnoreManagementRequest();
			lRequest.operation = AsyncIgnoreManagementRequest.Operation.Remove;
			lRequest.player_id = aWwwId;
			Send(lRequest);
		}

		/// <summary>
		/// Opens a game in the lobby, seating this player first; with a password, only players who
		/// give it can join.
		/// </summary>
		public void CreateOnlineGame(GameConfiguration aConfiguration, string aPassword)
		{
			LobbyCreateGameRequest lRequest = new LobbyCreateGameRequest();
			lRequest.configuration = aConfiguration;
			lRequest.password = aPassword;
			Send(lRequest);
		}

		public void LobbyJoinGameRequest(long aGameId, string aPassword)
		{
			LobbyJoinGameRequest lRequest = new LobbyJoinGameRequest();
			lRequest.game_id = aGameId;
			lRequest.password = aPassword;
			Send(lRequest);
		}

		public void LobbyLeaveGameRequest(long aGameId)
		{
			LobbyLeaveGameRequest lRequest = new LobbyLeaveGameRequest();
			lRequest.game_id = aGameId;
			Send(lRequest);
		}

		public void ResumeSyncGameRequest(long aGameId)
		{
			ResumeSyncGameRequest lRequest = new ResumeSyncGameRequest();
			lRequest.game_id = aGameId;
			Send(lRequest);
		}

		public void AcceptInvitation(long aGameId)
		{
			AnswerInvitationRequest lRequest = new AnswerInvitationRequest();
			lRequest.game_id = aGameId;
			lRequest.accept = true;
			Send(lRequest);
		}

		public void DeclineInvitation(long aGameId)
		{
			AnswerInvitationRequest lRequest = new AnswerInvitationRequest();
			lRequest.game_id = aGameId;
			lRequest.accept = false;
			Send(lRequest);
		}

		public void GetChatHistoryRequest(long? aGameId)
		{
			GetChatHistoryRequest lRequest = new GetChatHistoryRequest();
			lRequest.game_id = aGameId;
			Send(lRequest);
		}

		public void MultiCastChatRequest(string aText, long? aGameId)
		{
			MulticastChatRequest lRequest = new MulticastChatRequest();
			lRequest.text = aText;
			lRequest.game_id = aGameId;
			Send(lRequest);
		}

		/// <summary>
		/// Sends the message to the players of the game with these seat ids (the sender too, if
		/// listed); each gets it as a ClientDataRequest.
		/// </summary>
		public void MultiCastDataRequest(long aGameId, List<int> aPlayerIds, IMessage aMessage)
		{
			MulticastDataRequest lRequest = new MulticastDataRequest();
			lRequest.game_id = aGameId;
			// The request gets its own copy of the id list instead of sharing the caller's.
			lRequest.player_ids = new List<int>(aPlayerIds);
			// The message is serialized with the shared serializer into the data bytes;
			// DistantGameplayComponent.OnClientData reads them back as its message type.
			lRequest.data = Serialize(aMessage);
			Send(lRequest);
		}

		/// <summary>
		/// Ends the turn of the seat aPlayerId: the server keeps the state and the order of the next
		/// players, and tells the first of them that an action is required.
		/// </summary>
		public void CommitAction(long aGameId, int aPlayerId, List<int> aNextPlayerIds, GameStateBase aGameState)
		{
			CommitActionRequest lRequest = new CommitActionRequest();
			lRequest.game_id = aGameId;
			lRequest.player_id = aPlayerId;
			lRequest.next_player_ids = new List<int>(aNextPlayerIds);
			// The whole game state is serialized into each commit.
			lRequest.data = Serialize(aGameState);
			Send(lRequest);
		}

		public void GameOverRequest(long aGameId, List<Tuple<int, int>> aOrderedPlayersAndScore, GameStateBase aGameState, bool aRated)
		{
			GameOverRequest lRequest = new GameOverRequest();
			lRequest.game_id = aGameId;
			// Each tuple gives a seat id and its score, split into two lists at the same index:
			// [(4, 120), (2, 95)] gives ordered_player_ids [4, 2] and scores [120, 95].
			foreach (Tuple<int, int> lPlayerAndScore in aOrderedPlayersAndScore)
			{
				lRequest.ordered_player_ids.Add(lPlayerAndScore.Item1);
				lRequest.scores.Add(lPlayerAndScore.Item2);
			}
			lRequest.data = Serialize(aGameState);
			lRequest.rated = aRated;
			Send(lRequest);
			// The state drops from InGame to Authenticated right after sending, without waiting
			// for a reply; in any other state nothing changes.
			SetInGame(false);
		}

		public void GameForfeitRequest(long aGameId)
		{
			GameForfeitRequest lRequest = new GameForfeitRequest();
			lRequest.game_id = aGameId;
			Send(lRequest);
			// Forfeiting leaves InGame at once, as game over does.
			SetInGame(false);
		}

		public void GameAbortedConfirmationRequest(long aGameId, int aPlayerId)
		{
			GameAbortedConfirmationRequest lRequest = new GameAbortedConfirmationRequest();
			lRequest.game_id = aGameId;
			lRequest.player_id = aPlayerId;
			Send(lRequest);
		}

		#endregion

		#region Connection thread

		/// <summary>
		/// Connects, reads until the connection is lost, and connects again while reconnecting is on;
		/// a later Connect or a Disconnect ends this run.
		/// </summary>
		private void Run(int aRun)
		{
			// Counts failed opens in a row: tries run at 0, 1, 2 and 3, the last three after a
			// sleep, and the fourth failure makes 4, which ends the loop.
			int lFailures = 0;
			while (lFailures <= ReconnectAttempts)
			{
				if (lFailures > 0)
				{
					Thread.Sleep(ReconnectDelay);
				}
				// The blocking open runs outside m_Lock, so Disconnect and AuthenticateUser are
				// not held up while the socket connects.
				TcpClient lClient = Open();
				AsyncAuthRequest lSignIn;
				lock (m_Lock)
				{
					// A Connect or Disconnect made during the open outdates this run: the new
					// client is closed and the thread quits without touching the state.
					if (m_Run != aRun)
					{
						if (lClient != null)
						{
							lClient.Dispose();
						}
						return;
					}
					if (lClient == null)
					{
						lFailures++;
						if (m_AutoReconnect)
						{
							// With auto-reconnect off, the first failed open ends the run, sets
							// Disconnected and raises CantReconnectToServerEvent.
							continue;
						}
						break;
					}
					m_Client = lClient;
					lSignIn = m_SignIn;
					// LoggingIn when a stored sign-in is resent just below, otherwise Connected.
					ConnectionState = lSignIn != null ? ConnectionState.LoggingIn : ConnectionState.Connected;
				}
				Raise(ConnectedToServerEvent);
				if (lSignIn != null)
				{
					// Sent before Read, because Read blocks this thread until the connection ends
					// and reads the reply to the sign-in.
					Send(lClient, lSignIn);
				}
				Read(lClient);
				lock (m_Lock)
				{
					if (m_Run != aRun)
					{
						// Disconnect already cleared the client, disposed it and raised the event,
						// so this thread does neither again.
						return;
					}
					m_Client = null;
					// Connecting covers the gap before a reopen; when none follows, the state is
					// set to Disconnected after the loop.
					ConnectionState = ConnectionState.Connecting;
				}
				lClient.Dispose();
				Raise(DisconnectedFromServerEvent);
				// Reconnection stops when it is off or the session was taken over; the run then
				// ends as Disconnected and raises CantReconnectToServerEvent.
				if (!m_AutoReconnect || m_SessionTakenOver)
				{
					break;
				}
				// A connection that opened gets a fresh set of retries, and the next pass opens at
				// once, without sleeping.
				lFailures = 0;
			}
			lock (m_Lock)
			{
				if (m_Run != aRun)
				{
					return;
				}
				ConnectionState = ConnectionState.Disconnected;
			}
			Raise(CantReconnectToServerEvent);
		}

		private TcpClient Open()
		{
			TcpClient lClient = new TcpClient();
			try
			{
				lClient.Connect(Host, Port);
				return lClient;
			}
			catch (SocketException)
			{
				lClient.Dispose();
				return null;
			}
		}

		/// <summary>
		/// Reads requests until the connection is lost or closed.
		/// </summary>
		private void Read(TcpClient aClient)
		{
			try
			{
				object lRequest;
				// A null request ends reading the same way a closed stream does.
				while ((lRequest = s_Serializer.ReadRequest(aClient.GetStream())) != null)
				{
					Receive(lRequest);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (ArgumentException) when (!aClient.Connected)
			{
				// The stream of a connection closed by Disconnect can no longer be read.
			}
		}

		private void Receive(object aRequest)
		{
			// Request types not listed here are ignored.
			switch (aRequest)
			{
				case AsyncConnectedRequest lConnected:
					lock (m_Lock)
					{
						if (m_SignIn != null)
						{
							// The server's session goes into the stored sign-in, so the sign-in
							// resent after a reconnection uses it.
							m_SignIn.session = lConnected.session;
						}
						// A successful sign-in allows reconnecting again after
						// DuplicateSession(true).
						m_SessionTakenOver = false;
						ConnectionState = ConnectionState.Authenticated;
					}
					Raise(AsyncConnectedEvent, lConnected);
					break;
				case AsyncConnectionErrorRequest lConnectionError:
					lock (m_Lock)
					{
						// A rejected sign-in is dropped, so it is not resent on reconnection, and
						// the state goes back to Connected.
						m_SignIn = null;
						ConnectionState = ConnectionState.Connected;
					}
					Raise(AsyncConnectionErrorEvent, lConnectionError);
					break;
				case LobbyGameListRequest lGameList:
					Raise(LobbyGameListEvent, lGameList.list ?? new GameList());
					break;
				case LobbyGameCreatedRequest lLobbyGameCreated:
					Raise(LobbyGameCreatedEvent, lLobbyGameCreated);
					break;
				case LobbyNewPlayerRequest lNewPlayer:
					Raise(LobbyNewPlayerEvent, lNewPlayer);
					break;
				case LobbyJoinDeniedRequest lJoinDenied:
					Raise(LobbyJoinDeniedEvent, lJoinDenied);
					break;
				case LobbyPlayerLeftGameRequest lPlayerLeft:
					Raise(LobbyPlayerLeftGameEvent, lPlayerLeft);
					break;
				case GameCreatedRequest lGameCreated:
					// The state changes before the event is queued.
					SetInGame(true);
					Raise(GameCreatedEvent, lGameCreated);
					break;
				case GameStatusReportRequest lStatusReports:
					// With a game id, the reports are raised one at a time on
					// GameStatusReportEvent; without one, the whole list goes at once to
					// GameStatusReportAllEvent.
					if (lStatusReports.game_id.HasValue)
					{
						foreach (StatusReport lReport in lStatusReports.reports)
						{
							Raise(GameStatusReportEvent, lReport);
						}
					}
					else
					{
						Raise(GameStatusReportAllEvent, lStatusReports.reports);
					}
					break;
				case ClientDataRequest lClientData:
					Raise(ClientDataEvent, lClientData);
					break;
				case ActionRequiredRequest lActionRequired:
					Raise(ActionRequiredEvent, lActionRequired);
					break;
				case PlayerTimeoutRequest lTimeout:
					Raise(PlayerTimeoutEvent, lTimeout);
					break;
				case PlayerReplacedRequest lReplaced:
					Raise(PlayerReplacedEvent, lReplaced);
					break;
				case PlayerPresenceUpdateRequest lPresence:
					Raise(PlayerPresenceUpdateEvent, lPresence);
					break;
				case GameAbortedRequest lAborted:
					SetInGame(false);
					Raise(GameAbortedEvent, lAborted);
					break;
				case ErrorRequest lError:
					Raise(ErrorEvent, lError);
					break;
				case LobbyEnteredRequest lEntered:
					Raise(LobbyEnteredEvent, lEntered);
					break;
				case LobbyPlayerListRequest lPlayerList:
					// The player list is passed on as it comes, without the empty replacement made
					// for the game list.
					Raise(LobbyPlayerListEvent, lPlayerList.players);
					break;
				case LobbyPlayerInfoRequest lPlayerInfo:
					Raise(LobbyPlayerInfoEvent, lPlayerInfo);
					break;
				case AsyncBuddyListContentRequest lBuddies:
					Raise(AsyncBuddyListContentEvent, lBuddies);
					break;
				case AsyncBuddyAddedRequest lBuddyAdded:
					Raise(AsyncBuddyAddedEvent, lBuddyAdded);
					break;
				case AsyncBuddyRemovedRequest lBuddyRemoved:
					Raise(AsyncBuddyRemovedEvent, lBuddyRemoved);
					break;
				case AsyncIgnoreListContentRequest lIgnores:
					Raise(AsyncIgnoreListContentEvent, lIgnores);
					break;
				case AsyncIgnoreAddedRequest lIgnoreAdded:
					Raise(AsyncIgnoreAddedEvent, lIgnoreAdded);
					break;
				case AsyncIgnoreRemovedRequest lIgnoreRemoved:
					Raise(AsyncIgnoreRemovedEvent, lIgnoreRemoved);
					break;
				case ClientChatRequest lChat:
					Raise(ClientChatEvent, lChat);
					break;
				case ClientChatBlockedRequest lChatBlocked:
					Raise(ClientChatBlockedEvent, lChatBlocked);
					break;
				case ClientChatHistoryRequest lChatHistory:
					Raise(ClientChatHistoryEvent, lChatHistory);
					break;
				case InvitationAnsweredRequest lAnswered:
					Raise(InvitationAnsweredEvent, lAnswered);
					break;
			}
		}

		/// <summary>
		/// A started game holds the signed-in connection InGame until it is over, forfeited or
		/// aborted.
		/// </summary>
		private void SetInGame(bool aInGame)
		{
			lock (m_Lock)
			{
				// Only Authenticated becomes InGame, and only InGame becomes Authenticated again;
				// in any other state, for example LoggingIn, the call changes nothing.
				if (ConnectionState == (aInGame ? ConnectionState.Authenticated : ConnectionState.InGame))
				{
					ConnectionState = aInGame ? ConnectionState.InGame : ConnectionState.Authenticated;
				}
			}
		}

		private static byte[] Serialize(object aValue)
		{
			using (MemoryStream lStream = new MemoryStream())
			{
				s_Serializer.Serialize(lStream, aValue);
				return lStream.ToArray();
			}
		}

		private void Send(object aRequest)
		{
			// The field is read once, so the null check and the write use the same client even if
			// Disconnect clears the field meanwhile.
			TcpClient lClient = m_Client;
			if (lClient != null)
			{
				Send(lClient, aRequest);
			}
		}

		private static void Send(TcpClient aClient, object aRequest)
		{
			try
			{
				// Locking on the client keeps writes from the main thread and the connection
				// thread, for example a sign-in resend, from interleaving on the stream.
				lock (aClient)
				{
					s_Serializer.WriteRequest(aClient.GetStream(), aRequest);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private static void Raise(Action aEvent)
		{
			EventManager.Instance.QueueEvent(aEvent);
		}

		private static void Raise<T>(Action<T> aEvent, T aRequest)
		{
			// A null delegate means no listener, and nothing is queued. The delegate queued is the
			// invocation list at this moment, so listeners added or removed afterwards do not
			// change who receives this request.
			if (aEvent != null)
			{
				EventManager.Instance.QueueEvent(aEvent, aRequest);
			}
		}

		#endregion
	}
}
