/*
 * Completion tiers start with Gold at 0, and Count (4) includes None.
 */
namespace com.garrarel.coltexpress
{
	public enum EAchievementCompletion
	{
		Gold = 0,
		Silver,
		Bronze,
		None,
		Count
	}
}
