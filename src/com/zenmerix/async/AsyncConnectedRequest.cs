/*
 * Carries the Session and Player objects as tagged fields 1 and 2.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncConnectedRequest
	{
		[ProtoMember(1)]
		public Session session;
		[ProtoMember(2)]
		public Player player;
	}
}
