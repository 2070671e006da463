using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncBuddyManagementRequest
	{
		public enum Operation
		{
			Add,
			Remove
		}
	}
}
