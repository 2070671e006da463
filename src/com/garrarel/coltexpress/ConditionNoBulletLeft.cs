/*
 * Scores Weight once the executioner's player has no bullets left, any count at or below zero
 * matching; the game state passed in is not read.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionNoBulletLeft : AICardCondition
	{
		public ConditionNoBulletLeft(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			return MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Data.BulletsLeft <= 0 ? Weight : 0;
		}
	}
}
