/*
 * Scores for Brawler players when ActionShoot finds at least one target from the simulated
 * positions. Another style, or no targets, gives zero.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionHasShootTargetsAndIsBrawler : AICardCondition
	{
		public ConditionHasShootTargetsAndIsBrawler(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).GameStyle != EAIGameStyle.Brawler)
			{
				return 0;
			}
			return ActionShoot.GetPossibleTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
