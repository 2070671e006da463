/*
 * Fills the pause panel's two texts from the running game: the round counter and a comma-separated
 * list of the players' character names.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Pause menu panel describing the current game: its round and its players.
	/// </summary>
	public class PauseGameDetails : MonoBehaviour
	{
		public TextMeshProUGUI m_Round;
		public TextMeshProUGUI m_Players;

		public void Populate()
		{
			GameLogic logic = Game.Instance.Logic;
			// CurrentRoundIndex is 0-based, so index 2 of five rounds is passed as 3 and 5.
			m_Round.text = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.PauseScreen, "PAUSE_ROUND"), logic.CurrentRoundIndex + 1, logic.Rounds.Count);
			List<string> names = new List<string>();
			foreach (PlayerEntity player in logic.Players)
			{
				// Human players' names get a trailing asterisk.
				names.Add(LocalizationUtil.LocalizeCharacterName(player.Data.Character) + (player.IsHuman ? "*" : string.Empty));
			}
			m_Players.text = string.Join(", ", names.ToArray());
		}
	}
}
