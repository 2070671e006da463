/*
 * Puts a game-style filter in front of the inherited unhook-last-wagon punch check: only a player
 * whose GameStyle equals the configured EAIGameStyle reaches the base Evaluate, every other player
 * scores 0.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionPunchHasGameStyleAndTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast : ConditionPunchTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast
	{
		private EAIGameStyle m_style;

		public ConditionPunchHasGameStyleAndTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast(int weight, EAIGameStyle style) : base(weight)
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
