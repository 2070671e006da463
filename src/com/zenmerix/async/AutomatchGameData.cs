/*
 * Holds only nested enums and empty contract classes, so the outer message itself has no fields.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class AutomatchGameData
	{
		public enum OnlineFeature
		{
			Chat,
			Ranking,
			Observers
		}

		[ProtoContract]
		public class Requirement
		{
			/// <summary>
			/// Enum values follow declaration order, so Equal, Integer and Chat are each 0.
			/// </summary>
			public enum Function
			{
				Equal,
				Min,
				Max
			}

			public enum Type
			{
				Integer,
				Boolean,
				Text
			}
		}

		[ProtoContract]
		public class Property
		{
		}

		[ProtoContract]
		public class Value
		{
		}
	}
}
