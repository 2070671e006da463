// Stand-in for Unity's UnityEngine.Font (engine not rebuilt): a font asset (placeholder, no glyphs).
namespace UnityEngine
{
	public sealed class Font : Object
	{
	}
}
