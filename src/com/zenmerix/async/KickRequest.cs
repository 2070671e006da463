/*
 * Declares a protobuf-net contract with no fields, so it encodes as empty.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class KickRequest
	{
	}
}
