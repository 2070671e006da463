namespace Server
{
	/// <summary>
	/// The web services the client fetches over HTTP.
	/// </summary>
	public class WebServices
	{
		public WebServices(Accounts aAccounts, int aPort)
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
