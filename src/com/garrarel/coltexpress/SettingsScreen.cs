/*
 * Runs a settings screen with two panels: one for game settings (volume, music, sound effects,
 * notifications) and one for choosing the language. Showing a panel sets its controls again from
 * SoundManager, Savegame and LocalizationUtil. The volume slider listener is added when the game
 * settings panel is shown and removed when the languages panel is shown. All language toggles go
 * through UpdateLanguage, which is blocked while InitToggleLanguages is setting the toggles. Each
 * change is logged to Amplitude as a SettingChange event.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class SettingsScreen  : UIScreen
	{
		
		[Header("Panels")]
		public GameObject m_GameSettings;
		public GameObject m_Language;
		
		[Header("Game Settings")]
		public UnityEngine.UI.Slider m_VolumeSlider;
		public UnityEngine.UI.Toggle m_ToggleMusic;
		public UnityEngine.UI.Toggle m_ToggleSFX;
        public UnityEngine.UI.Toggle m_ToggleIcon;
        public UnityEngine.UI.Toggle m_ToggleNotifications;
		
		[Header("Languages")]
		public UnityEngine.UI.Toggle m_ToggleEn;
		public UnityEngine.UI.Toggle m_ToggleFr;
		public UnityEngine.UI.Toggle m_ToggleIt;
		public UnityEngine.UI.Toggle m_ToggleGr;
		public UnityEngine.UI.Toggle m_ToggleSp;
		public UnityEngine.UI.Toggle m_ToggleTestLocalization;
		
		[Header("Sound Icons")]
		public ImageIgloo m_IcoSoundHigth;
		public ImageIgloo m_IcoSoundLow;
		public ImageIgloo m_IcoSoundHOff;

		/// <summary>
		/// False while InitToggleLanguages sets the toggles, so the toggle callbacks fired by that
		/// setup do not change the language.
		/// </summary>
		private bool m_ToggleInit;

		void Start()
		{
			// The test toggle is hidden, but the default case in InitToggleLanguages can still
			// switch it on.
			m_ToggleTestLocalization.gameObject.SetActive(false);
			DisplayGameSettings();
		}

		void DisplayGameSettings()
		{
			m_GameSettings.SetActive(true);
			m_Language.SetActive(false);
			
			// The slider is set before its listener is added, so the starting value is not logged
			// as a change.
			InitSliderVolume();
			InitToggleGameSettings();
			
			m_VolumeSlider.onValueChanged.AddListener(OnVolumeChange);
		}
		
		void DisplayLanguages()
		{
			m_ToggleInit = false;
			m_GameSettings.SetActive(false);
			m_Language.SetActive(true);
			
			InitToggleLanguages();

			// Goes with the AddListener in DisplayGameSettings, so switching panels back and forth
			// does not stack listeners.
			m_VolumeSlider.onValueChanged.RemoveAllListeners();
		}
		
		void InitSliderVolume()
		{
			m_VolumeSlider.value = SoundManager.Instance.GetSoundVolume();
			UpdateVolume(m_VolumeSlider.value);
		}
		
		/// <summary>
		/// Also writes the value to SoundManager, so InitSliderVolume writes back the volume it
		/// just read.
		/// </summary>
		void UpdateVolume(float aValue)
		{
			// Exactly one icon is on for any value: below 0.1 is off, 0.1 to 0.5 is low, above 0.5
			// is high (for example, 0.5 is low and 0.51 is high).
			m_IcoSoundHOff.enabled = aValue < 0.1f;
			m_IcoSoundLow.enabled = aValue >= 0.1f && aValue <= 0.5f;
			m_IcoSoundHigth.enabled = aValue > 0.5f;
			SoundManager.Instance.SetSoundVolume(aValue);
		}
		
		void InitToggleGameSettings()
		{
			Debug.Log("SettingsScreen::InitToggleGameSettings Need to read save game for init");
			m_ToggleMusic.isOn = !SoundManager.Instance.MuteMusic;
			m_ToggleSFX.isOn = !SoundManager.Instance.MuteSFX;
            m_ToggleNotifications.isOn = Savegame.Instance.GetSetting<bool>("InviteNotification");
		}
		
		void InitToggleLanguages()
		{
			// All toggles are cleared first. Any language without its own toggle falls into the
			// default case.
			m_ToggleEn.isOn = false;
			m_ToggleFr.isOn = false;
			m_ToggleIt.isOn = false;
			m_ToggleGr.isOn = false;
			m_ToggleSp.isOn = false;
            m_ToggleTestLocalization.isOn = false;

			switch(LocalizationUtil.s_CurrentLanguage)
			{
			case ELanguage.English :
				m_ToggleEn.isOn = true;
				break;
				
			case ELanguage.French :
				m_ToggleFr.isOn = true;
				break;
				
			case ELanguage.German :
				m_ToggleGr.isOn = true;
				break;
				
			case ELanguage.Italian :
				m_ToggleIt.isOn = true;
				break;
				
			case ELanguage.Spanish :
				m_ToggleSp.isOn = true;
				break;

			default :
                m_ToggleTestLocalization.isOn = true;
				break;
			}
			
			m_ToggleInit = true;

			Debug.Log("SettingsScreen::InitToggleLanguages Need to read save game for init");
		}
		
		void UpdateLanguage(ELanguage aLanguage)
		{
			// The toggle's value is never read, so a toggle turning off also applies its own
			// language.
			if(!m_ToggleInit)
			{
				return;
			}

			// The change is logged only when the language differs, but the culture is always set
			// and saved.
			if(LocalizationUtil.s_CurrentLanguage != aLanguage)
			{
                Dictionary<string, string> logEvent = new Dictionary<string,string>();
                logEvent["OldLanguage"] = LocalizationUtil.s_CurrentLanguage.ToString();
                logEvent["NewLanguage"] = aLanguage.ToString();
                AmplitudeManager.Instance.LogEvent(AmplitudeEvent.SettingChange, logEvent);
            }

			LocalizationUtil.SetActiveCultureInfo(aLanguage);
            Savegame.Instance.SetSetting<string>("CurrentLanguage", aLanguage.ToString());
		}
		
		public void OnClickGameSettings()
		{
			if(m_GameSettings.activeSelf == false)
			{
				DisplayGameSettings();
			}
		}
		
		public void OnClickLanguage()
		{
			if(m_Language.activeSelf == false)
			{
				DisplayLanguages();
			}
		}
		
		public void OnClickBack()
		{
			Game.Instance.HideScreen(EScreen.SettingScreen);
			Game.Instance.ShowScreen(EScreen.OptionScreen);
		}
		
		public void OnClickMusic(bool aValue)
		{
            // A toggle that is on means the music is not muted.
            SoundManager.Instance.MuteMusic = !aValue;
            Dictionary<string, string> logEvent = new Dictionary<string, string>();
            logEvent["Music"] = (!SoundManager.Instance.MuteMusic).ToString();
            AmplitudeManager.Instance.LogEvent(AmplitudeEvent.SettingChange, logEvent);
		}
		
		public void OnClickSFX(bool aValue)
		{
            SoundManager.Instance.MuteSFX = !aValue;
            Dictionary<string, string> logEvent = new Dictionary<string, string>();
            logEvent["SFX"] = (!SoundManager.Instance.MuteSFX).ToString();
            AmplitudeManager.Instance.LogEvent(AmplitudeEvent.SettingChange, logEvent);
		}

		/// <summary>
		/// Empty: the icon toggle has no effect.
		/// </summary>
		public void OnClickIcon(bool aValue)
		{
		}
		
		public void OnClickNotifications(bool aValue)
		{
            Dictionary<string, string> logEvent = new Dictionary<string, string>();
            logEvent["Notification"] = aValue.ToString();
            AmplitudeManager.Instance.LogEvent(AmplitudeEvent.SettingChange, logEvent);
            // The setting is stored and the save is written straight away.
            Savegame.Instance.SetSetting<bool>("InviteNotification", aValue);
            Savegame.Instance.Save(false);
		}
		
		public void OnClickEn(bool aValue)
		{
			UpdateLanguage(ELanguage.English);
		}
		
		public void OnClickFr(bool aValue)
		{
			UpdateLanguage(ELanguage.French);
		}
		
		public void OnClickIt(bool aValue)
		{
			UpdateLanguage(ELanguage.Italian);
		}
		
		public void OnClickGr(bool aValue)
		{
			UpdateLanguage(ELanguage.German);
		}
		
		public void OnClickSp(bool aValue)
		{
			UpdateLanguage(ELanguage.Spanish);
		}

		public void OnClickTestLocalization(bool aValue)
		{
			// The test toggle selects Vietnamese.
			UpdateLanguage(ELanguage.Vietnamese);
		}

		public void OnVolumeChange(float aValue)
		{
			UpdateVolume(aValue);
            Dictionary<string, string> logEvent = new Dictionary<string, string>();
            // Every slider value change is logged, so one drag logs many events.
            logEvent["Volume"] = aValue.ToString();
            AmplitudeManager.Instance.LogEvent(AmplitudeEvent.SettingChange, logEvent);
		}
	}
}
