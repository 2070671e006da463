/*
 * Names the conditions that AI actions test against a target, wagon, loot item or the executant.
 * No member has an explicit value, so each takes its position in the list, counting from 0.
 */
using PlayRealDataObjects;
using com.garrarel.coltexpress;
using DorreZo;
using GenericAction;


namespace com.garrarel.coltexpress
{
	public enum EAIActionCondition
	{
		 // Declaration
		PowerfulShot_TargetOnLastWagon,
		/// <summary>
		/// This member is 1 because PowerfulShot_TargetOnLastWagon is 0; adding or removing any
		/// member above shifts every later number.
		/// </summary>
		TargetHasShotExecutant,
		TargetHasBriefcase,
		TargetHasGem,
		TargetHasPurse,
		Roof_TargetDistanceFromExecutant,
		Roof_PowerfulShot_TargetIsAdjacent,
		TargetWagonHasGem_PerLootItem,
		TargetWagonHasPurse_PerLootItem,
		TargetWagonHasBriefcase_PerLootItem,
		Roof_TargetWagonHasMarshalAndHasMashalCard,
		ChooseAnotherTarget_TargetWagonHasTwoOrMoreOpponent,
		Looter_TargetWagonHasLoot,
		Inside_TargetWagonHasMarshal,
		Brawler_TargetWagonHasSameFloorOpponent,
		Inside_MarshalAdjacentToTargetWagon,
		TargetLootIsBriefcase,
		TargetLootIsGem,
		TargetLootIsPurse,
		PunchAndLoot_TargetLootIsPurse,
		TargetWagonHasNoLoot,
		TargetWagonHasMarshal,
		TargetWagonHasBriefcaseAndNoMarshal,
		TargetWagonHasOpponent,
		WagonHasOpponent_PerOpponent,
		TargetWagonHasExecutant,
		TargetWagonHasLootAndOpponentInRange,
		ExecutantOnTopAndClimbIsNext,
		TargetHasGem_PerLootItem,
		TargetHasBriefcase_PerLootItem,
		TargetHasPurse_PerLootItem,
		TargetLootIsPrototype,
		TargetWagonHasPrototye,
		TargetWagonHasMultipleOpponent_PerOpponent,
		TargetWagonHasOpponentWithPrototype,
		TargetHasPrototype,
		TargetLootIsAmulet,
		TargetWagonHasOpponentWithAmulet,
		Loot_HasAmuletAndGems,
		Brawler_TargetWagonHasPrototype,
		Brawler_TargetLootIsPrototype,
		Inside_2TurnLeftAndTargetWagonHasDynamite,
		Inside_2TurnLeftAndWagonAdjacentToTargetHasDynamite,
		Roof_2TurnLeftAndTargetWagonHasDynamite,
		TwoTurnLeftAndTargetLootIsDynamite,
		TargetWagonIfOffTrain,
		TargetIsEndWagon,
		TargetPosHasFlame,
		CharacterTargetIsDeputy,
		UnhookWagon_Last2TurnsAndTargetIsLastWagon,
		UnhookWagon_TargetWagonIsLeftOfMarshal,
		TargetWagonIsFlatBed,
		TargetWagonHasGatlingGun,
		AtGatlingGunAndTargetWagonHasOpponentAndNoGatlingGun,
		IsLeaderAndTargetWagonHasNoOpponent,
		CharacterTargetIsLeader,
		TargetWagonHasLeader,
		IsLeaderAndTargetLootIsAmulet,
		/// <summary>
		/// TargetWagonHasGem, TargetWagonHasPurse and TargetWagonHasBriefcase are members in their
		/// own right, apart from the _PerLootItem forms higher up, and each has its own number.
		/// </summary>
		TargetWagonHasGem,
		TargetWagonHasPurse,
		TargetWagonHasBriefcase,
		IsLeaderAndTargetLootIsDynamite,
		Story_TargetLootIsDynamite,
		Story_DjangoChapter3_TargetTowardLocomotive,
		/// <summary>
		/// This is the last member, so adding a new one after it leaves every existing number
		/// unchanged.
		/// </summary>
		TargetWagonIsInverseDirAsLastMove
	}
}
