/*
 * Holds one string id, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class Session
	{
		[ProtoMember(1)]
		public string id;
	}
}
