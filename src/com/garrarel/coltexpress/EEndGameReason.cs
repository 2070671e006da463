/*
 * Ten reasons a game ends: quits, retries, next chapter, and two error cases.
 */
namespace com.garrarel.coltexpress
{
	public enum EEndGameReason
	{
		GameQuit = 0,
		QuitPauseScreen,
		QuitResultScreen,
		QuitObjectiveFailed,
		RetryPauseScreen,
		RetryResultScreen,
		RetryObjectiveFailed,
		NextChapterResultScreen,
		NetworkError,
		DuplicateSession
	}
}
