/*
 * Carries only an optional, nullable game id under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GetChatHistoryRequest
	{
		[ProtoMember(1)]
		public long? game_id;
	}
}
