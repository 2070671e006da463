/*
 * Ways a game is launched, where Main is explicitly 0 and so is the default.
 */
namespace com.garrarel.coltexpress
{
	public enum 
	ELaunchMethod
	{
		Main = 0,	
		Matchmaking,
		ContinueStory
	}
}
