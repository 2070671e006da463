/*
 * Carries a list of status reports and an optional, nullable game id.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameStatusReportRequest
	{
		[ProtoMember(1)]
		public List<StatusReport> reports = new List<StatusReport>();
		[ProtoMember(2)]
		public long? game_id;
	}
}
