/*
 * ProtoBuf message holding a single player_id as field 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncBuddy
	{
		[ProtoMember(1)]
		public int player_id;
	}
}
