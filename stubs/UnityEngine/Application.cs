// Stand-in for Unity's UnityEngine.Application (engine not rebuilt): paths (persistentDataPath settable, GAME_PERSISTENT_PATH), platform (GAME_PLATFORM), language, log event, level loading.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string aCondition, string aStackTrace, LogType aType);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLogMessageReceived(string aCondition, string aStackTrace, LogType aType)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(aCondition, aStackTrace, aType);
			}
		}

		// Stand-in: settable; by default the GAME_PLATFORM variable (a RuntimePlatform name, e.g. Android), else LinuxPlayer.
		public static RuntimePlatform platform { get; set; } = Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform parsed) ? parsed : RuntimePlatform.LinuxPlayer;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string productName { get; internal set; } = "Game";

		public static string unityVersion
		{
			get { return "2018.4.0f1"; }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory; }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		private static string s_PersistentDataPath;

		// Stand-in: settable; by default the GAME_PERSISTENT_PATH variable, else SaveData beside the program. The folder is made on use.
		public static string persistentDataPath
		{
			get
			{
				string path = s_PersistentDataPath ?? Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(AppContext.BaseDirectory, "SaveData");
				}
				Directory.CreateDirectory(path);
				return path;
			}
			set { s_PersistentDataPath = value; }
		}

		public static void OpenURL(string aUrl)
		{
			Debug.Log("Application.OpenURL: " + aUrl);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.SendToAll("OnApplicationQuit");
		}

		public static void LoadLevel(string aName)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(aName);
		}
	}
}
