/// <summary>
/// Loot kinds; round events read None, at zero, as no loot chosen.
/// </summary>
public enum ELootType
{
	None = 0,
	Pouch,
	Gem,
	Briefcase,
	Amulet,
	Dynamite,
	VolleyGun,
	Whiskey,
	OldWhiskey,
	DocStoryBriefcase
}
