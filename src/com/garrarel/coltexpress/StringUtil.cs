using System.Text.RegularExpressions;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Checks on what a player types when creating an account; the length limits come from the
	/// account configuration and are checked by the caller.
	/// </summary>
	public static class StringUtil
	{
		private static readonly Regex s_LoginRegex = new Regex(@"^[A-Za-z0-9_.\-]+$");
		private static readonly Regex s_MailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		public static bool IsValidLogin(string aLogin)
		{
			return !string.IsNullOrEmpty(aLogin) && s_LoginRegex.IsMatch(aLogin);
		}

		public static bool IsValidMail(string aMail)
		{
			return !string.IsNullOrEmpty(aMail) && s_MailRegex.IsMatch(aMail);
		}
	}
}
