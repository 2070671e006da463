namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Bit n of ActionButtonCreator.ActionButtonsToBlockMask blocks the type of value n, so values stay below 31.
	/// </summary>
	public enum EActionButtonType
	{
		MoveUp = 0,
		MoveDown,
		MoveLeft,
		MoveRight,
		MoveTopLeft,
		MoveTopRight,
		PunchTarget,
		ShootTarget,
		LootPoucn,
		LootBriefcase,
		LootGem,
		LootVolleygun,
		ShootGatlingGun,
		LootDynamite,
		LootAmulet,
		GiveAmulet,
		PunchLeft,
		PunchRight,
		MoveCamera
	}
}
