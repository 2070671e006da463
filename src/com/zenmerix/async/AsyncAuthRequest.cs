/*
 * ProtoBuf message carrying a login, a password and a Session as fields 1 to 3, with a nested
 * UserAgent contract that declares no members.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AsyncAuthRequest
	{
		[ProtoMember(1)]
		public string login;
		[ProtoMember(2)]
		public string password;
		[ProtoMember(3)]
		public Session session;

		[ProtoContract]
		public class UserAgent
		{
		}
	}
}
