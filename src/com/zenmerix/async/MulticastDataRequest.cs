/*
 * Carries opaque data for one game together with a list of player ids that starts empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class MulticastDataRequest
	{
		[ProtoMember(1)]
		public long game_id;
		[ProtoMember(2)]
		public List<int> player_ids = new List<int>();
		[ProtoMember(3)]
		public byte[] data;
	}
}
