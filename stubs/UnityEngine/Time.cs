// Stand-in for Unity's UnityEngine.Time (engine not rebuilt): the virtual clock's values, advanced by EngineLoop.Frame.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = EngineLoop.FrameTime;
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; } = EngineLoop.FrameTime;
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;

		public static int frameCount
		{
			get { return EngineLoop.FrameCount; }
		}
	}
}
