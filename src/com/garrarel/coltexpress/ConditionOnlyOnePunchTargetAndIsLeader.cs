/*
 * Scores Weight when the executioner is among the characters GetLeadingCharacters returns and
 * ActionPunch offers exactly one target; zero or several targets give 0.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionOnlyOnePunchTargetAndIsLeader : AICardCondition
	{
		public ConditionOnlyOnePunchTargetAndIsLeader(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!state.GetLeadingCharacters().Contains(executioner))
			{
				return 0;
			}
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count == 1 ? Weight : 0;
		}
	}
}
