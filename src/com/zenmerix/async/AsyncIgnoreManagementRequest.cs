/*
 * Carries one player id and whether to add or remove that ignore entry.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnoreManagementRequest
	{
		[ProtoMember(1)]
		public Operation operation;
		[ProtoMember(2)]
		public int player_id;
		public enum Operation
		{
			Add,
			Remove
		}
	}
}
