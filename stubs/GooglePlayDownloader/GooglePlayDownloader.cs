// Stand-in for the GooglePlayDownloader plugin (Android OBB expansion files): not on Android here, so no storage and no file.
public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainObbPath(string aExpansionFilePath)
	{
		return null;
	}

	public static void FetchObb()
	{
	}
}
