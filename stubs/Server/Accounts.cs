using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// The players' accounts, shared by the game server and the web services.
	/// </summary>
	public class Accounts
	{
		public class Account
		{
			public int Id;
			public string Login;
			public string Password;
			public string Mail;
		}

		private readonly Dictionary<string, Account> m_ByLogin = new Dictionary<string, Account>();

		/// <summary>
		/// The account of that login and password, or null.
		/// </summary>
		public Account Authenticate(string aLogin, string aPassword)
		{
			lock (m_ByLogin)
			{
				Account lAccount;
				return aLogin != null && m_ByLogin.TryGetValue(aLogin, out lAccount) && lAccount.Password == aPassword ? lAccount : null;
			}
		}
	}
}
