using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Builds the player of one selected seat: its object, its character data and its agent.
	/// </summary>
	public static class PlayerFactory
	{
		private const int MAX_BULLETS = 6;

		private const int MAX_CARDS_IN_HAND = 6;

		/// <summary>
		/// Returns null when the seat has no character to play.
		/// </summary>
		public static PlayerEntity CreatePlayer(CharacterSelectionInfo aInfo)
		{
			if (aInfo == null || aInfo.Character == ECharacter.None)
			{
				return null;
			}

			// The setup's settings give the default deck that SetupCharacter deals.
			if (MonoSingleton<Game>.Instance.Setup.GameSettings == null)
			{
				MonoSingleton<Game>.Instance.Setup.GameSettings = MonoSingleton<Game>.Instance.DefaultGameSettings;
			}

			GameObject lPlayerObject = new GameObject("Player_" + aInfo.Character);
			PlayerEntity lPlayer = lPlayerObject.AddComponent<PlayerEntity>();
			lPlayer.PlayerLocalId = aInfo.LocalPlayerId;
			lPlayer.SetupCharacter(aInfo.Character, MAX_BULLETS, MAX_CARDS_IN_HAND, null);
			lPlayer.SwapAgent(aInfo.PlayerIntelligenceLevel);
			return lPlayer;
		}
	}
}
