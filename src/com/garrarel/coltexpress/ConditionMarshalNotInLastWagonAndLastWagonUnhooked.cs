/*
 * Scores in rounds that end by unhooking the last wagon when the marshal is anywhere but the last
 * wagon. Another end event, or no marshal position, scores zero.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionMarshalNotInLastWagonAndLastWagonUnhooked : AICardCondition
	{
		public ConditionMarshalNotInLastWagonAndLastWagonUnhooked(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			GameLogic logic = MonoSingleton<Game>.Instance.Logic;
			if (logic.CurrentRound.RoundCard.EndOfRoundType != ERoundEvent.UnhookLastWagon || state.MarshallPos == null)
			{
				return 0;
			}
			return state.MarshallPos.WagonIndex != logic.Train.LastWagonIndex ? Weight : 0;
		}
	}
}
