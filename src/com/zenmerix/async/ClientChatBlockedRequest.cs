/*
 * Carries one Player under the name sender, as field tag 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ClientChatBlockedRequest
	{
		[ProtoMember(1)]
		public Player sender;
	}
}
