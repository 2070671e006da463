/*
 * Scores Weight when any character ActionShoot reports as a possible target carries the chosen
 * loot type; the first match ends the search and an empty target list gives 0.
 */
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class ConditionOpponentInShootRangeHasLoot : AICardCondition
	{
		private ELootType m_loot;

		public ConditionOpponentInShootRangeHasLoot(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			List<BaseController> targets = ActionShoot.GetPossibleTargets(state.CharacterPositions, executioner);
			for (int i = 0; i < targets.Count; i++)
			{
				List<ELootType> loots;
				// Targets missing from LootsByCharacters are treated as carrying nothing.
				if (state.LootsByCharacters.TryGetValue(targets[i].Character, out loots) && loots.Contains(m_loot))
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
