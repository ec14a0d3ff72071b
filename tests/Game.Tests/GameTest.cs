using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine and its own PlayerPrefs folder.
public abstract class GameTest : IDisposable
{
	protected readonly string m_sDataPath;

	protected GameTest()
	{
		m_sDataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_sDataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_sDataPath);
		EngineHost.Reset();
		EngineHost.ReloadPrefs();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(m_sDataPath, true); } catch (IOException) { }
	}

	protected static T Add<T>(string sName = null) where T : Component
	{
		return new GameObject(sName ?? typeof(T).Name).AddComponent<T>();
	}

	protected static T Child<T>(GameObject parent, string sName) where T : Component
	{
		return LevelRig.Child<T>(parent, sName);
	}

	// An NGUI button as a prefab holds it: its sprite below it and a collider to take taps.
	protected static UIImageButton Button(GameObject parent, string sName)
	{
		UIImageButton b = Child<UIImageButton>(parent, sName);
		b.target = Child<UISprite>(b.gameObject, "Sprite");
		b.gameObject.AddComponent<BoxCollider>();
		return b;
	}
}
