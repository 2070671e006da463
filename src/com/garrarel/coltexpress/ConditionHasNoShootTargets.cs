/*
 * Scores when ActionShoot finds no possible target for the executioner from the simulated
 * positions.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionHasNoShootTargets : AICardCondition
	{
		public ConditionHasNoShootTargets(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			return ActionShoot.GetPossibleTargets(state.CharacterPositions, executioner).Count == 0 ? Weight : 0;
		}
	}
}
