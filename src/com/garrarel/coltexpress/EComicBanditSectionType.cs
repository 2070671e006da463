/*
 * Section content kinds are Comic at 0, then five languages numbered 1–5.
 */
namespace com.garrarel.coltexpress
{
	public enum EComicBanditSectionType
	{
		Comic = 0,
		English, 
		French,
		German,
		Italian,
		Spanish,
	}
}
