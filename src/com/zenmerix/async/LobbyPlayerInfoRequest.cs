/*
 * Carries one Player, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyPlayerInfoRequest
	{
		[ProtoMember(1)]
		public Player player;
	}
}
