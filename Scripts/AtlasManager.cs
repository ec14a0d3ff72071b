using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chooses the HD or SD art for the device: each master atlas under Resources/Atlases is pointed
/// (UIAtlas.replacement) at "HD/<name> HD" or "SD/<name> SD", a trailing " Master" dropped from
/// the name.
/// </summary>
public static class AtlasManager
{
	private const string ATLAS_PATH = "Atlases/";

	private static Dictionary<string, AtlasVersions> m_versions = new Dictionary<string, AtlasVersions>();
	private static Dictionary<string, UIAtlas> m_atlases = new Dictionary<string, UIAtlas>();

	/// <summary>
	/// HD art for screens more than 768 pixels high (the UI is laid out for 768).
	/// </summary>
	public static bool UseHD()
	{
		return Mathf.Min(Screen.width, Screen.height) > 768;
	}

	public static UIAtlas GetAtlas(string sName)
	{
		UIAtlas atlas;
		if (!m_atlases.TryGetValue(sName, out atlas) || atlas == null)
		{
			atlas = Resources.Load(ATLAS_PATH + sName, typeof(UIAtlas)) as UIAtlas;
			if (atlas == null)
			{
				return null;
			}
			m_atlases[sName] = atlas;
			GetVersions(sName);
		}
		return atlas;
	}

	/// <summary>
	/// Points master at its HD or SD variant; with no paths given they follow from its name.
	/// </summary>
	public static void DetermineAtlasVersion(UIAtlas master, string sHDPath = "", string sSDPath = "")
	{
		if (master == null)
		{
			return;
		}
		AtlasVersions versions = GetVersions(master.name);
		if (!string.IsNullOrEmpty(sHDPath))
		{
			versions.HD = sHDPath;
		}
		if (!string.IsNullOrEmpty(sSDPath))
		{
			versions.SD = sSDPath;
		}
		master.replacement = Resources.Load(ATLAS_PATH + (UseHD() ? versions.HD : versions.SD), typeof(UIAtlas)) as UIAtlas;
	}

	/// <summary>
	/// Re-applies the choice to every master loaded so far (after the universe changes).
	/// </summary>
	public static void UpdateAtlases()
	{
		foreach (KeyValuePair<string, UIAtlas> entry in m_atlases)
		{
			DetermineAtlasVersion(entry.Value);
		}
	}

	private static AtlasVersions GetVersions(string sMaster)
	{
		AtlasVersions versions;
		if (!m_versions.TryGetValue(sMaster, out versions))
		{
			string sBase = sMaster.EndsWith(" Master") ? sMaster.Substring(0, sMaster.Length - 7) : sMaster;
			versions = new AtlasVersions();
			versions.Master = sMaster;
			versions.HD = "HD/" + sBase + " HD";
			versions.SD = "SD/" + sBase + " SD";
			m_versions[sMaster] = versions;
		}
		return versions;
	}
}
