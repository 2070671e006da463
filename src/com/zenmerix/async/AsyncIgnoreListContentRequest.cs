/*
 * Wraps one AsyncIgnoreList, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnoreListContentRequest
	{
		[ProtoMember(1)]
		public AsyncIgnoreList ignores;
	}
}
