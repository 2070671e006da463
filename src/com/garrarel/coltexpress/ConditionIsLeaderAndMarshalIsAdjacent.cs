/*
 * Runs the inherited marshal check, built with layer None, only for executioners among the state's
 * leading characters. Other executioners score zero.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionIsLeaderAndMarshalIsAdjacent : ConditionMarshallInAdjacentWagon
	{
		public ConditionIsLeaderAndMarshalIsAdjacent(int weight) : base(weight, EWagonHeightLayer.None)
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!state.GetLeadingCharacters().Contains(executioner))
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
