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

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			throw new System.NotImplementedException();
		}
	}
}
