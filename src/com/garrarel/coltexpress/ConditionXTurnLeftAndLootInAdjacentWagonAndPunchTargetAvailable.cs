/*
 * Checks that the executioner has a position and at least one punch target before the inherited
 * turn-count and adjacent-loot test runs; either failing gives 0.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionXTurnLeftAndLootInAdjacentWagonAndPunchTargetAvailable : ConditionXTurnLeftAndLootIsAdjacent
	{
		public ConditionXTurnLeftAndLootInAdjacentWagonAndPunchTargetAvailable(int weight, ELootType loot, int turnLeftInRound, bool useEqualOrLess) : base(weight, loot, turnLeftInRound, useEqualOrLess)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (state.CharacterPositions[executioner] == null)
			{
				return 0;
			}
			if (ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count == 0)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
