/*
 * Four wagon depth layers numbered 0 to 3: Back, Front, Loot, Hostage.
 */
namespace com.garrarel.coltexpress
{
	public enum EWagonDepthLayer
	{
		Back = 0,
		Front,
		Loot,
		Hostage
	}
}
