/*
 * Scores Weight when some other character in the executioner's wagon, on either floor, carries the
 * chosen loot type according to AIGameState.LootsByCharacters.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionOpponentInSameWagonHasLoot : AICardCondition
	{
		private ELootType m_loot;

		public ConditionOpponentInSameWagonHasLoot(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null)
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key == executioner || other.Value == null || other.Value.WagonIndex != position.WagonIndex)
				{
					continue;
				}
				List<ELootType> loots;
				// TryGetValue skips characters with no loot entry instead of failing; one matching
				// item is enough.
				if (state.LootsByCharacters.TryGetValue(other.Key, out loots) && loots.Contains(m_loot))
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
