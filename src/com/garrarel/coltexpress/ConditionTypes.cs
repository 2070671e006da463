/*
 * Scoring rules for the AI's card choice: each class tests one situation for the character being
 * evaluated (the executioner) and returns its Weight when the situation holds, otherwise 0.
 * Positions, loot, fires and the marshal come from the AIGameState snapshot passed in. Hand
 * contents, step counts, train layout, deputies and game style are read from the live
 * MonoSingleton<Game> logic instead. Derived conditions run their own filters first and call
 * base.Evaluate only when those pass, so a chain normally scores only if every link holds;
 * ConditionLooterAndHasLoot inverts its base instead. Several classes treat a default
 * EWagonHeightLayer as "any floor".
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Scores when the executioner holds a Punch card and any leading character stands in the same
	/// wagon on the opposite floor.
	/// </summary>
	public class CondtionLeaderIsSameWagonButDifferentFloorAndPunchInHand : AICardCondition
	{
		public CondtionLeaderIsSameWagonButDifferentFloorAndPunchInHand(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			PlayerEntity playerWithCharacter = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false);
			// The hand is checked first, before the snapshot is touched, so a character without
			// Punch never reaches the position lookups.
			if (!playerWithCharacter.Hand.HasCard(EActionType.Punch))
			{
				return 0;
			}
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			int wagonIndex = characterPosition.WagonIndex;
			// This is the floor the executioner is not on: a roof position maps to Inside, an
			// inside position maps to Roof.
			EWagonHeightLayer eWagonHeightLayer = (characterPosition.IsOnTop ? EWagonHeightLayer.Inside : EWagonHeightLayer.Roof);
			List<ECharacter> leadingCharacters = state.GetLeadingCharacters();
			for (int i = 0; i < leadingCharacters.Count; i++)
			{
				CharacterPosition leaderPosition = state.CharacterPositions[leadingCharacters[i]];
				// The executioner can never match here, because its own floor is never the
				// opposite floor.
				if (leaderPosition != null && leaderPosition.WagonIndex == wagonIndex && leaderPosition.Floor == eWagonHeightLayer)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Scores when the executioner is among the leading characters and any other character shares
	/// its wagon on the opposite floor.
	/// </summary>
	public class CondtionIsLeaderAndOpponentOtherFloor : AICardCondition
	{
		public CondtionIsLeaderAndOpponentOtherFloor(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			int wagonIndex = characterPosition.WagonIndex;
			EWagonHeightLayer eWagonHeightLayer = (characterPosition.IsOnTop ? EWagonHeightLayer.Inside : EWagonHeightLayer.Roof);
			List<ECharacter> leadingCharacters = state.GetLeadingCharacters();
			if (!leadingCharacters.Contains(executioner))
			{
				return 0;
			}
			// Null positions are skipped, and so is the executioner, so only other placed
			// characters count.
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Value == null)
				{
					continue;
				}
				if (other.Key == executioner)
				{
					continue;
				}
				if (other.Value.WagonIndex == wagonIndex && other.Value.Floor == eWagonHeightLayer)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Vetoes the inherited check whenever anyone occupies the other floor of the executioner's
	/// wagon; otherwise the result is the base class's.
	/// </summary>
	public class ConditionIsLeaderAndOpponentAtSamePosAndAndOtherFloorEmpty : ConditionIsLeaderAndOpponentAtSamePos
	{
		public ConditionIsLeaderAndOpponentAtSamePosAndAndOtherFloorEmpty(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Value == null)
				{
					continue;
				}
				// Any character counts here, with none skipped. The executioner cannot trigger
				// this test because its own floor always equals characterPosition.Floor.
				if (other.Value.Floor != characterPosition.Floor && other.Value.WagonIndex == characterPosition.WagonIndex)
				{
					return 0;
				}
			}
			return base.Evaluate(state, executioner);
		}
	}

	public class ConditionNoBulletInHand : AICardCondition
	{
		public ConditionNoBulletInHand(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			Hand hand = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand;
			// Counts only Bullet cards; any other cards in the hand do not matter.
			return (hand.NumberOfCardsOfType(EActionType.Bullet) != 0) ? 0 : Weight;
		}
	}

	public class ConditionNotEnoughCardForRound : AICardCondition
	{
		public ConditionNotEnoughCardForRound(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			Hand hand = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand;
			// Bullet cards are taken out of the count. Example: a hand of 5 with 3 bullets gives 2
			// playable cards.
			int playableCardCount = hand.CardCount - hand.NumberOfCardsOfType(EActionType.Bullet);
			int stepsLeft = MonoSingleton<Game>.Instance.Logic.CurrentRound.RoundCard.RoundData.steps.Count - MonoSingleton<Game>.Instance.Logic.CurrentStepIndex;
			// Scores when more steps remain than playable cards. Example: 4 steps at index 1 gives
			// 3 left; 3 > 2 playable, so Weight is returned.
			return (stepsLeft <= playableCardCount) ? 0 : Weight;
		}
	}

	public class ConditionIsLastStep : AICardCondition
	{
		public ConditionIsLastStep(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			int stepsLeft = MonoSingleton<Game>.Instance.Logic.CurrentRound.RoundCard.RoundData.steps.Count - MonoSingleton<Game>.Instance.Logic.CurrentStepIndex;
			// Scores only when exactly one step remains, such as index 3 of 4 steps.
			return (stepsLeft != 1) ? 0 : Weight;
		}
	}

	/// <summary>
	/// Scores when the chosen wagon holds loot of m_LootType. The floor must also match unless
	/// m_floor is the default value, which accepts either floor.
	/// </summary>
	public class ConditionWagonHasLoot : AICardCondition
	{
		protected ELootType m_LootType;

		protected int m_wagonIndex;

		protected EWagonHeightLayer m_floor;

		public ConditionWagonHasLoot(int weight, ELootType lootType, int wagonIndex, EWagonHeightLayer floor = default(EWagonHeightLayer)) : base(weight)
		{
			m_LootType = lootType;
			m_wagonIndex = wagonIndex;
			m_floor = floor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// A negative or past-the-end index is replaced by the executioner's current wagon. The
			// replacement is used for this evaluation only.
			int wagonIndex = m_wagonIndex;
			// The upper bound uses the train's LastWagonIndex, so any index from 0 through it is
			// used as given.
			if (wagonIndex < 0 || wagonIndex > MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
			{
				wagonIndex = state.CharacterPositions[executioner].WagonIndex;
			}
			List<AIGameState.LootAndLayer> list = state.LootsPositionOnTrain[wagonIndex];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Loot == m_LootType)
				{
					// A zero m_floor skips the floor filter entirely. Otherwise non-matching
					// floors are passed over and the search continues with the next entry.
					if (m_floor != 0)
					{
						if (m_floor != list[i].Floor)
						{
							continue;
						}
					}
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Passes -1 as the wagon index, so the base always falls back to the executioner's current
	/// wagon.
	/// </summary>
	public class ConditionCurrentWagonHasLoot : ConditionWagonHasLoot
	{
		public ConditionCurrentWagonHasLoot(int weight, ELootType lootType, EWagonHeightLayer floor = default(EWagonHeightLayer)) : base(weight, lootType, -1, floor)
		{
		}
	}

	/// <summary>
	/// Scores when any other character is in the chosen wagon, on m_floor or on either floor if
	/// m_floor is the default value.
	/// </summary>
	public class ConditionWagonHasOpponent : AICardCondition
	{
		protected int m_wagonIndex;

		protected EWagonHeightLayer m_floor;

		public ConditionWagonHasOpponent(int weight, int wagonIndex, EWagonHeightLayer floor = default(EWagonHeightLayer)) : base(weight)
		{
			m_wagonIndex = wagonIndex;
			m_floor = floor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			int wagonIndex = m_wagonIndex;
			// Only a negative index triggers the fallback to the executioner's wagon. Unlike
			// ConditionWagonHasLoot, an index past the end is used as given.
			if (wagonIndex < 0)
			{
				wagonIndex = state.CharacterPositions[executioner].WagonIndex;
			}
			// The executioner is excluded, so its own position cannot satisfy the check on its
			// wagon.
			foreach (KeyValuePair<ECharacter, CharacterPosition> characterPosition in state.CharacterPositions)
			{
				if (characterPosition.Value == null)
				{
					continue;
				}
				if (characterPosition.Key == executioner)
				{
					continue;
				}
				if (characterPosition.Value.WagonIndex == wagonIndex)
				{
					if (m_floor == default(EWagonHeightLayer) || m_floor == characterPosition.Value.Floor)
					{
						return Weight;
					}
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Uses -1 so the check always applies to the executioner's own wagon.
	/// </summary>
	public class ConditionCurrentWagonHasOpponent : ConditionWagonHasOpponent
	{
		public ConditionCurrentWagonHasOpponent(int weight, EWagonHeightLayer floor = default(EWagonHeightLayer)) : base(weight, -1, floor)
		{
		}
	}

	/// <summary>
	/// Scores on the number of steps left in the current round: an exact match to m_turnLeft, or
	/// fewer when m_useEqualOrLess is set.
	/// </summary>
	public class ConditionXTurnLeftInRound : AICardCondition
	{
		private int m_turnLeft;

		private bool m_useEqualOrLess;

		public ConditionXTurnLeftInRound(int weight, int turnLeftInRound, bool useEqualOrLess) : base(weight)
		{
			m_turnLeft = turnLeftInRound;
			m_useEqualOrLess = useEqualOrLess;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// Example: StepCount 5 at index 3 gives 2 turns left. With m_turnLeft 3 and the flag
			// set, 2 < 3 scores; without the flag it returns 0.
			int turnsLeft = MonoSingleton<Game>.Instance.Logic.CurrentRound.StepCount - MonoSingleton<Game>.Instance.Logic.CurrentStepIndex;
			if (turnsLeft == m_turnLeft)
			{
				return Weight;
			}
			if (m_useEqualOrLess && turnsLeft < m_turnLeft)
			{
				return Weight;
			}
			return 0;
		}
	}

	/// <summary>
	/// Adds a requirement that loot of m_loot lies in a wagon directly next to the executioner's,
	/// on either floor, before the turn check runs.
	/// </summary>
	public class ConditionXTurnLeftAndLootIsAdjacent : ConditionXTurnLeftInRound
	{
		private ELootType m_loot;

		public ConditionXTurnLeftAndLootIsAdjacent(int weight, ELootType loot, int turnLeftInRound, bool useEqualOrLess) : base(weight, turnLeftInRound, useEqualOrLess)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			// The next wagon is tried first and the previous one only if nothing was found.
			// ContainsKey keeps indexes beyond either end of the train from being read.
			int nextWagonIndex = characterPosition.WagonIndex + 1;
			bool lootFound = false;
			if (state.LootsPositionOnTrain.ContainsKey(nextWagonIndex))
			{
				List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[nextWagonIndex];
				if (ContainLootType(loots, m_loot))
				{
					lootFound = true;
				}
			}
			if (!lootFound)
			{
				int previousWagonIndex = characterPosition.WagonIndex - 1;
				if (!state.LootsPositionOnTrain.ContainsKey(previousWagonIndex))
				{
					return 0;
				}
				List<AIGameState.LootAndLayer> previousWagonLoots = state.LootsPositionOnTrain[previousWagonIndex];
				if (!ContainLootType(previousWagonLoots, m_loot))
				{
					return 0;
				}
			}
			return base.Evaluate(state, executioner);
		}

		/// <summary>
		/// Matches on loot type alone and ignores the floor the loot lies on.
		/// </summary>
		private bool ContainLootType(List<AIGameState.LootAndLayer> loots, ELootType loot)
		{
			for (int i = 0; i < loots.Count; i++)
			{
				if (loots[i].Loot == loot)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Requires the executioner to stand on m_floor before the adjacent-loot and turn checks are
	/// applied.
	/// </summary>
	public class ConditionXTurnLeftWithLootAdjacentAndOnFloor : ConditionXTurnLeftAndLootIsAdjacent
	{
		private EWagonHeightLayer m_floor;

		public ConditionXTurnLeftWithLootAdjacentAndOnFloor(int weight, ELootType loot, EWagonHeightLayer executantFloor, int turnLeftInRound, bool useEqualOrLess) : base(weight, loot, turnLeftInRound, useEqualOrLess)
		{
			m_floor = executantFloor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			if (state.CharacterPositions[executioner].Floor != m_floor)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Requires some character exactly one wagon away before the same-wagon loot and turn checks
	/// are applied.
	/// </summary>
	public class ConditionXTurnLeftWithLootInSameWagonAndOpponentAdjacent : ConditionXTurnLeftAndLootInSameWagonAsExecutant
	{
		public ConditionXTurnLeftWithLootInSameWagonAndOpponentAdjacent(int weight, ELootType loot, int turnLeftInRound, bool useEqualOrLess) : base(weight, loot, turnLeftInRound, useEqualOrLess)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			bool neighbourFound = false;
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Value == null)
				{
					continue;
				}
				// A distance of exactly 1 excludes the executioner, whose distance is 0, and
				// anyone farther away.
				if (Mathf.Abs(other.Value.WagonIndex - characterPosition.WagonIndex) == 1)
				{
					neighbourFound = true;
					break;
				}
			}
			if (!neighbourFound)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Requires loot of m_loot on either floor of the executioner's wagon, then applies the
	/// turn-count check.
	/// </summary>
	public class ConditionXTurnLeftAndLootInSameWagonAsExecutant : ConditionXTurnLeftInRound
	{
		private ELootType m_loot;

		public ConditionXTurnLeftAndLootInSameWagonAsExecutant(int weight, ELootType loot, int turnLeftInRound, bool useEqualOrLess) : base(weight, turnLeftInRound, useEqualOrLess)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (!state.LootsPositionOnTrain.ContainsKey(characterPosition.WagonIndex))
			{
				return 0;
			}
			List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[characterPosition.WagonIndex];
			if (!ContainLootType(loots, m_loot))
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}

		private bool ContainLootType(List<AIGameState.LootAndLayer> loots, ELootType loot)
		{
			for (int i = 0; i < loots.Count; i++)
			{
				if (loots[i].Loot == loot)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Adds a filter on the executioner's floor ahead of the same-wagon loot and turn checks.
	/// </summary>
	public class ConditionXTurnLeftAndLootInSameWagonAndExecutantOnFloor : ConditionXTurnLeftAndLootInSameWagonAsExecutant
	{
		private EWagonHeightLayer m_floor;

		public ConditionXTurnLeftAndLootInSameWagonAndExecutantOnFloor(int weight, ELootType loot, EWagonHeightLayer executantFloor, int turnLeftInRound, bool useEqualOrLess) : base(weight, loot, turnLeftInRound, useEqualOrLess)
		{
			m_floor = executantFloor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (characterPosition.Floor != m_floor)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Scores when the executioner's entry in the logic's Desperados table has attribute m_ability.
	/// </summary>
	public class ConditionHasAbility : AICardCondition
	{
		private ECharacterAttribute m_ability;

		public ConditionHasAbility(int weight, ECharacterAttribute ability) : base(weight)
		{
			m_ability = ability;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!MonoSingleton<Game>.Instance.Logic.Desperados[executioner].AttributeSystem.HasAttribute(m_ability))
			{
				return 0;
			}
			return Weight;
		}
	}

	public class ConditionHasGameStyle : AICardCondition
	{
		private EAIGameStyle m_gameStyle;

		public ConditionHasGameStyle(int weight, EAIGameStyle gameStyle) : base(weight)
		{
			m_gameStyle = gameStyle;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// The style comes from the live player record, not from the snapshot.
			return (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != m_gameStyle) ? 0 : Weight;
		}
	}

	/// <summary>
	/// Scores when the player's controller has m_attribute, the executioner is at either end of the
	/// train, and the same-wagon loot and turn checks also pass.
	/// </summary>
	public class ConditionXTurnLeftAndExecutantOnLastCarAndLootInWagonAndHasAttribute : ConditionXTurnLeftAndLootInSameWagonAsExecutant
	{
		private ECharacterAttribute m_attribute;

		public ConditionXTurnLeftAndExecutantOnLastCarAndLootInWagonAndHasAttribute(int weight, ECharacterAttribute attribute, ELootType loot, int turnLeftInRound, bool useEqualOrLess) : base(weight, loot, turnLeftInRound, useEqualOrLess)
		{
			m_attribute = attribute;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// The attribute is read through the player's Controller here, whereas
			// ConditionHasAbility goes through Desperados.
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Controller.AttributeSystem.HasAttribute(m_attribute))
			{
				return 0;
			}
			if (state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			int wagonIndex = state.CharacterPositions[executioner].WagonIndex;
			// Only wagon 0 or an index at or past LastWagonIndex gets through. Example: with
			// LastWagonIndex 4, wagons 1 to 3 return 0.
			if (wagonIndex > 0 && wagonIndex < MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	public class ConditionExecutantWagonOnFlame : AICardCondition
	{
		public ConditionExecutantWagonOnFlame(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// Like its siblings, this tests the position for null before reading WagonIndex.
			if (state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			// Scores when the executioner's wagon index is listed in the snapshot's WagonOnFire.
			if (state.WagonOnFire.Contains(state.CharacterPositions[executioner].WagonIndex))
			{
				return Weight;
			}
			return 0;
		}
	}

	public class ConditionExecutantOnFloorAndWagonOnFire : ConditionExecutantWagonOnFlame
	{
		private EWagonHeightLayer m_floor;

		public ConditionExecutantOnFloorAndWagonOnFire(int weight, EWagonHeightLayer floor) : base(weight)
		{
			m_floor = floor;
		}

		/// <summary>
		/// Filters by floor before the fire test. The base class also tests for null itself.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			if (state.CharacterPositions[executioner].Floor != m_floor)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Scores when the executioner is on an end wagon, on m_floor, and a wagon next to it is on
	/// fire.
	/// </summary>
	public class ConditionInEndWagonAndAdjacentToFlamesAndOnFloor : AICardCondition
	{
		private EWagonHeightLayer m_floor;

		public ConditionInEndWagonAndAdjacentToFlamesAndOnFloor(int weight, EWagonHeightLayer floor) : base(weight)
		{
			m_floor = floor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// IsOnEndWagon is asked before the null test, so it receives the executioner even when
			// its position is null.
			if (!state.IsOnEndWagon(executioner))
			{
				return 0;
			}
			if (state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition.Floor != m_floor)
			{
				return 0;
			}
			// Both neighbours are tested. At an end wagon, one of the two indexes lies off the
			// train.
			if (state.WagonOnFire.Contains(characterPosition.WagonIndex - 1) || state.WagonOnFire.Contains(characterPosition.WagonIndex + 1))
			{
				return Weight;
			}
			return 0;
		}
	}

	public class ConditionDeputyOnRoof : AICardCondition
	{
		public ConditionDeputyOnRoof(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Reads deputies from the live logic rather than the snapshot. A null list scores 0, and
		/// any deputy on the roof scores Weight.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			List<DeputyController> deputies = MonoSingleton<Game>.Instance.Logic.Deputies;
			if (deputies == null)
			{
				return 0;
			}
			for (int i = 0; i < deputies.Count; i++)
			{
				if (deputies[i].Position.IsOnTop)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	public class ConditionExecutantOnFlatBed : AICardCondition
	{
		public ConditionExecutantOnFlatBed(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when the executioner's wagon has no roof.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			int wagonIndex = characterPosition.WagonIndex;
			// An index at or past the wagon count is rejected before Wagons is indexed.
			if (wagonIndex >= MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count)
			{
				return 0;
			}
			if (MonoSingleton<Game>.Instance.Logic.Train.Wagons[wagonIndex].HasRoof)
			{
				return 0;
			}
			return Weight;
		}
	}

	internal class ConditionNoLoot : AICardCondition
	{
		public ConditionNoLoot(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when nothing lies on the executioner's floor in its wagon. Loot on the other
		/// floor does not count.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.Train.WagonIndexIsOnTrain(characterPosition.WagonIndex))
			{
				return 0;
			}
			List<AIGameState.LootAndLayer> list = state.LootsPositionOnTrain[characterPosition.WagonIndex];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Floor == characterPosition.Floor)
				{
					return 0;
				}
			}
			return Weight;
		}
	}

	/// <summary>
	/// Inverts the no-loot test for Looter-style players: it scores when the base returns 0, that
	/// is, when loot is present on the executioner's floor.
	/// </summary>
	internal class ConditionLooterAndHasLoot : ConditionNoLoot
	{
		public ConditionLooterAndHasLoot(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != EAIGameStyle.Looter)
			{
				return 0;
			}
			// Every path in the base that returns 0 counts as a hit here, including a null
			// position or a wagon off the train.
			int baseScore = base.Evaluate(state, executioner);
			if (baseScore == 0)
			{
				return Weight;
			}
			return 0;
		}
	}

	/// <summary>
	/// Scores when loot of m_lootType lies on the executioner's floor of its wagon, optionally
	/// limited to one game mode.
	/// </summary>
	internal class ConditionHasLootOfType : AICardCondition
	{
		private ELootType m_lootType;

		private EGameMode m_gameMode;

		public ConditionHasLootOfType(int weight, ELootType lootType, EGameMode mode = EGameMode.None) : base(weight)
		{
			m_lootType = lootType;
			m_gameMode = mode;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// A zero m_gameMode skips the mode filter. Otherwise the setup's game mode must match.
			if (m_gameMode != 0 && m_gameMode != MonoSingleton<Game>.Instance.Setup.GameMode)
			{
				return 0;
			}
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.Train.WagonIndexIsOnTrain(characterPosition.WagonIndex))
			{
				return 0;
			}
			List<AIGameState.LootAndLayer> list = state.LootsPositionOnTrain[characterPosition.WagonIndex];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Floor == characterPosition.Floor && list[i].Loot == m_lootType)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Like ConditionHasLootOfType but gated on the player's game style, and it guards the wagon
	/// with ContainsKey rather than WagonIndexIsOnTrain.
	/// </summary>
	internal class ConditionHasLootOfTypeAndExecutantHasGameStyle : AICardCondition
	{
		private ELootType m_lootType;

		private EAIGameStyle m_style;

		public ConditionHasLootOfTypeAndExecutantHasGameStyle(int weight, ELootType lootType, EAIGameStyle style) : base(weight)
		{
			m_lootType = lootType;
			m_style = style;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (!state.LootsPositionOnTrain.ContainsKey(characterPosition.WagonIndex))
			{
				return 0;
			}
			List<AIGameState.LootAndLayer> list = state.LootsPositionOnTrain[characterPosition.WagonIndex];
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != m_style)
			{
				return 0;
			}
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Floor == characterPosition.Floor && list[i].Loot == m_lootType)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Scores when the executioner stands on m_floor.
	/// </summary>
	internal class ConditionIsOnFloor : AICardCondition
	{
		private EWagonHeightLayer m_floor;

		public ConditionIsOnFloor(int weight, EWagonHeightLayer floor) : base(weight)
		{
			m_floor = floor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (characterPosition.Floor == m_floor)
			{
				return Weight;
			}
			return 0;
		}
	}

	/// <summary>
	/// Scores when the executioner's own wagon holds at most one other character on its floor and
	/// some reachable position's wagon holds two or more. It never calls the inherited ability
	/// check.
	/// </summary>
	internal class ConditionMoveOtherRoofInRangeHasTwoOrMoreOpponent : ConditionHasAbility
	{
		public ConditionMoveOtherRoofInRangeHasTwoOrMoreOpponent(int weight, ECharacterAttribute ability) : base(weight, ability)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			// One counter per wagon, counting characters other than the executioner who are on the
			// executioner's floor. Wagons past the array length are dropped.
			int[] othersPerWagon = new int[MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count];
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key == executioner)
				{
					continue;
				}
				if (other.Value == null)
				{
					continue;
				}
				if (other.Value.Floor != characterPosition.Floor)
				{
					continue;
				}
				if (other.Value.WagonIndex >= othersPerWagon.Length)
				{
					continue;
				}
				othersPerWagon[other.Value.WagonIndex]++;
			}
			if (characterPosition.WagonIndex >= othersPerWagon.Length)
			{
				return 0;
			}
			// Example: counts [0,0,1,0,2] with the executioner in wagon 2 gives 1, which passes.
			// If wagon 4 is reachable, its count of 2 scores.
			if (othersPerWagon[characterPosition.WagonIndex] > 1)
			{
				return 0;
			}
			List<CharacterPosition> possiblePositions = ActionMove.GetPossiblePositions(characterPosition);
			for (int i = 0; i < possiblePositions.Count; i++)
			{
				if (possiblePositions[i].WagonIndex >= othersPerWagon.Length)
				{
					continue;
				}
				// The count used is for the executioner's floor and does not depend on the
				// reachable position's floor.
				if (othersPerWagon[possiblePositions[i].WagonIndex] >= 2)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Scores when any position returned by ActionMove.GetPossiblePositions has loot of m_loot on
	/// that position's floor.
	/// </summary>
	internal class CondtionMoveWagonInRangeHasLootType : AICardCondition
	{
		private ELootType m_loot;

		public CondtionMoveWagonInRangeHasLootType(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			List<CharacterPosition> possiblePositions = ActionMove.GetPossiblePositions(state.CharacterPositions[executioner]);
			for (int i = 0; i < possiblePositions.Count; i++)
			{
				List<AIGameState.LootAndLayer> list = state.LootsPositionOnTrain[possiblePositions[i].WagonIndex];
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j].Floor == possiblePositions[i].Floor && list[j].Loot == m_loot)
					{
						return Weight;
					}
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Adds a game-style gate before the base's reachable-loot search. The loot type used is the
	/// one passed to the base constructor.
	/// </summary>
	internal class CondtionMoveHasGameStyleAndWagonInRangeHasLootType : CondtionMoveWagonInRangeHasLootType
	{
		private ELootType m_loot;

		private EAIGameStyle m_style;

		public CondtionMoveHasGameStyleAndWagonInRangeHasLootType(int weight, ELootType loot, EAIGameStyle style) : base(weight, loot)
		{
			m_style = style;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != m_style)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Scores when a reachable wagon's best loot beats the best loot on the executioner's own floor
	/// of its current wagon, as ranked by LootData.IsMoreInterestingThan.
	/// </summary>
	public class ConditionMoveOtherWagonHasMoreValue : AICardCondition
	{
		protected EWagonHeightLayer m_floor;

		public ConditionMoveOtherWagonHasMoreValue(int weight, EWagonHeightLayer floor) : base(weight)
		{
			m_floor = floor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			// The current wagon is always judged on the executioner's own floor, whatever m_floor
			// is set to.
			ELootType bestLootOnWagon = GetBestLootOnWagon(characterPosition.WagonIndex, state, characterPosition.Floor);
			EWagonHeightLayer eWagonHeightLayer = m_floor;
			// When m_floor is the default value, candidate wagons are also judged on the
			// executioner's floor. Otherwise they are judged on m_floor.
			if (m_floor == default(EWagonHeightLayer))
			{
				eWagonHeightLayer = characterPosition.Floor;
			}
			List<CharacterPosition> possiblePositions = ActionMove.GetPossiblePositions(characterPosition);
			for (int i = 0; i < possiblePositions.Count; i++)
			{
				ELootType bestLootOnWagon2 = GetBestLootOnWagon(possiblePositions[i].WagonIndex, state, eWagonHeightLayer);
				// Example: if the current wagon's best loot is None and a reachable wagon has any
				// loot ranked above None, Weight is returned.
				if (LootData.IsMoreInterestingThan(bestLootOnWagon2, bestLootOnWagon))
				{
					return Weight;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the highest-ranked loot in the wagon, or None when the index is at or past the
		/// loot map's count or nothing matches. A zero floor accepts loot on both floors.
		/// </summary>
		private ELootType GetBestLootOnWagon(int wagonIndex, AIGameState state, EWagonHeightLayer floor)
		{
			ELootType result = ELootType.None;
			if (wagonIndex >= state.LootsPositionOnTrain.Count)
			{
				return result;
			}
			List<AIGameState.LootAndLayer> list = state.LootsPositionOnTrain[wagonIndex];
			for (int i = 0; i < list.Count; i++)
			{
				if (floor != 0)
				{
					if (floor != list[i].Floor)
					{
						continue;
					}
				}
				if (LootData.IsMoreInterestingThan(list[i].Loot, result))
				{
					result = list[i].Loot;
				}
			}
			return result;
		}
	}

	public class ConditionMoveOtherWagonHasMoreValueAndClimbCardInHand : ConditionMoveOtherWagonHasMoreValue
	{
		public ConditionMoveOtherWagonHasMoreValueAndClimbCardInHand(int weight, EWagonHeightLayer floor) : base(weight, floor)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			// A Climb card must be in hand before the loot comparison runs.
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Climb))
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Scores when the executioner is on the roof, holds a Shoot card, and any reachable wagon
	/// within the train has a gatling gun.
	/// </summary>
	public class ConditionGatlingInMoveRangeAndShootCardInHand : AICardCondition
	{
		public ConditionGatlingInMoveRangeAndShootCardInHand(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (!characterPosition.IsOnTop)
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Shoot))
			{
				return 0;
			}
			List<CharacterPosition> possiblePositions = ActionMove.GetPossiblePositions(characterPosition);
			List<Wagon> wagons = MonoSingleton<Game>.Instance.Logic.Train.Wagons;
			for (int i = 0; i < possiblePositions.Count; i++)
			{
				int wagonIndex = possiblePositions[i].WagonIndex;
				if (wagonIndex >= 0 && wagonIndex < wagons.Count && wagons[wagonIndex].HasGatlingGun)
				{
					return Weight;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Scores when the executioner is inside and the marshal is exactly one wagon beyond its
	/// movement range, in either direction.
	/// </summary>
	public class ConditionInsideMarshalOneOverRange : AICardCondition
	{
		public ConditionInsideMarshalOneOverRange(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (characterPosition.IsOnTop)
			{
				return 0;
			}
			if (state.MarshallPos == null)
			{
				return 0;
			}
			int checkRange = ActionMove.GetMovementRange(characterPosition);
			// Only that exact distance counts. Example: range 1 gives 2, so from wagon 3 the
			// marshal must be at wagon 1 or 5. A nearer marshal returns 0.
			checkRange++;
			int lowerWagonIndex = characterPosition.WagonIndex - checkRange;
			int higherWagonIndex = characterPosition.WagonIndex + checkRange;
			if (higherWagonIndex == state.MarshallPos.WagonIndex || lowerWagonIndex == state.MarshallPos.WagonIndex)
			{
				return Weight;
			}
			return 0;
		}
	}

	/// <summary>
	/// Keeps executioners at either end of the train and hands them to the adjacent-marshal check,
	/// which is built with the Inside floor.
	/// </summary>
	public class ConditionLastWagonAndMarshalAdjacent : ConditionMarshallInAdjacentWagon
	{
		public ConditionLastWagonAndMarshalAdjacent(int weight) : base(weight, EWagonHeightLayer.Inside)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			// Only index 0 or an index at or past the last wagon gets through. Example: with 5
			// wagons, indexes 1 to 3 return 0.
			if (characterPosition.WagonIndex > 0 && characterPosition.WagonIndex < MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - 1)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// The complement of ConditionLastWagonAndMarshalAdjacent: wagon 0 and the last wagon are
	/// rejected, and the rest go on to the adjacent-marshal check.
	/// </summary>
	public class ConditionInsideNotLastWagonAndMarshallAdjacent : ConditionMarshallInAdjacentWagon
	{
		public ConditionInsideNotLastWagonAndMarshallAdjacent(int weight) : base(weight, EWagonHeightLayer.Inside)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (characterPosition.WagonIndex == 0 || characterPosition.WagonIndex == MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - 1)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}

	/// <summary>
	/// Scores when the executioner is inside and a reachable position is occupied by a character
	/// carrying loot of type m_loot.
	/// </summary>
	public class ConditionInsideOpponentInMoveRangeHasLoot : AICardCondition
	{
		public ELootType m_loot;

		public ConditionInsideOpponentInMoveRangeHasLoot(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition characterPosition = state.CharacterPositions[executioner];
			if (characterPosition == null)
			{
				return 0;
			}
			if (characterPosition.IsOnTop)
			{
				return 0;
			}
			List<CharacterPosition> possiblePositions = ActionMove.GetPossiblePositions(characterPosition);
			for (int i = 0; i < possiblePositions.Count; i++)
			{
				foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
				{
					// ReferenceEquals matches only the very same position object held in
					// CharacterPositions. An equal but separate position with the same wagon and
					// floor does not match.
					if (other.Value != null && ReferenceEquals(other.Value, possiblePositions[i]) && state.LootsByCharacters[other.Key].Contains(m_loot))
					{
						return Weight;
					}
				}
			}
			return 0;
		}
	}
}
