/*
 * Three unlockable wagon kinds numbered 0 to 2: Security, Arboretum, Library.
 */
namespace com.garrarel.coltexpress
{
	public enum EUnlockableWagonType
	{
		Security = 0,
		Arboretum,
		Library
	}
}
