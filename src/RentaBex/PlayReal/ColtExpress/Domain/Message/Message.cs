/*
 * Pairs a game state with a MessageType tag, both written as protobuf members.
 */
using RentaBex.PlayReal.Plugin.Domain.GameState;
using RentaBex.PlayReal.Plugin.Domain.Message;
using ProtoBuf;
using ProtoBuf.Meta;

namespace RentaBex.PlayReal.ColtExpress.Domain.Message
{
	/// <summary>
	/// Members have implicit values from 0 (SelectCharacter) to 14 (NextPlayerTurn), and protobuf
	/// writes those numbers, so inserting or reordering members changes the meaning of stored
	/// messages.
	/// </summary>
	public enum MessageType
{
	SelectCharacter,
    GameInitialized,
	RoundStarted,
	StepStarted,
	StepEnded,
	RoundEnded,
    SchemingPhaseStarted,
    PlayedCard,
    SchemingPhaseEnded,
    ActionPhaseStarted,
    PlayedAction,
    ActionPhaseEnded,
	SynchronizationState,
	GameEnded,
    NextPlayerTurn
}

[ProtoContract]
	public class Message : IMessage
    {
        [ProtoMember(1)] 
        public GameStateBase GameState;
        [ProtoMember(2)]
        public MessageType MessageType;

        public Message() {}
        public Message(GameStateBase gameState, MessageType messageType)
        {
            this.GameState = gameState;
            this.MessageType = messageType;
        }
    }
}
