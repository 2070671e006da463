namespace com.garrarel.coltexpress
{
	public class ConditionHasLootTypeAndOpponentInMoveRangeAndPunchInHand : ConditionMoveOpponentInRangeAndPunchInHand
	{
		private ELootType m_loot;

		public ConditionHasLootTypeAndOpponentInMoveRangeAndPunchInHand(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		/// <summary>
		/// The loot is the executioner's own; the move and punch checks follow.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!state.LootsByCharacters.ContainsKey(executioner) || !state.LootsByCharacters[executioner].Contains(m_loot))
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
