// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: counts of the laid-out text (no wrapping here: a line per line break).
namespace TMPro
{
	public class TMP_TextInfo
	{
		public int characterCount;
		public int lineCount;
	}
}
