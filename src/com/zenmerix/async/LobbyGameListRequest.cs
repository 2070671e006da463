/*
 * Wraps one GameList, serialized under field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class LobbyGameListRequest
	{
		[ProtoMember(1)]
		public GameList list;
	}
}
