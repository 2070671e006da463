/*
 * Kinds of achievement entry, explicitly numbered 0 to 2.
 */
namespace com.garrarel.coltexpress
{
	public enum EAchievementType
	{
		Achievement = 0,
		Unlockable = 1,
		Comic = 2,
	}
}
