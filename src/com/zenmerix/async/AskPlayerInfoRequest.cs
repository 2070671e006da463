/*
 * ProtoBuf message carrying a single w_w_w_id as field 1.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AskPlayerInfoRequest
	{
		[ProtoMember(1)]
		public int w_w_w_id;
	}
}
