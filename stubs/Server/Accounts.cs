using System.Collections.Generic;
using com.garrarel.coltexpress;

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

			/// <summary>
			/// The game data the client saves online, each key with its "type;saveType;value" string.
			/// </summary>
			public readonly Dictionary<string, string> GameData = new Dictionary<string, string>();

			/// <summary>
			/// Games won, best looters, gunslingers and games played as last sent; null before any.
			/// </summary>
			public int[] Scores;

			public readonly HashSet<string> Achievements = new HashSet<string>();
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

		/// <summary>
		/// Creates the account (ids from 1), or names the check it fails: a field left empty (API001),
		/// a mail that is no mail address (API003), a login already taken (API006).
		/// </summary>
		public ERegisterErrorCode Create(string aLogin, string aPassword, string aMail, out Account aAccount)
		{
			aAccount = null;
			if (string.IsNullOrEmpty(aLogin) || string.IsNullOrEmpty(aPassword) || string.IsNullOrEmpty(aMail))
			{
				return ERegisterErrorCode.API001;
			}
			if (!StringUtil.IsValidMail(aMail))
			{
				return ERegisterErrorCode.API003;
			}
			lock (m_ByLogin)
			{
				if (m_ByLogin.ContainsKey(aLogin))
				{
					return ERegisterErrorCode.API006;
				}
				aAccount = new Account { Id = m_ByLogin.Count + 1, Login = aLogin, Password = aPassword, Mail = aMail };
				m_ByLogin.Add(aLogin, aAccount);
			}
			return ERegisterErrorCode.None;
		}

		public List<Account> All()
		{
			lock (m_ByLogin)
			{
				return new List<Account>(m_ByLogin.Values);
			}
		}
	}
}
