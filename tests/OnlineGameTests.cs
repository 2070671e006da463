/*
 * Plays online games between the program, signed in as the first account, and other accounts
 * driven through raw ServerConnections that send by hand the messages another client would. The
 * constructor starts the in-process server on m_Port and a free HTTP port, creates three accounts,
 * boots the host, then connects and authenticates the program. SignInOther opens each further
 * connection and records it in m_Others for Dispose; in an Other it keeps the server's lobby and
 * game requests plus every decoded client message. Tests alternate host commands on the program
 * with multicast messages and action commits from the other seat. They wait with WaitFor on the UI
 * dump, the game logic or the recorded requests. When ONLINE_LOG names a file, Dispose appends the
 * captured output there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using com.garrarel.coltexpress;
using com.zenmerix.@async;
using com.zenmerix.game.push;
using RentaBex.PlayReal.ColtExpress.Domain.GameState.Events;
using RentaBex.PlayReal.ColtExpress.Domain.Message;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;
using Xunit;
using CharacterSelectionEvent = RentaBex.PlayReal.ColtExpress.Domain.GameState.Events.CharacterSelection;
using Message = RentaBex.PlayReal.ColtExpress.Domain.Message.Message;

namespace Tests
{
	/// <summary>
	/// Online games against the server stand-in started in-process: the program (signed in as
	/// belle) and a second player made of a raw ServerConnection (doc), which speaks for itself
	/// what the other program would send.
	/// </summary>
	[Collection("Engine")]
	public class OnlineGameTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string m_ServerBase = WWW.ServerBase;
		private readonly int m_Port = FreePort();
		/// <summary>
		/// Every raw connection SignInOther opened, disconnected in Dispose before the program's
		/// own connection.
		/// </summary>
		private readonly List<ServerConnection> m_Others = new List<ServerConnection>();

		public OnlineGameTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
			int lHttpPort = FreePort();
			Server.Program.Start(m_Port, lHttpPort);
			WWW.ServerBase = "http://127.0.0.1:" + lHttpPort;
			OnlineConnectionTests.AddAccount("belle", "secret");
			OnlineConnectionTests.AddAccount("doc", "secret");
			OnlineConnectionTests.AddAccount("cheyenne", "secret");
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", m_Port.ToString());
			Host.Program.Boot();
			EngineLoop.RunSeconds(3f);
			Online.Menu.Connect();
			Assert.True(OnlineConnectionTests.WaitFor(() => Online.ServerConnection.ConnectionState == ConnectionState.Connected), "not connected");
			Online.Menu.AuthenticateUser("belle", "secret");
			Assert.True(OnlineConnectionTests.WaitFor(() => Online.PlayerIsConnected), "not signed in");
		}

		public void Dispose()
		{
			foreach (ServerConnection lOther in m_Others)
			{
				lOther.Disconnect();
			}
			Online.ServerConnection.Disconnect();
			EngineLoop.RunFrames(2);
			Server.Program.Stop();
			WWW.ServerBase = m_ServerBase;
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
			Console.SetOut(m_Output);
			if (Environment.GetEnvironmentVariable("ONLINE_LOG") != null)
			{
				// A separator line starts each test's output in the file.
				File.AppendAllText(Environment.GetEnvironmentVariable("ONLINE_LOG"), "=====TEST=====\n" + m_Captured.ToString());
			}
			EngineLoop.Reset();
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static DoWOnlineManager Online
		{
			get { return DoWOnlineManager.Instance; }
		}

		private static int FreePort()
		{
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

		private static bool Shown(EScreen aScreen)
		{
			return BelmeZa.ScreenManager.Instance.ContainsScreen(EScreenMap.Value[aScreen].m_Screen);
		}

		/// <summary>
		/// The other player: its own connection, signed in, with what the server told it.
		/// </summary>
		private class Other
		{
			public ServerConnection Connection;
			public GameList Games;
			/// <summary>
			/// Each request field holds the latest request of its kind, set by the handlers in
			/// SignInOther; null means none has come yet, so tests clear a field to wait for the
			/// next one.
			/// </summary>
			public LobbyGameCreatedRequest Created;
			public LobbyNewPlayerRequest Joined;
			public LobbyPlayerLeftGameRequest Left;
			public GameCreatedRequest Started;
			public ActionRequiredRequest ActionRequired;
			/// <summary>
			/// Every client data packet, decoded as a Message, in arrival order.
			/// </summary>
			public readonly List<Message> Messages = new List<Message>();
		}

		private Other SignInOther(string aLogin)
		{
			Other lOther = new Other();
			lOther.Connection = new ServerConnection("127.0.0.1", m_Port);
			m_Others.Add(lOther.Connection);
			// The handlers are attached before Connect, so nothing sent right after sign-in is
			// missed.
			lOther.Connection.LobbyGameListEvent += aList => lOther.Games = aList;
			lOther.Connection.LobbyGameCreatedEvent += aCreated => lOther.Created = aCreated;
			lOther.Connection.LobbyNewPlayerEvent += aJoined => lOther.Joined = aJoined;
			lOther.Connection.LobbyPlayerLeftGameEvent += aLeft => lOther.Left = aLeft;
			lOther.Connection.GameCreatedEvent += aStarted => lOther.Started = aStarted;
			lOther.Connection.ActionRequiredEvent += aRequired => lOther.ActionRequired = aRequired;
			lOther.Connection.ClientDataEvent += aData =>
			{
				using (MemoryStream lStream = new MemoryStream(aData.data))
				{
					// The packet bytes are read back as a Message, the type Send wraps its states
					// in.
					lOther.Messages.Add((Message)new PlayRealSerializer().Deserialize(lStream, null, typeof(Message)));
				}
			};
			lOther.Connection.Connect(false);
			lOther.Connection.AuthenticateUser(aLogin, "secret", null, Devices.Type.mobileGeneric, null);
			Assert.True(OnlineConnectionTests.WaitFor(() => lOther.Connection.ConnectionState == ConnectionState.Authenticated), aLogin + " not signed in");
			// The game list is awaited after this call, so Games is set before the caller reads
			// it.
			lOther.Connection.WhatsNewPussycat();
			Assert.True(OnlineConnectionTests.WaitFor(() => lOther.Games != null), "no game list for " + aLogin);
			return lOther;
		}

		/// <summary>
		/// A game as the client creates it: its configuration's data, with the seat that picks first.
		/// </summary>
		internal static GameConfiguration Configuration(int aPlayers, int aStartingPlayer)
		{
			GameConfiguratonData lData = new GameConfiguratonData();
			// A fixed seed and empty lists of variants, options, wagons and characters;
			// OnlineStartingPlayer names the seat that picks first.
			lData.seed = 42;
			lData.variantes = new string[0];
			lData.options = new string[0];
			lData.unlockedWagons = new string[0];
			lData.SelectedCharacters = new int[0];
			lData.OnlineStartingPlayer = aStartingPlayer;
			GameConfiguration lConfiguration = new GameConfiguration();
			lConfiguration.name = Application.productName;
			// The data is stored serialized, and min and max players are equal, so the seat count
			// is fixed at aPlayers; the tests see the game start once the last seat is taken.
			lConfiguration.data = ByteConverter.ObjectToByteArray(lData);
			lConfiguration.min_players = aPlayers;
			lConfiguration.max_players = aPlayers;
			return lConfiguration;
		}

		private static void Send(Other aOther, long aGameId, GameStateBase aState, MessageType aType)
		{
			// Every message goes to seats 1 and 2, the seats of the two-player games these tests
			// play.
			aOther.Connection.MultiCastDataRequest(aGameId, new List<int> { 1, 2 }, new Message(aState, aType));
		}

		[Fact]
		public void CustomOnlineGameIsCreatedListedJoinedAndStarted()
		{
			Other lDoc = SignInOther("doc");
			Do("click Buttons/Classic", "wait 1s", "click Buttons/CustomGame", "wait 1s", "click Mode/Online");
			// In online mode the count goes down to 2, below the 3 where the local custom game
			// stops.
			Assert.Contains("Players/Count \"2\"", Do("click Players/Less", "click Players/Less"));
			Do("click P_CustomGameScreen/Play");
			// The other connection sees the game in its lobby list, with the program's account in
			// the first seat.
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Games.games.Count == 1), "game not listed");
			GameDetails lListed = lDoc.Games.games[0];
			Assert.Equal("belle", lListed.players[0].name);
			Assert.Equal(1, lListed.players[0].id);
			Assert.Equal(2, lListed.configuration.max_players);
			Assert.False(lListed.configuration.@private);
			Assert.True(Shown(EScreen.MatchMakingScreen));
			// doc may see the game listed a few frames before the program has the server's answer.
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("Slot1/You/Name \"belle\"")), "belle not in her seat");
			// Before anyone joins, matchmaking waits on the public game.
			Assert.Equal(MatchMakingManager.EMatchMakingState.WaitPublicGame, Game.Instance.MatchMaking.m_State);

			// An empty password joins the public game; that fills it, so it starts and leaves the
			// lobby list.
			lDoc.Connection.LobbyJoinGameRequest(lListed.game_id, string.Empty);
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Started != null), "game not started");
			Assert.Equal(2, lDoc.Joined.player.id);
			Assert.Equal(new[] { "belle", "doc" }, lDoc.Started.details.players.ConvertAll(p => p.name).ToArray());
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Games.games.Count == 0), "started game still listed");

			// The program is seat 1: it starts the game for every seat, and goes to the selection.
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Messages.Count > 0), "no start message");
			// The first message the other seat gets is GameInitialized, with a GameInitialized
			// event first.
			Assert.Equal(MessageType.GameInitialized, lDoc.Messages[0].MessageType);
			Assert.IsType<GameInitialized>(lDoc.Messages[0].GameState.Events[0]);
			// The program holds seat 1 in this game.
			Assert.Equal(1, Online.Persistence.ConnectedPlayer.id);
			Assert.True(OnlineConnectionTests.WaitFor(() => Shown(EScreen.CharacterSelectionScreen)), "no character selection");
			Assert.Contains("Portraits/Portrait", UIDump.Dump());
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}

		[Fact]
		public void WrongPasswordIsRefusedAndTheRightOneLeadsThroughTheSelectionToTheFirstRound()
		{
			Other lDoc = SignInOther("doc");
			// The other seat creates a two-seat game with seat 2 picking first, under a password.
			lDoc.Connection.CreateOnlineGame(Configuration(2, 2), "sesame");
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Created != null), "game not created");
			long lGameId = lDoc.Created.game.game_id;

			Do("click Buttons/Classic", "wait 1s", "click Buttons/ServerBrowser");
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("P_ServerBrowserElement(Clone)/Title \"doc\"")), "game not in the browser");
			string lDump = UIDump.Dump();
			Assert.Contains("P_ServerBrowserElement(Clone)/Players \"1/2\"", lDump);
			// The browser row shows one of two seats taken and a password mark.
			Assert.Contains("P_ServerBrowserElement(Clone)/Password", lDump);

			Assert.Contains("PasswordPanel/Password", Do("click P_ServerBrowserElement"));
			Do("type PasswordPanel/Password guess", "click PasswordPanel/Buttons/Ok");
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("Wrong password: you cannot join this game.")), "wrong password not refused");
			// The refused join leaves the creator alone in the game; Ok on the error returns to
			// the classic mode screen.
			Assert.Single(lDoc.Created.game.players);
			Do("click P_ErrorPopupScreen/Buttons/Ok", "wait 1s");
			Assert.True(Shown(EScreen.ClassicModeScreen));

			Do("click Buttons/ServerBrowser");
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("P_ServerBrowserElement(Clone)/Title \"doc\"")), "game not in the browser again");
			Do("click P_ServerBrowserElement", "type PasswordPanel/Password sesame", "click PasswordPanel/Buttons/Ok");
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Started != null), "game not started");
			// Joining second, the program holds seat 2.
			Assert.Equal(2, Online.Persistence.ConnectedPlayer.id);

			// doc is seat 1: he starts the game and, told that an action is required, opens the
			// selection with seat 2 (the starting player) first.
			GameStateBase lState = new GameStateBase();
			// GameInitialized carries the configuration data from the start request and the
			// starting seat, 2.
			lState.Events.Add(new GameInitialized(1, lDoc.Started.details.configuration.data, 2));
			Send(lDoc, lGameId, lState, MessageType.GameInitialized);
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.ActionRequired != null), "no action required");
			// The server asks both seats for an action, in the order 1, 2; the field is cleared
			// next so the later wait sees a new request.
			Assert.Equal(new List<int> { 1, 2 }, lDoc.ActionRequired.next_player_ids);
			lDoc.ActionRequired = null;
			// The selection order puts seat 2 first, so the program has the first pick.
			lState.NextPlayers = new List<int> { 2, 1 };
			lState.Events.Add(new NextPlayerTurn(1, (int)TurnType.ChooseCharacter, "doc", new List<int> { 2, 1 }));
			Send(lDoc, lGameId, lState, MessageType.NextPlayerTurn);
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("Slots/Django/Select [Button]")), "no turn to select");
			Assert.Contains("Portrait1/Name \"belle\"", UIDump.Dump());

			// belle does not choose in time: the timer gives her a bandit, and the turn goes to doc.
			EngineLoop.RunSeconds(31f);
			// Four events mean the program added its selection and its own NextPlayerTurn to the
			// two sent: GameInitialized, NextPlayerTurn, CharacterSelection, NextPlayerTurn, so
			// the selection is event 2.
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.ActionRequired != null && lDoc.Messages.Exists(m => m.MessageType == MessageType.NextPlayerTurn && m.GameState.Events.Count == 4)), "no bandit given in time");
			Assert.Equal(new List<int> { 1, 2 }, lDoc.ActionRequired.next_player_ids);
			Message lLast = lDoc.Messages.FindLast(m => m.MessageType == MessageType.NextPlayerTurn);
			CharacterSelectionEvent lGiven = (CharacterSelectionEvent)lLast.GameState.Events[2];
			Assert.Equal(2, lGiven.PlayerLocalID);
			Assert.True(GameLogic.IsPlayableCharacter((ECharacter)lGiven.Character));
			Assert.Equal((ECharacter)lGiven.Character, Game.Instance.Setup.SelectedCharacter);

			// doc picks another bandit, the last pick: every client creates the game.
			ECharacter lDocs = (ECharacter)lGiven.Character == ECharacter.Tuco ? ECharacter.Doc : ECharacter.Tuco;
			// The program's last state is extended with the turn order set back to seat 1 first,
			// then committed to the server and multicast as a client's pick would be.
			lState = lLast.GameState;
			lState.NextPlayers = new List<int> { 1, 2 };
			lState.Events.Add(new CharacterSelectionEvent(1, (int)lDocs, 0, lState.NextPlayers));
			lDoc.Connection.CommitAction(lGameId, 1, lState.NextPlayers, lState);
			Send(lDoc, lGameId, lState, MessageType.SelectCharacter);
			Assert.True(OnlineConnectionTests.WaitFor(() => Shown(EScreen.GameHudScreen) && UIDump.Dump().Contains("RoundScreen/Popup/Tap")), "first round not reached");
			// The setup lists the program's bandit first, then the other seat's.
			Assert.Equal(new[] { (ECharacter)lGiven.Character, lDocs }, Game.Instance.Setup.Characters.ToArray());
			lDump = UIDump.Dump();
			Assert.Contains("Container/Name \"belle\"", lDump);
			Assert.Contains("Container/Name \"doc\"", lDump);
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}

		/// <summary>
		/// doc opens a game of two with a turn timeout and belle joins it; doc starts it, belle picks
		/// Django and doc Tuco: the program is at the first round's card. The state doc sent last.
		/// </summary>
		private GameStateBase ToFirstRound(Other aDoc, int aTurnTimeout)
		{
			// Builds on Configuration with a turn timeout and no password, so clicking the browser
			// row joins at once; the selection runs as in the previous test, except that the
			// program picks Django itself.
			GameConfiguration lConfiguration = Configuration(2, 2);
			lConfiguration.turn_timeout = aTurnTimeout;
			aDoc.Connection.CreateOnlineGame(lConfiguration, null);
			Assert.True(OnlineConnectionTests.WaitFor(() => aDoc.Created != null), "game not created");
			long lGameId = aDoc.Created.game.game_id;
			Do("click Buttons/Classic", "wait 1s", "click Buttons/ServerBrowser");
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("P_ServerBrowserElement(Clone)/Title \"doc\"")), "game not in the browser");
			Do("click P_ServerBrowserElement");
			Assert.True(OnlineConnectionTests.WaitFor(() => aDoc.Started != null), "game not started");
			GameStateBase lState = new GameStateBase();
			lState.Events.Add(new GameInitialized(1, aDoc.Started.details.configuration.data, 2));
			Send(aDoc, lGameId, lState, MessageType.GameInitialized);
			lState.NextPlayers = new List<int> { 2, 1 };
			lState.Events.Add(new NextPlayerTurn(1, (int)TurnType.ChooseCharacter, "doc", new List<int> { 2, 1 }));
			Send(aDoc, lGameId, lState, MessageType.NextPlayerTurn);
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("Slots/Django/Select [Button]")), "no turn to select");
			Do("click Slots/Django/Portrait", "click Slots/Django/Select");
			// As above, a fourth event means the program has sent its pick and its NextPlayerTurn.
			Assert.True(OnlineConnectionTests.WaitFor(() => aDoc.Messages.Exists(m => m.MessageType == MessageType.NextPlayerTurn && m.GameState.Events.Count == 4)), "no pick");
			lState = aDoc.Messages.FindLast(m => m.MessageType == MessageType.NextPlayerTurn).GameState;
			lState.NextPlayers = new List<int> { 1, 2 };
			lState.Events.Add(new CharacterSelectionEvent(1, (int)ECharacter.Tuco, 0, lState.NextPlayers));
			aDoc.Connection.CommitAction(lGameId, 1, lState.NextPlayers, lState);
			Send(aDoc, lGameId, lState, MessageType.SelectCharacter);
			// The round's popup card shows once the program has created the game.
			Assert.True(OnlineConnectionTests.WaitFor(() => HudTests.PopupShown), "first round not reached");
			// The returned state holds every event so far; callers add the next ones to it and
			// send it whole.
			return lState;
		}

		[Fact]
		public void ADistantCardComingBeforeItsTurnIsPlayedBeforeTheNextTurnBegins()
		{
			Other lDoc = SignInOther("doc");
			GameStateBase lState = ToFirstRound(lDoc, 0);
			long lGameId = lDoc.Created.game.game_id;
			// Counts pieces of the log split on the receive marker, one more than the messages so
			// far; two more pieces mean both messages below have arrived.
			int lReceived = m_Captured.ToString().Split("receive a message").Length;

			// doc, first to play, draws and hands the turn on before the program begins his turn:
			// the server's status report already names the program first.
			List<int> lNext = new List<int> { 2, 1 };
			// The draw, its commit and the turn change are all sent before the program taps
			// through the round card.
			lState.Events.Add(new PlayedCard(1, (int)ECharacter.Tuco, new List<int> { (int)EActionType.DrawCards }, lNext));
			Send(lDoc, lGameId, lState, MessageType.PlayedCard);
			lDoc.Connection.CommitAction(lGameId, 1, lNext, lState);
			lState.Events.Add(new NextPlayerTurn(1, (int)TurnType.PlayedCard, "doc", lNext));
			Send(lDoc, lGameId, lState, MessageType.NextPlayerTurn);
			Assert.True(OnlineConnectionTests.WaitFor(() => m_Captured.ToString().Split("receive a message").Length == lReceived + 2), "doc's messages not received");

			// Tapping the card starts the round; seat 1's hand is expected at 9 cards with the
			// distant draw applied, and the log must hold no "instead of" line.
			Do("tap RoundScreen/Popup");
			Assert.True(OnlineConnectionTests.WaitFor(() => HudTests.HumanMayPlay), "no turn of belle");
			Assert.Equal(9, Game.Instance.Logic.GetPlayerWithId(1).Hand.CardCount);
			Assert.DoesNotContain("instead of", m_Captured.ToString());
		}

		/// <summary>
		/// Every host deals the same hands; the distant player's host plays the very card he dragged,
		/// this one a card of its type: the hands, and the decks they go back to, stay in one order.
		/// </summary>
		[Fact]
		public void ADistantPlayersHandStaysInTheOrderOfHisOwnHost()
		{
			Other lDoc = SignInOther("doc");
			GameStateBase lState = ToFirstRound(lDoc, 0);
			Do("tap RoundScreen/Popup");
			// Seat 1, the other account, plays first in the round.
			Assert.True(OnlineConnectionTests.WaitFor(() => Game.Instance.Logic.State == States.WaitingPlayerCard && Game.Instance.Logic.CurrentPlayer.PlayerLocalId == 1), "no turn of doc");
			Hand lTucos = Game.Instance.Logic.GetPlayerWithId(1).Hand;
			List<ActionData> lCards = new List<ActionData>(lTucos.GetCopyOfCards());
			// A type with at least two cards in hand, bullets aside, so removing the first or the
			// last card of that type can give different orders.
			EActionType lType = lCards.Find(c => c.ActionType != EActionType.Bullet && lTucos.NumberOfCardsOfType(c.ActionType) > 1).ActionType;
			Hand lDocs = new Hand();
			lDocs.AddCard(lCards);
			// The other host's hand: the same cards with the last card of that type removed.
			lDocs.RemoveCard(lCards.FindLast(c => c.ActionType == lType).CardID);

			lState.Events.Add(new PlayedCard(1, (int)ECharacter.Tuco, new List<int> { (int)lType }, new List<int> { 2, 1 }));
			Send(lDoc, lDoc.Created.game.game_id, lState, MessageType.PlayedCard);
			Assert.True(OnlineConnectionTests.WaitFor(() => lTucos.CardCount == lCards.Count - 1), "doc's card not played");
			// Only the action types are compared, in order; they match when the program removed
			// the same card of that type as the model, the last one.
			Assert.Equal(new List<ActionData>(lDocs.GetCopyOfCards()).ConvertAll(c => c.ActionType), new List<ActionData>(lTucos.GetCopyOfCards()).ConvertAll(c => c.ActionType));
		}

		[Fact]
		public void AGoneSeatIsPlayedByARobotInItsTurnsToTheResults()
		{
			Other lDoc = SignInOther("doc");
			// A 60 second turn timeout this time; after the disconnect the program plays the gone
			// seat, whose portrait drops the name from the dump.
			ToFirstRound(lDoc, 60);
			Do("tap RoundScreen/Popup");
			Assert.True(OnlineConnectionTests.WaitFor(() => Game.Instance.Logic.State == States.WaitingPlayerCard && Game.Instance.Logic.CurrentPlayer.PlayerLocalId == 1), "no turn of doc");
			Assert.Contains("Container/Name \"doc\"", UIDump.Dump());
			lDoc.Connection.Disconnect();
			Assert.True(OnlineConnectionTests.WaitFor(() => !UIDump.Dump().Contains("Container/Name \"doc\"")), "the robot's portrait is not greyed");
			Stopwatch lWatch = Stopwatch.StartNew();
			// For up to four minutes, each pass waits for something the program's player can act
			// on, then plays one step with the Move type, until the results screen shows.
			while (!Shown(EScreen.ResultScreen) && lWatch.Elapsed.TotalMinutes < 4)
			{
				OnlineConnectionTests.WaitFor(() => HudTests.PopupShown || HudTests.HumanMayPlay || HudTests.ShownActionButton != null || Shown(EScreen.ResultScreen));
				if (!Shown(EScreen.ResultScreen))
				{
					HudTests.PlayOneStep(() => Shown(EScreen.ResultScreen), EActionType.Move);
				}
			}
			Assert.True(Shown(EScreen.ResultScreen), "the game did not end");
			// The server logs the end of game 1.
			Assert.True(OnlineConnectionTests.WaitFor(() => m_Captured.ToString().Contains("Server: game 1 over")), "no game over");
			Assert.DoesNotContain("instead of", m_Captured.ToString());
			Assert.DoesNotContain("Exception", m_Captured.ToString());
			// Told once, the program plays the robot's turns unasked: a later ask could come after
			// the turn's commit, and the program would commit it a second time.
			Assert.Single(m_Captured.ToString().Split('\n'), aLine => aLine.Contains("PlayerTimeOutRequest Offender"));
		}

		[Fact]
		public void QuittingAGameForfeitsItsSeatToARobot()
		{
			Other lDoc = SignInOther("doc");
			PlayerReplacedRequest lReplaced = null;
			lDoc.Connection.PlayerReplacedEvent += aReplaced => lReplaced = aReplaced;
			ToFirstRound(lDoc, 0);
			// Quitting from the pause menu hands seat 2, the program's, to a robot; the other seat
			// is told so, and the server logs the departure.
			Do("click Buttons/Pause", "wait 1s", "click Quit");
			Assert.True(OnlineConnectionTests.WaitFor(() => lReplaced != null), "the seat was not given to a robot");
			Assert.Equal(2, lReplaced.player_id);
			Assert.True(lReplaced.become_robot);
			Assert.Contains("Server: seat 2 of game 1 Left", m_Captured.ToString());
		}

		[Fact]
		public void QuickPlayMeetsAndALeavingPlayerFreesHisSeat()
		{
			Other lDoc = SignInOther("doc");
			Do("click Buttons/Classic", "wait 1s");
			// The switch is toggled only when it reads off, so quick play starts online either
			// way.
			if (UIDump.Dump().Contains("OnlineSwitch [Toggle off]"))
			{
				Do("toggle OnlineSwitch");
			}
			Do("click Buttons/QuickPlay");
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Games.games.Count == 1), "quick game not listed");
			GameDetails lQuick = lDoc.Games.games[0];
			// Quick play opens a rated game of four seats, listed with the program alone in it.
			Assert.Equal(4, lQuick.configuration.max_players);
			Assert.True(lQuick.configuration.rated);

			lDoc.Connection.LobbyJoinGameRequest(lQuick.game_id, string.Empty);
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("Slot2/Joining/Name \"doc\"")), "doc not in the waiting room");
			// The program's waiting room shows the joiner in slot 2 and slot 3 still waiting.
			Assert.Contains("Slot3/Waiting", UIDump.Dump());

			// belle, seat 1, leaves: her seat is free, and the next player takes it.
			Do("click P_MatchMakingScreen/Back", "wait 1s");
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Left != null), "no departure");
			Assert.Equal("belle", lDoc.Left.leaving_player.name);
			// After the program leaves, only seat 2 remains, and the listing drops to one player.
			Assert.Equal(new[] { 2 }, lDoc.Left.game.players.ConvertAll(p => p.id).ToArray());
			Assert.True(OnlineConnectionTests.WaitFor(() => lDoc.Games.games.Count == 1 && lDoc.Games.games[0].players.Count == 1), "seat not freed in the list");
			Assert.True(Shown(EScreen.ClassicModeScreen));

			Other lCheyenne = SignInOther("cheyenne");
			lCheyenne.Connection.LobbyJoinGameRequest(lQuick.game_id, string.Empty);
			Assert.True(OnlineConnectionTests.WaitFor(() => lCheyenne.Joined != null), "cheyenne not seated");
			// The next joiner takes the freed seat 1, ahead of the seat 2 already taken.
			Assert.Equal(1, lCheyenne.Joined.player.id);
			Assert.Equal(new[] { "cheyenne", "doc" }, lCheyenne.Joined.game.players.ConvertAll(p => p.name).ToArray());

			// Quick play again finds that game.
			Do("toggle OnlineSwitch", "click Buttons/QuickPlay");
			Assert.True(OnlineConnectionTests.WaitFor(() => UIDump.Dump().Contains("Slot3/You/Name \"belle\"")), "quick play did not join");
			// Joining the same game again, the program now gets seat 3 and the third slot.
			Assert.Equal(3, Online.Persistence.ConnectedPlayer.id);
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}
	}
}
