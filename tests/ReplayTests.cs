using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The game replay, driven by the "Replayer" cheats of ReplayManager (Save replay, Launch replay)
	/// as the cheat panel runs them: a classic game saved while it runs, replayed after a restart.
	/// </summary>
	[Collection("Engine")]
	public class ReplayTests : IDisposable
	{
		private static readonly ECharacter[] BANDITS = { ECharacter.Tuco, ECharacter.Belle, ECharacter.Doc };

		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "replay-tests-" + Guid.NewGuid().ToString("N"));

		public ReplayTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			Time.timeScale = 1f;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static GameLogic Logic
		{
			get { return Game.Instance.Logic; }
		}

		private static bool ResultShown
		{
			get { return StoryTests.Screen<ResultScreen>(EScreen.ResultScreen) != null; }
		}

		// A "Replayer" cheat run from the cheat panel as a user runs it: found by its typed name, given
		// its typed argument.
		private static void Cheat(string aTitle, string aArgument = null)
		{
			HudTests.Do("key LeftControl+LeftShift+C");
			HudTests.Do("type Search " + aTitle);
			if (aArgument != null)
				HudTests.Do("type InputField " + aArgument);
			HudTests.Do("click CheatButton");
			HudTests.Do("key LeftControl+LeftShift+C");
		}

		// Each bandit's hand when each round's scheming starts.
		private static List<string> WatchHands()
		{
			List<string> lHands = new List<string>();
			GameLogic lLogic = Logic;
			lLogic.OnStartOfRoundEventPhaseCompleted += aRound => lHands.AddRange(lLogic.AllPlayers.Select(aPlayer =>
				aPlayer.Data.Character + ": " + string.Join(",", aPlayer.Hand.GetCopyOfCards().Select(aCard => aCard.CardID))));
			return lHands;
		}

		// Runs frames, tapping the round popups, up to the result screen; the wealth it shows for each bandit.
		private string PlayToTheResult()
		{
			for (float lTime = 0f; lTime < 1500f && !ResultShown; lTime += 0.5f)
			{
				EngineLoop.RunSeconds(0.5f);
				if (HudTests.PopupShown)
				{
					HudTests.Do("tap RoundScreen/Popup");
				}
			}
			Assert.True(ResultShown, "the game did not end");
			HudTests.Do("wait 20s");
			HudTests.Do("dump");
			string lOutput = m_Captured.ToString();
			MatchCollection lSlots = Regex.Matches(lOutput.Substring(lOutput.LastIndexOf("> dump", StringComparison.Ordinal)), "PlayerRect\\(Clone\\)/Name \"(\\w+)\"\\n.*PlayerRect\\(Clone\\)/Score \"(\\d+)\"");
			Assert.Equal(BANDITS.Length, lSlots.Count);
			return string.Join(", ", lSlots.Cast<Match>().Select(aSlot => aSlot.Groups[1].Value + " $" + aSlot.Groups[2].Value).OrderBy(aBandit => aBandit));
		}

		[Fact]
		public void ASavedGameIsReplayedAfterARestartToTheSameWealth()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			// A seed whose starting bandit is not the first one created.
			RandomUtils.Seed = 12;
			Game.Instance.Setup.GameMode = EGameMode.Classic;
			Game.Instance.Setup.NumberOfPlayers = BANDITS.Length;
			Game.Instance.Setup.SelectedCharacter = BANDITS[0];
			Game.Instance.CreateGame(EScreen.None, BANDITS.Select((aBandit, i) => new CharacterSelectionInfo(aBandit, EPlayerIntelligenceLevel.AI_Hard, i + 1)).ToList());
			Assert.True(EngineLoop.RunUntil(() => Game.Instance.GameIsRunning, 120f), "the game did not start");
			Assert.NotEqual(BANDITS[0], Logic.AllPlayers[0].Data.Character);
			List<string> lHandsPlayed = WatchHands();
			// Saved at the end of the last round, once every action has been played and targeted.
			Logic.RoundEnded += aRound =>
			{
				if (Logic.IsLastRound)
				{
					Cheat("Save replay");
				}
			};
			string lPlayed = PlayToTheResult();
			Assert.Single(ReplaySnapshot.GetSavedReplayList());

			// A restart of the program: the replay is launched from the main menu by its name.
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			int lRestart = m_Captured.ToString().Length;
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			Cheat("Launch replay", ReplaySnapshot.GetSavedReplayList()[0]);
			Assert.True(EngineLoop.RunUntil(() => Game.Instance.GameIsRunning, 120f), "the replay did not start");
			Assert.All(Logic.AllPlayers, aPlayer => Assert.IsType<AgentReplay>(aPlayer.Agent));
			List<string> lHandsReplayed = WatchHands();
			string lReplayed = PlayToTheResult();

			Assert.Equal(lPlayed, lReplayed);
			Assert.Equal(5 * BANDITS.Length, lHandsPlayed.Count);
			Assert.Equal(lHandsPlayed, lHandsReplayed);
			Assert.DoesNotContain("Exception", m_Captured.ToString().Substring(lRestart));
		}

		[Fact]
		public void AReplayWithoutANameIsNotLaunched()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			Cheat("Launch replay", string.Empty);
			HudTests.Do("wait 5s");
			Assert.Null(Logic);
			Assert.NotNull(StoryTests.Screen<MainMenuScreen>(EScreen.MainMenuScreen));
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}
	}
}
