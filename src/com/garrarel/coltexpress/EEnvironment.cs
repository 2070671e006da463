namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Chapters give realEnvironment from -1 to 4.
	/// </summary>
	public enum EEnvironment
	{
		None = -1,
		ClearSky = 0,
		Rainy = 1,
		NightClearSky = 2,
		NightRainy = 3,
		NightThunder = 4
	}
}
