/*
 * Checks the remote or offline census for a new version and loads any templates whose census
 * entries are new or have a higher version. SetupTemplateManager sets the content host and calls
 * CheckForUpdates. That method subscribes a one-shot handler to the census event and calls
 * FetchLatestTemplateCensus, which builds paths and has LoadCensus snapshot the cached census
 * items before loading the census file. If the census version changed, FetchLatestTemplates
 * compares the cache against that snapshot and hands the changed TEMPLATE items to the
 * TemplateLoader. Load results travel back through the file events and end as an
 * OnCheckForUpdateComplete code.
 */
using BelmeZa;
using frima.common.caching;
using frima.common.patterns;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


using com.garrarel.snowstorm.template;
using com.garrarel.snowstorm.versioning.census;
using com.garrarel.snowstorm.versioning.unity.loaders;
using com.garrarel.snowstorm.versioning.unity.loaders.scripts;
using com.garrarel.snowstorm.versioning;
using com.garrarel.snowstorm.template.loaders;
using com.garrarel.snowstorm.versioning.loaders;


public class TemplateManager : MonoSingleton<TemplateManager>
{
    /// <summary>
    /// The placeholder is filled with the content host URL, or with OfflineModePath in offline
    /// mode.
    /// </summary>
    const string VersionablesFolderPath = "{0}/versionables";
    /// <summary>
    /// For example, census version 3 formats to "versioning/V3/census.json", relative to the
    /// loader's base folder.
    /// </summary>
    const string TemplatesCensusFilePath = "versioning/V{0}/census.json";

    /// <summary>
    /// The placeholder receives the result of GetServerURLName.
    /// </summary>
    const string ServerURL = "http://dev-cms.example/{0}";
    const string LocalURL = "SnowstormTemplates";

    [ReadOnly]
    public bool IsOfflineMode;

    public bool IsEnabled = true;

    [ReadOnly]
    public int CensusVersion;

    /// <summary>
    /// A value above -1 replaces GameStatusData.LatestCensusVersion when the census version is
    /// chosen, and -1 means the latest version is used.
    /// </summary>
    public int ForcedVersion = -1;

    /// <summary>
    /// This is read only when Init builds mTemplateLoader, so later changes do not reach that
    /// loader.
    /// </summary>
    public ushort Parallelism = 5;

    public string OfflineModePath;

    public EServer SelectedServer;

    /// <summary>
    /// Event triggered when census is loaded.
    /// </summary>
    public event Action<ETemplateErrorCode> OnTemplateCensusUpdated;

    /// <summary>
    /// Event triggered when a single file is loaded.
    /// </summary>
    public event Action OnTemplateSingleFileUpdated;

    /// <summary>
    /// Event triggered when late loading is finished.
    /// </summary>
    public event Action<ETemplateErrorCode> OnTemplateFilesUpdated;


    public event Action<ETemplateErrorCode> OnCheckForUpdateComplete;

    private TemplateLoader mTemplateLoader;
    /// <summary>
    /// The loading state is kept from TemplateLoader.Load so that OnTemplateFileLoaded can cancel
    /// the whole load.
    /// </summary>
    private CensusItemLoader<Template>.ILoadingState mLoadingState;

    /// <summary>
    /// The loader is created lazily in LoadCensus with mTemplateFilesPath as its base, and the
    /// template load reuses it. Setting it to null makes the next census load rebuild it with the
    /// current path.
    /// </summary>
    private UnityJSONLoader<JSONLoadingScript> mJsonLoader;
    private CensusCache mCensusCache;

    private string mTemplateFilesPath;

    /// <summary>
    /// This is a snapshot of the cache values taken just before a census load, and it is the
    /// baseline that FilterNewAndAddedCensusItems compares against.
    /// </summary>
    private List<CensusItem> mOldCensusItems;
    private int mPreviousCensusVersion;

    private ETemplateErrorCode m_ErrorCode;

    private bool m_ProcessCompleted;

