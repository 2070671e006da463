using System;
using System.Collections;
using com.garrarel.snowstorm.versioning.loaders;
using UnityEngine;

namespace com.garrarel.snowstorm.versioning.unity.loaders
{
	/// <summary>
	/// Loads versioned JSON files from a base URL or folder, through coroutines run by a T
	/// component added to the host object. A file already in the WwwCache for its version is read
	/// from there; a downloaded one is written to it.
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
			m_Script.StartCoroutine(LoadRoutine(aPath, aVersion, aOnLoaded));
		}

		private IEnumerator LoadRoutine(string aPath, int aVersion, Action<string> aOnLoaded)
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
