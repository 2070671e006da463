/*
 * Describes a game's settings as eleven tagged protobuf fields: a name, an opaque byte payload,
 * player and score limits, a mode, an observer policy, a turn timeout and rated and private flags.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameConfiguration
	{
		[ProtoMember(1)]
		public string name;
		[ProtoMember(2)]
		public byte[] data;
		[ProtoMember(3)]
		public bool rated;
		[ProtoMember(4)]
		public int min_players;
		[ProtoMember(5)]
		public int max_players;
		[ProtoMember(6)]
		public int min_rankscore;
		[ProtoMember(7)]
		public int min_karma;
		[ProtoMember(8)]
		public GameMode mode;
		[ProtoMember(9)]
		public Observers observers;
		[ProtoMember(10)]
		public int turn_timeout;
		[ProtoMember(11)]
		public bool @private;

		/// <summary>
		/// Wire values follow declaration order, so Synchronous and None are each 0.
		/// </summary>
		public enum GameMode
		{
			Synchronous,
			Asynchronous
		}

		public enum Observers
		{
			None,
			Buddies,
			Everybody
		}
	}
}
