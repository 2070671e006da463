namespace RentaBex.PlayReal.ColtExpress.Domain.GameState.Events
{
	/// <summary>
	/// What the values of an ActionParam stand for. Sent as its number, so new members go at the
	/// end.
	/// </summary>
	public enum EParamType
	{
		NONE,
		ECHARACTER,
		ELOOT_TYPE,
		LOOT_PARAM,
		CHARACTER_POSITION
	}
}
