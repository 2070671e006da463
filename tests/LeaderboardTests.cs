/*
 * Runs the leaderboard screens against an in-process server. The constructor starts it on two free
 * ports, points the client's HTTP base and the GAME_SERVER_PORT variable at them, and creates the
 * program's account. It then signs that account in both over the game connection and through the
 * account manager; Dispose undoes each step. Other accounts log in and post their scores as plain
 * form posts through m_Client, each with its own token. The program's score goes through its
 * account manager and is awaited by polling the leaderboard endpoint. Each test then opens the
 * board with host UI commands and checks the text dump of the UI tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The leaderboard against the server stand-in started in-process: the program signed in as
	/// belle (account 1), the other players sending their scores to the account service as their
	/// own clients would.
	/// </summary>
	[Collection("Engine")]
	public class LeaderboardTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "leaderboard-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string m_ServerBase = WWW.ServerBase;
		/// <summary>
		/// Its BaseAddress is set in the constructor, so the relative paths used by Post and by the
		/// leaderboard polls resolve against the server's HTTP port.
		/// </summary>
		private readonly HttpClient m_Client = new HttpClient();

		public LeaderboardTests()
		{
			EngineLoop.Reset();
			// Each test gets its own temporary data folder, deleted in Dispose, so saved data
			// cannot carry over from one test to the next.
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
			int lPort = OnlineConnectionTests.FreePort();
			int lHttpPort = OnlineConnectionTests.FreePort();
			Server.Program.Start(lPort, lHttpPort);
			WWW.ServerBase = "http://127.0.0.1:" + lHttpPort;
			m_Client.BaseAddress = new Uri(WWW.ServerBase);
			// The account must be in the server's store before either of the two sign-ins below.
			OnlineConnectionTests.AddAccount("belle", "secret");
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", lPort.ToString());
			Host.Program.Boot();
			EngineLoop.RunSeconds(3f);
			OnlineConnectionTests.SignIn("belle", "secret");
			DoWAccountManager.Instance.Connect("belle", "secret");
			// Both sign-ins are started, then the test waits, up to WaitFor's 20 seconds, until
			// the game connection and the account manager both report the account signed in.
			Assert.True(OnlineConnectionTests.WaitFor(() => OnlineConnectionTests.SignedIn && DoWAccountManager.Instance.IsAuthenticate), "belle not signed in");
		}

		public void Dispose()
		{
			m_Client.Dispose();
			// The connection is closed and two frames are run before the server stops; the engine
			// is reset only after the console is restored.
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

		// Another player's account, signed in to the account service; his token.
		private string SignIn(string aLogin)
		{
			OnlineConnectionTests.AddAccount(aLogin, "secret");
			// The login reply must be JSON with a string "token" property, otherwise GetProperty
			// throws and the test fails.
			return Post("account/login", new Dictionary<string, string> { { "login", aLogin }, { "password", "secret" } }).GetProperty("token").GetString();
		}

		// Another player sends his games won; his token.
		private string SendScore(string aLogin, int aGamesWon)
		{
			string lToken = SignIn(aLogin);
			// Every field goes as a string; only the games won vary, with one game played and zero
			// for the other two counts.
			Post("account/leaderboard/save", new Dictionary<string, string> { { "token", lToken }, { "games_won", aGamesWon.ToString() }, { "best_looters", "0" }, { "gunslingers", "0" }, { "games_played", "1" } });
			return lToken;
		}

		private JsonElement Post(string aPath, Dictionary<string, string> aFields)
		{
			// Blocks on each task's Result; a non-success status throws through
			// EnsureSuccessStatusCode, and otherwise the body is parsed as JSON and its root
			// returned.
			HttpResponseMessage lReply = m_Client.PostAsync(aPath, new FormUrlEncodedContent(aFields)).Result;
			lReply.EnsureSuccessStatusCode();
			return JsonDocument.Parse(lReply.Content.ReadAsStringAsync().Result).RootElement;
		}

		// Belle's score sent by the program, waited for on the board the service gives.
		private void BelleSendsScore(int aGamesWon, string aToken)
		{
			DoWAccountManager.Instance.SendScoreToLeaderboard(aGamesWon, 0, 0, 1);
			// The board is read with another account's token; the wait ends as soon as the reply
			// text holds the program's login, or fails after 20 seconds.
			Assert.True(OnlineConnectionTests.WaitFor(() => m_Client.GetStringAsync("account/leaderboard?token=" + aToken).Result.Contains("belle")), "belle's score not kept");
		}

		private static string OpenLeaderboard()
		{
			HudTests.Do("click Buttons/Online");
			HudTests.Do("wait 1s");
			HudTests.Do("click Buttons/Leaderboard");
			// Waits for the first row clone to appear before taking the dump the caller checks.
			Assert.True(OnlineConnectionTests.WaitFor(() => EngineLoop.DumpUI().Contains("P_LeaderboardElement(Clone)")), "no rows");
			return EngineLoop.DumpUI();
		}

		[Fact]
		public void TwoPlayersAreRankedWithTheOwnRowAndAProfileOpensFromARow()
		{
			// Five games won against three: the other account ranks first, and the profile panel
			// opens on that first row.
			string lDocToken = SendScore("doc", 5);
			BelleSendsScore(3, lDocToken);
			string lDump = OpenLeaderboard();
			Assert.Contains("P_LeaderboardElement(Clone)/Rank \"1\"", lDump);
			Assert.Contains("P_LeaderboardElement(Clone)/Name \"doc\"", lDump);
			Assert.Contains("User/Name \"belle\"", lDump);
			Assert.Contains("User/Score \"3\"", lDump);
			Assert.Contains("User/Medal [Image Medal_Silver]", lDump);
			Assert.Contains("User/NextMedalScore \"3 points to the next medal\"", lDump);
			Assert.Contains("Profile/Name \"doc\"", lDump);

			// The second row is the program's own, so clicking it switches the profile panel to
			// it.
			HudTests.Do("click P_LeaderboardElement#2");
			Assert.Contains("Profile/Name \"belle\"", EngineLoop.DumpUI());
		}
		[Fact]
		public void FriendIsRankedOnTheFavoritesPanel()
		{
			string lDocToken = SendScore("doc", 5);
			BelleSendsScore(3, lDocToken);
			OpenLeaderboard();
			// Marks the account shown in the profile, the first row's, as a friend; the wait is on
			// the lobby's friend list reaching one entry.
			HudTests.Do("click Profile/Buttons/Favorite");
			Assert.True(OnlineConnectionTests.WaitFor(() => OnlineConnectionTests.Online.Lobby.Players.GetFriendsPlayers().Count == 1), "doc not a friend");
			HudTests.Do("click Tabs/Favorites");
			string lDump = EngineLoop.DumpUI();
			Assert.Contains("P_LeaderboardElement(Clone)/Name \"doc\"", lDump);
			// The Favorites tab lists friends only, so the program's own row is not among its
			// rows.
			Assert.DoesNotContain("P_LeaderboardElement(Clone)/Name \"belle\"", lDump);

			HudTests.Do("click Tabs/All");
			Assert.Contains("P_LeaderboardElement(Clone)/Name \"belle\"", EngineLoop.DumpUI());
		}

		[Fact]
		public void FavoritesPanelWithoutFriendsSaysSo()
		{
			BelleSendsScore(3, SendScore("doc", 5));
			OpenLeaderboard();
			HudTests.Do("click Tabs/Favorites");
			// With no friend the tab shows this popup instead of rows; once it is dismissed, the
			// full list shows again.
			Assert.Contains("Text \"Add friends first: open a player's profile in the chat.\"", EngineLoop.DumpUI());
			HudTests.Do("click P_GenericPopupScreen/Buttons/Ok");
			Assert.Contains("P_LeaderboardElement(Clone)/Name \"belle\"", EngineLoop.DumpUI());
		}

		// Six scored players: 10/20/30 percent give one gold, two silver and two copper ranks; a
		// player with no games won is not listed.
		[Fact]
		public void MedalsFollowTheConfiguredPercentages()
		{
			// The loop leaves lToken holding the last sender's token, used to read the board;
			// games won run 10, 9, 8, 7, 6 over the five names in order.
			string lToken = null;
			string[] lNames = { "al", "bo", "cy", "di", "ed" };
			for (int i = 0; i < lNames.Length; i++)
			{
				lToken = SendScore(lNames[i], 10 - i);
			}
			SendScore("zed", 0);
			BelleSendsScore(1, lToken);
			string lDump = OpenLeaderboard();
			string[] lMedals = { "Gold", "Silver", "Silver", "Copper", "Copper" };
			// Splitting on the row marker gives the text before the first row plus one piece per
			// row: six rows, the five senders then the program's, hence seven pieces and the
			// offset of one below.
			string[] lRows = lDump.Split("P_LeaderboardElement(Clone) [Button]");
			Assert.Equal(7, lRows.Length);
			for (int i = 0; i < lMedals.Length; i++)
			{
				Assert.Contains("Name \"" + lNames[i] + "\"", lRows[i + 1]);
				Assert.Contains("Medal [Image Medal_" + lMedals[i] + "]", lRows[i + 1]);
			}
			// The last piece is the program's row, with one game won, which gets no medal.
			Assert.DoesNotContain("Medal [Image", lRows[6]);
			Assert.DoesNotContain("\"zed\"", lDump);
			Assert.Contains("User/NextMedalScore \"6 points to the next medal\"", lDump);
		}
		[Fact]
		public void ProfileStatsShowTheSignedInPlayersOnlineGameData()
		{
			// The second account is needed only for its token, to read the first account's profile
			// over HTTP.
			string lDocToken = SignIn("doc");
			// The games won are set with ESaveType.Both and saved; the wait reads the
			// account/profile reply for w_w_w_id 1 until it holds the key, and only then is the
			// profile screen opened.
			Savegame.Instance.SetGameData<int>("GamesWon", 4, SaveData.ESaveType.Both);
			Savegame.Instance.Save();
			Assert.True(OnlineConnectionTests.WaitFor(() => m_Client.GetStringAsync("account/profile?w_w_w_id=1&token=" + lDocToken).Result.Contains("GamesWon")), "belle's game data not kept");
			HudTests.Do("click P_MenuTopScreen/Profile");
			HudTests.Do("wait 1s");
			HudTests.Do("click Tabs/Stats");
			Assert.True(OnlineConnectionTests.WaitFor(() => EngineLoop.DumpUI().Contains("PlayerDetails/GamesWon \"4\"")), "no stats");
			Assert.Contains("PlayerDetails/Name \"belle\"", EngineLoop.DumpUI());
		}
	}
}
