namespace com.garrarel.coltexpress
{
	public class ConditionMarshalPenality : AICardCondition
	{
		public ConditionMarshalPenality(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			throw new System.NotImplementedException();
		}
	}
}
