/// <summary>
/// Tiers are consecutive: the next medal is Medal + 1.
/// </summary>
public enum ELeaderboardMedal
{
	None = 0,
	Copper,
	Silver,
	Gold
}
