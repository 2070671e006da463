using System;
using System.IO;
using System.Net.Sockets;

namespace Server
{
	/// <summary>
	/// One client's connection to the game server, and who signed in on it.
	/// </summary>
	public class Connection
	{
		private static readonly PlayRealSerializer s_Serializer = new PlayRealSerializer();

		private readonly TcpClient m_Client;

		public Accounts.Account Account;
		public string Session;

		public Connection(TcpClient aClient)
		{
			m_Client = aClient;
		}

		/// <summary>
		/// The next request the client sent, or null once it closed the connection.
		/// </summary>
		public object Read()
		{
			return s_Serializer.ReadRequest(m_Client.GetStream());
		}

		public void Send(object aRequest)
		{
			try
			{
				lock (m_Client)
				{
					s_Serializer.WriteRequest(m_Client.GetStream(), aRequest);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Close()
		{
			m_Client.Dispose();
		}
	}
}
