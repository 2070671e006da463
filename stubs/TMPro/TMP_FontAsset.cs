// Stand-in for TextMesh Pro's TMPro.TMP_FontAsset: a font asset (no glyphs here).
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}
}
