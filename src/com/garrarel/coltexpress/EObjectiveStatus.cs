/*
 * Objective outcomes, where Incomplete is 0 and therefore the type's default value.
 */
namespace com.garrarel.coltexpress
{
	public enum EObjectiveStatus
	{
		Incomplete = 0,
		Success,
		Failed
	}
}
