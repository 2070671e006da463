using System;
using BelmeZa;

/// <summary>
/// The maker's log front. Being in the global namespace, it is found before UnityEngine.Debug
/// wherever UnityEngine is imported at file level, and hands every line on to it.
/// </summary>
public static class Debug
{
	public static bool isDebugBuild
	{
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	public static void Log(object aMessage)
	{
		UnityEngine.Debug.Log(aMessage);
	}

	public static void LogWarning(object aMessage)
	{
		UnityEngine.Debug.LogWarning(aMessage);
	}

	public static void LogWarningFormat(string aFormat, params object[] aArgs)
	{
		UnityEngine.Debug.LogWarningFormat(aFormat, aArgs);
	}

	public static void LogError(object aMessage)
	{
		UnityEngine.Debug.LogError(aMessage);
	}

	/// <summary>
	/// The logger name is the type's full name, followed by the sub-name after a dot when one is
	/// given.
	/// </summary>
	public static string GenerateLoggerName(Type aType, string aSubName)
	{
		return string.IsNullOrEmpty(aSubName) ? aType.FullName : aType.FullName + "." + aSubName;
	}

	public static InternalLogWrapper GetInternalLogger(string aName)
	{
		return new InternalLogWrapper(aName);
	}
}
