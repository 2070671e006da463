/*
 * Carries a text string and an optional, nullable game id.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class MulticastChatRequest
	{
		[ProtoMember(1)]
		public long? game_id;
		[ProtoMember(2)]
		public string text;
	}
}
