/*
 * Scores when the round ends by unhooking the last wagon, StepCount minus CurrentStepIndex is at
 * most 2, and the executioner stands in the last wagon. Any failed test scores zero.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class Condition2TurnLeftWithUnhookEventAndExecutantOnLastWagon : AICardCondition
	{
		public Condition2TurnLeftWithUnhookEventAndExecutantOnLastWagon(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			GameLogic logic = MonoSingleton<Game>.Instance.Logic;
			if (logic.CurrentRound.RoundCard.EndOfRoundType != ERoundEvent.UnhookLastWagon)
			{
				return 0;
			}
			// Example with StepCount 5: index 3 gives 2 and passes, but index 2 gives 3 and scores
			// zero.
			if (logic.CurrentRound.StepCount - logic.CurrentStepIndex > 2)
			{
				return 0;
			}
			CharacterPosition position = state.CharacterPositions[executioner];
			return position != null && position.WagonIndex == logic.Train.LastWagonIndex ? Weight : 0;
		}
	}
}
