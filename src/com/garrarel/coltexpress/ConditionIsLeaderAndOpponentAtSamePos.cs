/*
 * Scores when the executioner is among the leading characters and another character shares its
 * wagon and floor.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionIsLeaderAndOpponentAtSamePos : AICardCondition
	{
		public ConditionIsLeaderAndOpponentAtSamePos(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			// An executioner off the train scores zero even when leading, because there is no spot
			// to compare.
			if (position == null || !state.GetLeadingCharacters().Contains(executioner))
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key != executioner && other.Value != null && other.Value.WagonIndex == position.WagonIndex && other.Value.Floor == position.Floor)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
