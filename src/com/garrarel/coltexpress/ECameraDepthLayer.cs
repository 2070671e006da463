/*
 * Three camera depth layers numbered 0 to 2: Close, Mid, Far.
 */
namespace com.garrarel.coltexpress
{
	public enum ECameraDepthLayer
	{
		Close = 0,
		Mid,
		Far
	}
}