    protected new void OnDestroy()
    {
        OnTemplateCensusUpdated = null;
        OnTemplateFilesUpdated = null;

        if(mJsonLoader != null)
              mJsonLoader.Dispose();

        if (mCensusCache != null)
            mCensusCache.Clear();

        base.OnDestroy();
    }

    string GetServerURLName()
    {
        // DESIGN and any unlisted server both map to "dev", the same as DEV.
        switch(SelectedServer)
        {
            case EServer.DEV: return "dev";
            case EServer.QA: return "qa";
            case EServer.DESIGN: return "dev";
            default: return "dev";
        }
    }

    protected override void Init()
    {
        mTemplateLoader = new TemplateLoader(Parallelism);
        mCensusCache = Singleton<CensusCache>.Instance;
        IsFirstTemplatesLoading = true;

       
        // A fresh GameStatusData replaces the old one here. Until something else updates it, the
        // census fetched is version 1.
        ApplicationManager.Instance.GameStatusData = new GameStatusData();

        ApplicationManager.Instance.GameStatusData.LatestCensusVersion = 1;
    }



    public void SetupTemplateManager(bool aForceOfflineMode = false)
    {
        // ContentHostUrl has to be set before CheckForUpdates, because FetchLatestTemplateCensus
        // reads it to build the versionables folder.
        ApplicationManager.Instance.GameStatusData.ContentHostUrl = string.Format(ServerURL, GetServerURLName());

        m_ProcessCompleted = false;

        mPreviousCensusVersion = 0;        

        if (aForceOfflineMode)
        {
            UnityEngine.Debug.LogWarning("WARNING: SnowStorm has been switched to offline mode!");
            IsOfflineMode = true;
            // Clearing the loader makes LoadCensus create a new one rooted at the offline folder.
            mJsonLoader = null;
        }

        CheckForUpdates();
    }

    public int CensusItemsCount { get; private set; }

    /// <summary>
    /// Boolean whenever all the templates are loaded.
    /// </summary>
    public bool IsTemplatesLoaded
    {
        get;
        private set;
    }


    public bool IsFirstTemplatesLoading
    {
        get;
        private set;
    }

    public Cache<Template, string>.SecondaryKey<Type> TypesToTemplatesCache { get; private set; }

    public ETemplateErrorCode ErrorCode
    {
        get { return m_ErrorCode; }
    }

    public bool ProcessCompleted
    {
        get
        {
            return m_ProcessCompleted;
        }
    }

    protected void Start()
    {
        // Each template is keyed by the class that derives directly from Template in its
        // hierarchy. For C : B : Template the key is B. An instance of exactly Template walks past
        // object to null, so its key is null.
        TypesToTemplatesCache = Singleton<com.garrarel.snowstorm.template.TemplateManager>.Instance.TemplateCache.Cache
                                                                                  .AddSecondaryKey(template =>
                                                                                    {
                                                                                        var templateType = typeof(Template);
                                                                                        var type = template.GetType();
                                                                                        while (type != null && type.BaseType != templateType) type = type.BaseType;
                                                                                        return type;
                                                                                    });
    }

    /// <summary>
    /// Loads the template census according to TemplatesManager settings.
    /// </summary>
    public void FetchLatestTemplateCensus()
    {
        // When disabled, Success is reported without changing CensusVersion. CheckForUpdates has
        // just copied that version, so OnCheckForUpdates reports NoUpdateRequire.
        if (!IsEnabled)
        {
            RaiseTemplateCensusUpdated(ETemplateErrorCode.Success);
            return;
        }

        mTemplateFilesPath = string.Format(VersionablesFolderPath, ApplicationManager.Instance.GameStatusData.ContentHostUrl);

        CensusVersion = ForcedVersion > -1 ? ForcedVersion : ApplicationManager.Instance.GameStatusData.LatestCensusVersion;

        var censusPath = BuildCensusPath(CensusVersion);

        // Offline mode replaces only the base folder, and the relative census path stays the same.
        if (IsOfflineMode)
        {
            mTemplateFilesPath = string.Format(VersionablesFolderPath, OfflineModePath);
        }

        // The trailing slash lets relative census and template paths append directly to the base
        // folder.
        if (!mTemplateFilesPath.EndsWith("/"))
            mTemplateFilesPath += "/";

        LoadCensus(censusPath);
    }

