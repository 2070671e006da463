using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Setup of a classic game: number of players, variants, local or online play, then on to the
	/// character selection, or online to the waiting room of a game (with a password, only players
	/// who give it can join; a private game's seats are filled by invited friends). m_VariantToggles
	/// holds one toggle per variant, in EGameVariantType order from the first variant after None.
	/// </summary>
	public class CustomGameScreen : UIScreen
	{
		public const int MAX_PLAYER_COUNT = 6;
		public const int MIN_ONLINE_PLAYER_COUNT = 2;
		public const string ONLINE_SELECTED_CUSTOM_PLAY = "OnlineSelectedCustumPlay";

		public TextMeshProUGUI m_NbPlayerText;
		public AutoLocalization m_ModeLabel;
		public List<Toggle> m_VariantToggles = new List<Toggle>();
		public TMP_InputField m_PasswordInput;
		public Toggle m_PrivateToggle;

		private int m_NbPlayer = 4;
		private bool m_IsOnline;

		public int NbPlayer
		{
			get { return m_NbPlayer; }
		}

		public bool IsOnline
		{
			get { return m_IsOnline; }
		}

		/// <summary>
		/// Two players can meet online; a local game has AI opponents enough for the classic minimum.
		/// </summary>
		private int MinPlayers
		{
			get { return m_IsOnline ? MIN_ONLINE_PLAYER_COUNT : Game.MIN_PLAYER_COUNT; }
		}

		private void Awake()
		{
			for (int i = 0; i < m_VariantToggles.Count; i++)
			{
				EGameVariantType lVariant = (EGameVariantType)(i + 1);
				m_VariantToggles[i].onValueChanged.AddListener(aIsOn => OnVariantValueChanged(lVariant, aIsOn));
			}
		}

		/// <summary>
		/// Variants left by a quick play are not this game's choice: they are cleared.
		/// </summary>
		private void Start()
		{
			if (Game.Instance.Setup.IsQuickPlay)
			{
				Game.Instance.Setup.IsQuickPlay = false;
				Game.Instance.Setup.Variant.Clear();
			}
			Refresh();
		}

		public override void InitInfos(object aInfos)
		{
			CustomGameScreenInfos lInfos = aInfos as CustomGameScreenInfos;
			if (lInfos != null)
			{
				m_IsOnline = lInfos.isOnline;
				m_NbPlayer = UnityEngine.Mathf.Clamp(lInfos.nbPlayer, MinPlayers, MAX_PLAYER_COUNT);
			}
			base.InitInfos(aInfos);
		}

		public void SetCamera(bool aEnabled)
		{
			if (m_ScreenCameras.Count > 0)
			{
				var cam = m_ScreenCameras[0];
				if (cam != null)
					cam.enabled = aEnabled;
			}
		}

		public void OnClickMorePlayers()
		{
			SetNbPlayer(m_NbPlayer + 1);
		}

		public void OnClickLessPlayers()
		{
			SetNbPlayer(m_NbPlayer - 1);
		}

		public void SetNbPlayer(int aNbPlayer)
		{
			m_NbPlayer = UnityEngine.Mathf.Clamp(aNbPlayer, MinPlayers, MAX_PLAYER_COUNT);
			Refresh();
		}

		public void OnLocalClick()
		{
			SetOnline(false);
		}

		/// <summary>
		/// Online play needs a logged-in player: the login popup comes first.
		/// </summary>
		public void OnOnlineClick()
		{
			Game.Instance.ShowLoginPopup(() => SetOnline(true));
		}

		private void SetOnline(bool aOnline)
		{
			m_IsOnline = aOnline;
			Savegame.Instance.SetSetting(ONLINE_SELECTED_CUSTOM_PLAY, aOnline ? 1 : 0);
			SetNbPlayer(m_NbPlayer);
		}

		private void OnVariantValueChanged(EGameVariantType aVariant, bool aIsOn)
		{
			if (aIsOn == Game.Instance.Setup.VariantIsActive(aVariant))
			{
				return;
			}
			Game.Instance.Setup.ToggleVariant(aVariant);
			Refresh();
		}

		/// <summary>
		/// Fills Game.Setup with this screen's choices; a local game goes on to the character
		/// selection, an online one, once signed in and the version checked, to the waiting room.
		/// </summary>
		public void OnClickPlay()
		{
			GameSetup lSetup = Game.Instance.Setup;
			lSetup.GameMode = EGameMode.Classic;
			lSetup.IsQuickPlay = false;
			lSetup.IsOnline = m_IsOnline;
			lSetup.NumberOfPlayers = m_NbPlayer;
			Savegame.Instance.SetSetting(ONLINE_SELECTED_CUSTOM_PLAY, m_IsOnline ? 1 : 0);

			if (m_IsOnline)
			{
				lSetup.Options.Remove(EGameOption.InvitationGame);
				string lPassword = m_PasswordInput != null ? m_PasswordInput.text : string.Empty;
				Game.Instance.ShowLoginPopup(() => Game.Instance.OnlineVersionChecker.HasLatestVersion((aSuccess, aHasLatestVersion) =>
				{
					if (aSuccess && !aHasLatestVersion)
					{
						Game.Instance.ShowNeedToUpdatePopup();
					}
					else
					{
						ShowMatchmaking(lPassword);
					}
				}));
				return;
			}
			Game.Instance.HideScreen(EScreen.MenuTopScreen);
			Game.Instance.ChangeScreen(EScreen.CharacterSelectionScreen, EScreen.CustomGameScreen);
		}

		private void ShowMatchmaking(string aPassword)
		{
			Game.Instance.HideScreen(EScreen.MenuTopScreen);
			ScreenMatchMakingInfos lInfos = new ScreenMatchMakingInfos();
			lInfos.PrivateGame = m_PrivateToggle != null && m_PrivateToggle.isOn;
			lInfos.Details = new com.zenmerix.@async.GameDetails() { game_id = -1 };
			lInfos.Password = aPassword;
			Game.Instance.ShowScreen(EScreen.MatchMakingScreen, lInfos, 10, false);
			Game.Instance.HideScreen(EScreen.CustomGameScreen);
			Game.Instance.HideScreen(EScreen.ClassicModeScreen);
		}

		public void OnClickBack()
		{
			Savegame.Instance.SetSetting(ONLINE_SELECTED_CUSTOM_PLAY, m_IsOnline ? 1 : 0);
			Game.Instance.HideScreen(EScreen.CustomGameScreen);
		}

		private void Refresh()
		{
			if (m_NbPlayerText != null)
			{
				m_NbPlayerText.text = m_NbPlayer.ToString();
			}
			if (m_ModeLabel != null)
			{
				m_ModeLabel.SetNewKey(m_IsOnline ? "LABEL_CUSTOM_MODE_ONLINE" : "LABEL_CUSTOM_MODE_LOCAL");
			}
			if (m_PasswordInput != null)
			{
				m_PasswordInput.gameObject.SetActive(m_IsOnline);
			}
			if (m_PrivateToggle != null)
			{
				m_PrivateToggle.gameObject.SetActive(m_IsOnline);
			}
			for (int i = 0; i < m_VariantToggles.Count; i++)
			{
				m_VariantToggles[i].isOn = Game.Instance.Setup.VariantIsActive((EGameVariantType)(i + 1));
			}
		}
	}
}
