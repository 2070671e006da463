/*
 * ProtoBuf message carrying the added buddy as a SmallPlayer.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncBuddyAddedRequest
	{
		[ProtoMember(1)]
		public SmallPlayer added_buddy;
	}
}
