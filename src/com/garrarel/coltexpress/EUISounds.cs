/*
 * Six interface sound kinds, numbered 0 to 5 starting with MenuClick.
 */
namespace com.garrarel.coltexpress
{
	public enum EUISounds
	{
		MenuClick = 0,
		BackButton,
		NextButton,
		ClickIcon,
		OpenPopup,
		SwitchClick
	}
}
