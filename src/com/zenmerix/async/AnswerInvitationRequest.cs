/*
 * ProtoBuf message carrying a game id and an accept flag.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AnswerInvitationRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public bool accept;
	}
}
