using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.AI.Condition;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The AI's conditions and data on AIGameState positions built by hand (no running game).
	/// </summary>
	public class AITests
	{
		private const ECharacter ME = ECharacter.Django;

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
			for (int i = 0; i < 4; i++)
			{
				lState.LootsPositionOnTrain[i] = new List<AIGameState.LootAndLayer>();
			}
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

		public static IEnumerable<object[]> MarshalCases()
		{
			const EWagonHeightLayer IN = EWagonHeightLayer.Inside;
			const EWagonHeightLayer ROOF = EWagonHeightLayer.Roof;
			// Expected: the bit of the only condition that scores the case (see MarshalConditionsScoreOnlyTheirOwnCase).
			yield return new object[] { "inside with the marshal", State(At(1, IN), At(3, IN), At(1, IN)), 1 };
			yield return new object[] { "inside next to the marshal", State(At(1, IN), At(3, ROOF), At(2, IN)), 2 };
			yield return new object[] { "on the roof over the marshal", State(At(1, ROOF), At(3, IN), At(1, IN)), 4 };
			yield return new object[] { "marshal next to a briefcase with Belle on top", State(At(0, IN), At(1, ROOF), At(2, IN), At(1, IN)), 8 };
			yield return new object[] { "no marshal", State(At(1, IN), At(1, ROOF), null, At(1, IN)), 0 };
		}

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

			int lScore = lConditions.Sum(c => c.Evaluate(aState, ME));

			Assert.True(aExpected == lScore, aCase + ": scored " + lScore + ", expected " + aExpected);
		}

		public static IEnumerable<object[]> OpponentCases()
		{
			const EWagonHeightLayer IN = EWagonHeightLayer.Inside;
			const EWagonHeightLayer ROOF = EWagonHeightLayer.Roof;
			// With no loot and no shots both bandits tie as leaders.
			yield return new object[] { "leader beside Belle", State(At(1, IN), At(1, IN), null), 1 };
			yield return new object[] { "Belle with the amulet on the other floor", State(At(1, IN), At(1, ROOF), null, null, ELootType.Amulet), 2 };
			yield return new object[] { "on the roof over a briefcase", State(At(2, ROOF), At(0, IN), null, At(2, IN)), 4 };
			yield return new object[] { "Belle next to the marshal", State(At(3, IN), At(0, ROOF), At(1, IN)), 8 };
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
			ActionEvaluator.Initialize(new List<TAICondition>());
			AIGameState lState = State(At(1, EWagonHeightLayer.Inside), At(3, EWagonHeightLayer.Inside), At(0, EWagonHeightLayer.Inside));

			List<AIGameState> lNext = ActionEvaluator.CreatePredicateForMove(ME, lState, EActionType.Climb);

			Assert.Single(lNext);
			Assert.Equal(EWagonHeightLayer.Roof, lNext[0].CharacterPositions[ME].Floor);
			Assert.Equal(EWagonHeightLayer.Inside, lState.CharacterPositions[ME].Floor);
		}

		/// <summary>
		/// The shipped TAICondition templates (found through the census): one per action type, every card
		/// condition known, and every target condition in a row of the kind it scores.
		/// </summary>
		[Fact]
		public void ShippedAIConditionsBuild()
		{
			string lRoot = FindVersionables();
			JArray lCensus = JArray.Parse(File.ReadAllText(Path.Combine(lRoot, "versioning", "V1", "census.json")));
			List<TAICondition> lTemplates = lCensus
				.Where(x => (string)x["CName"] == typeof(TAICondition).FullName)
				.Select(x => JsonConvert.DeserializeObject<TAICondition>(File.ReadAllText(Path.Combine(lRoot, (string)x["Path"]))))
				.ToList();

			EActionType[] lTypes = lTemplates.Select(t => (EActionType)t.actionType).ToArray();
			Assert.Equal(lTypes.Length, lTypes.Distinct().Count());
			Assert.Subset(new HashSet<EActionType>(lTypes), new HashSet<EActionType> { EActionType.Move, EActionType.Climb, EActionType.Shoot, EActionType.Punch, EActionType.Loot, EActionType.MoveSheriff, EActionType.DrawCards });
			Assert.All(lTemplates.SelectMany(t => t.conditions), c => Assert.True(Enum.IsDefined(typeof(EAICondition), c.condition), "card condition " + c.condition));

			ActionEvaluator.Initialize(lTemplates);
		}

		[Fact]
		public void TargetConditionInARowOfAnotherKindIsRefused()
		{
			TAICondition lTemplate = new TAICondition { Id = "Bad", actionType = (int)EActionType.Shoot };
			lTemplate.actionConditions.Add(new AIActionConditionData { row = (int)Conditions.Character, condition = (int)EAIActionCondition.TargetLootIsGem, weight = 10 });

			Assert.Throws<ArgumentException>(() => ActionEvaluator.Initialize(new List<TAICondition> { lTemplate }));
		}

		private static string FindVersionables()
		{
			string lBuilt = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "SnowstormTemplates", "versionables");
			if (Directory.Exists(lBuilt))
			{
				return lBuilt;
			}
			DirectoryInfo lDir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!Directory.Exists(Path.Combine(lDir.FullName, "010_com")))
			{
				lDir = lDir.Parent;
			}
			return Path.Combine(lDir.FullName, "010_com", "StreamingAssets", "SnowstormTemplates", "versionables");
		}
	}
}
