/*
 * Checks in order that the executioner has a position and holds a Punch card, then compares every
 * other character's position against the list ActionMove.GetPossiblePositions builds from the
 * executioner's own; the first match returns Weight. IsTarget lets subclasses narrow which
 * opponents count.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionMoveOpponentInRangeAndPunchInHand : AICardCondition
	{
		public ConditionMoveOpponentInRangeAndPunchInHand(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when a Punch card is in hand and an opponent stands on one of the positions a
		/// move can reach.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null)
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Punch))
			{
				return 0;
			}
			List<CharacterPosition> possiblePositions = ActionMove.GetPossiblePositions(position);
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key == executioner || other.Value == null || !IsTarget(state, other.Key))
				{
					continue;
				}
				for (int i = 0; i < possiblePositions.Count; i++)
				{
					// A reachable position matches only when both wagon index and floor are equal.
					if (possiblePositions[i].WagonIndex == other.Value.WagonIndex && possiblePositions[i].Floor == other.Value.Floor)
					{
						return Weight;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Subclass hook; here every other character with a position is a target.
		/// </summary>
		protected virtual bool IsTarget(AIGameState state, ECharacter character)
		{
			return true;
		}
	}
}
