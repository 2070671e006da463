using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Wrapper to download expansion files from Google Play
/// 
/// This is a small abstraction layer around the GooglePlayDownloader plugin.
/// It will obtain the expansion files from Google Play automatically.
/// </summary>
public class ObbDownloader : MonoBehaviour
{
    private string m_ExpPath;
    private bool m_DownloadStarted;

    public event Action<string> LoadingError;
    public event Action LoadingDone;

    /// <summary>
    /// Copying the delegate first keeps a listener removed on another thread from leaving a null
    /// handler between check and call.
    /// </summary>
    protected virtual void OnLoadingError(string aError)
    {
        var handler = LoadingError;
        if (handler != null) handler(aError);
    }

    protected virtual void OnLoadingDone()
    {
        var handler = LoadingDone;
        if (handler != null) handler();
    }

    /// <summary>
    /// Check if there is any storage space left for the expansion files
    /// Inspect GooglePlayDownloader.GetExpansionFilePath() in code for more information
    /// </summary>
    /// <returns>true if the storage is available</returns>
    public bool IsStorageAvailable()
    {
        // Caches the expansion path, which IsObbAlreadyDownloaded and DownloadObb pass on, so call
        // this first.
        m_ExpPath = GooglePlayDownloader.GetExpansionFilePath();
        
        return m_ExpPath != null;
    }

    /// <summary>
    /// Check if the apk with expansion files are already downloaded
    /// Inspect GooglePlayDownloader.GetMainOBBPath() in code for more information
    /// </summary>
    /// <returns>true if the obb are already downloaded into phone</returns>
    public bool IsObbAlreadyDownloaded()
    {
        string lMainObbPath = GooglePlayDownloader.GetMainObbPath(m_ExpPath);
        return (lMainObbPath != null);
    }
    /// <summary>
    /// Fetch only the main expansion file
    /// </summary>
    /// <returns>The routine that must be passed to StartCoroutine</returns>
    public IEnumerator DownloadObb()
    {
        // Polls every half second until the main file path is known; if it never appears, this
        // loop never ends and neither event fires.
        GooglePlayDownloader.FetchObb();

        string lMainPath;
        do
        {
            yield return new WaitForSeconds(0.5f);
            lMainPath = GooglePlayDownloader.GetMainObbPath(m_ExpPath);
        } while (lMainPath == null);

        // Guards against a second run of this routine loading the file again; only the first run
        // to get here raises LoadingDone or LoadingError.
        if (!m_DownloadStarted)
        {
            m_DownloadStarted = true;

            string mainUri = "file://" + lMainPath;
            // Version 0 is the cache key, so a file already cached under that version is served
            // from cache instead of being read again.
            WWW lObbLoader = WWW.LoadFromCacheOrDownload(mainUri, 0);

            yield return lObbLoader;

            if (lObbLoader.error != null)
            {
                OnLoadingError(lObbLoader.error);
            }
            else
            {
                OnLoadingDone();
            }
        }
    }
}
