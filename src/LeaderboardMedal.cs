/*
 * Shows the medal image for a leaderboard rank, choosing the copper, silver or gold sprite from
 * the application configuration and hiding the image for any other medal value.
 */
using BelmeZa;
using UnityEngine;

public class LeaderboardMedal : MonoBehaviour {

	public ImageIgloo m_Medal;

	public void Init(ELeaderboardMedal aMedal)
	{
		// Re-enabled first so a reused instance hidden earlier shows again.
		m_Medal.enabled = true;
		switch (aMedal)
		{
			case ELeaderboardMedal.Copper:
				m_Medal.ChangeSprite(MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_CopperMedalSprite);
				break;
			case ELeaderboardMedal.Silver:
				m_Medal.ChangeSprite(MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_SilverMedalSprite);
				break;
			case ELeaderboardMedal.Gold:
				m_Medal.ChangeSprite(MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_GoldMedalSprite);
				break;
			default:
				m_Medal.enabled = false;
				break;
		}
	}
}
