/*
 * Two AI game styles, numbered from zero: Brawler, then Looter.
 */
namespace com.garrarel.coltexpress
{
	public enum EAIGameStyle
	{
		Brawler = 0,
		Looter
	}
}
