namespace com.garrarel.coltexpress
{
	public enum ERoundPhase
	{
		StartOfRoundEvents = 0,
		Scheming,
		Action,
		EndOfRoundEvent,
		RoundEnded
	}
}
