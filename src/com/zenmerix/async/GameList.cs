/*
 * Holds a list of GameDetails that starts empty rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameList
	{
		[ProtoMember(1)]
		public List<GameDetails> games = new List<GameDetails>();
	}
}
