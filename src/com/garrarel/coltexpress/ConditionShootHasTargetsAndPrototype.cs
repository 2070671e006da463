namespace com.garrarel.coltexpress
{
	public class ConditionShootHasTargetsAndPrototype : AICardCondition
	{
		public ConditionShootHasTargetsAndPrototype(int weight) : base(weight)
		{
		}

		/// <summary>
		/// The prototype is the volley gun, carried by the executioner.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!state.LootsByCharacters.ContainsKey(executioner) || !state.LootsByCharacters[executioner].Contains(ELootType.VolleyGun))
			{
				return 0;
			}
			return ActionShoot.GetPossibleTargets(state.CharacterPositions, executioner).Count > 0 ? Weight : 0;
		}
	}
}
