/*
 * A HUD screen whose expand button toggles a panel on and off. Hiding the HUD hides only the
 * button and leaves the panel as it was, while HideExpandButton closes both.
 */
namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The HUD's extra panel, opened by its expand button.
	/// </summary>
	public class ExtraElementScreen : AbstractHUDScreen
	{
		public ButtonIgloo m_ExpandButton;
		public UnityEngine.GameObject m_Panel;

		public void HideExpandButton()
		{
			m_ExpandButton.gameObject.SetActive(false);
			m_Panel.SetActive(false);
		}

		public void OnExpandClicked()
		{
			m_Panel.SetActive(!m_Panel.activeSelf);
		}

		protected override void HideHudScreen()
		{
			m_ExpandButton.gameObject.SetActive(false);
		}

		protected override void ShowHudScreen()
		{
			m_ExpandButton.gameObject.SetActive(true);
		}
	}
}
