/*
 * ProtoBuf message listing buddies as SmallPlayer entries in field 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncBuddyList
	{
		[ProtoMember(1)]
		public List<SmallPlayer> player = new List<SmallPlayer>();
	}
}
