/*
 * Game variants follow None, and Count (8) includes None in its total.
 */
namespace com.garrarel.coltexpress
{
	public enum EGameVariantType
	{
		None,
		UnhookLastWagon,
		VolleyGun,
		Dynamite,
		NoRoofWagon,
		Amulet,
		Flame,
		GatlingGun,
		Count,
	}
}
