using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Setup of a classic game: number of players, local or online play.
	/// </summary>
	public class CustomGameScreen : UIScreen
	{
		private CustomGameScreenInfos m_Infos;

		public override void InitInfos(object aInfos)
		{
			m_Infos = aInfos as CustomGameScreenInfos;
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

		public void OnLocalClick()
		{
			throw new System.NotImplementedException();
		}
	}
}
