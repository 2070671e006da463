/*
 * Has no fields of its own, only a nested Type enum of four device kinds.
 */
using ProtoBuf;

namespace com.zenmerix.game.push
{
	[ProtoContract]
	public class Devices
	{
		public enum Type
		{
			mobileGeneric,
			ios,
			android,
			steam
		}
	}
}
