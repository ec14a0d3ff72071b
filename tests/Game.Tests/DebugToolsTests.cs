using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A level scene whose InitLevel has the debug flag adds the dev menu and the FPS display by
// class name; the display counts the frame rate, and DisableFPS hides it. The menu opens on a tap
// of "Dev Menu", folds away on "Hide", and "Main menu" leaves the match for the load screen.
public class DebugToolsTests : GameTest
{
	static void Tap(string sLabel)
	{
		EngineHost.GUIClick = sLabel;
		EngineHost.RunFrame();
	}

	[Fact]
	public void ADebugLevelAddsTheDevMenuAndAnFpsDisplayThatCountsFrames()
	{
		var log = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(log);
		try
		{
			EngineHost.LevelLoader = Scenes.Lay;
			Application.LoadLevel("Arena01");
			((InitLevel)Object.FindObjectOfType(typeof(InitLevel))).m_debug = true;
			EngineHost.RunFrames(150);
		}
		finally { Console.SetOut(old); }

		Assert.NotNull(GameObject.Find("Dev Menu").GetComponent<DevMenu>());
		FPSManager fps = GameObject.Find("FPS Display").GetComponent<FPSManager>();
		GUIText text = GameObject.Find("fps_curr").GetComponent<GUIText>();
		Assert.Equal("FPS: " + (int)(1f / EngineHost.FrameStep), text.text);
		Assert.StartsWith("Max FPS: ", GameObject.Find("fpx_max").GetComponent<GUIText>().text);
		Assert.StartsWith("Min FPS: ", GameObject.Find("fps_min").GetComponent<GUIText>().text);
		// The menu draws every frame (closed, one button) without a fault of its own.
		Assert.DoesNotContain("DevMenu.", log.ToString());
		Assert.DoesNotContain("FPSManager.", log.ToString());

		fps.DisableFPS();
		Assert.False(text.enabled);

		// The match's game state, kept across loads, which the menu's buttons act on.
		Object.DontDestroyOnLoad(new GameObject("GameState").AddComponent<GameState>());
		Tap("Dev Menu");
		Tap("Hide");
		Tap("Main menu");
		Assert.Equal("Arena01", Application.loadedLevelName);
		Tap("Dev Menu");
		Tap("Main menu");
		Assert.Equal("LoadScreen", Application.loadedLevelName);
		EngineHost.RunFrames(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
