/*
 * Requires the executioner's controller in Logic.Desperados to have a given attribute before
 * running the inherited punch-target loot check; without it the result is 0 and targets are not
 * examined.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionPunchAndHasAbilityAndOpponentHasLootType : ConditionPunchOpponentHasLootType
	{
		private ECharacterAttribute m_ability;

		public ConditionPunchAndHasAbilityAndOpponentHasLootType(int weight, ELootType loot, ECharacterAttribute ability) : base(weight, loot)
		{
			m_ability = ability;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!MonoSingleton<Game>.Instance.Logic.Desperados[executioner].AttributeSystem.HasAttribute(m_ability))
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
