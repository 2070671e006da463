using System;
using System.Collections.Generic;

namespace RentaBex.Common.Plugin.Network
{
	/// <summary>
	/// One leaderboard as the score service returns it, ordered by rank.
	/// </summary>
	[Serializable]
	public class OnlineLeaderboardData
	{
		[Serializable]
		public class PlayerLeaderboard
		{
			public int m_wwwID = -1;
			public string m_Name = string.Empty;
			public int m_Score;
			public int m_Rank = -1;
		}

		public List<PlayerLeaderboard> m_Players = new List<PlayerLeaderboard>();

		public int m_Count
		{
			get { return m_Players.Count; }
		}

		/// <summary>
		/// A player missing from the board comes back as an entry with id and rank -1.
		/// </summary>
		public PlayerLeaderboard GetPlayer(int aWwwID)
		{
			return m_Players.Find(p => p.m_wwwID == aWwwID) ?? new PlayerLeaderboard();
		}

		public PlayerLeaderboard GetPlayerByRank(int aRank)
		{
			return m_Players.Find(p => p.m_Rank == aRank) ?? new PlayerLeaderboard();
		}

		public OnlineLeaderboardData GetLeaderboard_WithoutZeroScore()
		{
			OnlineLeaderboardData board = new OnlineLeaderboardData();
			board.m_Players = m_Players.FindAll(p => p.m_Score > 0);
			return board;
		}
	}
}
