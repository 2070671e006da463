using System;
using System.Collections;
using System.IO;
using com.garrarel.snowstorm.versioning.loaders;
using UnityEngine;

namespace com.garrarel.snowstorm.versioning.unity.loaders
{
	/// <summary>
	/// Loads versioned JSON files from a base URL or a local folder, through coroutines run by a T
	/// component added to the host object; the text arrives on a later frame. A remote file already
	/// in the WwwCache for its version is read from there, and a downloaded one is written to it.
	/// A local folder (a plain path or a file:// address) is read as it is, without the cache.
	/// </summary>
	public class UnityJSONLoader<T> : IJSONLoader, IDisposable where T : MonoBehaviour
	{
		private readonly string m_BasePath;
		private T m_Script;

		public UnityJSONLoader(string aBasePath, GameObject aHost)
		{
			m_BasePath = aBasePath;
			m_Script = aHost.AddComponent<T>();
		}

		public void Load(string aPath, int aVersion, Action<string> aOnLoaded)
		{
			m_Script.StartCoroutine(IsRemote(m_BasePath) ? LoadRemoteRoutine(aPath, aVersion, aOnLoaded) : LoadLocalRoutine(aPath, aOnLoaded));
		}

		private static bool IsRemote(string aPath)
		{
			return aPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || aPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
		}

		private IEnumerator LoadLocalRoutine(string aPath, Action<string> aOnLoaded)
		{
			yield return null;

			var path = m_BasePath + aPath;
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				path = new Uri(path).LocalPath;
			}

			string text = null;
			try
			{
				text = File.ReadAllText(path);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("Could not load " + path + ": " + e.Message);
			}
			aOnLoaded(text);
		}

		private IEnumerator LoadRemoteRoutine(string aPath, int aVersion, Action<string> aOnLoaded)
		{
			var fileName = aPath.Contains("/") ? aPath.Substring(aPath.LastIndexOf('/')) : "/" + aPath;
			var isCached = WwwCache.IsCached(fileName, aVersion);
			var url = isCached ? WwwCache.GetCachedUrl(fileName, aVersion) : m_BasePath + aPath;

			using (var www = new WWW(url))
			{
				yield return www;

				if (!string.IsNullOrEmpty(www.error))
				{
					UnityEngine.Debug.LogWarning("Could not load " + url + ": " + www.error);
					aOnLoaded(null);
					yield break;
				}

				if (!isCached)
				{
					WwwCache.WriteCache(fileName, aVersion, www.bytes);
				}
				aOnLoaded(www.text);
			}
		}

		public void Dispose()
		{
			if (m_Script != null)
			{
				UnityEngine.Object.Destroy(m_Script);
				m_Script = null;
			}
		}
	}
}
