/*
 * Drives a classic game two ways. A host script goes through the menus, and its captured console
 * output is split at each dump and searched. A direct CreateGame with AI bandits has its created
 * state checked against the setup rules. Each run resets the engine loop and uses its own
 * temporary save folder, which a finally block removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A classic game set up from the menus to its first round, and the setup rules: the train, where
	/// the bandits start, what each one holds.
	/// </summary>
	[Collection("Engine")]
	public class ClassicSetupTests
	{
		/// <summary>
		/// One host command per line; the two dumps capture the screen after selection and again 56
		/// seconds later, before the popup is tapped.
		/// </summary>
		private const string CUSTOM_GAME_TO_FIRST_ROUND =
			"wait 5s\nclick Buttons/Classic\nwait 2s\nclick Buttons/CustomGame\nwait 2s\nclick Players/Less\nclick Play\nwait 2s\n" +
			"click Slots/Django/Portrait\nclick Slots/Django/Select\nwait 4s\ndump\nwait 56s\ndump\ntap RoundScreen/Popup\nwait 3s\nquit";

		[Fact]
		public void CustomGameFromTheMenuReachesTheFirstRound()
		{
			string lOutput = RunHost(CUSTOM_GAME_TO_FIRST_ROUND);

			// Splitting on the "> dump" marker makes lDumps[0] the text before the first dump,
			// lDumps[1] the first dump, and lDumps[2] everything after the second.
			string[] lDumps = lOutput.Split(new[] { "> dump" }, StringSplitOptions.None);
			// The AI opponents are revealed on the selection screen before the game is created.
			Assert.Contains("Portraits/Portrait1/Django", lDumps[1]);
			Assert.Contains("Portraits/Portrait3/Name", lDumps[1]);
			Assert.Contains("RoundScreen/Popup/Tap", lDumps[2]);
			Assert.Contains("HUDCharacterPortraits::CreateCharacterPortraits 3", lOutput);
			Assert.Contains("SchemingPhase::Execute", lOutput);
			// Any exception logged anywhere in the run fails the test.
			Assert.DoesNotContain("Exception", lOutput);
		}

		[Theory]
		[InlineData(3)]
		[InlineData(6)]
		public void BanditsStartOnTheLastTwoWagonsWithTheirDeckAndPurse(int aPlayers)
		{
			EngineLoop.Reset();
			string lFolder = Path.Combine(Path.GetTempPath(), "classic-setup-" + Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = lFolder;
			try
			{
				Host.Program.Boot();
				EngineLoop.RunSeconds(5f);
				Game.Instance.Setup.GameMode = EGameMode.Classic;
				Game.Instance.Setup.NumberOfPlayers = aPlayers;
				List<CharacterSelectionInfo> lInfos = new List<CharacterSelectionInfo>();
				// The first aPlayers bandits are taken, all played by medium AI and numbered from
				// 1, so the game runs without input.
				ECharacter[] lBandits = { ECharacter.Belle, ECharacter.Cheyenne, ECharacter.Django, ECharacter.Doc, ECharacter.Ghost, ECharacter.Tuco };
				for (int i = 0; i < aPlayers; i++)
				{
					lInfos.Add(new CharacterSelectionInfo(lBandits[i], EPlayerIntelligenceLevel.AI_Medium, i + 1));
				}
				Game.Instance.CreateGame(EScreen.None, lInfos);
				// Waits up to 120 seconds until the logic, its first round and all players exist.
				Assert.True(EngineLoop.RunUntil(() => Game.Instance.Logic != null && Game.Instance.Logic.CurrentRound != null
					&& Game.Instance.Logic.Players.Count == aPlayers, 120f));

				GameLogic lLogic = Game.Instance.Logic;
				Assert.True(lLogic.Train.Locomotive.WagonTemplate.isLocomotive);
				// There is one more wagon than players, counting at least three players: 3 players
				// give 4 wagons, and 6 give 7.
				Assert.Equal(Math.Max(aPlayers, 3) + 1, lLogic.Train.Wagons.Count);
				Assert.True(lLogic.Train.Wagons.Skip(1).All(w => w.HasRoof));
				// With a last index of 3, players 0 and 2 start in wagon 3 and player 1 in wagon
				// 2.
				int lLast = lLogic.Train.LastWagonIndex;
				for (int i = 0; i < lLogic.AllPlayers.Count; i++)
				{
					PlayerEntity lPlayer = lLogic.AllPlayers[i];
					// The first player (and every other one after) starts in the last wagon, the others in the one before it.
					Assert.Equal(i % 2 == 0 ? lLast : lLast - 1, lPlayer.Controller.Position.WagonIndex);
					Assert.Equal(EWagonHeightLayer.Inside, lPlayer.Controller.Position.Floor);
					// Every bandit holds ten cards between deck and hand, two of them Move, plus
					// six bullets and a single loot worth 250.
					Assert.Equal(10, lPlayer.Deck.CardCount + lPlayer.Hand.CardCount);
					Assert.Equal(2, lPlayer.Deck.NumberOfCardsOfType(EActionType.Move) + lPlayer.Hand.NumberOfCardsOfType(EActionType.Move));
					Assert.Equal(6, lPlayer.Data.BulletsLeft);
					Assert.Equal(new[] { 250 }, lPlayer.Data.Loots.Select(l => l.LootValue));
				}
				Assert.Equal(0, lLogic.Marshal.Position.WagonIndex);
				Assert.Equal(aPlayers, lLogic.AllPlayers.Select(p => p.Data.Character).Distinct().Count());
			}
			finally
			{
				EngineLoop.Reset();
				if (Directory.Exists(lFolder))
				{
					Directory.Delete(lFolder, true);
				}
			}
		}

		/// <summary>
		/// Runs aScript through the host with console output captured. The finally block restores
		/// the console and cleans up even when Run throws, and the capture is returned afterwards.
		/// </summary>
		private static string RunHost(string aScript)
		{
			EngineLoop.Reset();
			string lFolder = Path.Combine(Path.GetTempPath(), "classic-setup-" + Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = lFolder;
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				Host.Program.Run(new StringReader(aScript));
			}
			finally
			{
				Console.SetOut(lOut);
				EngineLoop.Reset();
				if (Directory.Exists(lFolder))
				{
					Directory.Delete(lFolder, true);
				}
			}
			return lCaptured.ToString();
		}
	}
}
