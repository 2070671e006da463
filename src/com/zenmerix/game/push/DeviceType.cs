/*
 * Lists four device kinds, where Unknown comes first and is the default value 0.
 */
namespace com.zenmerix.game.push
{
	public enum DeviceType
	{
		Unknown,
		Ios,
		Android,
		Steam
	}
}
