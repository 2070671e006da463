/*
 * Gameplay popup kinds, held in GameplayPopup.PopupEnumValue; None is the only value.
 */
namespace com.garrarel.coltexpress
{
	public enum EGameplayPopup
	{
		None = 0
	}
}
