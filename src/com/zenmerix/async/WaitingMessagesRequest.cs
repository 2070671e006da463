/*
 * Has no fields of its own, only an empty nested GameMessages contract.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class WaitingMessagesRequest
	{
		[ProtoContract]
		public class GameMessages
		{
		}
	}
}
