namespace com.garrarel.coltexpress
{
	public class ConditionMarshalPenality : AICardCondition
	{
		public ConditionMarshalPenality(int weight) : base(weight)
		{
		}

		/// <summary>
		/// The marshal shoots a bandit who shares his wagon inside, so the penalty scores when the
		/// executioner is inside the marshal's wagon.
		/// </summary>
		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || state.MarshallPos == null || position.IsOnTop)
			{
				return 0;
			}
			return position.WagonIndex == state.MarshallPos.WagonIndex && position.Floor == state.MarshallPos.Floor ? Weight : 0;
		}
	}
}
