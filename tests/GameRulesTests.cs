using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules of a classic game, played by AI players on a fixed seed through the program's own
	/// game creation (Game.CreateGame with every seat given to an AI).
	/// </summary>
	[Collection("Engine")]
	public class GameRulesTests
	{
		private static readonly ECharacter[] CHARACTERS = { ECharacter.Django, ECharacter.Belle, ECharacter.Tuco, ECharacter.Cheyenne, ECharacter.Doc, ECharacter.Ghost };

		/// <summary>
		/// Boots, creates a classic game of aPlayers AI players and runs frames until aUntil holds
		/// (or aMaxSeconds of game time). Returns the captured log.
		/// </summary>
		internal static string RunAIGame(int aPlayers, int aSeed, Func<bool> aUntil, float aMaxSeconds, Action aOnCreated = null)
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "rules-tests-" + Guid.NewGuid().ToString("N"));
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				Host.Program.Boot();
				Host.Program.Execute("wait 5s");
				RandomUtils.Seed = aSeed;
				Game.Instance.Setup.GameMode = EGameMode.Classic;
				Game.Instance.Setup.NumberOfPlayers = aPlayers;
				Game.Instance.Setup.SelectedCharacter = CHARACTERS[0];
				List<CharacterSelectionInfo> lInfos = new List<CharacterSelectionInfo>();
				for (int i = 0; i < aPlayers; i++)
				{
					lInfos.Add(new CharacterSelectionInfo(CHARACTERS[i], EPlayerIntelligenceLevel.AI_Hard, i + 1));
				}
				Game.Instance.CreateGame(EScreen.None, lInfos);
				if (aOnCreated != null)
				{
					aOnCreated();
				}
				// The players close the round popups as a user taps them.
				for (float lTime = 0f; lTime < aMaxSeconds && !aUntil(); lTime += 0.5f)
				{
					EngineLoop.RunSeconds(0.5f);
					if (Game.Instance.Logic != null && Game.Instance.Logic.HUDManager != null && Game.Instance.Logic.HUDManager.RoundScreen != null)
					{
						Game.Instance.Logic.HUDManager.RoundScreen.OnPopupClicked();
					}
				}
			}
			finally
			{
				Console.SetOut(lOut);
			}
			if (Environment.GetEnvironmentVariable("RULES_LOG") != null)
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("RULES_LOG"), lCaptured.ToString());
			}
			return lCaptured.ToString();
		}

		/// <summary>A bandit's state: wagon, floor (true on the roof), dollars, bullets left, bullet cards received.</summary>
		internal struct Bandit
		{
			public int Wagon; public bool Roof; public int Dollars; public int Bullets; public int Hit;
		}

		internal class Record
		{
			public ActionData Action;
			public Dictionary<ECharacter, Bandit> Before;
			public Dictionary<ECharacter, Bandit> After;
			public int MarshalWagon;
		}

		internal class Trace
		{
			public readonly List<Record> Actions = new List<Record>();
			// Per round: the step types, the playing order at its start, the cards of its scheming phase.
			public readonly List<ERoundStepType[]> Steps = new List<ERoundStepType[]>();
			public readonly List<ECharacter[]> Orders = new List<ECharacter[]>();
			public readonly List<List<ActionData>> Scheming = new List<List<ActionData>>();
			public int Wagons;
			public List<PlayerEntity> Players;
			public string Log;
			public Action<List<ActionData>> OnScheming;
		}

		private static Dictionary<ECharacter, Bandit> Snapshot()
		{
			Dictionary<ECharacter, Bandit> lState = new Dictionary<ECharacter, Bandit>();
			foreach (PlayerEntity lPlayer in Game.Instance.Logic.AllPlayers)
			{
				CharacterPosition lPosition = lPlayer.Controller.Position;
				lState[lPlayer.Data.Character] = new Bandit
				{
					Wagon = lPosition == null ? -1 : lPosition.WagonIndex, Roof = lPosition != null && lPosition.IsOnTop,
					Dollars = lPlayer.Data.Loots.Sum(l => l.LootValue), Bullets = lPlayer.Data.BulletsLeft, Hit = lPlayer.Data.NumberOfTimeShot,
				};
			}
			return lState;
		}

		/// <summary>
		/// Records, once the game logic exists, every action played with the bandits' state before and
		/// after it, and each round's steps, playing order and scheming cards.
		/// </summary>
		internal static Trace Watch(Trace aTrace)
		{
			EngineLoop.RunUntil(() => Game.Instance.Logic != null, 60f);
			GameLogic lLogic = Game.Instance.Logic;
			Dictionary<ECharacter, Bandit> lLast = null;
			lLogic.RoundStarted += aRound =>
			{
				lLast = Snapshot();
				aTrace.Wagons = lLogic.Train.Wagons.Count;
				aTrace.Players = new List<PlayerEntity>(lLogic.AllPlayers);
				aTrace.Steps.Add(Enumerable.Range(0, aRound.StepCount).Select(i => aRound[i].Type).ToArray());
				aTrace.Orders.Add(Enumerable.Range(0, lLogic.Players.Count).Select(i => lLogic.Players[(lLogic.RoundStartingPlayerIndex + i) % lLogic.Players.Count].Data.Character).ToArray());
				if (aTrace.Actions.Count == 0 && aTrace.Steps.Count == 1)
				{
					lLogic.ActionCompleted += aData =>
					{
						Dictionary<ECharacter, Bandit> lNow = Snapshot();
						aTrace.Actions.Add(new Record { Action = aData, Before = lLast, After = lNow, MarshalWagon = lLogic.Marshal.Position.WagonIndex });
						lLast = lNow;
					};
				}
			};
			aTrace.OnScheming = aCards => aTrace.Scheming.Add(new List<ActionData>(aCards));
			Messenger.AddListener<List<ActionData>>(EventMessages.OnSchemingPhaseEnded, aTrace.OnScheming);
			return aTrace;
		}

		private static readonly Dictionary<int, Trace> s_Games = new Dictionary<int, Trace>();

		/// <summary>
		/// The game of aPlayers players the tests read, played once.
		/// </summary>
		private static Trace PlayedGame(int aPlayers)
		{
			if (!s_Games.ContainsKey(aPlayers))
			{
				Trace lTrace = new Trace();
				lTrace.Log = RunAIGame(aPlayers, 1234 + aPlayers, () => ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen), 1500f, () => Watch(lTrace));
				Messenger.RemoveListener<List<ActionData>>(EventMessages.OnSchemingPhaseEnded, lTrace.OnScheming);
				EngineLoop.Reset();
				s_Games[aPlayers] = lTrace;
			}
			return s_Games[aPlayers];
		}

		[Theory]
		[InlineData(3)]
		[InlineData(6)]
		public void AIPlayersPlayAWholeGameByTheRules(int aPlayers)
		{
			Trace lTrace = PlayedGame(aPlayers);
			string lLog = lTrace.Log;

			Assert.DoesNotContain("Exception", lLog);
			Assert.Contains("GameLogic.ShowWinnerScreen()", lLog);
			Assert.Equal(lLog.Split('\n').Count(l => l.StartsWith("Round.Initialize()")), lTrace.Steps.Count);
			foreach (Record lRecord in lTrace.Actions)
			{
				ActionData lAction = lRecord.Action;
				string lWhat = lAction.Owner + " " + lAction.ActionType;
				Bandit lBefore = lRecord.Before[lAction.Owner];
				Bandit lAfter = lRecord.After[lAction.Owner];
				switch (lAction.ActionType)
				{
					case EActionType.Move:
						Assert.True(lAfter.Wagon == lAction.TargetPosition.WagonIndex, lWhat + " ends in wagon " + lAfter.Wagon);
						break;
					case EActionType.Climb:
						// Climbing down into the marshal's wagon sends the bandit straight back to the roof.
						Assert.True(lAfter.Roof != lBefore.Roof || lRecord.MarshalWagon == lAfter.Wagon, lWhat + " stays on its floor");
						break;
					case EActionType.Shoot:
						bool lSomeoneHit = lRecord.After.Any(b => b.Key != lAction.Owner && b.Value.Hit > lRecord.Before[b.Key].Hit);
						Assert.True(lBefore.Bullets - lAfter.Bullets == (lSomeoneHit ? 1 : 0), lWhat + ": " + lBefore.Bullets + " -> " + lAfter.Bullets + " bullets");
						break;
					case EActionType.Loot:
						Assert.True((lAfter.Dollars > lBefore.Dollars) == (lAction.TargetLoot != ELootType.None), lWhat + " " + lAction.TargetLoot + ": $" + lBefore.Dollars + " -> $" + lAfter.Dollars);
						break;
					case EActionType.Punch:
						if (lAction.TargetCharacters.Count > 0)
						{
							Bandit lTarget = lRecord.Before[lAction.TargetCharacters[0]];
							Bandit lTargetAfter = lRecord.After[lAction.TargetCharacters[0]];
							Assert.True(lTargetAfter.Wagon != lTarget.Wagon || lTarget.Wagon == 0 || lTarget.Wagon == lTrace.Wagons - 1, lWhat + " leaves its target in wagon " + lTarget.Wagon);
							Assert.True(lTargetAfter.Dollars < lTarget.Dollars || lTarget.Dollars == 0, lWhat + " leaves its target's loot");
						}
						break;
					case EActionType.MoveSheriff:
						Assert.Equal(lAction.TargetPosition.WagonIndex, lRecord.MarshalWagon);
						break;
				}
			}
			Assert.Contains(lTrace.Actions, r => r.Action.ActionType == EActionType.Climb && r.After[r.Action.Owner].Roof != r.Before[r.Action.Owner].Roof);
		}

		/// <summary>
		/// Each step of the scheming phase is played from the round's starting player on: one card each
		/// (normal, tunnel), two cards each (double), or the starting player then the others backwards
		/// (reverse).
		/// </summary>
		[Fact]
		public void EachStepTypePlaysInItsOrder()
		{
			Trace lTrace = PlayedGame(3);

			Assert.Equal(lTrace.Steps.Count, lTrace.Scheming.Count);
			HashSet<ERoundStepType> lSeen = new HashSet<ERoundStepType>();
			for (int lRound = 0; lRound < lTrace.Steps.Count; lRound++)
			{
				ECharacter[] lOrder = lTrace.Orders[lRound];
				List<ECharacter> lExpected = new List<ECharacter>();
				foreach (ERoundStepType lStep in lTrace.Steps[lRound])
				{
					lSeen.Add(lStep);
					IEnumerable<ECharacter> lStepOrder = lStep == ERoundStepType.Reverse ? new[] { lOrder[0] }.Concat(lOrder.Skip(1).Reverse()) : lOrder;
					lExpected.AddRange(lStep == ERoundStepType.DoubleCard ? lStepOrder.SelectMany(c => new[] { c, c }) : lStepOrder);
				}
				Assert.Equal(lExpected, lTrace.Scheming[lRound].Select(c => c.Owner));
			}
			Assert.Superset(new HashSet<ERoundStepType> { ERoundStepType.Normal, ERoundStepType.Tunnel, ERoundStepType.DoubleCard }, lSeen);
		}

		/// <summary>
		/// The bandits who fired the most bullets (at least one) get the 1000$ award, counted in their score.
		/// </summary>
		[Fact]
		public void BestShootersGetTheAwardInTheirScore()
		{
			Trace lTrace = PlayedGame(3);
			int lMostFired = lTrace.Players.Max(p => p.Data.BulletsFired);

			Assert.True(lMostFired > 0);
			foreach (PlayerEntity lPlayer in lTrace.Players)
			{
				bool lBest = lPlayer.Data.BulletsFired == lMostFired;
				Assert.Equal(lBest, lPlayer.Data.HasBestShotAward);
				Assert.Equal(lPlayer.Data.Loots.Sum(l => l.LootValue) + (lBest ? 1000 : 0), lPlayer.GetTotalLootValue(true));
			}
		}
	}
}
