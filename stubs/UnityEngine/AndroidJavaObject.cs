// Stand-in for Unity's UnityEngine.AndroidJavaObject (engine not rebuilt): no Java VM here. An object got from a static field or a call
// is a handle named after it; android.provider.Settings.System.getInt(resolver, name) reads the device's setting named by that handle
// from the GAME_ANDROID_<NAME> variable (0 when unset); other calls return default values.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		private readonly string m_Name;

		public AndroidJavaObject(string aClassName, params object[] aArgs)
		{
			m_Name = aClassName;
		}

		public T Call<T>(string aMethodName, params object[] aArgs)
		{
			return Answer<T>(aMethodName, aArgs);
		}

		public T GetStatic<T>(string aFieldName)
		{
			return Answer<T>(aFieldName, null);
		}

		public T CallStatic<T>(string aMethodName, params object[] aArgs)
		{
			return Answer<T>(aMethodName, aArgs);
		}

		private T Answer<T>(string aMember, object[] aArgs)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(aMember);
			}
			if (m_Name == "android/provider/Settings$System" && aMember == "getInt" && typeof(T) == typeof(int))
			{
				int value;
				int.TryParse(Environment.GetEnvironmentVariable("GAME_ANDROID_" + ((AndroidJavaObject)aArgs[1]).m_Name), out value);
				return (T)(object)value;
			}
			return default(T);
		}
	}
}
