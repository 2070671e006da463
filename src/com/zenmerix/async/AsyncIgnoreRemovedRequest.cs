/*
 * Carries one AsyncIgnore, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnoreRemovedRequest
	{
		[ProtoMember(1)]
		public AsyncIgnore removed_ignore;
	}
}
