// Stand-in for Unity's UnityEngine.Application (engine not rebuilt): paths, platform, language, log event.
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

		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;

		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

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

		public static string persistentDataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		public static void OpenURL(string aUrl)
		{
			Debug.Log("OpenURL: " + aUrl);
		}

		public static void LoadLevel(string aName)
		{
			throw new NotImplementedException();
		}
	}
}
