/*
 * Scores Weight when the executioner is on a roof in the same wagon as the marshall; a missing
 * position for either, or being inside, gives 0.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionOnRoofAndMarshallInWagon : AICardCondition
	{
		public ConditionOnRoofAndMarshallInWagon(int weight) : base(weight)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || !position.IsOnTop || state.MarshallPos == null)
			{
				return 0;
			}
			return state.MarshallPos.WagonIndex == position.WagonIndex ? Weight : 0;
		}
	}
}
