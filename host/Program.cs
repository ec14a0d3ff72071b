// The start: a console program that plays the Unity player's part. It lays each scene's root
// objects with the game's own components (fields at their code defaults), runs frames and reads
// typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Scenes
{
	public const string BOOT = "boot";

	// Each scene: root objects by name, each with the game's components the code expects there
	// (found by FindObjectOfType, GameObject.Find or an Instance singleton).
	static readonly Dictionary<string, string[][]> s_scenes = new Dictionary<string, string[][]>
	{
		{ BOOT, new[] {
			new[] { "Init", "Init" },
			new[] { "LogoSplash", "LogoSplash" },
			new[] { "GameVersion", "GameVersion" },
			new[] { "ObjectiveManager", "ObjectiveManager" } } },
		{ "property_check", new[] {
			new[] { "PropertyScreen", "PropertyScreen" } } },
		{ "LoadScreen", new[] {
			new[] { "LoadScreen", "LoadScreen" } } },
		// GameVersion: Utils.GetGameVersion (LogoSplash; AboutScreen, AppRatingManager in the menu).
		// Main Camera: Camera.main, under which SoundManager hangs its listener.
		{ "MainMenu", new[] {
			new[] { "Main Camera", "Camera" },
			new[] { "InitMainMenu", "InitMainMenu" },
			new[] { "GameVersion", "GameVersion" },
			new[] { "SoundManager", "SoundManager" },
			new[] { "FigureManager", "FigureManager" },
			// StoreManager is read in levels too (IngameStore) and rebuilt by PropertyScreen, so it
			// sits on this DontDestroyOnLoad object, whose duplicate on a reload destroys itself.
			new[] { "InAppPurchaseManager", "InAppPurchaseManager", "InAppPurchaseAndroid", "InAppPurchaseAmazon", "InAppPurchaseiOS", "StoreManager" },
			// The achievements sit on the manager's object, where it looks them up by GetComponent.
			new[] { "AchievementMgr", "AchievementMgr", "SurvivalGlory", "SurvivalMapsComplete", "SurvivalKills",
				"SurvivalBossKills", "SurvivalWaves", "SurvivalSingleAttack", "SurvivalOrbitalStrike", "KotHGlory",
				"KotHMapsComplete", "KotHKills", "KotHBossKills", "KotHWaves", "KotHSingleAttack", "KoTHStunWave" },
			new[] { "FlurryManager", "FlurryManager" },
			new[] { "PushNotificationManager", "PushNotificationManager" },
			new[] { "SharingManager", "SharingManager" },
			new[] { "MenuManager", "MenuManager" } } },
	};

	// A level scene (any name the code loads that is not listed above).
	static readonly string[][] s_level = new[] {
		new[] { "InitLevel", "InitLevel" },
		new[] { "ArenaManager", "ArenaManager" },
		new[] { "IngameUI", "IngameUI" },
		new[] { "IngamePause", "IngamePause" },
		new[] { "Main Camera", "Camera", "IsometricCamera", "IsometricController" } };

	public static void Lay(string sScene)
	{
		string[][] roots;
		if (!s_scenes.TryGetValue(sScene, out roots))
			roots = s_level;
		// As Unity loads a scene: every object first, then Awake/OnEnable once all are there.
		List<GameObject> laid = new List<GameObject>();
		foreach (string[] root in roots)
		{
			GameObject go = new GameObject(root[0]);
			go.SetActive(false);
			if (root[0] == "Main Camera")
				go.tag = "MainCamera";
			for (int i = 1; i < root.Length; i++)
			{
				if (go.AddComponent(root[i]) == null)
					Debug.LogWarning("Host: no component " + root[i] + " for " + root[0]);
			}
			laid.Add(go);
		}
		foreach (GameObject go in laid)
			go.SetActive(true);
		Debug.Log("Host: laid scene " + sScene);
	}

	public static void Boot()
	{
		// As the player does, the game's scripts assembly is loaded before the first scene.
		System.Reflection.Assembly.Load("Game");
		EngineHost.LevelLoader = Lay;
		Application.LoadLevel(BOOT);
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Boot();
		EngineHost.RunFrame();
		string sLine;
		while ((sLine = Console.ReadLine()) != null)
		{
			if (!Command(sLine.Trim()))
				break;
		}
		return 0;
	}

	// One typed command; false ends the run.
	public static bool Command(string sLine)
	{
		string[] words = sLine.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
		case "frames":
			EngineHost.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
			break;
		case "load":
			Application.LoadLevel(words[1]);
			EngineHost.RunFrame();
			break;
		case "prefs":
			foreach (KeyValuePair<string, string> pref in EngineHost.AllPrefs())
				Console.WriteLine(pref.Key + " = " + pref.Value);
			break;
		case "send":
			Send(words);
			EngineHost.RunFrame();
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("Host: unknown command " + words[0]);
			break;
		}
		return true;
	}

	// As an NGUI button's UIButtonMessage does: SendMessage to the named object.
	static void Send(string[] words)
	{
		if (words.Length < 3)
		{
			Console.WriteLine("Host: send OBJECT METHOD [ARG]");
			return;
		}
		GameObject go = GameObject.Find(words[1]);
		if (go == null)
		{
			Console.WriteLine("Host: no object " + words[1]);
			return;
		}
		// Nothing on the store's object is a tap: its methods are the platform store's answers.
		if (go.GetComponent("InAppPurchaseManager") != null || go.GetComponent("StoreManager") != null)
		{
			Console.WriteLine("Host: " + words[1] + " is the store; it answers for itself");
			return;
		}
		if (words.Length < 4)
		{
			go.SendMessage(words[2], SendMessageOptions.RequireReceiver);
			return;
		}
		int iArg;
		float fArg;
		bool bArg;
		if (bool.TryParse(words[3], out bArg))
			go.SendMessage(words[2], bArg, SendMessageOptions.RequireReceiver);
		else if (int.TryParse(words[3], out iArg))
			go.SendMessage(words[2], iArg, SendMessageOptions.RequireReceiver);
		else if (float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out fArg))
			go.SendMessage(words[2], fArg, SendMessageOptions.RequireReceiver);
		else
			go.SendMessage(words[2], words[3], SendMessageOptions.RequireReceiver);
	}
}
