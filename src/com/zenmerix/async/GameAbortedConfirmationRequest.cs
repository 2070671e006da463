/*
 * Carries a game id and a player id as fields 1 and 2.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameAbortedConfirmationRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public int player_id;
	}
}
