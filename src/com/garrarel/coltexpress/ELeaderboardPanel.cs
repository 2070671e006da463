namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The value indexes the leaderboard's title images.
	/// </summary>
	public enum ELeaderboardPanel
	{
		All = 0,
		Favorites
	}
}
