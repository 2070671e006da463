/*
 * Reports a finished game with its ordered player ids, its scores, an opaque payload and whether
 * it was rated.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameOverRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public List<int> ordered_player_ids = new List<int>();
		[ProtoMember(3)]
		public List<int> scores = new List<int>();
		[ProtoMember(4)]
		public byte[] data;
		[ProtoMember(5)]
		public bool rated;
	}
}
