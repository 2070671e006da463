/*
 * Scores when the executioner's desperado has the configured attribute and already carries at
 * least one loot of the configured type.
 */
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionHasAttributeAndLoot : AICardCondition
	{
		private ECharacterAttribute m_attribute;

		private ELootType m_loot;

		public ConditionHasAttributeAndLoot(int weight, ECharacterAttribute attribute, ELootType loot) : base(weight)
		{
			m_attribute = attribute;
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!MonoSingleton<Game>.Instance.Logic.Desperados[executioner].AttributeSystem.HasAttribute(m_attribute))
			{
				return 0;
			}
			// TryGetValue lets a character with no loot entry score zero instead of failing on a
			// missing key.
			List<ELootType> loots;
			return state.LootsByCharacters.TryGetValue(executioner, out loots) && loots.Contains(m_loot) ? Weight : 0;
		}
	}
}
