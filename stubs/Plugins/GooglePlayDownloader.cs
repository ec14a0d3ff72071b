// Stand-in for the Google Play OBB Downloader plug-in (customised with DeleteOldMainOBB), written for this build: not Android, so no expansion file is fetched.
public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() { return false; }

	// Null: no external storage mounted.
	public static string GetExpansionFilePath() { return null; }

	public static string GetMainOBBPath(string expansionFilePath) { return null; }

	public static bool DeleteOldMainOBB(string expansionFilePath) { return false; }

	public static void FetchOBB() { }
}
