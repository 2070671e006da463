/*
 * Fetches a JSON file over HTTP to learn the server's app version and compares it with the version
 * compiled into the app. Construction starts a fetch with no callback on the Game singleton's
 * coroutine runner. Later GetOnlineVersion calls answer from the cached value once a fetch has
 * stored it, and start a new fetch otherwise. A fetch counts as successful only if the JSON holds
 * the version key.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using com.garrarel.coltexpress;

public class OnlineVersionChecker : MonoBehaviour
{
	//STATIC
	public const int ONLINE_APP_VERSION = 2;
	private const string FILE_PATH = "https://versions.example/";
	private const string FILE_NAME = "OnlineVersion.json";
	
	private const string VERSION_KEY = "OnlineVersion";
	
	// Use this for initialization
	public OnlineVersionChecker()
    {		
		FetchJSONData();
	}
	
	private bool m_dataAcquired = false;
	private int m_serverVersion = -1;
	
	/// <summary>
	/// Reports (fetch succeeded, app is current). With ONLINE_APP_VERSION 2, a server version of 2
	/// gives (true, true), 3 gives (true, false), and a failed fetch gives (false, false).
	/// </summary>
	public void HasLatestVersion(System.Action<bool, bool> callback)
    {
		GetOnlineVersion((bool success, int version) => {
			HasLatestVersionCallback(success, version, callback);
		});
	}
	
	private void HasLatestVersionCallback(bool success, int version, System.Action<bool, bool> callback)
    {
		callback(success, success && version <= ONLINE_APP_VERSION);
	}
	
	public void GetOnlineVersion(System.Action<bool, int> callback)
    {
		if (m_dataAcquired)
        {
			callback(true, m_serverVersion);
			return;
		}
		FetchJSONData(callback);
	}
	
	private void FetchJSONData(System.Action<bool, int> callback = null)
    {
		MonoSingleton<Game>.Instance.StartCoroutine(FetchJSONDataCoroutine(callback));
	}
	
	private IEnumerator FetchJSONDataCoroutine(System.Action<bool, int> callback = null)
    {
		WWW www = new WWW(FILE_PATH + FILE_NAME);
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)){
			Debug.LogError(www.error);
			m_dataAcquired = false;
		} else {
			Hashtable json = JSON.JsonDecode(www.bytes) as Hashtable;
			if (json != null)
				DecriptJson(json);
		}
		
		// When the fetch fails or the key is missing, the callback receives -1 as the version.
		if (callback != null)
			callback(m_dataAcquired, (m_dataAcquired) ? m_serverVersion : -1);
	}
	
	private void DecriptJson(Hashtable json)
    {
		if (json.ContainsKey(VERSION_KEY)){
			m_serverVersion = (int)json[VERSION_KEY];
			m_dataAcquired = true;
		}
	}
}
