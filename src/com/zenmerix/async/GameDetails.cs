/*
 * Identifies a game with its players and configuration, and its players list starts empty rather
 * than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameDetails : IGameDetails
	{
		[ProtoMember(1)]
		public long game_id { get; set; }
		[ProtoMember(2)]
		public List<Player> players { get; set; } = new List<Player>();
		[ProtoMember(3)]
		public GameConfiguration configuration { get; set; }
	}
}
