/*
 * Three round card kinds numbered 0 to 2: TwoToFour, FiveToSix, Stop.
 */
namespace com.garrarel.coltexpress
{
	public enum ERoundCardType
	{
		TwoToFour = 0,
		FiveToSix,
		Stop
	}
}
