namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The value indexes the wagon's door list, so Left is 0 and Right is 1.
	/// </summary>
	public enum ESide
	{
		Left = 0,
		Right = 1
	}
}
