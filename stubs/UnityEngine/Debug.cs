// Stand-in for Unity's UnityEngine.Debug (engine not rebuilt): log lines go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always true here; Unity gives false in a player built without the development option.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return true; }
		}

		private static void Write(LogType aType, object aMessage)
		{
			string text = aMessage == null ? "Null" : aMessage.ToString();
			Console.WriteLine(aType == LogType.Log ? text : aType + ": " + text);
			Application.RaiseLogMessageReceived(text, aType == LogType.Log ? string.Empty : Environment.StackTrace, aType);
		}

		public static void Log(object aMessage)
		{
			Write(LogType.Log, aMessage);
		}

		public static void LogWarning(object aMessage)
		{
			Write(LogType.Warning, aMessage);
		}

		public static void LogWarningFormat(string aFormat, params object[] aArgs)
		{
			Write(LogType.Warning, string.Format(aFormat, aArgs));
		}

		public static void LogError(object aMessage)
		{
			Write(LogType.Error, aMessage);
		}

		public static void LogException(Exception aException)
		{
			string text = aException.GetType().Name + ": " + aException.Message;
			Console.WriteLine(text + Environment.NewLine + aException.StackTrace);
			Application.RaiseLogMessageReceived(text, aException.StackTrace ?? string.Empty, LogType.Exception);
		}
	}
}
