// Stand-in for Unity's UnityEngine.AndroidJavaObject (engine not rebuilt): no Java VM here, so calls return default values.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string aClassName, params object[] aArgs)
		{
		}

		public T Call<T>(string aMethodName, params object[] aArgs)
		{
			return default(T);
		}

		public T GetStatic<T>(string aFieldName)
		{
			return default(T);
		}

		public T CallStatic<T>(string aMethodName, params object[] aArgs)
		{
			return default(T);
		}
	}
}
