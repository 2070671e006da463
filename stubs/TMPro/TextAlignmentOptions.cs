// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions: horizontal bits (1 left, 2 center, 4 right) combined with vertical bits (256 top ... 4096 midline).
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		Left = 513,
		Center = 514,
		Right = 516,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028,
		BaselineLeft = 2049,
		Baseline = 2050,
		BaselineRight = 2052,
		MidlineLeft = 4097,
		Midline = 4098,
		MidlineRight = 4100
	}
}