    private void LoadCensus(string aCensusPath)
    {
        if (mJsonLoader == null)
        {
            mJsonLoader = new UnityJSONLoader<JSONLoadingScript>(mTemplateFilesPath, gameObject);
        }
        
        // This snapshot must be taken before the census is loaded so that FetchLatestTemplates can
        // see which items changed.
        mOldCensusItems = new List<CensusItem>(mCensusCache.Cache.Values);
        CensusLoadingUtils.Load(aCensusPath, CensusVersion, mJsonLoader, OnCensusFileLoaded);
    }

    private void OnCensusFileLoaded(bool aIsCensusLoaded)
    {
        if (!aIsCensusLoaded)
        {
            Debug.Log("Census file not loaded.");

            RaiseTemplateCensusUpdated(ETemplateErrorCode.CensusFileNotLoaded);
        }
        else
        {
            Debug.Log("Census file was properly loaded.");
            // The count comes from the cache after the load.
            CensusItemsCount = mCensusCache.Cache.Values.Count;
            RaiseTemplateCensusUpdated(ETemplateErrorCode.Success);
        }
    }

    private void RaiseTemplateCensusUpdated(ETemplateErrorCode aErrorCode)
    {
        if (OnTemplateCensusUpdated != null)
        {
            OnTemplateCensusUpdated(aErrorCode);
        }
    }

    public void FetchLatestTemplates()
    {
        if (!IsEnabled)
        {
            RaiseTemplateFilesUpdated(ETemplateErrorCode.TemplateFilesLoadedFaked);
            return;
        }
        var censusItems = mCensusCache.Cache.Values;
        // Only items that are new or have a higher version than in the snapshot are kept, and then
        // only those typed "TEMPLATE".
        var newCensusItems = FilterNewAndAddedCensusItems(mOldCensusItems, censusItems)
                            .ToList()
                            .Where(ci => ci.CensusItemType == "TEMPLATE");
        mLoadingState = mTemplateLoader.Load(newCensusItems, mJsonLoader, OnTemplateFilesLoadingComplete, OnTemplateFileLoaded);
    }

    private void OnTemplateFilesLoadingComplete(CensusItemLoader<Template>.ILoadingState aLoadingState)
    {
        IsFirstTemplatesLoading = false;
        IsTemplatesLoaded = true;
        RaiseTemplateFilesUpdated(ETemplateErrorCode.Success);
    }

    private void OnTemplateFileLoaded(CensusItem aCensusItem, Template aTemplate)
    {
        // A null template counts as a failure only when CName resolves to a type. In that case the
        // whole load is cancelled and failure is reported. Otherwise the miss is ignored and
        // loading continues.
        if (aTemplate == null)
        {
            var assetType = Type.GetType(aCensusItem.CName);
            if (assetType != null)
            {
                mLoadingState.Cancel();
                RaiseTemplateFilesUpdated(ETemplateErrorCode.TemplateFilesLoadingFailed);
            }
        }
        else
        {
            RaiseTemplateSingleFileUpdated();
        }
    }

    private void RaiseTemplateSingleFileUpdated()
    {
        if (OnTemplateSingleFileUpdated != null)
        {
            OnTemplateSingleFileUpdated();
        }
    }

    private void RaiseTemplateFilesUpdated(ETemplateErrorCode aErrorCode)
    {
        if (OnTemplateFilesUpdated != null)
        {
            OnTemplateFilesUpdated(aErrorCode);
        }
    }

    /// <summary>
    /// The current version is recorded before fetching so that the handler can detect a change. The
    /// handler is subscribed first because the disabled path raises the event synchronously inside
    /// FetchLatestTemplateCensus.
    /// </summary>
    public void CheckForUpdates()
    {
        mPreviousCensusVersion = CensusVersion;
        OnTemplateCensusUpdated += OnCheckForUpdates;
        FetchLatestTemplateCensus();
    }

