/*
 * Has no fields of its own, only a Type enum and an empty nested GameDetail contract.
 */
using ProtoBuf;

namespace com.zenmerix.@async
{
	[ProtoContract]
	public class TableRequest
	{
		public enum Type
		{
			Create,
			Join,
			Leave,
			Update
		}

		[ProtoContract]
		public class GameDetail
		{
		}
	}
}
