/*
 * Tests the program's TCP connection to the in-process game server, and holds the static helpers
 * the other online test classes share: FreePort, AddAccount, WaitFor, SignIn, SignedIn and Online.
 * The constructor starts the server on m_Port, creates the account, sets GAME_SERVER_PORT and
 * boots the host. Tests connect and authenticate through the online manager's menu and wait with
 * WaitFor, as replies arrive on other threads. Dispose disconnects, runs two frames and only then
 * stops the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using com.zenmerix.@async;
using com.zenmerix.game.push;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The client's game server connection over TCP against the server stand-in started in-process:
	/// signing in, a wrong password, a lost connection noticed and reconnected.
	/// </summary>
	[Collection("Engine")]
	public class OnlineConnectionTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Kept in a field because the last test opens a second connection to the same port.
		/// </summary>
		private readonly int m_Port = FreePort();

		public OnlineConnectionTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
			Server.Program.Start(m_Port, FreePort());
			AddAccount("belle", "secret");
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", m_Port.ToString());
			Host.Program.Boot();
			EngineLoop.RunSeconds(3f);
		}

		public void Dispose()
		{
			Online.ServerConnection.Disconnect();
			EngineLoop.RunFrames(2);
			Server.Program.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		internal static DoWOnlineManager Online
		{
			get { return DoWOnlineManager.Instance; }
		}

		internal static int FreePort()
		{
			TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
			lListener.Start();
			int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
			lListener.Stop();
			return lPort;
		}

		// The account as the account service creates it, in the server's store.
		internal static void AddAccount(string aLogin, string aPassword)
		{
			// Reads the game server's private m_Accounts store by reflection and creates the
			// account there directly, with a mail built from the login; any result but
			// ERegisterErrorCode.None fails the calling test.
			Server.Accounts lAccounts = (Server.Accounts)typeof(Server.GameServer).GetField("m_Accounts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Server.Program.Game);
			Server.Accounts.Account lAccount;
			Assert.Equal(com.garrarel.coltexpress.ERegisterErrorCode.None, lAccounts.Create(aLogin, aPassword, aLogin + "@example.org", out lAccount));
		}

		// Replies come on real threads: runs frames and lets real time pass until the condition holds.
		internal static bool WaitFor(Func<bool> aCondition)
		{
			// The condition is checked before each frame, so one already true returns at once
			// without a frame; after 20 seconds it returns false and the caller's assert fails
			// with its message.
			Stopwatch lWatch = Stopwatch.StartNew();
			while (!aCondition())
			{
				if (lWatch.Elapsed.TotalSeconds > 20)
				{
					return false;
				}
				EngineLoop.Frame();
				Thread.Sleep(10);
			}
			return true;
		}

		internal static bool SignedIn
		{
			// Signed in means both an authenticated connection and a connected player held by the
			// persistence layer.
			get { return Online.ServerConnection.ConnectionState == ConnectionState.Authenticated && Online.Persistence.ConnectedPlayer != null; }
		}

		internal static void SignIn(string aLogin, string aPassword)
		{
			Online.Menu.Connect();
			// Authentication is sent only once the connection reports Connected; its result is not
			// awaited here, callers wait for SignedIn or a failure event.
			Assert.True(WaitFor(() => Online.ServerConnection.ConnectionState == ConnectionState.Connected), "not connected");
			Online.Menu.AuthenticateUser(aLogin, aPassword);
		}

		[Fact]
		public void SignsInOverTcp()
		{
			SignIn("belle", "secret");
			Assert.True(WaitFor(() => SignedIn), "not signed in");
			Assert.Equal("belle", Online.Persistence.ConnectedPlayer.name);
			// The only account in this server's store is expected to carry id 1.
			Assert.Equal(1, Online.Persistence.ConnectedPlayer.w_w_w_id);
			Assert.False(string.IsNullOrEmpty(Online.Persistence.Session.id));
			Assert.True(Online.PlayerIsConnected);
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			AsyncConnectionErrorRequest lError = null;
			Online.Menu.AuthenticationFailedEvent += aError => lError = aError;
			SignIn("belle", "guess");
			Assert.True(WaitFor(() => lError != null), "no refusal");
			Assert.Equal(AsyncConnectionErrorRequest.ConnectionError.InvalidCredentials, lError.code);
			// A refused password leaves the connection open but with no player.
			Assert.Equal(ConnectionState.Connected, Online.ServerConnection.ConnectionState);
			Assert.Null(Online.Persistence.ConnectedPlayer);
		}

		[Fact]
		public void LostConnectionIsNoticedAndSignedInAgain()
		{
			SignIn("belle", "secret");
			Assert.True(WaitFor(() => SignedIn), "not signed in");
			string lSession = Online.Persistence.Session.id;
			int lLost = 0;
			Online.DisconnectedFromServerEvent += () => lLost++;
			Server.Program.Game.Stop();
			// The event must fire exactly once and the manager must report the player gone.
			Assert.True(WaitFor(() => lLost == 1 && !Online.PlayerIsConnected), "loss not noticed");
			Assert.Contains("disconnected from the server", EngineLoop.DumpUI());
			Server.Program.Game.Start();
			Assert.True(WaitFor(() => SignedIn), "not signed in again");
			// After the restart the program signs in again by itself and keeps the same session
			// id.
			Assert.Equal(lSession, Online.Persistence.Session.id);
		}

		[Fact]
		public void ServerStillDownRaisesCantReconnect()
		{
			SignIn("belle", "secret");
			Assert.True(WaitFor(() => SignedIn), "not signed in");
			bool lGaveUp = false;
			Online.ServerConnection.CantReconnectToServerEvent += () => lGaveUp = true;
			Server.Program.Game.Stop();
			// The server is not restarted here, so reconnection gives up with this event and the
			// connection ends Disconnected.
			Assert.True(WaitFor(() => lGaveUp), "no CantReconnectToServerEvent");
			Assert.Equal(ConnectionState.Disconnected, Online.ServerConnection.ConnectionState);
		}

		[Fact]
		public void SignInElsewhereTakesTheSessionOver()
		{
			SignIn("belle", "secret");
			Assert.True(WaitFor(() => SignedIn), "not signed in");
			// A raw connection on the same port acts as a second device; it is disconnected at the
			// end, since Dispose closes only the program's own connection.
			ServerConnection lElsewhere = new ServerConnection("127.0.0.1", m_Port);
			lElsewhere.Connect(false);
			lElsewhere.AuthenticateUser("belle", "secret", null, Devices.Type.mobileGeneric, null);
			Assert.True(WaitFor(() => lElsewhere.ConnectionState == ConnectionState.Authenticated), "not signed in elsewhere");
			Assert.True(WaitFor(() => Online.ServerConnection.ConnectionState == ConnectionState.Disconnected), "first session kept");
			Assert.Contains("signed in on another device", EngineLoop.DumpUI());
			lElsewhere.Disconnect();
		}
	}
}
