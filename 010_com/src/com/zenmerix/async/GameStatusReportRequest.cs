using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameStatusReportRequest
	{
		[ProtoMember(1)]
		public List<StatusReport> reports = new List<StatusReport>();
	}
}
