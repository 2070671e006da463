/*
 * Names input selection categories, implicitly numbered from 0 (Untagged) to 6 (Card).
 */
namespace allalor.coltexpress.input
{
	public enum EInputSelectionOrder
	{
		Untagged,
		Exposed,
		Wagon,
		Sheriff,
		Desperado,
		Loot,
		Card,
	}
}
