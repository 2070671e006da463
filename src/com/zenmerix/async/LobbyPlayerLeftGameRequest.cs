/*
 * Carries one game's GameDetails and the Player held in leaving_player.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyPlayerLeftGameRequest
	{
		[ProtoMember(1)]
		public GameDetails game;
		[ProtoMember(2)]
		public Player leaving_player;
	}
}
