namespace com.garrarel.coltexpress
{
	public enum EEndOfRoundType
	{
		None = 0,
		DrawPile,
		Flamethower
	}
}
