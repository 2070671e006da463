/*
 * Tests the AI's card conditions, predictions and agents in two ways. AITests builds small
 * AIGameState values by hand, with Django and Belle on four wagons, and checks them without a
 * running game. AIPlayerTests starts real classic games through GameRulesTests.RunAIGame and reads
 * them through the Game singleton's Logic. Each of its tests calls EngineLoop.Reset after its
 * checks, and the class belongs to the "Engine" collection, which xUnit does not run in parallel
 * with that collection's other classes. Conditions under test get the weights 1, 2, 4 and 8, so a
 * summed score shows exactly which conditions fired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.AI.Condition;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The AI's conditions and data on AIGameState positions built by hand (no running game).
	/// </summary>
	public class AITests
	{
		/// <summary>
		/// The same character is the state's Owner and the one every condition is evaluated for.
		/// </summary>
		private const ECharacter ME = ECharacter.Django;

		/// <summary>
		/// Depth is fixed at Back, so the hand-built positions differ only by wagon and floor.
		/// </summary>
		private static CharacterPosition At(int aWagon, EWagonHeightLayer aFloor)
		{
			return new CharacterPosition(aWagon, aFloor, EWagonDepthLayer.Back);
		}

		/// <summary>
		/// Django at aMe, Belle at aOther carrying aOtherLoot, the marshal at aMarshal, a briefcase at aBriefcase
		/// (if any) on a train of four wagons.
		/// </summary>
		private static AIGameState State(CharacterPosition aMe, CharacterPosition aOther, CharacterPosition aMarshal, CharacterPosition aBriefcase = null, ELootType aOtherLoot = ELootType.None)
		{
			// Only Django and Belle appear in the per-character dictionaries, so Belle is the only
			// opponent a condition can find.
			AIGameState lState = new AIGameState
			{
				Owner = ME,
				Probability = 1,
				CombinedProbability = 1,
				MarshallPos = aMarshal,
				WagonOnFire = new List<int>(),
				CharacterPositions = new Dictionary<ECharacter, CharacterPosition> { { ME, aMe }, { ECharacter.Belle, aOther } },
				LootsByCharacters = new Dictionary<ECharacter, List<ELootType>> { { ME, new List<ELootType>() }, { ECharacter.Belle, new List<ELootType>() } },
				BulletShotByCharacter = new Dictionary<ECharacter, int> { { ME, 0 }, { ECharacter.Belle, 0 } },
				LootsPositionOnTrain = new Dictionary<int, List<AIGameState.LootAndLayer>>(),
			};
			// Wagons 0 to 3 each get an empty loot list, so aBriefcase must name one of those
			// wagons or the indexer below throws.
			for (int i = 0; i < 4; i++)
			{
				lState.LootsPositionOnTrain[i] = new List<AIGameState.LootAndLayer>();
			}
			// None means Belle carries nothing.
			if (aOtherLoot != ELootType.None)
			{
				lState.LootsByCharacters[ECharacter.Belle].Add(aOtherLoot);
			}
			if (aBriefcase != null)
			{
				lState.LootsPositionOnTrain[aBriefcase.WagonIndex].Add(new AIGameState.LootAndLayer(ELootType.Briefcase, aBriefcase.Floor));
			}
			return lState;
		}

		/// <summary>
		/// Each row holds a case name, a state and the expected sum; with the power-of-two weights
		/// a wrong sum such as 5 (1 + 4) would show two conditions firing at once.
		/// </summary>
		public static IEnumerable<object[]> MarshalCases()
		{
			const EWagonHeightLayer IN = EWagonHeightLayer.Inside;
			const EWagonHeightLayer ROOF = EWagonHeightLayer.Roof;
			// Expected: the bit of the only condition that scores the case (see MarshalConditionsScoreOnlyTheirOwnCase).
			yield return new object[] { "inside with the marshal", State(At(1, IN), At(3, IN), At(1, IN)), 1 };
			// Marshal inside wagon 2 is the wagon next to Django's, on the same floor; Belle is
			// far away on a roof.
			yield return new object[] { "inside next to the marshal", State(At(1, IN), At(3, ROOF), At(2, IN)), 2 };
			// Django is on the roof while the marshal is inside the same wagon, so the
			// inside-with-the-marshal condition (1) must not also score.
			yield return new object[] { "on the roof over the marshal", State(At(1, ROOF), At(3, IN), At(1, IN)), 4 };
			// Briefcase inside wagon 1 with Belle on that wagon's roof and the marshal inside
			// wagon 2 next to it; Django in wagon 0 is not involved.
			yield return new object[] { "marshal next to a briefcase with Belle on top", State(At(0, IN), At(1, ROOF), At(2, IN), At(1, IN)), 8 };
			// No marshal at all: every condition must return 0 rather than throw on the null
			// position.
			yield return new object[] { "no marshal", State(At(1, IN), At(1, ROOF), null, At(1, IN)), 0 };
		}

		/// <summary>
		/// Runs once for each row that MarshalCases yields.
		/// </summary>
		[Theory]
		[MemberData(nameof(MarshalCases))]
		public void MarshalConditionsScoreOnlyTheirOwnCase(string aCase, AIGameState aState, int aExpected)
		{
			AICardCondition[] lConditions =
			{
				new ConditionMarshalPenality(1),
				new ConditionMarshallInAdjacentWagon(2, EWagonHeightLayer.Inside),
				new ConditionOnRoofAndMarshallInWagon(4),
				new ConditionMarshalNextToLootAndOpponentOverLoot(8, ELootType.Briefcase),
			};

			// The test relies on each condition returning its weight when met and 0 otherwise.
			int lScore = lConditions.Sum(c => c.Evaluate(aState, ME));

			// Assert.True with a message is used so that a failure names the case.
			Assert.True(aExpected == lScore, aCase + ": scored " + lScore + ", expected " + aExpected);
		}

		public static IEnumerable<object[]> OpponentCases()
		{
			const EWagonHeightLayer IN = EWagonHeightLayer.Inside;
			const EWagonHeightLayer ROOF = EWagonHeightLayer.Roof;
			// With no loot and no shots both bandits tie as leaders.
			yield return new object[] { "leader beside Belle", State(At(1, IN), At(1, IN), null), 1 };
			// Belle is in Django's wagon but on the roof, so condition 1 (same position) stays at
			// 0 while the amulet condition (2) fires.
			yield return new object[] { "Belle with the amulet on the other floor", State(At(1, IN), At(1, ROOF), null, null, ELootType.Amulet), 2 };
			// The briefcase is inside wagon 2, under Django on its roof.
			yield return new object[] { "on the roof over a briefcase", State(At(2, ROOF), At(0, IN), null, At(2, IN)), 4 };
			// Marshal inside wagon 1 is next to Belle's wagon 0; Django in wagon 3 is far from
			// both.
			yield return new object[] { "Belle next to the marshal", State(At(3, IN), At(0, ROOF), At(1, IN)), 8 };
			// Roof over the marshal matches none of these four conditions, so the sum is 0.
			yield return new object[] { "on the roof over the marshal, Belle far", State(At(3, ROOF), At(0, IN), At(3, IN)), 0 };
		}

		[Theory]
		[MemberData(nameof(OpponentCases))]
		public void OpponentConditionsScoreOnlyTheirOwnCase(string aCase, AIGameState aState, int aExpected)
		{
			AICardCondition[] lConditions =
			{
				new ConditionIsLeaderAndOpponentAtSamePos(1),
				new ConditionOpponentInSameWagonHasLoot(2, ELootType.Amulet),
				new ConditionOnRoofAndBriefcaseInWagon(4),
				new ConditionMarshallAdjacentToOpponent(8),
			};

			int lScore = lConditions.Sum(c => c.Evaluate(aState, ME));

			Assert.True(aExpected == lScore, aCase + ": scored " + lScore + ", expected " + aExpected);
		}

		[Fact]
		public void ClimbPredictionChangesFloorInTheNewStateOnly()
		{
			// The evaluator is initialized with an empty template list before any prediction is
			// asked for.
			ActionEvaluator.Initialize(new List<TAICondition>());
			AIGameState lState = State(At(1, EWagonHeightLayer.Inside), At(3, EWagonHeightLayer.Inside), At(0, EWagonHeightLayer.Inside));

			// Climbing from inside wagon 1 is expected to give one predicted state with Django on
			// the roof.
			List<AIGameState> lNext = ActionEvaluator.CreatePredicateForMove(ME, lState, EActionType.Climb);

			Assert.Single(lNext);
			Assert.Equal(EWagonHeightLayer.Roof, lNext[0].CharacterPositions[ME].Floor);
			// The source state must keep Django inside, so the prediction works on a copy of the
			// position.
			Assert.Equal(EWagonHeightLayer.Inside, lState.CharacterPositions[ME].Floor);
		}

		/// <summary>
		/// The shipped TAICondition templates (found through the census): one per action type, every card
		/// condition known, and every target condition in a row of the kind it scores.
		/// </summary>
		[Fact]
		public void ShippedAIConditionsBuild()
		{
			// Locates the template folder beside the build output or in a parent folder.
			string lRoot = FindVersionables();
			// census.json entries carry a CName and a Path; only TAICondition entries are kept,
			// each file deserialized with Json.NET.
			JArray lCensus = JArray.Parse(File.ReadAllText(Path.Combine(lRoot, "versioning", "V1", "census.json")));
			List<TAICondition> lTemplates = lCensus
				.Where(x => (string)x["CName"] == typeof(TAICondition).FullName)
				.Select(x => JsonConvert.DeserializeObject<TAICondition>(File.ReadAllText(Path.Combine(lRoot, (string)x["Path"]))))
				.ToList();

			EActionType[] lTypes = lTemplates.Select(t => (EActionType)t.actionType).ToArray();
			// No two templates may share an action type.
			Assert.Equal(lTypes.Length, lTypes.Distinct().Count());
			// Assert.Subset takes the superset first, so this checks that each of these seven
			// action types has a template.
			Assert.Subset(new HashSet<EActionType>(lTypes), new HashSet<EActionType> { EActionType.Move, EActionType.Climb, EActionType.Shoot, EActionType.Punch, EActionType.Loot, EActionType.MoveSheriff, EActionType.DrawCards });
			Assert.All(lTemplates.SelectMany(t => t.conditions), c => Assert.True(Enum.IsDefined(typeof(EAICondition), c.condition), "card condition " + c.condition));

			// Passing means Initialize accepted every template, including the row kind of each
			// target condition.
			ActionEvaluator.Initialize(lTemplates);
		}

		[Fact]
		public void TargetConditionInARowOfAnotherKindIsRefused()
		{
			TAICondition lTemplate = new TAICondition { Id = "Bad", actionType = (int)EActionType.Shoot };
			// A gem-loot target condition placed in a Character row, the wrong kind for a shot.
			lTemplate.actionConditions.Add(new AIActionConditionData { row = (int)Conditions.Character, condition = (int)EAIActionCondition.TargetLootIsGem, weight = 10 });

			Assert.Throws<ArgumentException>(() => ActionEvaluator.Initialize(new List<TAICondition> { lTemplate }));
		}

		/// <summary>
		/// Walks up from the build output to the first folder holding StreamingAssets when the copy
		/// beside the build is missing.
		/// </summary>
		private static string FindVersionables()
		{
			string lBuilt = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "SnowstormTemplates", "versionables");
			if (Directory.Exists(lBuilt))
			{
				return lBuilt;
			}
			DirectoryInfo lDir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!Directory.Exists(Path.Combine(lDir.FullName, "StreamingAssets")))
			{
				lDir = lDir.Parent;
			}
			return Path.Combine(lDir.FullName, "StreamingAssets", "SnowstormTemplates", "versionables");
		}
	}

	/// <summary>
	/// The agents of each AI level in a running classic game (GameRulesTests.RunAIGame).
	/// </summary>
	[Collection("Engine")]
	public class AIPlayerTests
	{
		private const ECharacter ME = ECharacter.Django;

		/// <summary>
		/// Read afresh on each use, so it follows whichever game RunAIGame last started and is null
		/// before one exists.
		/// </summary>
		private static GameLogic Logic { get { return MonoSingleton<Game>.Instance.Logic; } }

		/// <summary>
		/// Matches on wagon and floor only; a null target never matches.
		/// </summary>
		private static bool In(List<CharacterPosition> aPositions, CharacterPosition aTarget)
		{
			return aTarget != null && aPositions.Any(p => p.WagonIndex == aTarget.WagonIndex && p.Floor == aTarget.Floor);
		}

		/// <summary>
		/// A bare action owned by Django, so its possible targets are computed from Django's place
		/// in the live game.
		/// </summary>
		private static T Action<T>(EActionType aType) where T : GameAction, new()
		{
			return new T { Data = new ActionData { Owner = ME, ActionType = aType } };
		}

		/// <summary>
		/// A 3-player game stopped once the hands are dealt: Django and Belle (a punch target) inside a
		/// wagon holding loot, Tuco (a shot target) inside the next one, the marshal two wagons away.
		/// Each level, through PlayerEntity.SwapAgent, picks a card and sets up every action.
		/// </summary>
		[Fact]
		public void EachLevelChoosesALegalCardAndLegalTargets()
		{
			// Seed 77, three players, stopped once every player holds cards, with 120 as the time
			// limit passed to RunAIGame.
			Assert.DoesNotContain("Exception", GameRulesTests.RunAIGame(3, 77, () => Logic != null && Logic.IsRunning && Logic.Players.All(p => p.Hand.CardCount > 0), 120f));
			PlayerEntity lMe = Logic.GetPlayerWithCharacter(ME);
			// Range(1, Count - 3) yields wagons 1 to Count - 3, so wagon + 2 still exists; with
			// five wagons only 1 and 2 qualify. First throws if none has loot inside.
			int lWagon = Enumerable.Range(1, Logic.Train.Wagons.Count - 3).First(w => Logic.Train.Wagons[w].Data.Loots.Any(l => l.Location == EWagonHeightLayer.Inside));
			foreach (KeyValuePair<ECharacter, int> lPlace in new Dictionary<ECharacter, int> { { ME, lWagon }, { ECharacter.Belle, lWagon }, { ECharacter.Tuco, lWagon + 1 } })
			{
				Logic.Desperados[lPlace.Key].TeleportDesperadoToPosition(new CharacterPosition(lPlace.Value, EWagonHeightLayer.Inside, EWagonDepthLayer.Back));
			}
			Logic.Marshal.Position = new CharacterPosition(lWagon + 2, EWagonHeightLayer.Inside, EWagonDepthLayer.Back);

			// Level, agent type, and for AgentArcher: base weight, prediction cap, randomizer percent.
			object[][] lLevels =
			{
				new object[] { EPlayerIntelligenceLevel.AI_PlainStupid, typeof(AIAgentRandom) },
				new object[] { EPlayerIntelligenceLevel.AI_Easy, typeof(AgentArcher), 30, 10, 0f },
				new object[] { EPlayerIntelligenceLevel.AI_Medium, typeof(AgentArcher), 30, 30, 0.3f },
				new object[] { EPlayerIntelligenceLevel.AI_Hard, typeof(AgentArcher), 30, 50, 0.6f },
			};
			foreach (object[] lLevel in lLevels)
			{
				string lWhat = lLevel[0] + ": ";
				// SwapAgent replaces the agent on the same player, so lMe.Agent is read again
				// after it.
				lMe.SwapAgent((EPlayerIntelligenceLevel)lLevel[0]);
				AgentEntity lAgent = lMe.Agent;
				Assert.IsType((Type)lLevel[1], lAgent);
				AgentArcher lArcher = lAgent as AgentArcher;
				if (lArcher != null)
				{
					// DrawThreshold is 2 at every archer level, and IsAlwaysUsingBestAction is
					// true only for Hard.
					Assert.Equal(new object[] { lLevel[2], lLevel[3], 2, lLevel[4], lLevel[0].Equals(EPlayerIntelligenceLevel.AI_Hard) },
						new object[] { lArcher.BaseActionWeight, lArcher.MaxNumberOfPredicate, lArcher.DrawThreshold, lArcher.RandomizerSelectionPercent, lArcher.IsAlwaysUsingBestAction });
				}

				// Drawing cards counts as a legal choice alongside the actions the hand allows.
				List<EActionType> lPlayable = lMe.Hand.GetPossiblesAction().Concat(new[] { EActionType.DrawCards }).ToList();
				ActionData lCard = null;
				// The chosen card comes back through OnCardSelected rather than as a return value.
				lAgent.OnCardSelected += c => lCard = c;
				lAgent.SelectCardToPlay(1);
				Assert.True(lCard != null && lPlayable.Contains(lCard.ActionType), lWhat + "card " + (lCard == null ? "none" : lCard.ActionType + " not in " + string.Join(",", lPlayable)));

				int lSetups = 0;
				ActionMove lMove = Action<ActionMove>(EActionType.Move);
				ActionShootHandGun lShoot = Action<ActionShootHandGun>(EActionType.Shoot);
				ActionPunch lPunch = Action<ActionPunch>(EActionType.Punch);
				ActionLoot lLoot = Action<ActionLoot>(EActionType.Loot);
				ActionMoveSheriff lSheriff = Action<ActionMoveSheriff>(EActionType.MoveSheriff);
				// Targets are gathered before setup, from the positions set above.
				List<BaseController> lShotTargets = lShoot.GetPossibleTargets();
				List<ECharacter> lPunchTargets = lPunch.GetPossiblesTargets().Select(c => c.Character).ToList();
				List<ELootType> lLoots = lLoot.GetPossibleLoots();
				Assert.True(lShotTargets.Count > 0 && lPunchTargets.Count > 0 && lLoots.Count > 0, "the set position offers targets");
				foreach (GameAction lAction in new GameAction[] { lMove, lShoot, lPunch, lLoot, lSheriff })
				{
					lAgent.SetupAction(lAction, () => lSetups++);
				}

				// Five callbacks mean every setup completed before this line was reached.
				Assert.Equal(5, lSetups);
				Assert.True(In(lMove.GetPossiblePositions(), lMove.Data.TargetPosition), lWhat + "move");
				// The handgun shoots Data.TargetControllers[0].
				Assert.True(lShoot.Data.TargetControllers.Count == 1 && lShotTargets.Contains(lShoot.Data.TargetControllers[0]), lWhat + "shot, " + lShoot.Data.TargetControllers.Count + " controllers");
				Assert.True(lPunchTargets.Contains(lPunch.Data.TargetCharacters[0]), lWhat + "punch");
				// The push destination must be one of the wagons the punched bandit can be moved
				// to.
				Assert.True(In(lPunch.GetPossibleWagons(Logic.Desperados[lPunch.Data.TargetCharacters[0]]), lPunch.Data.TargetCharacterPosition), lWhat + "punch push");
				Assert.True(lLoots.Contains(lLoot.Data.TargetLoot), lWhat + "loot " + lLoot.Data.TargetLoot);
				Assert.True(In(lSheriff.GetPossiblesPositions(), lSheriff.Data.TargetPosition), lWhat + "marshal");
			}

			// From under the train only those inside the wagon above are targets; a bandit knocked
			// off the train has no position and is none.
			Logic.Desperados[ECharacter.Tuco].Position = null;
			// Tuco now has no position, and Django's position object is changed in place to Under,
			// so only Belle, inside the wagon above, may be targeted.
			Logic.Desperados[ME].Position.Floor = EWagonHeightLayer.Under;
			Assert.Equal(new[] { ECharacter.Belle }, Action<ActionShootHandGun>(EActionType.Shoot).GetPossibleTargets().Select(c => c.Character));
			EngineLoop.Reset();
		}

		/// <summary>
		/// Both ends of the real train count as end wagons for the flame condition.
		/// </summary>
		[Fact]
		public void BothEndWagonsNextToFlamesScore()
		{
			GameRulesTests.RunAIGame(3, 77, () => Logic != null && Logic.IsRunning, 120f);
			int lLast = Logic.Train.Wagons.Count - 1;
			AIGameState lState = new AIGameState();
			// Starts from the live game's state, then overrides Django's place and the fire below.
			lState.CopyActualGameState(ME);
			AICardCondition lCondition = new ConditionInEndWagonAndAdjacentToFlamesAndOnFloor(1, EWagonHeightLayer.Inside);

			foreach (int lWagon in new[] { 0, lLast })
			{
				lState.CharacterPositions[ME] = new CharacterPosition(lWagon, EWagonHeightLayer.Inside, EWagonDepthLayer.Back);
				// Fire is on the neighbour toward the middle: wagon 1 for wagon 0, or lLast - 1 (3
				// when lLast is 4) for the last wagon.
				lState.WagonOnFire = new List<int> { lWagon == 0 ? 1 : lLast - 1 };
				// The condition's weight is 1, so a hit scores exactly 1.
				Assert.True(lCondition.Evaluate(lState, ME) == 1, "end wagon " + lWagon + " of 0.." + lLast);
			}
			EngineLoop.Reset();
		}

		/// <summary>
		/// A loot prediction from the running game's state gives the loot to the executor in the new
		/// state only.
		/// </summary>
		[Fact]
		public void LootPredictionGivesTheLootInTheNewStateOnly()
		{
			GameRulesTests.RunAIGame(3, 77, () => Logic != null && Logic.IsRunning, 120f);
			AIGameState lState = new AIGameState();
			lState.CopyActualGameState(ME);
			lState.CharacterPositions[ME] = new CharacterPosition(1, EWagonHeightLayer.Inside, EWagonDepthLayer.Back);
			// A gem is added inside wagon 1, where Django is placed, so a loot prediction has
			// something to take.
			lState.LootsPositionOnTrain[1].Add(new AIGameState.LootAndLayer(ELootType.Gem, EWagonHeightLayer.Inside));
			// A copy, so later changes to the source list would show as a difference.
			List<ELootType> lBefore = new List<ELootType>(lState.LootsByCharacters[ME]);

			List<AIGameState> lNext = ActionEvaluator.CreatePredicateForMove(ME, lState, EActionType.Loot);

			// Every predicted state must give Django exactly one more loot.
			Assert.All(lNext, s => Assert.Equal(lBefore.Count + 1, s.LootsByCharacters[ME].Count));
			// The source state's loot list must stay as it was.
			Assert.Equal(lBefore, lState.LootsByCharacters[ME]);
			EngineLoop.Reset();
		}

		/// <summary>
		/// Whole classic games of 3 and 6 players with the plain, easy and medium levels seated
		/// together (GameRulesTests plays the hard level), each seat's agent swapped in once the game
		/// has created its players.
		/// </summary>
		[Theory]
		[InlineData(3)]
		[InlineData(6)]
		public void EveryLevelPlaysAWholeGame(int aPlayers)
		{
			EPlayerIntelligenceLevel[] lLevels = { EPlayerIntelligenceLevel.AI_PlainStupid, EPlayerIntelligenceLevel.AI_Easy, EPlayerIntelligenceLevel.AI_Medium };
			// Runs until the result screen shows, with a limit of 1500; the setup callback waits
			// until all players exist, then swaps their agents.
			string lLog = GameRulesTests.RunAIGame(aPlayers, 40 + aPlayers, () => ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen), 1500f, () =>
			{
				EngineLoop.RunUntil(() => Logic != null && Logic.AllPlayers != null && Logic.AllPlayers.Count == aPlayers, 60f);
				for (int i = 0; i < aPlayers; i++)
				{
					// Seats cycle through the three levels, so with six players each level plays
					// two seats.
					Logic.AllPlayers[i].SwapAgent(lLevels[i % lLevels.Length]);
				}
			});
			EngineLoop.Reset();

			Assert.DoesNotContain("Exception", lLog);
			// The game must have reached its winner screen, not just stopped.
			Assert.Contains("GameLogic.ShowWinnerScreen()", lLog);
			Assert.All(lLevels, l => Assert.Contains("PlayerEntity::SwapAgent " + l, lLog));
			// The random agent must have actually chosen a card during the game.
			Assert.Contains("AIAgentRandom::SelectCardToPlay", lLog);
		}
	}
}
