/*
 * Holds who sent an invitation and a list of per-player accept flags, each kept in a nested
 * Confirmation.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class InvitationDetails
	{
		[ProtoMember(1)]
		public int invited_by;
		[ProtoMember(2)]
		public List<Confirmation> confirmation = new List<Confirmation>();

		[ProtoContract]
		public class Confirmation
		{
			[ProtoMember(1)]
			public int player_id;
			[ProtoMember(2)]
			public bool accept;
		}
	}
}
