using allalor.coltexpress.Tutorial;
using BelmeZa;

namespace com.garrarel.coltexpress.Tutorial
{
	/// <summary>
	/// Holds once the player has tapped the tutorial screen's text box since the step began.
	/// </summary>
	public class TapDependency : TutorialDependency
	{
		private bool m_Tapped;

		public override void Init()
		{
			m_Tapped = false;
			MonoSingleton<TutorialManager>.Instance.TutorialScreen.OnTapped += OnTapped;
		}

		public override void Cease()
		{
			MonoSingleton<TutorialManager>.Instance.TutorialScreen.OnTapped -= OnTapped;
		}

		public override bool Verify()
		{
			return m_Tapped;
		}

		private void OnTapped()
		{
			m_Tapped = true;
		}
	}
}
