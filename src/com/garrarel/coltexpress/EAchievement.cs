/*
 * Lists achievements with explicit numbers 0 to 31, plus None at -1 as an empty marker and Count
 * at 32.
 */
namespace com.garrarel.coltexpress
{
	public enum EAchievement
	{
		None                 = -1,
		Charmer              =  0,
		Pickpocket           =  1,
		Power_Shooter        =  2,
		Opportunist          =  3,
		Invisible_Man        =  4,
		Roof_Piercer         =  5,
		Happy_Trigger        =  6,
		Law_Maker            =  7,
		Frequent_Traveller   =  8,
		Untouchable          =  9,
		Quick_Shooter        =  10,
		Story_Teller         =  11,
		Prototype_Tester     =  12,
		Curse_Bringer        =  13,
		Travel_Booker        =  14,
		Finger_Burner        =  15,
		Law_Braker           =  16,
		Flight_Instructor    =  17,
		/// <summary>
		/// The skin, wagon, environment and comic entries share the same 0–31 numbering as the
		/// plain achievements.
		/// </summary>
		SkinCheyenne         =  18,
		SkinDoc              =  19,
		SkinTuco             =  20,
		SkinDjango           =  21,
		SkinBelle            =  22,
		SkinGhost            =  23,
		WagonArboterum       =  24,
		WagonSecurity        =  25,
		WagonLibrary         =  26,
		EnvSunset            =  27,
		EnvNightClear        =  28,
		EnvNightRainy        =  29,
		EnvNightThunder      =  30,
		Comic                =  31,
		/// <summary>
		/// Count equals the number of real entries (0 to 31), so it can serve as an array length;
		/// None lies outside that range.
		/// </summary>
		Count                = 32,
	}
}
