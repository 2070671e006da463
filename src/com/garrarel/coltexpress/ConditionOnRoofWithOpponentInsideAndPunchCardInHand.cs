using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionOnRoofWithOpponentInsideAndPunchCardInHand : AICardCondition
	{
		protected EWagonHeightLayer m_executantFloor = EWagonHeightLayer.Roof;

		public ConditionOnRoofWithOpponentInsideAndPunchCardInHand(int weight) : base(weight)
		{
		}

		/// <summary>
		/// Scores when a Punch card is in hand, the executioner is on m_executantFloor and an
		/// opponent is on the other floor of the same wagon.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || position.Floor != m_executantFloor)
			{
				return 0;
			}
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Punch))
			{
				return 0;
			}
			foreach (KeyValuePair<ECharacter, CharacterPosition> other in state.CharacterPositions)
			{
				if (other.Key != executioner && other.Value != null && other.Value.WagonIndex == position.WagonIndex && other.Value.Floor != position.Floor)
				{
					return Weight;
				}
			}
			return 0;
		}
	}
}
