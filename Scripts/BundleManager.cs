using UnityEngine;
using System.IO;

/// <summary>
/// Downloaded content (DLC bundles) lives in a folder under the app's persistent data.
/// </summary>
public static class BundleManager
{
	public static string GetDLCPath()
	{
		string sPath = Application.persistentDataPath + "/DLC";
		Directory.CreateDirectory(sPath);
		return sPath;
	}
}
