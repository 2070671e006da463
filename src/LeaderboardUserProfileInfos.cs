/*
 * Plain data holder pairing a player's leaderboard entry with last-week score, next-medal score
 * and medal values.
 */
using RentaBex.Common.Plugin.Network;

public class LeaderboardUserProfileInfos
{
    public OnlineLeaderboardData.PlayerLeaderboard UserData;
    public int LastWeekScore;
    public int NextMedalScore;
    public ELeaderboardMedal Medal;
    public ELeaderboardMedal LastMedal;
}
