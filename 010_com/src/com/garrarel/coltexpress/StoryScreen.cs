using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The story menu: choice of a character's story and its chapters, and back to the main menu.
	/// </summary>
	public class StoryScreen : UIScreen
	{
		public void SetCamera(bool aEnabled)
		{
			if (m_ScreenCameras.Count > 0)
			{
				var cam = m_ScreenCameras[0];
				if (cam != null)
					cam.enabled = aEnabled;
			}
		}

		public void OnClickBack()
		{
			Game.Instance.ChangeScreen(EScreen.MainMenuScreen);
		}
	}
}
