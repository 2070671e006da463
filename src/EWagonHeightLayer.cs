/// <summary>
/// Several names share one floor: Top is Roof, and BehindWall, Bottom and Ground are Inside.
/// </summary>
public enum EWagonHeightLayer
{
	None = 0,
	Inside = 1,
	BehindWall = Inside,
	Bottom = Inside,
	Ground = Inside,
	Roof = 2,
	Top = Roof,
	Under = 3,
	Character = 4,
	Both = 5
}
