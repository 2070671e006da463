/*
 * Keeps the inherited move-and-punch check but narrows which characters count as targets to the
 * state's leading characters.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionLeaderInMoveRangeAndPunchInHand : ConditionMoveOpponentInRangeAndPunchInHand
	{
		public ConditionLeaderInMoveRangeAndPunchInHand(int weight) : base(weight)
		{
		}

		protected override bool IsTarget(AIGameState state, ECharacter character)
		{
			return state.GetLeadingCharacters().Contains(character);
		}
	}
}
