/*
 * Carries a game id, a sending Player and a text string.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ClientChatRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public Player sender;
		[ProtoMember(3)]
		public string text;
	}
}
