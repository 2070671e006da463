using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionPunchTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast : AICardCondition
	{
		public ConditionPunchTargetAvailableAnd2TurnLeftAndAdjacentToLastWagonAndUnhookLast(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores in the last two turns of a round that ends by unhooking the last wagon, when the
		/// executioner is in the wagon next to it and can punch someone.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			GameLogic logic = MonoSingleton<Game>.Instance.Logic;
			if (logic.CurrentRound.RoundCard.EndOfRoundType != ERoundEvent.UnhookLastWagon)
			{
				return 0;
			}
			if (logic.CurrentRound.StepCount - logic.CurrentStepIndex > 2)
			{
				return 0;
			}
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || position.WagonIndex != logic.Train.LastWagonIndex - 1)
			{
				return 0;
			}
			return ActionPunch.GetPossiblesTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
