namespace Server
{
	/// <summary>
	/// The game server: the client's TCP protocol.
	/// </summary>
	public class GameServer
	{
		public GameServer(Accounts aAccounts, int aPort)
		{
		}

		public void Start()
		{
		}

		public void Stop()
		{
		}
	}
}
