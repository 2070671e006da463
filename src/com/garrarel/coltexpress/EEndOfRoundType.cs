namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The round events that the variants add to the rounds (GameLogic.TriggerVariants looks them
	/// up by these values in TRoundEvent.endOfRoundType, which Round reads as an ERoundEvent):
	/// DrawPile lays the template's loot (dynamite), Flamethower sets a wagon on fire.
	/// </summary>
	public enum EEndOfRoundType
	{
		None = 0,
		DrawPile = ERoundEvent.SpawnLoot,
		Flamethower = ERoundEvent.StartWagonFire
	}
}
