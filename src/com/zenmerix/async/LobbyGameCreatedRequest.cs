/*
 * Carries the GameDetails of one game under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyGameCreatedRequest
	{
		[ProtoMember(1)]
		public GameDetails game;
	}
}
