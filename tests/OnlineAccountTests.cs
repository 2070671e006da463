/*
 * Tests the account popups, the version check and the log upload against an in-process server on
 * two free ports, with the client's HTTP base and GAME_SERVER_PORT pointed at it. The constructor
 * does not boot the host: each test boots it and drives it through Do, which runs host commands
 * back to back and returns the UI dump, so each wait is a "wait" command. Dispose restores the
 * console first and disconnects only if an online manager was ever created.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BelmeZa;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The account side against the server stand-in started in-process: registering through the
	/// popups, the errors the popups show, the online version check and the log files sent.
	/// </summary>
	[Collection("Engine")]
	public class OnlineAccountTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string m_ServerBase = WWW.ServerBase;

		public OnlineAccountTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
			int lPort = FreePort();
			int lHttpPort = FreePort();
			Server.Program.Start(lPort, lHttpPort);
			WWW.ServerBase = "http://127.0.0.1:" + lHttpPort;
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", lPort.ToString());
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			if (DoWOnlineManager.IsInstantiated)
			{
				DoWOnlineManager.Instance.ServerConnection.Disconnect();
			}
			Server.Program.Stop();
			WWW.ServerBase = m_ServerBase;
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port, which is read back and released at
			// once.
			TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
			lListener.Start();
			int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
			lListener.Stop();
			return lPort;
		}

		private static string Do(params string[] aCommands)
		{
			foreach (string lCommand in aCommands)
			{
				Host.Program.Execute(lCommand);
			}
			return UIDump.Dump();
		}

		private static void Register(string aName, string aMail, string aPassword)
		{
			// The passwords are typed with the popup name in the path, as the login popup has a
			// Password field too.
			Do("click Register", "type Name " + aName, "type Mail " + aMail, "type P_RegisterPopup/Password " + aPassword, "type ConfirmPassword " + aPassword, "click P_RegisterPopup/Buttons/Ok");
		}

		[Fact]
		public void RegisteredPlayerLogsInAndIsSignedInAgainAfterARestart()
		{
			Host.Program.Boot();
			Do("wait 5s", "click Buttons/Online");
			Register("bob", "bob@example.org", "secret1");
			string lCreated = Do("wait 1s");
			Assert.Contains("P_GenericPopupScreen(Clone)/Title \"Success!\"", lCreated);
			Assert.Contains("P_GenericPopupScreen(Clone)/Text \"Your account is created: you can now log in.\"", lCreated);
			// Dismissing the success popup also closes the registration popup.
			Assert.DoesNotContain("P_RegisterPopup", Do("click P_GenericPopupScreen/Buttons/Ok", "wait 1s"));

			Do("type Login bob", "type P_LoginPopup/Password secret1", "click P_LoginPopup/Buttons/Ok");
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("PlayerName \"bob\"")), "not signed in");
			Assert.True(DoWAccountManager.Instance.IsAuthenticate);

			// A restart of the program: the saved login signs in by itself.
			DoWOnlineManager.Instance.ServerConnection.Disconnect();
			// The data folder is kept across the reset, so the boot below finds the login saved
			// during the first run.
			EngineLoop.Reset();
			Host.Program.Boot();
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("PlayerName \"bob\"")), "not signed in again");
		}

		[Fact]
		public void PopupsShowEachErrorOfTheirChecks()
		{
			Host.Program.Boot();
			Do("wait 5s", "click Buttons/Online");
			// Empty login fields give this message.
			Assert.Contains("Text \"Please enter your name and your password.\"", Do("click P_LoginPopup/Buttons/Ok", "wait 1s"));
			Do("click P_GenericPopupScreen/Buttons/Ok", "wait 1s");

			Register("bob", "bob@example.org", "secret1");
			Do("wait 1s", "click P_GenericPopupScreen/Buttons/Ok", "wait 1s");
			// Same name with a new mail and password: the name is refused as taken.
			Register("bob", "bob2@example.org", "secret2");
			Assert.Contains("Text \"This name is already taken.\"", Do("wait 1s"));
			Do("click P_GenericPopupScreen/Buttons/Ok", "wait 1s");
			// A password changed after its confirmation no longer matches it.
			Do("type Name alan", "type Mail alan@example.org", "type P_RegisterPopup/Password secret3", "type ConfirmPassword secret3", "type P_RegisterPopup/Password secret4");
			Assert.Contains("Text \"The two passwords are not the same.\"", Do("click P_RegisterPopup/Buttons/Ok", "wait 1s"));
			Do("click P_GenericPopupScreen/Buttons/Ok", "wait 1s");

			// The popup lets no empty field or bad mail through: the account service refuses them too.
			DoWAccountManager.Instance.CreateAccount("", "secret3", "al@example.org");
			Assert.Contains("Text \"Please fill in every field, with a valid e-mail address.\"", Do("wait 1s"));
			Do("click P_GenericPopupScreen/Buttons/Ok", "wait 1s");
			// A mail with no at sign gets its own message.
			DoWAccountManager.Instance.CreateAccount("al", "secret3", "al.example.org");
			Assert.Contains("Text \"This e-mail address is not valid.\"", Do("wait 1s"));
			// Cancel closes the registration popup, leaving the login popup for the last check.
			Do("click P_GenericPopupScreen/Buttons/Ok", "wait 1s", "click P_RegisterPopup/Buttons/Cancel", "wait 1s");

			Assert.Contains("Text \"Wrong name or password.\"", Do("type Login bob", "type P_LoginPopup/Password wrong", "click P_LoginPopup/Buttons/Ok", "wait 1s"));
			// A refused login leaves the account manager not authenticated.
			Assert.False(DoWAccountManager.Instance.IsAuthenticate);
		}

		[Fact]
		public void VersionCheckLetsTheCurrentBuildOnAndTellsAnOlderOne()
		{
			Host.Program.Boot();
			Do("wait 5s");
			bool? lLatest = null;
			// lLatest stays null if the callback does not run within the next second, and
			// Assert.True then fails.
			MonoSingleton<com.garrarel.coltexpress.Game>.Instance.OnlineVersionChecker.HasLatestVersion((aSuccess, aLatest) => lLatest = aSuccess && aLatest);
			Do("wait 1s");
			Assert.True(lLatest);

			// The server now reports a version one above the build's, so a new checker must find
			// the build not the latest.
			Server.Program.Web.OnlineVersion = OnlineVersionChecker.ONLINE_APP_VERSION + 1;
			bool? lNewer = null;
			new OnlineVersionChecker().HasLatestVersion((aSuccess, aLatest) => lNewer = aSuccess && !aLatest);
			Do("wait 1s");
			Assert.True(lNewer);
		}

		[Fact]
		public void LogFileReachesTheStandIn()
		{
			Host.Program.Boot();
			Do("wait 5s");
			// The file name the server stores is the game id, bandit and player joined by
			// underscores, under the folder given to PostFiles.
			CommunicationLog.CreateFile("7", "Django", "bob");
			MonoSingleton<com.garrarel.coltexpress.Game>.Instance.StartCoroutine(CommunicationLog.PostFiles(CommunicationLog.FilePath, "ActionLog/Online/7/"));
			Do("wait 1s");
			Assert.StartsWith("Game 7 - bob playing Django", Server.Program.Web.Logs["ActionLog/Online/7/7_Django_bob.txt"]);
			// Once posted, the file is marked as sent.
			Assert.True(CommunicationLog.IsFileAlreadySent(CommunicationLog.FilePath));
		}
	}
}
