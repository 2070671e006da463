/*
 * Narrows the inherited climb-destination loot check, fixed to a Loot card in hand, to players
 * whose GameStyle equals the configured style; others score 0 before the base runs.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class CondtionHasGameStyleAndLootIsAtClimbDestinationAndLootInHand : ConditionClimbDestinationHasLootAndCardInHand
	{
		private EAIGameStyle m_style;

		public CondtionHasGameStyleAndLootIsAtClimbDestinationAndLootInHand(int weight, EAIGameStyle style, ELootType loot) : base(weight, loot, EActionType.Loot)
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
