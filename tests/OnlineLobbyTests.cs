/*
 * Drives the lobby's chat, friends list and game invitations end to end between the program and a
 * second client. The constructor starts an in-process server on two free ports, points the
 * program's HTTP base at one of them, adds two accounts, boots the program, signs belle in and
 * opens the chat; it then connects doc's own ServerConnection and waits until belle's lobby lists
 * him online. Handlers on doc's connection gather his received chat lines and invitation answers
 * into lists, and the helpers poll those lists or the UI dump through WaitFor. Dispose closes both
 * connections, runs two frames, stops the server, restores the HTTP base, the port variable and
 * the console, and deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.garrarel.coltexpress;
using com.zenmerix.@async;
using com.zenmerix.game.push;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The lobby against the server stand-in started in-process: the program signed in as belle
	/// (account 1) with the lobby screen open, and doc (account 2) on a raw connection of his own.
	/// </summary>
	[Collection("Engine")]
	public class OnlineLobbyTests : IDisposable
	{
		/// <summary>
		/// Account ids that the tests compare with the w_w_w_id fields of lobby players, invitation
		/// answers and status reports.
		/// </summary>
		private const int Belle = 1;
		private const int Doc = 2;

		/// <summary>
		/// Kept so that Dispose can restore the console; the program's output goes to m_Captured,
		/// which some tests search for "Exception".
		/// </summary>
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		/// <summary>
		/// A new folder for each test instance, so that saved data from one test never reaches the
		/// next; Dispose deletes it.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "lobby-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string m_ServerBase = WWW.ServerBase;
		/// <summary>
		/// The game server port, used both by doc's raw connection and by the program through
		/// GAME_SERVER_PORT.
		/// </summary>
		private readonly int m_Port = OnlineConnectionTests.FreePort();
		private readonly ServerConnection m_Doc;
		/// <summary>
		/// Filled by event handlers on doc's connection; the tests poll these lists through WaitFor
		/// and do not read them only once.
		/// </summary>
		private readonly List<ClientChatRequest> m_DocChat = new List<ClientChatRequest>();
		private readonly List<InvitationAnsweredRequest> m_DocAnswers = new List<InvitationAnsweredRequest>();

		public OnlineLobbyTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
			int lHttpPort = OnlineConnectionTests.FreePort();
			Server.Program.Start(m_Port, lHttpPort);
			WWW.ServerBase = "http://127.0.0.1:" + lHttpPort;
			OnlineConnectionTests.AddAccount("belle", "secret");
			OnlineConnectionTests.AddAccount("doc", "secret");
			// Set before the boot on the next line, so that the program connects to this
			// instance's server port.
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", m_Port.ToString());
			Host.Program.Boot();
			EngineLoop.RunSeconds(3f);
			OnlineConnectionTests.SignIn("belle", "secret");
			Assert.True(OnlineConnectionTests.WaitFor(() => OnlineConnectionTests.SignedIn), "belle not signed in");
			// Opens the lobby chat, which the chat tests type into and which BelleInvitesDoc
			// leaves through P_LobbyScreen/Back.
			HudTests.Do("click P_MenuTopScreen/Chat");

			m_Doc = new ServerConnection("127.0.0.1", m_Port);
			// The handlers are attached before Connect, so that no line or answer that arrives
			// early is missed.
			m_Doc.ClientChatEvent += aChat => m_DocChat.Add(aChat);
			m_Doc.InvitationAnsweredEvent += aAnswer => m_DocAnswers.Add(aAnswer);
			m_Doc.Connect(false);
			m_Doc.AuthenticateUser("doc", "secret", null, Devices.Type.mobileGeneric, null);
			Assert.True(OnlineConnectionTests.WaitFor(() => m_Doc.ConnectionState == ConnectionState.Authenticated), "doc not signed in");
			m_Doc.EnterLobbyRequest();
			// Chat and invitations need doc online on belle's side, so the setup stops here until
			// the lobby reports him.
			Assert.True(OnlineConnectionTests.WaitFor(() => Lobby.Players.isPlayerOnline(Doc)), "doc not seen in the lobby");
		}

		public void Dispose()
		{
			// Both connections close before the two frames run, so the program handles the
			// disconnects before the server stops.
			m_Doc.Disconnect();
			OnlineConnectionTests.Online.ServerConnection.Disconnect();
			EngineLoop.RunFrames(2);
			Server.Program.Stop();
			WWW.ServerBase = m_ServerBase;
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static Lobby Lobby
		{
			get { return OnlineConnectionTests.Online.Lobby; }
		}

		private static bool Shows(string aText)
		{
			// Searches the whole UI dump for a substring, so the text must follow the dump's
			// format, for example Message "hello belle".
			return OnlineConnectionTests.WaitFor(() => EngineLoop.DumpUI().Contains(aText));
		}

		// Doc says a line and the program shows it; the row is clicked to show doc's profile.
		private void DocSays(string aText)
		{
			m_Doc.MultiCastChatRequest(aText, null);
			Assert.True(Shows("Message \"" + aText + "\""), "doc's line not shown");
		}

		// Doc creates a game of three seats in the lobby; its id.
		private long DocCreatesAGame()
		{
			LobbyGameCreatedRequest lCreated = null;
			// Each call attaches a new handler bound to its own local, so a second game in the
			// same test is read from its own event.
			m_Doc.LobbyGameCreatedEvent += aCreated => lCreated = aCreated;
			m_Doc.CreateOnlineGame(OnlineGameTests.Configuration(3, 1), null);
			Assert.True(OnlineConnectionTests.WaitFor(() => lCreated != null), "no game created");
			return lCreated.game.game_id;
		}

		// Doc invites belle to his game, as the program's chat sends an invitation.
		private void DocInvitesBelle(long aGameId)
		{
			// The invitation goes out through a ChatLogic on doc's connection; the id list holds
			// the sender first, then the recipient.
			new ChatLogic(m_Doc, new Persistence()).SendInviteCommand(new List<int> { Doc, Belle }, aGameId);
			Assert.True(Shows("Text \"doc invites you to a game.\""), "no invitation popup");
		}

		private bool DocIsTold(long aGameId, bool aAccept)
		{
			// Matches the game, the answer and the invitee, so an answer about an earlier game or
			// of the opposite kind does not count.
			return OnlineConnectionTests.WaitFor(() => m_DocAnswers.Exists(aAnswer => aAnswer.game_id == aGameId && aAnswer.accept == aAccept && aAnswer.invitee.w_w_w_id == Belle));
		}

		[Fact]
		public void ChatIsRelayedBothWaysAndAnIgnoredSenderIsHidden()
		{
			DocSays("hello belle");
			HudTests.Do("type Content/WritingBar/Input hi doc");
			HudTests.Do("click Content/WritingBar/Send");
			Assert.True(OnlineConnectionTests.WaitFor(() => m_DocChat.Exists(aChat => aChat.text == "hi doc" && aChat.sender.name == "belle")), "doc did not hear belle");

			// The first message row is doc's line, and clicking it opens his profile.
			HudTests.Do("click P_ChatMessageElement#1");
			Assert.Contains("Profile/Name \"doc\"", EngineLoop.DumpUI());
			HudTests.Do("click Profile/Buttons/Ignore");
			Assert.True(OnlineConnectionTests.WaitFor(() => Lobby.Players.GetIgnoredPlayers().Exists(aPlayer => aPlayer.w_w_w_id == Doc)), "doc not ignored");
			m_Doc.MultiCastChatRequest("still there?", null);
			Assert.True(OnlineConnectionTests.WaitFor(() => m_DocChat.Exists(aChat => aChat.text == "still there?")), "doc's line not relayed");
			// Gives the ignored line time to arrive and the program a second of frames, so its
			// absence from the dump means something.
			Thread.Sleep(300);
			EngineLoop.RunSeconds(1f);
			Assert.DoesNotContain("still there?", EngineLoop.DumpUI());

			// An ignored player who disconnects must still drop out of the lobby's online list.
			m_Doc.Disconnect();
			Assert.True(OnlineConnectionTests.WaitFor(() => !Lobby.Players.isPlayerOnline(Doc)), "doc still seen in the lobby");
		}

		[Fact]
		public void LineSaidWhileTheLobbyIsClosedLightsTheChat()
		{
			// Leaves the lobby, so doc's line arrives while the chat is closed.
			HudTests.Do("click P_LobbyScreen/Back");
			Screen_MenuTop lTop = StoryTests.Screen<Screen_MenuTop>(EScreen.MenuTopScreen);
			m_Doc.MultiCastChatRequest("anyone?", null);
			Assert.True(OnlineConnectionTests.WaitFor(() => lTop.m_ChatNotification.activeSelf), "no notification");
			HudTests.Do("click P_MenuTopScreen/Chat");
			// Opening the chat clears the notification.
			Assert.False(lTop.m_ChatNotification.activeSelf);
			Assert.Contains("Message \"anyone?\"", EngineLoop.DumpUI());
		}

		[Fact]
		public void FloodingSenderIsMutedAndTold()
		{
			// Six lines in a row: the test expects doc to receive only the first five and a notice
			// with the sender name "Big brother".
			for (int i = 1; i <= 6; i++)
			{
				HudTests.Do("type Content/WritingBar/Input line " + i);
				HudTests.Do("click Content/WritingBar/Send");
			}
			Assert.True(Shows("PlayerName \"Big brother\""), "no mute told");
			Assert.True(OnlineConnectionTests.WaitFor(() => m_DocChat.Count == 5));
			Assert.DoesNotContain(m_DocChat, aChat => aChat.text == "line 6");
		}

		[Fact]
		public void FriendIsAddedAndRemovedFromTheProfile()
		{
			DocSays("hi");
			HudTests.Do("click P_ChatMessageElement#1");
			HudTests.Do("click Profile/Buttons/Favorite");
			Assert.True(OnlineConnectionTests.WaitFor(() => Lobby.Players.GetFriendsPlayers().Exists(aPlayer => aPlayer.w_w_w_id == Doc)), "doc not a friend");
			HudTests.Do("click Tabs/Favorites");
			Assert.Contains("P_ChatMessageElement(Clone)/PlayerName \"doc\"", EngineLoop.DumpUI());

			// A second click on Favorite removes doc from the friends.
			HudTests.Do("click Profile/Buttons/Favorite");
			Assert.True(OnlineConnectionTests.WaitFor(() => Lobby.Players.GetFriendsPlayers().Count == 0), "doc still a friend");
			Assert.DoesNotContain("PlayerName \"doc\"", EngineLoop.DumpUI());
		}

		// Belle opens a private online game of two from the custom game screen and invites her
		// friend doc from the invite screen; the game's id.
		private long BelleInvitesDoc()
		{
			// Doc is made a friend directly through Lobby.Players, because the invite screen lists
			// friends only.
			Lobby.Players.AddToBuddyList(Doc);
			Assert.True(OnlineConnectionTests.WaitFor(() => Lobby.Players.GetFriendsPlayers().Count == 1), "doc not a friend");
			// The two Less clicks bring the game down to two players, and Private makes it a
			// private game.
			foreach (string lCommand in new[] { "click P_LobbyScreen/Back", "click Buttons/Classic", "wait 1s", "click Buttons/CustomGame", "wait 1s",
				"click Mode/Online", "click Players/Less", "click Players/Less", "toggle Mode/Private", "click P_CustomGameScreen/Play" })
			{
				HudTests.Do(lCommand);
			}
			Assert.True(Shows("P_InviteFavoriteElement(Clone)/Name \"doc\""), "doc not listed");
			// The Invite button stays disabled until a friend is selected; selecting doc sets the
			// count to 1/1.
			Assert.Contains("Invite [Button disabled] \"Invite\"", EngineLoop.DumpUI());
			HudTests.Do("click P_InviteFavoriteElement");
			Assert.Contains("Invite/Count \"1/1\"", EngineLoop.DumpUI());
			HudTests.Do("click Invite");
			Assert.True(OnlineConnectionTests.WaitFor(() => m_DocChat.Exists(aChat => aChat.sender.name == "belle")), "no invitation to doc");
			Assert.True(OnlineConnectionTests.Online.Persistence.CurrentGameDetails.configuration.@private);
			return OnlineConnectionTests.Online.Persistence.CurrentGameDetails.game_id;
		}

		// Doc answers belle's invitation as the program does: to the server, then to the players.
		private void DocAnswers(long aGameId, bool aAccept)
		{
			// The answer goes first to the server, then as a chat command to both players.
			if (aAccept)
				m_Doc.AcceptInvitation(aGameId);
			else
				m_Doc.DeclineInvitation(aGameId);
			new ChatLogic(m_Doc, new Persistence()).SendInvitationResponseCommand(aGameId, new List<int> { Belle, Doc }, Doc, aAccept);
		}

		[Fact]
		public void FriendInvitedToAPrivateGameAcceptsAndTheGameStarts()
		{
			long lGame = BelleInvitesDoc();
			DocAnswers(lGame, true);
			Assert.True(Shows("Slot2/Player/Name \"doc\""), "doc not in the waiting room with his check");
			// Doc then joins the game with belle's id as a string, which starts the character
			// selection.
			m_Doc.LobbyJoinGameRequest(lGame, Belle.ToString());
			Assert.True(Shows("P_CharacterSelectionScreen"), "the game did not start");
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}

		[Fact]
		public void AcceptedInvitationSeatsTheGuestAndTellsTheInviter()
		{
			long lGame = DocCreatesAGame();
			DocInvitesBelle(lGame);
			HudTests.Do("click P_InvitationPopup/Buttons/Ok");
			Assert.True(DocIsTold(lGame, true), "doc not told of the accept");
			Assert.Equal(lGame, OnlineConnectionTests.Online.Persistence.CurrentGameDetails.game_id);
			Assert.True(Shows("Slot1/Joining/Name \"doc\""), "doc not in the waiting room");
			Assert.True(Shows("Slot2/You/Name \"belle\""), "belle not in the waiting room");

			StatusReport lReport = null;
			m_Doc.GameStatusReportEvent += aReport => lReport = aReport;
			// The status report is requested after the accept; the test expects doc, the creator,
			// listed before belle.
			m_Doc.WhatsNewPussycat(lGame);
			Assert.True(OnlineConnectionTests.WaitFor(() => lReport != null), "no status report");
			Assert.Equal(new[] { Doc, Belle }, lReport.players.ConvertAll(aPlayer => aPlayer.w_w_w_id));
		}

		[Fact]
		public void DeclinedAndExpiredInvitationsAreToldToTheInviter()
		{
			long lGame = DocCreatesAGame();
			DocInvitesBelle(lGame);
			HudTests.Do("click P_InvitationPopup/Buttons/Cancel");
			Assert.True(DocIsTold(lGame, false), "doc not told of the decline");
			Assert.True(OnlineConnectionTests.WaitFor(() => !EngineLoop.DumpUI().Contains("P_InvitationPopup")), "the declined invitation stays");

			lGame = DocCreatesAGame();
			DocInvitesBelle(lGame);
			// Sixteen seconds with no answer: the test expects the popup gone and doc told of a
			// decline.
			EngineLoop.RunSeconds(16f);
			Assert.DoesNotContain("P_InvitationPopup", EngineLoop.DumpUI());
			Assert.True(DocIsTold(lGame, false), "doc not told of the expiry");
		}

		[Fact]
		public void AnInvitationWhoseInviterLeavesCloses()
		{
			long lGame = DocCreatesAGame();
			DocInvitesBelle(lGame);
			// Doc leaves the lobby of the game he invited belle to, and the open invitation must
			// close.
			new ChatLogic(m_Doc, new Persistence()).SendInvitationLeaveLobbyCommand(lGame, new List<int> { Doc, Belle }, Doc);
			Assert.True(Shows("Text \"The invitation's game lobby is closed.\""), "closed lobby not shown");
			// After two more seconds the closed-lobby message must still be shown.
			EngineLoop.RunSeconds(2f);
			Assert.Contains("Text \"The invitation's game lobby is closed.\"", EngineLoop.DumpUI());
			Assert.DoesNotContain("P_InvitationPopup", EngineLoop.DumpUI());
		}

		[Fact]
		public void InviterIsShownTheDecline()
		{
			long lGame = BelleInvitesDoc();
			DocAnswers(lGame, false);
			Assert.True(Shows("Text \"doc declined your invitation.\""), "decline not shown");
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}
	}
}
