/*
 * Carries one connection error code, where Unknown comes first and is value 0.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncConnectionErrorRequest
	{
		[ProtoMember(1)]
		public ConnectionError code;

		public enum ConnectionError
		{
			Unknown,
			InvalidCredentials,
			InvalidSession,
			AccountBanned,
			VersionRejected
		}
	}
}
