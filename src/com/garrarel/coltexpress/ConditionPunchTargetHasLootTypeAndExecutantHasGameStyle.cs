/*
 * Adds a game-style filter to the inherited punch-target loot check: a player whose GameStyle
 * differs from the configured one scores 0 without the targets being examined.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionPunchTargetHasLootTypeAndExecutantHasGameStyle : ConditionPunchOpponentHasLootType
	{
		private EAIGameStyle m_style;

		public ConditionPunchTargetHasLootTypeAndExecutantHasGameStyle(int weight, ELootType loot, EAIGameStyle style) : base(weight, loot)
		{
			m_style = style;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != m_style)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
