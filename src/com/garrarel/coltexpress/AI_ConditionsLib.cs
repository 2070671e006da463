/*
 * Scoring conditions that an AI uses to rate a candidate action, each built with a weight that
 * goes to the AIActionCondition base and read back as Weight. Evaluate takes an AIGameState
 * snapshot, the acting character and a target, which is either a wagon position
 * (CharacterPosition) or a character (BaseController), and returns Weight, zero, a multiple of
 * Weight or a negative value. Most checks read positions and loot from the snapshot, while some
 * read live data through the Game singleton: train wagons, the current round and step, deputies
 * and player settings. Fields are only set in constructors, so an instance can be evaluated
 * repeatedly with no carried state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.garrarel.coltexpress
{
/// <summary>
/// Gives Weight when the executor's own snapshot position is in the target's wagon and on the
/// configured floor; executors with no position score zero.
/// </summary>
public class ConditionActionTargetWagonHasExecutioner : AIActionCondition<CharacterPosition>
{
	EWagonHeightLayer m_floor;

	public ConditionActionTargetWagonHasExecutioner(int weight, EWagonHeightLayer floor) : base(weight)
	{
		m_floor = floor;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		CharacterPosition pos = state.CharacterPositions[executor];
		if (pos == null)
			return 0;

		// EWagonHeightLayer.Both disables the floor test; any other value must match the
		// executor's floor exactly.
		if (pos.Floor != m_floor && m_floor != EWagonHeightLayer.Both)
			return 0;

		return pos.WagonIndex == target.WagonIndex ? Weight : 0;
    }
}


/// <summary>
/// Gives Weight when the target wagon holds loot of the configured type on the configured floor and
/// some other character stands either in that wagon or in a neighbouring one.
/// </summary>
public class ConditionActionTargetWagonHasLootTypeAndOpponentInRange : AIActionCondition<CharacterPosition>
{
	ELootType m_lootType;
	EWagonHeightLayer m_lootFloor;

	public ConditionActionTargetWagonHasLootTypeAndOpponentInRange(int weight, ELootType loottype, EWagonHeightLayer lootFloor) : base(weight)
	{
		m_lootType = loottype;
		m_lootFloor = lootFloor;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		// Loot is looked up by wagon index, so the snapshot needs an entry for every wagon a
		// target can name.
		List<AIGameState.LootAndLayer> lootsandlayer = state.LootsPositionOnTrain[target.WagonIndex];

		bool contains = false;
		for (int i = 0; i < lootsandlayer.Count; i++)
		{
			var ll = lootsandlayer[i];
			// Both accepts loot on any floor; otherwise the loot's floor must equal m_lootFloor.
			if (ll.Floor != m_lootFloor && m_lootFloor != EWagonHeightLayer.Both) continue;
			if (ll.Loot != m_lootType) continue;

			contains = true;
			break;
		}

		if (!contains)
			return 0;

		foreach (var characterPosition in state.CharacterPositions)
		{
			if (characterPosition.Key == executor) continue;
			if (characterPosition.Value == null) continue;

			// A character in the target wagon qualifies on any floor.
			if (characterPosition.Value.WagonIndex == target.WagonIndex)
				return Weight;

			// Neighbours qualify only on m_lootFloor itself: with target wagon 3, characters in
			// wagons 2 or 4 count if their Floor equals m_lootFloor, and Both is not widened here
			// because the comparison is direct.
			if (Mathf.Abs(characterPosition.Value.WagonIndex - target.WagonIndex) == 1 && characterPosition.Value.Floor == m_lootFloor)
				return Weight;
        }

		return 0;
    }
}


public class ConditionActionTargetWagonHasExecutorOnRoofAndClimbIsNext : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetWagonHasExecutorOnRoofAndClimbIsNext(int weight) : base(weight)
	{
		
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		CharacterPosition pos = state.CharacterPositions[executor];
		if (pos == null)
			return 0;

		if (pos.IsOnTop == false)
			return 0;

		if (pos.WagonIndex != target.WagonIndex)
			return 0;

		return 0;
	}
}


/// <summary>
/// Gives Weight when the target wagon exists on the live train and has no roof.
/// </summary>
public class ConditionActionTargetWagonIsFlatbet : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetWagonIsFlatbet(int weight) : base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (target == null)
			return 0;

		// Range check runs before Wagons is indexed on the next line.
		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.WagonIndexIsOnTrain(target.WagonIndex) == false)
			return 0;

		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[target.WagonIndex].HasRoof) return 0;

		return Weight;
	}
}

/// <summary>
/// Narrows the inherited opponent check: it only runs when the target wagon has a gatling gun and
/// the executor is on top of a wagon that also has one; the base result is then returned unchanged.
/// </summary>
public class ConditionActionExecutantAtGatlingAndTargetHasOpponentAndGatling : ConditionActionTargetWagonHasOpponent
{
	public ConditionActionExecutantAtGatlingAndTargetHasOpponentAndGatling(int weight)
	    : base(weight, false)
	{

	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		List<Wagon> wagons = BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons;
		// Wagons is indexed directly, so target.WagonIndex must lie within the live train.
		if (!wagons[target.WagonIndex].HasGatlingGun) return 0;

		CharacterPosition pos = state.CharacterPositions[executor];
		if (pos == null) return 0;

		if (pos.IsOnTop == false) return 0;

		if (!wagons[pos.WagonIndex].HasGatlingGun) return 0;
        return base.Evaluate(state, executor, target);
	}
}


/// <summary>
/// Gives Weight only in rounds ending with UnhookLastWagon and only for wagons with a higher index
/// than the marshal's; with the marshal in wagon 2, target 3 gives 1 and scores, while target 2
/// gives 0 and does not.
/// </summary>
public class ConditionActionTargetWagonLeftOfMarshalAndUnhookEvent : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetWagonLeftOfMarshalAndUnhookEvent(int weight)
	: base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.RoundCard.EndOfRoundType != ERoundEvent.UnhookLastWagon) return 0;
		if (target.WagonIndex - state.MarshallPos.WagonIndex <= 0) return 0;

        return Weight;
    }
}

/// <summary>
/// Gives Weight when a leading character other than the executor shares the target's wagon and
/// floor.
/// </summary>
public class ConditionActionTargetWagonHasLeader : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetWagonHasLeader(int weight)
	: base(weight)
	{

	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		List<ECharacter> leaders = state.GetLeadingCharacters();
		for (int i = 0; i < leaders.Count; i++)
		{
			if (leaders[i] == executor) continue;
			CharacterPosition pos = state.CharacterPositions[leaders[i]];
			// Leaders are scanned in list order, and the first one with no position ends the scan
			// with zero, even if a later leader would match.
			if (pos == null) return 0;

			if (pos.WagonIndex == target.WagonIndex && pos.Floor == target.Floor)
				return Weight;
        }

		return 0;
    }
}

/// <summary>
/// Scores loot of one type lying in the target wagon on any floor.
/// </summary>
public class ConditionActionTargetWagonHasLootType : AIActionCondition<CharacterPosition>
{
	private readonly ELootType m_lootType;
	private bool m_perLootItem;

	public ConditionActionTargetWagonHasLootType(int weight, ELootType lootType, bool perLootItem)
		: base(weight)
	{
		m_lootType = lootType;
		m_perLootItem = perLootItem;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[target.WagonIndex];

		int count = 0;
		for (int i = 0; i < loots.Count; i++)
		{
			if (loots[i].Loot == m_lootType)
			{
				// With m_perLootItem false the first match returns Weight; with it true every
				// match counts, so weight 5 and three matching items give 15, and no match gives
				// 0.
				if (!m_perLootItem)
					return Weight;

				count++;
			}
		}

        return Weight * count;
	}
}


/// <summary>
/// Gives Weight when the marshal or any deputy occupies the same wagon and floor as the target.
/// </summary>
public class ConditionActionInsideAndTargetWagonHasMarshal : AIActionCondition<CharacterPosition>
{
	public ConditionActionInsideAndTargetWagonHasMarshal(int weight) : base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (state.MarshallPos != null && state.MarshallPos.WagonIndex == target.WagonIndex
		                              && state.MarshallPos.Floor == target.Floor)
		{
			return Weight;
        }

		// Deputies come from live game logic, not from the snapshot.
		var deputies = BelmeZa.MonoSingleton<Game>.Instance.Logic.Deputies;
		foreach (var deputy in deputies)
		{
			if (deputy.Position.WagonIndex == target.WagonIndex && deputy.Position.Floor == target.Floor)
				return Weight;
		}

		return 0;
	}
}


/// <summary>
/// Gives Weight when the executor is inside rather than on top and the marshal is in a wagon
/// directly next to the target; the marshal's floor is not checked.
/// </summary>
public class ConditionActionInsideAndMarshalAdjacentToTargetWagon : AIActionCondition<CharacterPosition>
{
	public ConditionActionInsideAndMarshalAdjacentToTargetWagon(int weight) : base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		CharacterPosition pos = state.CharacterPositions[executor];

		if (pos == null)
			return 0;

		if (pos.IsOnTop)
			return 0;

		if (state.MarshallPos == null) return 0;

		// With target wagon 3, a marshal in wagon 2 or 4 gives a difference of 1 and scores.
		if (Mathf.Abs(state.MarshallPos.WagonIndex - target.WagonIndex) == 1)
			return Weight;

		return 0;
	}
}

/// <summary>
/// Gives Weight when the executor's player has the configured game style and the target wagon holds
/// any loot on any floor.
/// </summary>
public class ConditionActionHasGameStyleAndWagonHasLoot : AIActionCondition<CharacterPosition>
{
	private EAIGameStyle m_gameStyle;

	public ConditionActionHasGameStyleAndWagonHasLoot(int weight, EAIGameStyle gameStyle)
		: base(weight)
	{
		m_gameStyle = gameStyle;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		// Game style is read from the live player for the executor.
		if(BelmeZa.MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executor,false).GameStyle != m_gameStyle) return 0;
		
		if (state.LootsPositionOnTrain[target.WagonIndex].Count > 0)
			return Weight;

		return 0;
	}
}

/// <summary>
/// Gives Weight when the executor has the configured attribute and at least two characters stand in
/// the target wagon on the executor's own floor.
/// </summary>
public class ConditionActionHasAttributeAndWagonHasTwoOrMoreOpponent : AIActionCondition<CharacterPosition>
{
	private ECharacterAttribute m_ability;

	public ConditionActionHasAttributeAndWagonHasTwoOrMoreOpponent(int weight, ECharacterAttribute ability)
		: base(weight)
	{
		m_ability = ability;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		var character = BelmeZa.MonoSingleton<Game>.Instance.Logic.Desperados[executor];

		if (!character.AttributeSystem.HasAttribute(m_ability))
			return 0;

		CharacterPosition pos = state.CharacterPositions[executor];

		if (pos == null)
			return 0;

		int count = 0;
		var floor = pos.Floor;
		// The executor is not skipped, so it counts toward the two when it is already in that
		// wagon: executor on wagon 2 plus one other there, with target 2, gives count 2.
		foreach (var characterPosition in state.CharacterPositions)
		{
			if (characterPosition.Value == null) continue;

			if (characterPosition.Value.Floor == floor && characterPosition.Value.WagonIndex == target.WagonIndex)
			{
				++count;
			}
		}

		return count >= 2 ? Weight : 0;
	}
}

/// <summary>
/// Gives Weight when any character in the target's wagon and floor carries loot of the configured
/// type; the executor itself is included.
/// </summary>
public class ConditionActionMoveTargetHasOpponentWithLootType : AIActionCondition<CharacterPosition>
{
	private ELootType m_lootType;

	public ConditionActionMoveTargetHasOpponentWithLootType(int weight, ELootType loot)
		: base(weight)
	{
		m_lootType = loot;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		foreach (var characterPosition in state.CharacterPositions)
		{
			if (characterPosition.Value == null) continue;

			if (characterPosition.Value.WagonIndex == target.WagonIndex
				&& characterPosition.Value.Floor == target.Floor
				&& state.LootsByCharacters[characterPosition.Key].Contains(m_lootType))
			{
				return Weight;
			}
		}

		return 0;
	}
}


/// <summary>
/// Same per-item loot scoring as the plain loot-type check, but only for executors whose player has
/// the configured game style.
/// </summary>
public class ConditionActionTargetWagonHasLootTypeAndExecutantHasGameStyle : AIActionCondition<CharacterPosition>
{
	private readonly ELootType m_lootType;
	private bool m_perLootItem;
	private EAIGameStyle m_gameStyle;

	public ConditionActionTargetWagonHasLootTypeAndExecutantHasGameStyle(int weight, ELootType lootType, bool perLootItem, EAIGameStyle style)
		: base(weight)
	{
		m_lootType = lootType;
		m_perLootItem = perLootItem;
		m_gameStyle = style;
    }

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[target.WagonIndex];

		int count = 0;

		// Style is tested before the loot scan, so a mismatch returns zero whatever the wagon
		// holds.
		if(BelmeZa.MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executor,false).GameStyle != m_gameStyle) return 0;

		for (int i = 0; i < loots.Count; i++)
		{
			if (loots[i].Loot == m_lootType)
			{
				if (!m_perLootItem)
					return Weight;

				count++;
			}
		}

		return Weight * count;
	}
}


/// <summary>
/// Gives Weight near the end of a round when the executor is on the configured floor and the target
/// wagon holds the configured loot type on any floor.
/// </summary>
public class ConditionActionXOrLessTurnLeftAndTargetWagonHasDynamiteAndExecutantIsOnFloor : AIActionCondition<CharacterPosition>
{
	private int m_turnLeft;
	private ELootType m_loot;
	private EWagonHeightLayer m_floor;

	public ConditionActionXOrLessTurnLeftAndTargetWagonHasDynamiteAndExecutantIsOnFloor(int weight, ELootType loot, EWagonHeightLayer floor, int turnLeft)
		: base(weight)
	{
		m_turnLeft = turnLeft;
		m_loot = loot;
		m_floor = floor;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.WagonIndexIsOnTrain(target.WagonIndex) == false)
			return 0;

		// Remaining steps are StepCount minus CurrentStepIndex; StepCount 5 and index 3 give 2,
		// which passes with m_turnLeft 2, while index 2 gives 3 and fails.
		int turn = BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.StepCount - BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentStepIndex;

		if (turn > m_turnLeft) return 0;

		if (target == null) return 0;

		CharacterPosition playerpos = state.CharacterPositions[executor];
		if (playerpos == null) return 0;

		// Exact floor match; Both is not treated as a wildcard here.
		if (playerpos.Floor != m_floor) return 0;

		List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[target.WagonIndex];
		for (int i = 0; i < loots.Count; i++)
		{
			if (loots[i].Loot == m_loot)
			{
				return Weight;
			}
		}

		return 0;
	}
}


public class ConditionActionXOrLessTurnLeftAndTargetAdjacentWagonHasDynamiteAndExecutantIsOnFloor : AIActionCondition<CharacterPosition>
{
	private int m_turnLeft;
	private ELootType m_loot;
	private EWagonHeightLayer m_floor;

	public ConditionActionXOrLessTurnLeftAndTargetAdjacentWagonHasDynamiteAndExecutantIsOnFloor(int weight, ELootType loot, EWagonHeightLayer floor, int turnLeft)
		: base(weight)
	{
		m_turnLeft = turnLeft;
		m_loot = loot;
		m_floor = floor;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		// Remaining steps are computed as in the non-adjacent version.
		int turn = BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.StepCount - BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentStepIndex;

		if (turn > m_turnLeft) return 0;

		if (target == null) return 0;

		CharacterPosition playerpos = state.CharacterPositions[executor];
		if (playerpos == null) return 0;

		if (playerpos.Floor != m_floor) return 0;

		// Neighbours are taken from the executor's wagon, not from the target's.
		int wagon1 = playerpos.WagonIndex + 1;
		int wagon2 = playerpos.WagonIndex - 1;

		bool found = false;
		// ContainsKey guards the ends of the train, where one neighbour index has no loot entry.
		if (state.LootsPositionOnTrain.ContainsKey(wagon1) && ContainLootType(state.LootsPositionOnTrain[wagon1], m_loot))
			found = true;
		if (!found)
		{
			if (!state.LootsPositionOnTrain.ContainsKey(wagon2))
				return 0;
			if (!ContainLootType(state.LootsPositionOnTrain[wagon2], m_loot))
				return 0;
		}

		return 0;
	}

	/// <summary>
	/// Linear scan returning true on the first item of the given type; an empty list gives false.
	/// </summary>
	private bool ContainLootType(List<AIGameState.LootAndLayer> loots, ELootType loot)
	{
		for (int i = 0; i < loots.Count; i++)
		{
			if (loots[i].Loot == loot)
				return true;
		}

		return false;
	}
}

/// <summary>
/// Gives Weight for the first or last wagon when the executor's own controller has CanBeKickOff;
/// the target's occupants are not checked.
/// </summary>
public class ConditionActionTargetIsEndCarAndCanBeKnockOff : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetIsEndCarAndCanBeKnockOff(int weight) : base(weight)
	{
		
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		var chr = BelmeZa.MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executor, false);
		if (!chr.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.CanBeKickOff))
			return 0;

		if (target.WagonIndex == 0)
			return Weight;
		if (target.WagonIndex == BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
			return Weight;

		return 0;
	}
}

/// <summary>
/// Gives Weight in UnhookLastWagon rounds when the target is the last wagon and two or fewer steps
/// remain, for example StepCount 5 at step index 3.
/// </summary>
public class ConditionActionTargetIsLastWagonAndUnhookWagonAndLastTwoTurns : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetIsLastWagonAndUnhookWagonAndLastTwoTurns(int weight) : base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
        if (BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.RoundCard.EndOfRoundType != ERoundEvent.UnhookLastWagon) return 0;
        if (target.WagonIndex != BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex) return 0;
        int turn = BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.StepCount - BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentStepIndex;
		if (turn > 2)
			return 0;

		return Weight;
    }
}

/// <summary>
/// Gives Weight when the live target wagon has a gatling gun; Wagons is indexed directly, so the
/// index must be in range.
/// </summary>
public class ConditionActionTargetWagonHasGatlingGun : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetWagonHasGatlingGun(int weight)
		: base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (target == null)
			return 0;

		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.Wagons[target.WagonIndex].HasGatlingGun)
			return Weight;

		return 0;
	}
}

/// <summary>
/// Compares the direction toward the target with the direction back to where the executor's last
/// move this round started.
/// </summary>
public class ConditionActionTargetWagonIsInverseDirAsLastMove : AIActionCondition<CharacterPosition>
{
	public ConditionActionTargetWagonIsInverseDirAsLastMove(int weight)
		: base(weight)
	{
	}


	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (target == null)
			return 0;

		CharacterPosition pos = state.CharacterPositions[executor];
		if (pos == null)
			return 0;

		// Executors in the first or last wagon score zero.
		if (pos.WagonIndex == 0 || pos.WagonIndex == BelmeZa.MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
			return 0;

		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound == null) return 0;
		if (BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.ActionPhase == null) return 0;
		ActionData lastdata = BelmeZa.MonoSingleton<Game>.Instance.Logic.CurrentRound.ActionPhase.GetLastExecuteActionOfType(executor, EActionType.Move);
		if (lastdata == null)
			return 0;

		// After a move from wagon 3 to 4, srcdir is Sign(3 - 4) = -1; target 5 gives dir -1 and
		// scores zero, target 3 gives dir 1 and scores Weight.
		int srcdir = (int)Mathf.Sign(lastdata.OwnerStartingPosition.WagonIndex - pos.WagonIndex);

		// Unity's Mathf.Sign returns 1 for zero, so a target in the executor's own wagon yields
		// dir 1.
		int dir = (int)Mathf.Sign(pos.WagonIndex - target.WagonIndex);

		if (dir != srcdir)
			return Weight;

		return 0;
    }
}


/// <summary>
/// Gives Weight when the executor is a leader and no other character is in the target wagon on
/// either floor.
/// </summary>
public class ConditionActionIsLeaderAndTargetWagonHasNoOpponent : AIActionCondition<CharacterPosition>
{
	public ConditionActionIsLeaderAndTargetWagonHasNoOpponent(int weight)
		: base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
	{
		if (target == null)
			return 0;

		if (!state.GetLeadingCharacters().Contains(executor))
			return 0;

		foreach (var characterPosition in state.CharacterPositions)
		{
			if (characterPosition.Value == null) continue;
			if (characterPosition.Key == executor) continue;
			if (characterPosition.Value.WagonIndex == target.WagonIndex)
				return 0;
        }

		return Weight;
    }
}

/// <summary>
/// Scores loot of one type carried by a target character, with the same per-item rule as the wagon
/// loot checks.
/// </summary>
internal class ConditionActionCharacterTargetHasLoot : AIActionCondition<BaseController>
{
	private ELootType m_lootType;
	private bool m_perLootItem;

	public ConditionActionCharacterTargetHasLoot(int weight, ELootType lootType, bool perLootItem)
		: base(weight)
	{
		m_lootType = lootType;
		m_perLootItem = perLootItem;
	}

	public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
	{
		// Deputy targets return a large negative value rather than zero, and loot is not read for
		// them.
		if (target.Character == ECharacter.Deputy)
			return -999999;

		List<ELootType> loots = state.LootsByCharacters[target.Character];

		int count = 0;
		for (int i = 0; i < loots.Count; i++)
		{
			if (loots[i] == m_lootType)
			{
				if (!m_perLootItem)
					return Weight;

				count++;
			}
		}

		return Weight * count;
	}
}


/// <summary>
/// Gives Weight when the target character is among the leaders; the executor can be the target and
/// still score.
/// </summary>
public class ConditionActionTargetCharacterIsLeader : AIActionCondition<BaseController>
{
	public ConditionActionTargetCharacterIsLeader(int weight) : base(weight)
	{
	}

	public override int Evaluate(AIGameState state, ECharacter executor, BaseController target)
	{
		if (state.GetLeadingCharacters().Contains(target.Character))
			return Weight;

		return 0;
	}
}

}
