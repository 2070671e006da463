/*
 * Scores Weight exactly when ActionPunch finds no target for the executioner.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionPunchNoTarget : AICardCondition
	{
		public ConditionPunchNoTarget(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count == 0 ? Weight : 0;
		}
	}
}
