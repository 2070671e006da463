/*
 * Checks for Android permission to write to external storage before fetching the OBB expansion
 * file. If the permission is missing, it asks for it, first showing a rationale when the platform
 * says one is needed, and kills the process if the request is refused. With the permission held,
 * StartWithPermission uses the ObbDownloader on the same GameObject. It loads m_NextScene at once
 * if the OBB is already present; otherwise it enables the ObbBackground, subscribes to the
 * downloader's events and runs its DownloadObb coroutine, and the LoadingDone event then loads the
 * next scene.
 */
using UnityEngine;

public class ObbDownloadScreen : MonoBehaviour
{	
	public string m_NextScene = "ApplicationLauncher" ;	// The scene to launch after the OBB get downloaded
	
	// Use this for initialization
	void Start () 	{
        // A result of 0 is taken as granted, the same convention ProcessResult applies to
        // res.result.
        if (PermissionPlugin.CheckSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE") == 0)
        {
            StartWithPermission();
        }
        else
        {
            if(PermissionPlugin.ShouldShowRequestPermissionRationale("android.permission.WRITE_EXTERNAL_STORAGE"))
            {
                // RequestPermission is handed over as the callback, so the system request only
                // appears after the rationale has been dismissed.
                PermissionPlugin.ShowRationale("storage_permission_reason",RequestPermission);
            }
            else
            {
                // No rationale is needed, so ask directly; a permanent refusal is handled in ProcessResult.
                RequestPermission();
            }
        }
    }

    void RequestPermission()
    {
        PermissionPlugin.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE", ProcessResult);
    }

    void ProcessResult(string jsonResult)
    {
        var res = PermissionPlugin.ParseResult(jsonResult);
        if (res.result == 0)
        {
            StartWithPermission();
        }
        else
        {
            // After a refusal, the process is killed at once if a rationale is still wanted;
            // otherwise the "missing_storage_permission" message is shown first, with
            // CloseApplication as its callback.
            if(PermissionPlugin.ShouldShowRequestPermissionRationale("android.permission.WRITE_EXTERNAL_STORAGE"))
            {
                CloseApplication();
            }
            else
            {
                PermissionPlugin.ShowRationale("missing_storage_permission",CloseApplication);
            }
        }
    }

    void CloseApplication()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
	
	void StartWithPermission()
	{
	    // Both ObbDownloader and ObbBackground are fetched from this same GameObject, so they must
	    // be attached beside this component.
	    ObbDownloader lObbDownloader = gameObject.GetComponent<ObbDownloader>();
        if (lObbDownloader.IsStorageAvailable())
        {
            if (lObbDownloader.IsObbAlreadyDownloaded())
            {
                Application.LoadLevel(m_NextScene);
            }
            else
            {
                // The background is switched on here only when a download is needed, overriding
                // ObbBackground's own Start, which leaves it enabled only when it has a texture.
                gameObject.GetComponent<ObbBackground>().enabled = true;
                // The handlers are attached before the coroutine starts, so a completion or error
                // raised during the download reaches them.
                lObbDownloader.LoadingDone += OnLoadingDone;
                lObbDownloader.LoadingError += OnLoadingError;
                StartCoroutine(lObbDownloader.DownloadObb());
            }
        }
        else { Debug.LogError("Storage is not available !"); }
	}
	
	void OnDestroy()
	{
        // The handlers are detached so the downloader holds no delegate to this destroyed
        // component.
        ObbDownloader lObbDownloader = gameObject.GetComponent<ObbDownloader>();
        lObbDownloader.LoadingDone -= OnLoadingDone;
        lObbDownloader.LoadingError -= OnLoadingError;
	}
	
	
	void OnLoadingDone()
	{
		Application.LoadLevel(m_NextScene);
	}
	
	void OnLoadingError(string aError)
	{
		// A failed download is only logged; no scene change happens, so the download screen stays
		// up.
		Debug.LogError(aError);
	}
}
