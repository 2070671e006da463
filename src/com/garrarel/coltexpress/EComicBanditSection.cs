/*
 * Comic sections per bandit are numbered 0 to 5, then Final is 6.
 */
namespace com.garrarel.coltexpress
{
	public enum EComicBanditSection
	{
		Django = 0,
		Belle = 1,
		Doc = 2,
		Cheyenne = 3,
		Tuco = 4,
		Ghost = 5,
		Final = 6
	}
}
