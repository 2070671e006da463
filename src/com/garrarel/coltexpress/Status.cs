/*
 * Presence states, where Online is 0 and therefore the default.
 */
namespace com.garrarel.coltexpress
{
	public enum Status
	{
		Online,
		Busy,
		Offline
	}
}
