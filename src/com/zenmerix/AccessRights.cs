/*
 * ProtoBuf contract class whose only member is the nested Right enumeration.
 */
using ProtoBuf;

namespace com.zenmerix
{
	[ProtoContract]
	public class AccessRights
	{
		public enum Right
		{
			Play,
			Chat,
			CreateGame,
			Moderate
		}
	}
}
