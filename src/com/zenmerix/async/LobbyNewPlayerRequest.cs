/*
 * Carries one game's GameDetails and one Player.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyNewPlayerRequest
	{
		[ProtoMember(1)]
		public GameDetails game;
		[ProtoMember(2)]
		public Player player;
	}
}
