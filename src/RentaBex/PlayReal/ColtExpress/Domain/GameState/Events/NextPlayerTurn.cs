/*
 * Event announcing a turn handoff: the player's local id and name, an integer turn type, the
 * following players and a local-clock tick stamp, all tagged for protobuf-net.
 */
using System;
using System.Collections.Generic;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using ProtoBuf;
using ProtoBuf.Meta;

namespace RentaBex.PlayReal.ColtExpress.Domain.GameState.Events
{
    [Serializable]
    [ProtoContract]
    public class NextPlayerTurn : IEvent
    {
        [ProtoMember(1)]
        public int PlayerLocalID { get; set; }
        [ProtoMember(2)]
        public int TurnType { get; set; }
        [ProtoMember(3)]
        public String PlayerName { get; set; }
        [ProtoMember(4)]
        public long Time { get; set; }
        /// <summary>
        /// The initializer gives an empty list when the parameterless constructor runs, and
        /// protobuf-net then adds decoded items to it.
        /// </summary>
        [ProtoMember(5)]
        public List<int> NextPlayersList = new List<int>();

        public NextPlayerTurn() { }

        public NextPlayerTurn(int playerLocalID, int turnType, string playerName, List<int> nextPlayers)
        {
            this.PlayerLocalID = playerLocalID;
            this.TurnType = turnType;
            this.PlayerName = playerName;
            this.Time = DateTime.Now.Ticks;
            this.NextPlayersList = nextPlayers;

        }
    }
}
