// Stand-in for Unity's UnityEngine.GUI (engine not rebuilt): immediate-mode drawing; nothing is drawn, the labels each
// object's OnGUI drew in the last frame are kept for the dump.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		internal static readonly Dictionary<GameObject, List<string>> s_Labels = new Dictionary<GameObject, List<string>>();
		internal static GameObject s_Drawing;

		// A drawn texture is kept as a label that names it.
		public static void DrawTexture(Rect aPosition, Texture aImage)
		{
			Label(aPosition, "[Texture " + aImage.name + "]");
		}

		public static void Label(Rect aPosition, string aText)
		{
			if (s_Drawing == null)
			{
				return;
			}
			if (!s_Labels.ContainsKey(s_Drawing))
			{
				s_Labels[s_Drawing] = new List<string>();
			}
			s_Labels[s_Drawing].Add(aText);
		}
	}
}
