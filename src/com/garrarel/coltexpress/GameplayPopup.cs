using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// A popup of the game scene, created once by GamescenePopupManager and shown or hidden on
	/// demand.
	/// </summary>
	public class GameplayPopup : UIScreen
	{
		public EGameplayPopup PopupEnumValue { get; set; }

		public virtual void Initialize()
		{
			gameObject.SetActive(false);
		}

		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
