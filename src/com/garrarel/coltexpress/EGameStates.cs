/*
 * Game lifecycle states numbered 0–7, where None is the default value.
 */
namespace com.garrarel.coltexpress
{
	public enum EGameStates
	{
		None,
		Starting, // Server
		Started, // Server
		Playing,
		Played,
		Waiting,
		Finished,
		Aborted
	}
}
