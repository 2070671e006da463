/*
 * Carries one invitee's accept or decline answer for a given game.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class InvitationAnsweredRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public Player invitee;
		[ProtoMember(3)]
		public bool accept;
	}
}
