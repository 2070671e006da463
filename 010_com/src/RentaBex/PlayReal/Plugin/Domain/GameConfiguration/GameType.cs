namespace RentaBex.PlayReal.Plugin.Domain.GameConfiguration
{
	public enum GameType
	{
		None,
		Distant,
		Demo
	}
}
