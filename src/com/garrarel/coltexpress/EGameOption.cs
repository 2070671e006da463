namespace com.garrarel.coltexpress
{
	public enum 
	EGameOption
	{
		/// <summary>
		/// None is -1, so the first real option, RandomCharacters, takes 0.
		/// </summary>
		None = -1, 
		RandomCharacters, // could be called "allInGame" since it need everyone connected to start
		ExpertRules,
		InvitationGame,
		RankedGame, // not used by the UI but used internally when forcing an invitation game
		MinimumKarma,
		MinimumRank
	}
}
