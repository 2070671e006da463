// Stand-in for the GooglePlayDownloader plugin (Android OBB expansion files): no Google Play here. The shared storage is the
// persistent data path, the expansion files are in its obb folder, and the main file (main.<version>.<package>.obb) is there
// once it is put there: FetchObb downloads nothing.
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	public static string GetMainObbPath(string aExpansionFilePath)
	{
		return Directory.Exists(aExpansionFilePath) ? Directory.GetFiles(aExpansionFilePath, "main.*.obb").FirstOrDefault() : null;
	}

	public static void FetchObb()
	{
		Debug.Log("GooglePlayDownloader: main expansion file asked for, awaited in " + GetExpansionFilePath());
	}
}
