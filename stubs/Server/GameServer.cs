/*
 * Serves game clients over TCP on the loopback address only: Start runs a background accept
 * thread, and each client gets its own thread that reads requests until the client closes,
 * dispatching each one by type to the handlers of this partial class. m_Sessions, m_Online and
 * m_Connections are shared by those threads and guarded by m_Online's lock, which Leave expects
 * its caller to hold. SignIn reuses a session id only when it maps to the same account; otherwise
 * it issues a new Guid. A dropped connection goes offline but keeps its session, so the client can
 * reconnect with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.zenmerix;
using com.zenmerix.@async;

namespace Server
{
	/// <summary>
	/// The game server: the client's TCP protocol. It keeps the sessions (session id to account)
	/// and the players online (account to its connection).
	/// </summary>
	public partial class GameServer
	{
		private readonly Accounts m_Accounts;
		private readonly int m_Port;
		private readonly Dictionary<string, int> m_Sessions = new Dictionary<string, int>();
		private readonly Dictionary<int, Connection> m_Online = new Dictionary<int, Connection>();
		private readonly List<Connection> m_Connections = new List<Connection>();
		private TcpListener m_Listener;

		public GameServer(Accounts aAccounts, int aPort)
		{
			m_Accounts = aAccounts;
			m_Port = aPort;
		}

		public void Start()
		{
			m_Listener = new TcpListener(IPAddress.Loopback, m_Port);
			m_Listener.Start();
			TcpListener lListener = m_Listener;
			Thread lThread = new Thread(() => Accept(lListener));
			lThread.IsBackground = true;
			lThread.Start();
		}

		/// <summary>
		/// Stops listening and closes every connection; the sessions are kept for a restart.
		/// </summary>
		public void Stop()
		{
			m_Listener.Stop();
			if (m_TurnTimer != null)
			{
				m_TurnTimer.Dispose();
			}
			lock (m_Online)
			{
				foreach (Connection lConnection in m_Connections)
				{
					lConnection.Close();
				}
			}
		}

		private void Accept(TcpListener aListener)
		{
			try
			{
				while (true)
				{
					Connection lConnection = new Connection(aListener.AcceptTcpClient());
					lock (m_Online)
					{
						m_Connections.Add(lConnection);
					}
					Thread lThread = new Thread(() => Serve(lConnection));
					lThread.IsBackground = true;
					lThread.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve(Connection aConnection)
		{
			try
			{
				object lRequest;
				while ((lRequest = aConnection.Read()) != null)
				{
					Handle(aConnection, lRequest);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
				// A send to the client failed and left the socket disconnected.
			}
			lock (m_Online)
			{
				m_Connections.Remove(aConnection);
				Leave(aConnection, false);
			}
			aConnection.Close();
		}

		private void Handle(Connection aConnection, object aRequest)
		{
			switch (aRequest)
			{
				case AsyncAuthRequest lAuth:
					SignIn(aConnection, lAuth);
					break;
				case LobbyCreateGameRequest lCreateGame:
					CreateGame(aConnection, lCreateGame);
					break;
				case LobbyJoinGameRequest lJoinGame:
					JoinGame(aConnection, lJoinGame);
					break;
				case LobbyLeaveGameRequest lLeaveGame:
					LeaveGame(aConnection, lLeaveGame.game_id);
					break;
				case WhatsNewPussycatRequest lWhatsNew:
					WhatsNew(aConnection, lWhatsNew);
					break;
				case MulticastDataRequest lMulticast:
					Multicast(aConnection, lMulticast);
					break;
				case CommitActionRequest lCommit:
					Commit(aConnection, lCommit);
					break;
				case GameOverRequest lGameOver:
					GameOver(aConnection, lGameOver);
					break;
				case GameForfeitRequest lForfeit:
					Forfeit(aConnection, lForfeit);
					break;
				case GameAbortedConfirmationRequest lConfirmation:
					ConfirmAbort(aConnection, lConfirmation);
					break;
				case ResumeSyncGameRequest lResume:
					Resume(aConnection, lResume);
					break;
				case AsyncDisconnectRequest _:
					lock (m_Online)
					{
						Leave(aConnection, true);
					}
					break;
				case EnterLobbyRequest _:
					EnterLobby(aConnection);
					break;
				case ExitLobbyRequest _:
					ExitLobby(aConnection);
					break;
				case AskPlayerInfoRequest lAsk:
					AskPlayerInfo(aConnection, lAsk);
					break;
				case AsyncBuddyListRequest _:
					SendBuddies(aConnection);
					break;
				case AsyncBuddyManagementRequest lBuddy:
					ManageBuddy(aConnection, lBuddy);
					break;
				case AsyncIgnoreListRequest _:
					SendIgnores(aConnection);
					break;
				case AsyncIgnoreManagementRequest lIgnore:
					ManageIgnore(aConnection, lIgnore);
					break;
				case MulticastChatRequest lChat:
					Chat(aConnection, lChat);
					break;
				case GetChatHistoryRequest lHistory:
					SendChatHistory(aConnection, lHistory);
					break;
				case AnswerInvitationRequest lAnswer:
					AnswerInvitation(aConnection, lAnswer);
					break;
				default:
					Console.WriteLine("Server: " + aRequest.GetType().Name + " not handled");
					break;
			}
		}

		/// <summary>
		/// Signs the account in with the session it names, if it is the account's (a reconnection),
		/// or a new one. Another connection of the account with another session loses it and is told.
		/// </summary>
		private void SignIn(Connection aConnection, AsyncAuthRequest aRequest)
		{
			Accounts.Account lAccount = m_Accounts.Authenticate(aRequest.login, aRequest.password);
			if (lAccount == null)
			{
				AsyncConnectionErrorRequest lError = new AsyncConnectionErrorRequest();
				lError.code = AsyncConnectionErrorRequest.ConnectionError.InvalidCredentials;
				aConnection.Send(lError);
				return;
			}
			Connection lOther;
			bool lTakenOver = false;
			AsyncConnectedRequest lConnected = new AsyncConnectedRequest();
			lock (m_Online)
			{
				int lOwner;
				string lSession = aRequest.session != null && aRequest.session.id != null && m_Sessions.TryGetValue(aRequest.session.id, out lOwner) && lOwner == lAccount.Id ? aRequest.session.id : Guid.NewGuid().ToString("N");
				if (m_Online.TryGetValue(lAccount.Id, out lOther) && lOther != aConnection)
				{
					lTakenOver = lOther.Session != lSession;
					Leave(lOther, lTakenOver);
				}
				m_Sessions[lSession] = lAccount.Id;
				m_Online[lAccount.Id] = aConnection;
				aConnection.Account = lAccount;
				aConnection.Session = lSession;
				PresenceChanged(lAccount.Id, false);
				lConnected.session = new Session();
				lConnected.session.id = lSession;
			}
			if (lTakenOver)
			{
				ErrorRequest lDuplicate = new ErrorRequest();
				lDuplicate.code = ErrorCode.DUPLICATES_SESSION;
				lDuplicate.msg = lAccount.Login + " signed in elsewhere";
				lOther.Send(lDuplicate);
			}
			lConnected.player = new Player();
			lConnected.player.id = lAccount.Id;
			lConnected.player.w_w_w_id = lAccount.Id;
			lConnected.player.name = lAccount.Login;
			aConnection.Send(lConnected);
			Console.WriteLine("Server: " + lAccount.Login + " signed in");
		}

		/// <summary>
		/// The connection's player goes offline; with aEndSession the session ends too (under m_Online's lock).
		/// </summary>
		private void Leave(Connection aConnection, bool aEndSession)
		{
			if (aConnection.Account == null)
			{
				return;
			}
			if (aEndSession)
			{
				m_Sessions.Remove(aConnection.Session);
			}
			m_Online.Remove(aConnection.Account.Id);
			PresenceChanged(aConnection.Account.Id, aEndSession);
			if (LeaveWaitingGames(aConnection.Account))
			{
				SendGameList();
			}
			aConnection.Account = null;
		}
	}
}
