/*
 * ProtoBuf message that wraps one AsyncBuddyList in field 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncBuddyListContentRequest
	{
		[ProtoMember(1)]
		public AsyncBuddyList buddies;
	}
}
