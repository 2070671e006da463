/*
 * Serializable event recording one player's chosen character and skin, the local-clock tick when
 * it was built, and the ordered following players.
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
    public class CharacterSelection : IEvent
    {
        /// <summary>
        /// Tags 1 to 5 identify members on the wire; renumbering breaks reading of earlier data.
        /// </summary>
        [ProtoMember(1)]
        public int PlayerLocalID { get; set; }
        [ProtoMember(2)]
        public long Time { get; set; }
        [ProtoMember(3)]
        public int Character { get; set; }
        [ProtoMember(4)]
        public int Skin { get; set; }
        [ProtoMember(5)]
        public List<int> NextPlayersList = new List<int>();

        public CharacterSelection() { }

        public CharacterSelection(int playerLocalID, int character, int skin, List<int> nextPlayers)
        {
            this.PlayerLocalID = playerLocalID;
            this.Character = character;
            this.Skin = skin;
            this.Time = DateTime.Now.Ticks;
            // Stores the caller's list itself, so later edits to it show here, and a null argument
            // leaves the field null.
            this.NextPlayersList = nextPlayers;

        }
    }
}
