using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The main menu: entry to story, classic and online play, the tutorial and the rules. When it
	/// starts it posts the menu music, unless that music already plays.
	/// </summary>
	public class MainMenuScreen : UIScreen
	{
		public const string ONLINE_SELECTED_QUICK_PLAY = "OnlineSelectedQuickPlay";

		private void Start()
		{
			MonoSingleton<SoundManager>.Instance.PlayMenuMusic();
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

		public void OnClickStory()
		{
			Game.Instance.ChangeScreen(EScreen.StoryScreen);
		}

		/// <summary>
		/// The classic mode screen opens with its online switch as the player last left it.
		/// </summary>
		public void OnClickClassic()
		{
			bool lOnline = Savegame.Instance.SettingExist(ONLINE_SELECTED_QUICK_PLAY) && Savegame.Instance.GetSetting<int>(ONLINE_SELECTED_QUICK_PLAY) == 1;
			Game.Instance.ChangeScreen(EScreen.ClassicModeScreen, lOnline);
		}

		/// <summary>
		/// Online play is the classic mode screen with its switch on, once the player is logged in.
		/// </summary>
		public void OnClickOnline()
		{
			Game.Instance.ShowLoginPopup(() => Game.Instance.ChangeScreen(EScreen.ClassicModeScreen, true));
		}

		/// <summary>
		/// Starts the tutorial story as the options screen does.
		/// </summary>
		public void OnClickTutorial()
		{
			Game.Instance.Setup.CurrentChapterIndex = 0;
			Game.Instance.Setup.GameMode = EGameMode.Story;
			Game.Instance.Setup.StoryTemplate = TemplateManager.Instance.GetTemplateListByType<TStory>().First(s => s.storyType == (int)EStoryType.Tutorial);
			Game.Instance.Setup.IsOnline = false;
			Game.Instance.CreateGame(EScreen.MainMenuScreen);
		}

		public void OnClickRules()
		{
			Game.Instance.ShowScreen(EScreen.RulesScreen, (object)EScreen.MainMenuScreen, EScreenMap.Value[EScreen.RulesScreen].m_Layer);
		}
	}
}
