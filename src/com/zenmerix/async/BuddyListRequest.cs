/*
 * Has no fields of its own, only two nested enums, Action and Kind.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class BuddyListRequest
	{
		public enum Action
		{
			Add,
			Remove,
			List
		}

		public enum Kind
		{
			Buddy,
			Ignore
		}
	}
}
