/*
 * ProtoBuf message with a game id, the list of next player ids and an offender id, as fields 1 to
 * 3.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ActionRequiredRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public List<int> next_player_ids = new List<int>();
		[ProtoMember(3)]
		public int offender_id;
	}
}
