/*
 * Holds one chat line: a player id, a from name, its text and a long timestamp.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ChatHistoryEntry
	{
		[ProtoMember(1)]
		public int player_id;
		[ProtoMember(2)]
		public string @from;
		[ProtoMember(3)]
		public string text;
		[ProtoMember(4)]
		public long timestamp;
	}
}
