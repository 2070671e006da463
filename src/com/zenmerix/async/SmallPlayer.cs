/*
 * Implements IPlayer with six tagged properties: two int ids, a name, karma, a float rank_score
 * and nb_games.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class SmallPlayer : IPlayer
	{
		[ProtoMember(1)]
		public int id { get; set; }
		[ProtoMember(2)]
		public int w_w_w_id { get; set; }
		[ProtoMember(3)]
		public string name { get; set; }
		[ProtoMember(4)]
		public int karma { get; set; }
		[ProtoMember(5)]
		public float rank_score { get; set; }
		[ProtoMember(6)]
		public int nb_games { get; set; }
	}
}
