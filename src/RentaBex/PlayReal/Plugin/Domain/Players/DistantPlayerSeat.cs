/*
 * A seat for another client's player; fields 1 and 2 carry id and name, and the empty constructor
 * serves deserialization.
 */
using System;
using ProtoBuf;

namespace RentaBex.PlayReal.Plugin.Domain.Players
{
	[Serializable]
	[ProtoContract]
	public class DistantPlayerSeat : IPlayerSeat
	{
		[ProtoMember(1)]
		public int LocalId { get; set; }
		[ProtoMember(2)]
		public string Name { get; set; }

		public DistantPlayerSeat()
		{
		}

		public DistantPlayerSeat(int aLocalId, string aName)
		{
			LocalId = aLocalId;
			Name = aName;
		}
	}
}
