/*
 * The connected player's seat; fields 1 and 2 carry id and name, and the empty constructor serves
 * deserialization.
 */
using System;
using ProtoBuf;

namespace RentaBex.PlayReal.Plugin.Domain.Players
{
	[Serializable]
	[ProtoContract]
	public class LocalPlayerSeat : IPlayerSeat
	{
		[ProtoMember(1)]
		public int LocalId { get; set; }
		[ProtoMember(2)]
		public string Name { get; set; }

		public LocalPlayerSeat()
		{
		}

		public LocalPlayerSeat(int aLocalId, string aName)
		{
			LocalId = aLocalId;
			Name = aName;
		}
	}
}
