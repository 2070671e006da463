/*
 * Carries the details of one game and the int id held in invited_by.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameCreatedRequest
	{
		[ProtoMember(1)]
		public GameDetails details;
		[ProtoMember(2)]
		public int invited_by;
	}
}
