/*
 * Scores Weight when any character other than the executioner stands one wagon away from the
 * marshall, on either floor; with no marshall position it scores 0.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionMarshallAdjacentToOpponent : AICardCondition
	{
		public ConditionMarshallAdjacentToOpponent(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (state.MarshallPos == null)
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				// Only wagon distance counts: with the marshall in wagon 3, wagons 2 and 4 match,
				// wagon 3 itself does not.
				if (other.Key != executioner && other.Value != null && System.Math.Abs(other.Value.WagonIndex - state.MarshallPos.WagonIndex) == 1)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
