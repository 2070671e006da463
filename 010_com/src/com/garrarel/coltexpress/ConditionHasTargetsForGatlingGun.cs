namespace com.garrarel.coltexpress
{
	public class ConditionHasTargetsForGatlingGun : AICardCondition
	{
		private bool m_hasTargets;

		public ConditionHasTargetsForGatlingGun(int weight, bool hasTargets) : base(weight)
		{
			m_hasTargets = hasTargets;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			throw new System.NotImplementedException();
		}
	}
}
