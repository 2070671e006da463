/*
 * Holds one player id, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnore
	{
		[ProtoMember(1)]
		public int player_id;
	}
}
