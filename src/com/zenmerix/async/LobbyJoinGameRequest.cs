/*
 * Carries a game id and a password string as fields 1 and 2.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyJoinGameRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public string password;
	}
}
