/// <summary>
/// Serializable holder for build identification strings; DefaultValues sets the name and puts
/// question-mark placeholders in every other field.
/// </summary>
[System.Serializable]
public class BuildInfo
{
    public string BuildName;
    public string AndroidVersionCode;
    public string BuildNumber;
    public string Version;
    public string SvnRevision;
    public string IOSBuildNumber;

    public void DefaultValues()
    {
        BuildName = "Colt Express";
        AndroidVersionCode = "?";
        BuildNumber = "?";
        Version = "?.?.?";
        SvnRevision = "?";
        IOSBuildNumber = "?";
    }
}
