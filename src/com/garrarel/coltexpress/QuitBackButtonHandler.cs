using allalor.coltexpress.input;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The back key on the main menu: asks whether to quit the game; OK quits, cancel stays.
	/// </summary>
	public class QuitBackButtonHandler : BackButtonHandler
	{
		public override bool OnBackButtonPressed()
		{
			GenericPopupScreenInfos xInfos = new GenericPopupScreenInfos();
			xInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_QUIT_POPUP_TITLE");
			xInfos.Desc = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_QUIT_POPUP_DESC");
			xInfos.OkText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_QUIT_POPUP_QUIT_BUTTON");
			xInfos.OKCallback = Application.Quit;
			MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, xInfos);
			return true;
		}
	}
}
