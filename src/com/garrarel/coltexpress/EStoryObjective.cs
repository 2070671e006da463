/*
 * Thirty-two story objective kinds, numbered 0 to 31 in declaration order. Every value after
 * BeAtPosAtStep is implicit, so inserting or removing one in the middle renumbers all later values
 * and changes any number already stored for them.
 */
namespace com.garrarel.coltexpress
{
	public enum EStoryObjective
	{
		BeAtPosAtStep = 0,
		GetShotLessThan,
		ShootMultipleTargetsWithVolleyGun,
		PickLootOfType,
		ReceiveLessBulletThanChar,
		CharHasLoot,
		CharUsedActionOnStep,
		GetMoreLootTypeThanChar,
		CharacterGetsHitByFlames,
		CharacterGetShotByGatlinGun,
		CharacterHitByDynamite,
		CharacterInUnhookedWagon,
		CharacterKnockedOffTrain,
		CharacterPullsBrake,
		CharacterShootNumberOfTargetsWithGatlinGun,
		DynamiteExplodeInWagon,
		GetLootFromAllWagon,
		GetLootValueByRound,
		GetPunchedByCharacter,
		GetPunchedFirstByCharacter,
		HaveLootAmountInTargetWagon,
		OnlyOneCharacterCanUseGatlinGun,
		ReceiveBulletFromCharacters,
		CharactersAtPositionAtRound,
		CharactersInWagonWithLoot,
		KillXDeputies,
		UseVolleygunXTimes,
		CharInAnyWagonAtRound,
		BanditsNeedToReceiveBulletByRound,
		GunSlinger,
		CharacterGetLootAmount,
		CharacterOnTopOfMarshallAtWagon
	}
}
