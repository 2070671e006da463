/*
 * Each selection trigger is a single bit (1, 2, 4), so values can be OR-combined.
 */
namespace allalor.coltexpress.input
{
	public enum ESelectionTriggerType
	{
		OnUp = 1 << 0,
		OnMove = 1 << 1,
		OnDown = 1 << 2,
	}
}
