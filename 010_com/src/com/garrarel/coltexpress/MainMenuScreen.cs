using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The main menu: entry to story, classic and online play. When it starts it posts the menu
	/// music, unless that music already plays.
	/// </summary>
	public class MainMenuScreen : UIScreen
	{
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
	}
}
