using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncAuthRequest
	{
		[ProtoContract]
		public class UserAgent
		{
		}
	}
}
