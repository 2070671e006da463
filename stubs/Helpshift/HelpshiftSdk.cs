// Stand-in for the Helpshift help-desk SDK (Helpshift.HelpshiftSdk): no network here, so it keeps its settings and logs the help pages it is asked to show.
namespace Helpshift
{
	public class HelpshiftSdk
	{
		private static HelpshiftSdk s_Instance;

		private bool m_Installed;
		private string m_Language;

		public static HelpshiftSdk getInstance()
		{
			if (s_Instance == null)
			{
				s_Instance = new HelpshiftSdk();
			}
			return s_Instance;
		}

		public void install()
		{
			m_Installed = true;
		}

		public void setSDKLanguage(string aLanguageCode)
		{
			m_Language = aLanguageCode;
		}

		public void showFAQs()
		{
			UnityEngine.Debug.Log("Helpshift: showFAQs (language " + (m_Language ?? "default") + ")");
		}
	}
}
