/*
 * ProtoBuf contract carrying one string, image, as field 1.
 */
using ProtoBuf;

namespace com.zenmerix
{
	[ProtoContract]
	public class Avatar
	{
		[ProtoMember(1)]
		public string image = string.Empty;
	}
}
