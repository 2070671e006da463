/*
 * Scores Weight when the marshall is exactly one wagon from the executioner, optionally only while
 * the executioner stands on a chosen floor; a missing position for either gives 0.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionMarshallInAdjacentWagon : AICardCondition
	{
		protected EWagonHeightLayer m_floor;

		/// <summary>
		/// A floor of None accepts the executioner on either floor.
		/// </summary>
		public ConditionMarshallInAdjacentWagon(int weight, EWagonHeightLayer floor) : base(weight)
		{
			m_floor = floor;
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			CharacterPosition position = state.CharacterPositions[executioner];
			if (position == null || state.MarshallPos == null)
			{
				return 0;
			}
			if (m_floor != EWagonHeightLayer.None && position.Floor != m_floor)
			{
				return 0;
			}
			// Example: an executioner in wagon 3 scores with the marshall in wagon 2 or 4, not in
			// 3 or 5.
			return System.Math.Abs(state.MarshallPos.WagonIndex - position.WagonIndex) == 1 ? Weight : 0;
		}
	}
}
