namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The HUD's extra panel, opened by its expand button.
	/// </summary>
	public class ExtraElementScreen : AbstractHUDScreen
	{
		public ButtonIgloo m_ExpandButton;

		public void HideExpandButton()
		{
			m_ExpandButton.gameObject.SetActive(false);
		}

		protected override void HideHudScreen()
		{
			throw new System.NotImplementedException();
		}

		protected override void ShowHudScreen()
		{
			throw new System.NotImplementedException();
		}
	}
}
