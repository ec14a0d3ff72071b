/// <summary>
/// The app's bundle identifier and version (GameVersion holds the version).
/// </summary>
public static class BundleInfo
{
	private const string IDENTIFIER = "com.quanezo.torderio.elite";

	public static string Identifier()
	{
		return IDENTIFIER;
	}

	public static string Version()
	{
		return Utils.GetGameVersion();
	}
}
