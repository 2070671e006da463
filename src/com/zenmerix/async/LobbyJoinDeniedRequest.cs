/*
 * Names the game a join was refused for and the cause, which is one of five JoinError values.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyJoinDeniedRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public JoinError cause;

		public enum JoinError
		{
			GameFull,
			WrongPassword,
			GameStarted,
			GameNotFound,
			Ignored
		}
	}
}
