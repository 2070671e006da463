/*
 * Scores Weight when the executioner is on a roof and the loot list AIGameState keeps for that
 * wagon holds a Briefcase, whatever layer that loot is recorded on.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionOnRoofAndBriefcaseInWagon : AICardCondition
	{
		public ConditionOnRoofAndBriefcaseInWagon(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			// A wagon absent from LootsPositionOnTrain has no loot entry, so the key check must
			// precede the lookup below.
			if (position == null || !position.IsOnTop || !state.LootsPositionOnTrain.ContainsKey(position.WagonIndex))
			{
				return 0;
			}
			List<AIGameState.LootAndLayer> loots = state.LootsPositionOnTrain[position.WagonIndex];
			for (int i = 0; i < loots.Count; i++)
			{
				if (loots[i].Loot == ELootType.Briefcase)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