    private void OnCheckForUpdates(ETemplateErrorCode aErrorCode)
    {
        // The handler removes itself so that each CheckForUpdates call reacts to exactly one
        // census result.
        OnTemplateCensusUpdated -= OnCheckForUpdates;

        m_ErrorCode = aErrorCode;

        if (aErrorCode == ETemplateErrorCode.Success)
        {
            // For example, on the first check CensusVersion starts at 0 and the fetch sets it to
            // 1, which is a change, so an update starts. A repeat check records 1 and fetches 1
            // again, so NoUpdateRequire is reported.
            if(CensusVersion != mPreviousCensusVersion)
            {
                mPreviousCensusVersion = CensusVersion;
                RaiseCheckForUpdateComplete(ETemplateErrorCode.UpdateStarted);
                // Subscribing before FetchLatestTemplates catches the synchronous
                // TemplateFilesLoadedFaked result raised when the manager is disabled.
                OnTemplateFilesUpdated += OnTemplatesFilesUpdateComplete;
                FetchLatestTemplates();
            }
            else
            {
                RaiseCheckForUpdateComplete(ETemplateErrorCode.NoUpdateRequire);
            }
        }
        else
        {
            RaiseCheckForUpdateComplete(ETemplateErrorCode.CensusInformationNotFetched);
        }

        // This becomes true once the census outcome is handled, even while template files are
        // still loading.
        m_ProcessCompleted = true;
    }

    private void OnTemplatesFilesUpdateComplete(ETemplateErrorCode aErrorCode)
    {
        OnTemplateFilesUpdated -= OnTemplatesFilesUpdateComplete;

        // Any code other than Success, including TemplateFilesLoadedFaked and
        // TemplateFilesLoadingFailed, becomes UpdateFailed.
        RaiseCheckForUpdateComplete(aErrorCode == ETemplateErrorCode.Success ? ETemplateErrorCode.UpdateComplete : ETemplateErrorCode.UpdateFailed);
    }

    private void RaiseCheckForUpdateComplete(ETemplateErrorCode aErrorCode)
    {
        if (OnCheckForUpdateComplete != null)
        {
            OnCheckForUpdateComplete(aErrorCode);
        }
    }

    public void CheckForLocalTemplatesWipe()
    {
        if (!ApplicationManager.Instance.GameStatusData.IsTemplateReset)
        {
            return;
        }
    }

    /// <summary>
    /// The caching folder under persistentDataPath is deleted recursively. Exceptions are logged
    /// and not rethrown.
    /// </summary>
    public void ClearLocalTemplates()
    {
        try
        {
            string directoryPath = UnityEngine.Application.persistentDataPath + "/caching";

            if (Directory.Exists(directoryPath))
            {
                Directory.Delete(directoryPath, true);
            }
        }

        catch (Exception e)
        {
            Debug.Log("Failed to clear local Templates (reason: " + e.Message + ")");
        }
    }

    private string BuildCensusPath(int aCensusVersion)
    {
        return string.Format(TemplatesCensusFilePath, aCensusVersion);
    }

    /// <summary>
    /// For example, old {A:1, B:2} and new {A:2, B:2, C:1} give A and C. ToDictionary throws if the
    /// old items repeat an Id. The filter is deferred and runs when the result is enumerated.
    /// </summary>
    private IEnumerable<CensusItem> FilterNewAndAddedCensusItems(IEnumerable<CensusItem> aOldCensusItems, IEnumerable<CensusItem> aNewCensusItems)
    {
        var oldVersionsById = aOldCensusItems.ToDictionary(ci => ci.Id, ci => ci.Version);

        return aNewCensusItems.Where(item =>
                                     {
                                         int oldVersion;
                                         if (oldVersionsById.TryGetValue(item.Id, out oldVersion))
                                             return item.Version > oldVersion;
                                         return true;
                                     });
    }
}
