/*
 * Carries a game id, a player id, a list of next player ids and an opaque byte payload.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class CommitActionRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public int player_id;
		[ProtoMember(3)]
		public List<int> next_player_ids = new List<int>();
		[ProtoMember(4)]
		public byte[] data;
	}
}
