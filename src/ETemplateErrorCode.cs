/// <summary>
/// Outcomes of loading and updating template files, with Success first at zero.
/// </summary>
public enum ETemplateErrorCode
{
	Success,
	CensusFileNotLoaded,
	CensusInformationNotFetched,
	TemplateFilesLoadedFaked,
	TemplateFilesLoadingFailed,
	UpdateStarted,
	NoUpdateRequire,
	UpdateComplete,
	UpdateFailed
}
