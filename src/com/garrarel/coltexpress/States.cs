using PlayRealDataObjects;
using ProtoBuf;
using System;
using DorreZo;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Serializable States enumeration (because of packet serialization)
	/// </summary>
	public enum States
	{
		/// <summary>
		/// Values are sent in packets, so members must not be reordered or inserted mid-list.
		/// </summary>
		None = 0,

		NotInGame,
		InGame,

		StartPlaying,

		WaitingPlayerCard,
		PlayedCard,

		WaitingPlayerAction,
		PlayedAction,

		WaitingSetupAction,
		WaitingExecuteAction,

		WaitingOtherPlayers,

		GameOutcome,

		GameAborted,
		GameOver,

		GamePaused,
	}
}
