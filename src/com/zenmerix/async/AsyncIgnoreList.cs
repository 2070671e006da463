/*
 * Holds a list of SmallPlayer entries that starts empty rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnoreList
	{
		[ProtoMember(1)]
		public List<SmallPlayer> player = new List<SmallPlayer>();
	}
}
