namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Rows of an action's AI condition table, one row per kind of choice the action asks for.
	/// </summary>
	public enum Conditions
	{
		Character = 0,
		Type = 1,
		Position = 2,
		MarshalPosition = 3,
		DynamiteToss = 4,
	}
}
