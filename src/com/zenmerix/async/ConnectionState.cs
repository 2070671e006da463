namespace com.zenmerix.@async
{
	/// <summary>
	/// Ordered: callers compare states with &lt; and &gt;=, so each state comes after the ones it
	/// passes through.
	/// </summary>
	public enum ConnectionState
	{
		Disconnected,
		Connecting,
		Connected,
		LoggingIn,
		Authenticated,
		InGame
	}
}
