/*
 * Has no fields of its own, only a nested Status enum of three values.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameObservedRequest
	{
		public enum Status
		{
			Started,
			Stopped,
			Refused
		}
	}
}
