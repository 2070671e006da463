/*
 * Scores a targeted action when the executor's player has the configured game style and another
 * character stands on the target's wagon and floor. A null target scores zero.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionActionHasGameStyleAndTargetPosHasOpponent : AIActionCondition<CharacterPosition>
	{
		private EAIGameStyle m_gameStyle;

		public ConditionActionHasGameStyleAndTargetPosHasOpponent(int weight, EAIGameStyle gameStyle)
			: base(weight)
		{
			m_gameStyle = gameStyle;
		}

		public override int Evaluate(AIGameState state, ECharacter executor, CharacterPosition target)
		{
			if (target == null || Game.Instance.Logic.GetPlayerWithCharacter(executor, false).GameStyle != m_gameStyle)
			{
				return 0;
			}
			// The executor is skipped so that it never counts as its own opponent. Characters with
			// null positions are skipped too.
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key != executor && other.Value != null && other.Value.WagonIndex == target.WagonIndex && other.Value.Floor == target.Floor)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
