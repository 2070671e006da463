using System.IO;
using UnityEngine;

namespace com.garrarel.snowstorm.versioning.unity
{
	/// <summary>
	/// Local copies of versioned files, under persistentDataPath/caching/&lt;version&gt;. A file is
	/// named by its census file name with a leading slash, for example "/census.json".
	/// </summary>
	public static class WwwCache
	{
		public static string GetCachedUrl(string aFileName, int aVersion)
		{
			var path = GetCachedPath(aFileName, aVersion);
			return (path.StartsWith("/") ? "file://" : "file:///") + path;
		}

		public static bool IsCached(string aFileName, int aVersion)
		{
			return File.Exists(GetCachedPath(aFileName, aVersion));
		}

		public static void WriteCache(string aFileName, int aVersion, byte[] aBytes)
		{
			var path = GetCachedPath(aFileName, aVersion);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, aBytes);
		}

		private static string GetCachedPath(string aFileName, int aVersion)
		{
			return Application.persistentDataPath + "/caching/" + aVersion + aFileName;
		}
	}
}
