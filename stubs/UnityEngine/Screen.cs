// Stand-in for Unity's UnityEngine.Screen (engine not rebuilt): a fixed virtual screen; its orientation logged when set to another.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static float dpi { get; internal set; } = 160f;
		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		private static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set
			{
				if (value != s_Orientation)
				{
					s_Orientation = value;
					Debug.Log("Screen.orientation: " + value);
				}
			}
		}
	}
}
