/*
 * Six languages; ELanguageExtensions maps each one to culture codes, with English as the default.
 */
namespace com.garrarel.coltexpress
{
	public enum ELanguage
	{
		English = 0,
		French,
		German,
		Italian,
		Spanish,
		Vietnamese
	}
}
