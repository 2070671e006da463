/*
 * Runs a two-stage sign-in. OnBtnOkClick checks the fields and asks the account manager to
 * connect. If that succeeds, the popup subscribes to the online manager's menu events, connects to
 * the server if it is not connected yet, and authenticates with the same login and password.
 * Success saves both values, broadcasts a report, hides the popup and raises
 * OnAuthentificationCompleted. A server failure detaches those handlers and shows an error popup,
 * and OnDestroy removes any handler still attached.
 */
using System;
using BelmeZa;
using com.zenmerix.@async;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Asks the player to log in before online play; OnAuthentificationCompleted is raised once
	/// the account is connected.
	/// </summary>
	public class LoginPopup : GenericPopupScreen
	{
		/// <summary>
		/// Raised after a successful sign-in, once the popup has already been hidden.
		/// </summary>
		public event Action OnAuthentificationCompleted;

		[Header("Input")]
		public TMP_InputField m_InputLogin;

		public TMP_InputField m_InputPassword;

		/// <summary>
		/// Stored at the OK click so that the later server step signs in with the same values.
		/// </summary>
		private string m_Login;

		private string m_Password;

		protected void RaiseOnAuthentificationCompleted()
		{
			if (OnAuthentificationCompleted != null)
			{
				OnAuthentificationCompleted();
			}
		}

		/// <summary>
		/// The last login is offered again; a failed first ping shows an error popup whose OK closes
		/// this form.
		/// </summary>
		protected override void Start()
		{
			// Only the login is filled in; the password field stays empty.
			m_InputLogin.text = MonoSingleton<Savegame>.Instance.GetGameData<string>(SaveGameKey.ONLINE__LOGIN);
			// The result of the ping arrives later, in OnNetworkCheckDone.
			MonoSingleton<NetworkChecker>.Instance.Ping(OnNetworkCheckDone);
			base.Start();
		}

		protected new void OnDestroy()
		{
			if (MonoSingleton<DoWAccountManager>.IsInstantiated)
			{
				MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated -= OnRestAPIUserAuthenticated;
			}
			if (MonoSingleton<DoWOnlineManager>.IsInstantiated)
			{
				DetachServerEvents();
			}
			base.OnDestroy();
		}

		public void OnNetworkCheckDone(bool aNetworkAvailable)
		{
			if (!aNetworkAvailable)
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_CANNOT_CONNECT"), OnBtnCancelClick);
			}
		}

		public void OnClickRegister()
		{
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.RegisterPopup);
		}

		/// <summary>
		/// The account service checks the login and password first, then the game server signs in
		/// with them.
		/// </summary>
		protected override void OnBtnOkClick()
		{
			Debug.Log("LoginPopup::OnBtnOkClick");
			m_Login = m_InputLogin.text;
			m_Password = m_InputPassword.text;
			// If either field is empty the method stops here, and neither service is contacted.
			if (string.IsNullOrEmpty(m_Login) || string.IsNullOrEmpty(m_Password))
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_ERROR_EMPTY"), null);
				return;
			}
			// The handler is subscribed before Connect, so a result raised during the call itself
			// is not missed.
			MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated += OnRestAPIUserAuthenticated;
			MonoSingleton<DoWAccountManager>.Instance.Connect(m_Login, m_Password);
		}

		private void OnRestAPIUserAuthenticated(bool aSuccess)
		{
			// Unsubscribing first means each attempt handles exactly one account result.
			MonoSingleton<DoWAccountManager>.Instance.OnUserAuthenticated -= OnRestAPIUserAuthenticated;
			if (!aSuccess)
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_ERROR"), null);
				return;
			}
			MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent += OnUserAuthenticationSuccess;
			MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent += OnUserAuthenticationFailed;
			// Any state below Connected means the server connection comes first, and
			// OnConnectedToServer then authenticates; this depends on the order of the
			// ConnectionState values.
			if (MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.ConnectionState < ConnectionState.Connected)
			{
				MonoSingleton<DoWOnlineManager>.Instance.Menu.ConnectedToServerEvent += OnConnectedToServer;
				MonoSingleton<DoWOnlineManager>.Instance.Menu.Connect();
			}
			else
			{
				OnConnectedToServer();
			}
		}

		private void OnConnectedToServer()
		{
			// Unsubscribed here so that a later reconnection does not authenticate a second time.
			MonoSingleton<DoWOnlineManager>.Instance.Menu.ConnectedToServerEvent -= OnConnectedToServer;
			MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticateUser(m_Login, m_Password);
		}

		/// <summary>
		/// Signed in: the login and password are kept for AutoConnect, and the popup closes.
		/// </summary>
		private void OnUserAuthenticationSuccess(AsyncConnectedRequest aRequest)
		{
			DetachServerEvents();
			MonoSingleton<Savegame>.Instance.SetGameData(SaveGameKey.ONLINE__LOGIN, m_Login, SaveData.ESaveType.Local);
			MonoSingleton<Savegame>.Instance.SetGameData(SaveGameKey.ONLINE__PASSWORD, m_Password, SaveData.ESaveType.Local);
			MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.SERVER_AUTHENTIFICATED_SUCESS);
			// The popup is hidden before the event is raised, so listeners act with it already
			// gone.
			ScreenManager.Instance.HideScreen(this);
			RaiseOnAuthentificationCompleted();
		}

		private void OnUserAuthenticationFailed(AsyncConnectionErrorRequest aError)
		{
			DetachServerEvents();
			// The account session from the first stage is closed as well, so the next attempt
			// starts from the beginning.
			MonoSingleton<DoWAccountManager>.Instance.Disconnect();
			// Invalid credentials show the login error; every other failure shows the
			// cannot-connect message.
			DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, aError.code == AsyncConnectionErrorRequest.ConnectionError.InvalidCredentials ? "LABEL_MAIN_POPUP_LOGIN_ERROR" : "LABEL_MAIN_CANNOT_CONNECT"), null);
		}

		/// <summary>
		/// Removing a handler that was never added has no effect on a C# event, so this can run at
		/// any stage.
		/// </summary>
		private void DetachServerEvents()
		{
			MonoSingleton<DoWOnlineManager>.Instance.Menu.ConnectedToServerEvent -= OnConnectedToServer;
			MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticatedEvent -= OnUserAuthenticationSuccess;
			MonoSingleton<DoWOnlineManager>.Instance.Menu.AuthenticationFailedEvent -= OnUserAuthenticationFailed;
		}

		/// <summary>
		/// Shows a generic popup with only an OK button, the oops title, the given text and an
		/// optional OK callback.
		/// </summary>
		private void DisplayErrorPopup(string aDescError, Action aOnOk)
		{
			GenericPopupScreenInfos lInfos = new GenericPopupScreenInfos();
			lInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
			lInfos.Desc = aDescError;
			lInfos.DisplayCamcelBtn = false;
			lInfos.OKCallback = aOnOk;
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, lInfos);
		}
	}
}
