/*
 * Carries one SmallPlayer, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnoreAddedRequest
	{
		[ProtoMember(1)]
		public SmallPlayer added_ignore;
	}
}
