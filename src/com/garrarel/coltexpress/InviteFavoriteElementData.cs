/*
 * Serializable holder of the friend id that an invite row reports.
 */
namespace com.garrarel.coltexpress
{
	[System.Serializable]
	public class InviteFavoriteElementData
	{
		public int m_Id;
	}
}
