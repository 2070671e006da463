/*
 * Event recording the integer card ids played by one character, with the following players and a
 * construction-time tick stamp, marked [Serializable] and tagged for protobuf-net.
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
    public class PlayedCard : IEvent
    {
        [ProtoMember(1)]
        public int PlayerLocalID { get; set; }
        [ProtoMember(2)]
        public long Time { get; set; }
        [ProtoMember(3)]
        public int CharacterID { get; set; }
		[ProtoMember(4)]
		public List<int> PlayedCardList = new List<int>();
        [ProtoMember(5)]
        public List<int> NextPlayersList = new List<int>();

        public PlayedCard() { }

        public PlayedCard(int playerLocalID, int characterID, List<int> playedCardList, List<int> nextPlayers)
        { 
            this.PlayerLocalID = playerLocalID;
            this.CharacterID = characterID;
            // Card ids are copied into the list made by the field initializer, so later edits to
            // the caller's list don't reach this event; null throws.
            this.PlayedCardList.AddRange(playedCardList);
            this.Time = DateTime.Now.Ticks;
            this.NextPlayersList = nextPlayers;
        }
    }
}
