/*
 * Scores Weight when the executioner's own wagon is listed in WagonOnFire and ActionPunch finds at
 * least one target; a fire only in a neighbouring wagon gives 0.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionPunchTargetAvailableAndInFlame : AICardCondition
	{
		public ConditionPunchTargetAvailableAndInFlame(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || !state.WagonOnFire.Contains(position.WagonIndex))
			{
				return 0;
			}
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
