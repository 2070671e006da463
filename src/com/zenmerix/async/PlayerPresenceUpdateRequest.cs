/*
 * Carries one game id and a list of player ids held in in_game, which starts empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class PlayerPresenceUpdateRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public List<int> in_game = new List<int>();
	}
}
