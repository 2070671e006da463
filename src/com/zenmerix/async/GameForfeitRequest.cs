/*
 * Carries a single long game id under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameForfeitRequest
	{
		[ProtoMember(1)]
		public long game_id;
	}
}
