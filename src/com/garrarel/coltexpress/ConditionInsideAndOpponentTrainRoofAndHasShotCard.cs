using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionInsideAndOpponentTrainRoofAndHasShotCard : AICardCondition
	{
		public ConditionInsideAndOpponentTrainRoofAndHasShotCard(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when the executioner is inside with a Shoot card in hand and any opponent is on
		/// the roof anywhere on the train.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || position.IsOnTop)
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Shoot))
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key != executioner && other.Value != null && other.Value.IsOnTop)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
