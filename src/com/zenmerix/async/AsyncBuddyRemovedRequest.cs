/*
 * Carries one AsyncBuddy value, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncBuddyRemovedRequest
	{
		[ProtoMember(1)]
		public AsyncBuddy removed_buddy;
	}
}
