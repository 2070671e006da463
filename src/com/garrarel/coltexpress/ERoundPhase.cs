namespace com.garrarel.coltexpress
{
	/// <summary>
	/// None is a round not started yet: resuming the game then leaves it alone.
	/// </summary>
	public enum ERoundPhase
	{
		None = 0,
		StartOfRoundEvents,
		Scheming,
		Action,
		EndOfRoundEvent,
		RoundEnded
	}
}
