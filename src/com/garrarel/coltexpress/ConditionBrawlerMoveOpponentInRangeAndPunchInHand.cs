/*
 * Puts a Brawler game-style gate in front of the inherited move-and-punch check. Other styles
 * score zero without running the base check.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionBrawlerMoveOpponentInRangeAndPunchInHand : ConditionMoveOpponentInRangeAndPunchInHand
	{
		public ConditionBrawlerMoveOpponentInRangeAndPunchInHand(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != EAIGameStyle.Brawler)
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
