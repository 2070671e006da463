// Stand-in for Unity's UnityEngine.Resources (engine not rebuilt): asset loading from the Resources descriptions comes with a later issue.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string aPath, Type aSystemTypeInstance)
		{
			throw new NotImplementedException();
		}

		public static T Load<T>(string aPath) where T : Object
		{
			return (T)Load(aPath, typeof(T));
		}

		public static Object[] LoadAll(string aPath, Type aSystemTypeInstance)
		{
			throw new NotImplementedException();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}
}
