// Stand-in for Unity's UnityEngine.GUI (engine not rebuilt): immediate-mode drawing; nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
		public static void DrawTexture(Rect aPosition, Texture aImage)
		{
		}
	}
}
