/*
 * Carries a game id, a player id and an opaque byte payload.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ClientDataRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public int player_id;
		[ProtoMember(3)]
		public byte[] data;
	}
}
