/*
 * Scores Weight when a wagon next to the executioner's is listed in WagonOnFire and ActionPunch
 * finds at least one target.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionPunchTargetAvailableAndFlameAdjacent : AICardCondition
	{
		public ConditionPunchTargetAvailableAndFlameAdjacent(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null)
			{
				return 0;
			}
			// From wagon 2, wagons 1 and 3 are tested; the executioner's own wagon burning does
			// not count here.
			if (!state.WagonOnFire.Contains(position.WagonIndex - 1) && !state.WagonOnFire.Contains(position.WagonIndex + 1))
			{
				return 0;
			}
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
