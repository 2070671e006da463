using System;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Asks the player to log in before online play; OnAuthentificationCompleted is raised once
	/// the account is connected.
	/// </summary>
	public class LoginPopup : GenericPopupScreen
	{
		public event Action OnAuthentificationCompleted;

		protected void RaiseOnAuthentificationCompleted()
		{
			if (OnAuthentificationCompleted != null)
			{
				OnAuthentificationCompleted();
			}
		}
	}
}
