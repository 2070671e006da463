using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionPlayedCardPreviousTurn : AICardCondition
	{
		private EWagonHeightLayer m_floor;

		private EActionType m_actionType;

		/// <summary>
		/// A floor of None accepts the executioner on either floor.
		/// </summary>
		public ConditionPlayedCardPreviousTurn(int weight, EWagonHeightLayer floor, EActionType actionType) : base(weight)
		{
			m_floor = floor;
			m_actionType = actionType;
		}

		/// <summary>
		/// The previous turn's card is the executioner's last card on the played pile.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || (m_floor != EWagonHeightLayer.None && position.Floor != m_floor))
			{
				return 0;
			}
			CommonDeck pile = MonoSingleton<Game>.Instance.Logic.CardPlayed;
			if (pile == null)
			{
				return 0;
			}
			ActionData lastCard = null;
			foreach (ActionData card in pile.GetCards())
			{
				if (card.Owner == executioner)
				{
					lastCard = card;
				}
			}
			return lastCard != null && lastCard.ActionType == m_actionType ? Weight : 0;
		}
	}
}
