/*
 * Carries a GameConfiguration and a password string for a new game.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyCreateGameRequest
	{
		[ProtoMember(1)]
		public GameConfiguration configuration;
		[ProtoMember(2)]
		public string password;
	}
}
