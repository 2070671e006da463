/*
 * Reuses the inherited punch condition and changes only its m_executantFloor field, set to Inside.
 */
namespace com.garrarel.coltexpress
{
	public class ConditionInsideWithOpponentOnRoofAndPunchCardInHand : ConditionOnRoofWithOpponentInsideAndPunchCardInHand
	{
		public ConditionInsideWithOpponentOnRoofAndPunchCardInHand(int weight) : base(weight)
		{
			m_executantFloor = EWagonHeightLayer.Inside;
		}
	}
}
