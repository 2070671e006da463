/*
 * Runs the account registration popup. Four input fields update cached strings on every keystroke,
 * and end-edit handlers validate those strings and color bad fields red. Update re-enables or
 * disables the OK button each frame from the cached text. On OK the validation flags are checked
 * in order. If all pass, a network ping loop is attached and DoWAccountManager.CreateAccount is
 * called. Its done or failed events detach the loop and show a success popup or a localized error
 * popup. A single ping on Start shows a no-connection message whose OK cancels this popup.
 */
using RentaBex.Common.Plugin.Domain.Data;
using BelmeZa;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	public class RegisterPopup : GenericPopupScreen
	{
		[Header("Input")]
		public TMP_InputField m_InputName;

		public TMP_InputField m_InputMail;

		public TMP_InputField m_InputPassword;

		public TMP_InputField m_InputConfirmPassword;

		/// <summary>
		/// The latest text of each field is written by the value-changed listeners on every
		/// keystroke and again by the end-edit handlers.
		/// </summary>
		private string m_UserName;

		private string m_Mail;

		private string m_Password;

		private string m_ConfirmPassword;

		/// <summary>
		/// These validation results are set only in the end-edit handlers, and OnBtnOkClick reads
		/// them.
		/// </summary>
		private bool m_MailOk;

		private bool m_UserNameOk;

		private bool m_PasswordOk;

		private bool m_ConfirmPasswordOk;

		private bool m_PasswordsSame;

		/// <summary>
		/// This is set once an info popup is ready. While it is non-null, no further error or
		/// success popup is opened.
		/// </summary>
		private GenericPopupScreen m_InfoPopup;

		protected override void Awake()
		{
			// These listeners keep the cached strings current for Update's per-frame button check.
			m_InputConfirmPassword.onValueChanged.AddListener(OnConfirmPasswordValueChanged);
			m_InputMail.onValueChanged.AddListener(OnMailValueChanged);
			m_InputName.onValueChanged.AddListener(OnNameValueChanged);
			m_InputPassword.onValueChanged.AddListener(OnPasswordValueChanged);
			MonoSingleton<DoWAccountManager>.Instance.OnAccountCreationDone += OnAccountCreationDone;
			MonoSingleton<DoWAccountManager>.Instance.OnAccountCreationFailed += OnAccountCreationFailed;
			// The y component of each configured range is used as the field's maximum length.
			// m_Login.x is the minimum name length checked in Update.
			m_InputName.characterLimit = (int)MonoSingleton<ApplicationManager>.Instance.Configuration.AccountConfig.m_Login.y;
			m_InputPassword.characterLimit = (int)MonoSingleton<ApplicationManager>.Instance.Configuration.AccountConfig.m_Password.y;
			m_InputConfirmPassword.characterLimit = (int)MonoSingleton<ApplicationManager>.Instance.Configuration.AccountConfig.m_Password.y;
			// The button starts disabled until Update finds all fields filled.
			SetActiveBtn(false);
			base.Awake();
		}

		protected override void Start()
		{
			// This is a one-off check at opening, separate from the ping loop attached on submit.
			MonoSingleton<NetworkChecker>.Instance.Ping(OnNetworkCheckDone);
			base.Start();
		}

		public void LateUpdate()
		{
			KeyboardUpdate();
		}

		public void Update()
		{
			// The button is enabled only when all four strings are non-empty, the name and mail
			// pass the StringUtil checks, the name is at least m_Login.x long, and both passwords
			// have the same length. With m_Login.x at 3, the name "ab" keeps it disabled. Whether
			// the passwords' contents match is checked only on click.
			if (string.IsNullOrEmpty(m_UserName) || string.IsNullOrEmpty(m_Password) || string.IsNullOrEmpty(m_Mail) || string.IsNullOrEmpty(m_ConfirmPassword))
			{
				SetActiveBtn(false);
			}
			else if (StringUtil.IsValidLogin(m_UserName) && StringUtil.IsValidMail(m_Mail))
			{
				bool aActive = m_UserName.Length >= MonoSingleton<ApplicationManager>.Instance.Configuration.AccountConfig.m_Login.x && m_Password.Length == m_ConfirmPassword.Length;
				SetActiveBtn(aActive);
			}
			else
			{
				SetActiveBtn(false);
			}
		}

		private void OnDestroy()
		{
			// Listeners are detached only from singletons that still exist.
			if (MonoSingleton<NetworkChecker>.IsInstantiated)
			{
				MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
			}
			if (MonoSingleton<DoWAccountManager>.IsInstantiated)
			{
				MonoSingleton<DoWAccountManager>.Instance.OnAccountCreationDone -= OnAccountCreationDone;
				MonoSingleton<DoWAccountManager>.Instance.OnAccountCreationFailed -= OnAccountCreationFailed;
			}
		}

		public override void InitInfos(object aInfos)
		{
			// The cast expects GenericPopupScreenInfos, and only PreviousScreen is taken from it.
			GenericPopupScreenInfos genericPopupScreenInfos = (GenericPopupScreenInfos)aInfos;
			m_PreviousScreen = genericPopupScreenInfos.PreviousScreen;
		}

		public void OnNetworkCheckDone(bool aNetworkAvailable)
		{
			if (!aNetworkAvailable)
			{
				MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, delegate(UIScreen screen)
				{
					GenericPopupScreen genericPopupScreen = screen as GenericPopupScreen;
					genericPopupScreen.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
					genericPopupScreen.Text = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_CANNOT_CONNECT");
					genericPopupScreen.SetCancelButtonActive(false);
					// OK on the no-network message runs this popup's cancel path, which removes
					// the input listeners.
					genericPopupScreen.OnOkClick += OnBtnCancelClick;
				});
			}
		}

		/// <summary>
		/// This listener is attached only while an account request is pending. On a failed ping it
		/// detaches itself and reports the disconnection to Game.
		/// </summary>
		public void OnNetworkCheckLoop(bool aNetworkAvailable)
		{
			Debug.Log("LoginPopup::OnNetworkCheckLoop");
			if (!aNetworkAvailable)
			{
				MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
				MonoSingleton<Game>.Instance.OnDisconnectedFromServerEvent();
			}
		}

		protected override void OnBtnOkClick()
		{
			Debug.Log("LoginPopup::OnBtnOkClick");
			// The checks run in a fixed order, public token, name, mail, password, confirmation,
			// and only the first failure is shown.
			if (!MonoSingleton<DoWAccountManager>.Instance.PublicTokenValid())
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_CANNOT_CONNECT"));
			}
			else if (!m_UserNameOk)
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_USERNAME"));
			}
			else if (!m_MailOk)
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_EMAIL2"));
			}
			else if (!m_PasswordOk)
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_PASSWORD"));
			}
			else if (!m_PasswordsSame)
			{
				DisplayErrorPopup(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_CONFIRM"));
			}
			else
			{
				// The ping loop is attached before the request so that a connection lost during
				// creation is caught. Both the done and the failed handler detach it.
				MonoSingleton<NetworkChecker>.Instance.AttachPingLoopListener(OnNetworkCheckLoop);
				MonoSingleton<DoWAccountManager>.Instance.CreateAccount(m_UserName, m_Password, m_Mail);
			}
		}

		public void OnTermsAndServicesClick()
		{
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.LegalScreen, new List<int>
			{
				29,
				1
			});
			// The legal screen replaces this popup, which is hidden rather than cancelled.
			MonoSingleton<Game>.Instance.HideScreen(EScreen.RegisterPopup);
		}

		protected override void OnBtnCancelClick()
		{
			// The input listeners are removed before the base cancel runs.
			m_InputConfirmPassword.onValueChanged.RemoveListener(OnConfirmPasswordValueChanged);
			m_InputMail.onValueChanged.RemoveListener(OnMailValueChanged);
			m_InputName.onValueChanged.RemoveListener(OnNameValueChanged);
			m_InputPassword.onValueChanged.RemoveListener(OnPasswordValueChanged);
			base.OnBtnCancelClick();
		}

		private void OnAccountCreationDone()
		{
			MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
			DisplaySucessPopup();
		}

		private void OnAccountCreationFailed(DataError error)
		{
			Debug.Log(error);
			string aDescError = string.Empty;
			// A status of 500 is reported as a connection failure before any error code is
			// examined.
			if (error.status == 500)
			{
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_CANNOT_CONNECT");
			}
			else if (error.error_code.Contains(ERegisterErrorCode.API001.ToString()))
			{
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_EMAIL2");
			}
			else if (error.error_code.Contains(ERegisterErrorCode.API003.ToString()))
			{
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_PARTNER_MISSING");
			}
			else if (error.error_code.Contains(ERegisterErrorCode.API006.ToString()))
			{
				// API006 is split further by its description text: "Password" means a weak
				// password, "invalid" a bad username, and anything else a third username message.
				if (error.error_description.Contains("Password"))
				{
					aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_PASS_WEAK");
				}
				else if (error.error_description.Contains("invalid"))
				{
					aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_USERNAME");
				}
				else
				{
					aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_USERNAME3");
				}
			}
			else if (error.error_code.Contains(ERegisterErrorCode.API011.ToString()))
			{
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_EMAIL");
			}
			else if (error.error_code.Contains(ERegisterErrorCode.API012.ToString()))
			{
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_PARTNER_EXIST");
			}
			else if (error.error_code.Contains(ERegisterErrorCode.API013.ToString()))
			{
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_REGISTER_ERROR_USERNAME2");
			}
			else
			{
				// An unrecognized error shows a generic header followed by the error's own text.
				aDescError = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_TUTO_LATER_HEADER");
				aDescError += "\n";
				aDescError += error;
			}
			// The ping loop is detached on failure as well as on success.
			MonoSingleton<NetworkChecker>.Instance.DetachPingLoopListener(OnNetworkCheckLoop);
			DisplayErrorPopup(aDescError);
		}

		public void OnEndEditName(string aString)
		{
			// The name is validated against the login rule, and a failure colors the field red.
			m_UserNameOk = CheckInputText(m_InputName, aString);
			m_UserName = aString;
		}

		public void OnEndEditMail(string aString)
		{
			// The address is trimmed before it is validated and stored. The next keystroke stores
			// untrimmed text again through OnMailValueChanged.
			aString = aString.Trim();
			m_MailOk = CheckInputMail(m_InputMail, aString);
			m_Mail = aString;
		}

		public void OnEndEditPassword(string aString)
		{
			// The password is checked with the same login rule as the user name.
			m_PasswordOk = CheckInputText(m_InputPassword, aString);
			m_Password = aString;
			// The match flag is recomputed here so that editing the password after the
			// confirmation keeps it current. An empty password never counts as matching.
			m_PasswordsSame = !string.IsNullOrEmpty(aString) && aString.Equals(m_ConfirmPassword);
		}

		public void OnEndEditConfirmPassword(string aString)
		{
			m_ConfirmPasswordOk = CheckInputText(m_InputConfirmPassword, aString);
			if (!string.IsNullOrEmpty(m_Password))
			{
				m_PasswordsSame = m_Password.Equals(aString);
			}
			else
			{
				m_PasswordsSame = false;
			}
			// Only a mismatch turns the confirmation red. The next keystroke resets it to black.
			if (!m_PasswordsSame)
			{
				m_InputConfirmPassword.textComponent.color = Color.red;
			}
			m_ConfirmPassword = aString;
		}

		private void OnConfirmPasswordValueChanged(string aString)
		{
			// Typing clears any red left by a failed check.
			m_InputConfirmPassword.textComponent.color = Color.black;
			m_ConfirmPassword = aString;
		}

		private void OnMailValueChanged(string aString)
		{
			m_InputMail.textComponent.color = Color.black;
			m_Mail = aString;
		}

		private void OnNameValueChanged(string aString)
		{
			m_InputName.textComponent.color = Color.black;
			m_UserName = aString;
		}

		private void OnPasswordValueChanged(string aString)
		{
			m_InputPassword.textComponent.color = Color.black;
			m_Password = aString;
		}

		/// <summary>
		/// Used for the name and both password fields. Success leaves the color unchanged, since
		/// the value-changed handlers have already reset it to black.
		/// </summary>
		private bool CheckInputText(TMP_InputField aInput, string aString)
		{
			bool isValid = StringUtil.IsValidLogin(aString);
			if (!isValid)
			{
				aInput.textComponent.color = Color.red;
			}
			return isValid;
		}

		private bool CheckInputMail(TMP_InputField aInput, string aString)
		{
			bool isValid = StringUtil.IsValidMail(aString);
			if (!isValid)
			{
				aInput.textComponent.color = Color.red;
			}
			return isValid;
		}

		private void UserIsAlreadyExist()
		{
			m_InputName.textComponent.color = Color.red;
		}

		public void SetActiveBtn(bool aActive)
		{
			// BtnOk belongs to the base popup, and only its interactable state is toggled.
			BtnOk.interactable = aActive;
		}

		private void DisplayErrorPopup(string aDescError)
		{
			// Nothing is shown once an info popup has been made ready.
			if (m_InfoPopup == null)
			{
				GenericPopupScreenInfos genericPopupScreenInfos = new GenericPopupScreenInfos();
				genericPopupScreenInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
				genericPopupScreenInfos.Desc = aDescError;
				genericPopupScreenInfos.DisplayCamcelBtn = false;
				// The popup opens on GenericPopupScreen's own layer, and OnInfoPopupReady records
				// it when ready.
				MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, genericPopupScreenInfos, OnInfoPopupReady, EScreenMap.Value[EScreen.GenericPopupScreen].m_Layer, 0, false);
			}
		}

		private void DisplaySucessPopup()
		{
			if (m_InfoPopup == null)
			{
				GenericPopupScreenInfos genericPopupScreenInfos = new GenericPopupScreenInfos();
				genericPopupScreenInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.StoryGeneral, "LABEL_STORY_SUCCESS SCREEN_TITLE");
				genericPopupScreenInfos.Desc = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_CREATION_SUCCESS");
				genericPopupScreenInfos.DisplayCamcelBtn = false;
				// Confirming the success message also closes the registration popup.
				genericPopupScreenInfos.OKCallback += delegate
				{
					MonoSingleton<Game>.Instance.HideScreen(EScreen.RegisterPopup);
				};
				MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, genericPopupScreenInfos, OnInfoPopupReady, EScreenMap.Value[EScreen.GenericPopupScreen].m_Layer, 0, false);
			}
		}

		private void OnInfoPopupReady(UIScreen aScreen)
		{
			m_InfoPopup = (GenericPopupScreen)aScreen;
		}

		private void KeyboardUpdate()
		{
		}
	}
}
