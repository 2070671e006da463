/*
 * Event carrying an integer synchronization state and a string key for one player, stamped with
 * the local-clock tick at construction.
 */
using System;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using ProtoBuf;
using ProtoBuf.Meta;

namespace RentaBex.PlayReal.ColtExpress.Domain.GameState.Events
{
    [Serializable]
    [ProtoContract]
    public class SynchronizationState : IEvent
    {
        [ProtoMember(1)]
        public int PlayerLocalID { get; set; }
        [ProtoMember(2)]
        public long Time { get; set; }
        [ProtoMember(3)]
        public int State { get; set; }
        /// <summary>
        /// protobuf-net writes nothing for a null string, so a null key reads back as null.
        /// </summary>
        [ProtoMember(4)]
        public String Key { get; set; }

        public SynchronizationState() { }

        public SynchronizationState(int playerLocalID, int state, string key) 
        { 
            this.PlayerLocalID = playerLocalID;
            this.State = state;
            this.Key = key;
            this.Time = DateTime.Now.Ticks;
        }
    }
}
