/*
 * Declares a protobuf-net contract with no fields, so it encodes as empty.
 */
using ProtoBuf;

namespace com.zenmerix.game.push
{
	[ProtoContract]
	public class SteamPushContext
	{
	}
}
