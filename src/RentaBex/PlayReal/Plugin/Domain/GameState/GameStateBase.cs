/*
 * State of a game kept as protobuf fields 1 to 3 and marked Serializable for binary formatting:
 * its events, its seats and the ids of the next players.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using RentaBex.PlayReal.Plugin.Domain.Players;

namespace RentaBex.PlayReal.Plugin.Domain.GameState
{
	[Serializable]
	[ProtoContract]
	public class GameStateBase
	{
		[ProtoMember(1)]
		public List<IEvent> Events = new List<IEvent>();
		[ProtoMember(2)]
		public List<IPlayerSeat> PlayerSeats = new List<IPlayerSeat>();
		[ProtoMember(3)]
		public List<int> NextPlayers = new List<int>();
	}
}
