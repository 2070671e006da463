/*
 * Lists five game states, whose order sets their values, so WaitingForPlayers is 0.
 */
namespace com.zenmerix.@async
{
	public enum GameStatus
	{
		WaitingForPlayers,
		WaitingForAFriend,
		Playing,
		Over,
		Aborted
	}
}
