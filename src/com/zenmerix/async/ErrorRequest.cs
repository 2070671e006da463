/*
 * Carries an ErrorCode value and a message string as fields 1 and 2.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class ErrorRequest
	{
		[ProtoMember(1)]
		public ErrorCode code;
		[ProtoMember(2)]
		public string msg;
	}
}
