/*
 * Scores when any character that ActionPunch could hit from the simulated positions is one of the
 * leading characters.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionLeaderInPunchTargets : AICardCondition
	{
		public ConditionLeaderInPunchTargets(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			List<ECharacter> leaders = state.GetLeadingCharacters();
			List<BaseController> targets = ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner);
			// The loop stops at the first leader found. The weight is the same however many
			// leaders are in reach.
			for (int i = 0; i < targets.Count; i++)
			{
				if (leaders.Contains(targets[i].Character))
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
