namespace RentaBex.PlayReal.Plugin.Domain.GameConfiguration
{
	public enum GameType
	{
		None,
		Distant,
		/// <summary>
		/// Out of any online game, as the chat reads it: the lobby's lines are shown, a game's are not.
		/// </summary>
		Demo = None
	}
}
