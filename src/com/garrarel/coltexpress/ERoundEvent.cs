/*
 * Round events carry explicit, gapped numbers in the ranges 1–5, 100–102 and 200–207, with None at
 * 0 as the default.
 */
namespace com.garrarel.coltexpress
{
	public enum
	ERoundEvent
	{
		None = 0,
		AngryMarshal = 1,
		TakeItAll = 2,
		SwivelArm = 3,
		TrainBraking = 4,
		PassengerRebellion = 5,
		HostageTakingOfTheConductor = 100,
		Pickpoketing = 101,
		MarshalRevenge = 102,
		CharmCharacter = 200,
		CharmAllTheCharacters = 201,
		UncharmAllTheCharacters = 202,
		StartWagonFire = 203,
		UnhookLastWagon = 204,
		SpawnLoot = 205,
		DetachWagon = 206,
		NoManUnder = 207
	}
}
