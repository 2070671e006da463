/*
 * Scores in a round that ends by unhooking the last wagon when the marshal stands in the wagon
 * just before the last one.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionLastTurnAndMarshalAdjacentToLastWagonAndLastWagonUnhook : AICardCondition
	{
		public ConditionLastTurnAndMarshalAdjacentToLastWagonAndLastWagonUnhook(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			GameLogic logic = MonoSingleton<Game>.Instance.Logic;
			if (logic.CurrentRound.RoundCard.EndOfRoundType != ERoundEvent.UnhookLastWagon || state.MarshallPos == null)
			{
				return 0;
			}
			// Only a difference of exactly 1 between StepCount and CurrentStepIndex passes.
			// Example with LastWagonIndex 3: the marshal must then be in wagon 2.
			if (logic.CurrentRound.StepCount - logic.CurrentStepIndex != 1)
			{
				return 0;
			}
			return state.MarshallPos.WagonIndex == logic.Train.LastWagonIndex - 1 ? Weight : 0;
		}
	}
}
