/*
 * Kinds of round step numbered 0–6, where None at 0 is the default.
 */
namespace com.garrarel.coltexpress
{
	public enum ERoundStepType
	{
		None = 0,
		Normal,
		Tunnel,
		Flash,
		DoubleCard,
		Reverse,
		EndEvent
	}
}
