/*
 * Shares its first three fields and their tags with GameDetails, as both implement IGameDetails,
 * and adds a status, next player ids, invitation details and per-player clocks, with every list
 * starting empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class StatusReport : IGameDetails
	{
		[ProtoMember(1)]
		public long game_id { get; set; }
		[ProtoMember(2)]
		public List<Player> players { get; set; } = new List<Player>();
		[ProtoMember(3)]
		public GameConfiguration configuration { get; set; }
		/// <summary>
		/// GameStatus values follow declaration order, so WaitingForPlayers is 0.
		/// </summary>
		[ProtoMember(4)]
		public GameStatus status;
		[ProtoMember(5)]
		public List<int> next_player_ids = new List<int>();
		[ProtoMember(6)]
		public InvitationDetails invitation;
		[ProtoMember(7)]
		public List<PlayerClock> clocks = new List<PlayerClock>();

		/// <summary>
		/// Pairs one player id with a long remaining_time.
		/// </summary>
		[ProtoContract]
		public class PlayerClock
		{
			[ProtoMember(1)]
			public int player_id;
			[ProtoMember(2)]
			public long remaining_time;
		}
	}
}
