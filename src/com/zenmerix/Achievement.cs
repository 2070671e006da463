/*
 * Groups the enums naming an achievement's kind, repeatability and progress status.
 */
using ProtoBuf;

namespace com.zenmerix
{
	[ProtoContract]
	public class Achievement
	{
		public enum Type
		{
			Counter,
			Flag
		}

		public enum Unicity
		{
			Once,
			Repeatable
		}

		public enum Status
		{
			Locked,
			InProgress,
			Unlocked
		}
	}
}
