namespace com.garrarel.coltexpress
{
	public class ConditionWasShotByTarget : AICardCondition
	{
		public ConditionWasShotByTarget(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			throw new System.NotImplementedException();
		}
	}
}
