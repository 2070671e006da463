// Stand-in for TextMesh Pro's TMPro.TextMeshPro: a TextMesh Pro text in the 3D scene.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
	}
}
