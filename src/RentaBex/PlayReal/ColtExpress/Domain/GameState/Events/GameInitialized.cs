/*
 * Event carrying an opaque game-data byte payload and the player count, stamped with local-clock
 * ticks and tagged for protobuf-net.
 */
using System;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using ProtoBuf;
using ProtoBuf.Meta;

namespace RentaBex.PlayReal.ColtExpress.Domain.GameState.Events
{
    [Serializable]
    [ProtoContract]
    public class GameInitialized : IEvent
    {
        [ProtoMember(1)]
        public int PlayerLocalID { get; set; }
        [ProtoMember(2)]
        public long Time { get; set; }
        [ProtoMember(3)]
        public byte[] GameData { get; set; }      
        [ProtoMember(4)]
        public int CountPlayers;

        public GameInitialized() { }

        public GameInitialized(int playerLocalID, byte[] gameData, int countPlayers)
        {
            this.PlayerLocalID = playerLocalID;
            this.GameData = gameData;
            this.CountPlayers = countPlayers;
            // Ticks are 100-nanosecond units of local time, so stamps from machines in different
            // time zones are not directly comparable.
            this.Time = DateTime.Now.Ticks;
        }
    }
}
