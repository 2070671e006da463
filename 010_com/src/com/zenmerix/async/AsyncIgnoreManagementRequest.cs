using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncIgnoreManagementRequest
	{
		public enum Operation
		{
			Add,
			Remove
		}
	}
}
