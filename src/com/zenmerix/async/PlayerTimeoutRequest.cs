/*
 * Carries a game id, an offender id, a list of next player ids and a status of Playing, TimedOut
 * or Left, where Playing is 0.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class PlayerTimeoutRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public int offender_id;
		[ProtoMember(3)]
		public List<int> next_player_ids = new List<int>();
		[ProtoMember(4)]
		public PlayerStatus status;

		public enum PlayerStatus
		{
			Playing,
			TimedOut,
			Left
		}
	}
}
