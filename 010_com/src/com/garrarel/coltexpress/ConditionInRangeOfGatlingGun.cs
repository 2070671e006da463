namespace com.garrarel.coltexpress
{
	public class ConditionInRangeOfGatlingGun : AICardCondition
	{
		public ConditionInRangeOfGatlingGun(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			throw new System.NotImplementedException();
		}
	}
}
