namespace com.garrarel.coltexpress
{
	public class ConditionMarshalNextToLootAndOpponentOverLoot : AICardCondition
	{
		private ELootType m_loot;

		public ConditionMarshalNextToLootAndOpponentOverLoot(int weight, ELootType loot) : base(weight)
		{
			m_loot = loot;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			throw new System.NotImplementedException();
		}
	}
}
