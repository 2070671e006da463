/*
 * Carries a list of ChatHistoryEntry items that starts empty rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ClientChatHistoryRequest
	{
		[ProtoMember(1)]
		public List<ChatHistoryEntry> entry = new List<ChatHistoryEntry>();
	}
}
