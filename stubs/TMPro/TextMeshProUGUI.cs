// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: a TextMesh Pro text on a UI canvas.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
