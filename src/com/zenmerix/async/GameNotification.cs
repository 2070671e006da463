/*
 * Has no fields of its own, only a nested Event enum of five values.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class GameNotification
	{
		public enum Event
		{
			Created,
			Started,
			Updated,
			Over,
			Aborted
		}
	}
}
