/*
 * Describes one played action as a serializable event: each ActionParam pairs an integer parameter
 * type with its integer values, and PlayedAction holds a character id, a list of such parameters
 * and the following players, stamped with local-clock ticks.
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
    public class ActionParam
    {
        [ProtoMember(1)]
        public int ParamType;
        [ProtoMember(2)]
        public List<int> ParamValues = new List<int>();

        public ActionParam() {}
    }
    
    [Serializable]
    [ProtoContract]
    public class PlayedAction : IEvent
    {
        [ProtoMember(1)]
        public int PlayerLocalID { get; set; }
        [ProtoMember(2)]
        public long Time { get; set; }
        [ProtoMember(3)]
        public int CharacterID { get; set; }
        [ProtoMember(4)]
        public List<ActionParam> PlayedActionList = new List<ActionParam>();
        [ProtoMember(5)]
        public List<int> NextPlayersList = new List<int>();

        public PlayedAction() {}

        public PlayedAction(int playerLocalID, int characterId, List<ActionParam> playedActionList, List<int> nextPlayers)
        { 
            this.PlayerLocalID = playerLocalID;
            this.CharacterID = characterId;
            // AddRange copies the caller's entries into this instance's own list, unlike
            // NextPlayersList below, which keeps the caller's list itself; a null argument here
            // throws ArgumentNullException.
            this.PlayedActionList.AddRange(playedActionList);
            this.Time = DateTime.Now.Ticks;
            this.NextPlayersList = nextPlayers;

        }
    }
}
