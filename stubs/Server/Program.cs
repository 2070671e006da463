// Stand-in for the game's server and its web services (not rebuilt): a small program that listens on
// 127.0.0.1 and answers the client as a server would, keeping its state in memory. The game server
// speaks the client's own protocol (the com.zenmerix.async requests serialized with
// PlayRealSerializer) on the TCP port; the web services (accounts, ping, version file, log files)
// answer over HTTP. Ports: SERVER_PORT (default 4000) and SERVER_HTTP_PORT (default 4080).
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] aArgs)
		{
			Start(ReadPort("SERVER_PORT", 4000), ReadPort("SERVER_HTTP_PORT", 4080));
			Console.WriteLine("Server: listening; Ctrl+C stops it");
			using (ManualResetEvent lStop = new ManualResetEvent(false))
			{
				Console.CancelKeyPress += (aSender, aEvent) => { aEvent.Cancel = true; lStop.Set(); };
				lStop.WaitOne();
			}
			Stop();
			return 0;
		}

		public static GameServer Game { get; private set; }

		public static WebServices Web { get; private set; }

		/// <summary>
		/// Starts both sides on 127.0.0.1 with one shared account store (tests start it in-process).
		/// </summary>
		public static void Start(int aPort, int aHttpPort)
		{
			Accounts lAccounts = new Accounts();
			Game = new GameServer(lAccounts, aPort);
			Web = new WebServices(lAccounts, aHttpPort);
			Game.Start();
			Web.Start();
		}

		public static void Stop()
		{
			if (Web != null)
				Web.Stop();
			if (Game != null)
				Game.Stop();
		}

		private static int ReadPort(string aName, int aDefault)
		{
			int lPort;
			return int.TryParse(Environment.GetEnvironmentVariable(aName), out lPort) ? lPort : aDefault;
		}
	}
}
