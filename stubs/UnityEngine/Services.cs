// Stand-in for the Unity engine's services (Time, Debug, PlayerPrefs, Resources, Application, Screen, Input, SystemInfo, Handheld), written for this build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float s_fTime, s_fDelta, s_fReal, s_fScale = 1f;
		static int s_iFrame;
		public static float time { get { return s_fTime; } }
		public static float deltaTime { get { return s_fDelta; } }
		/// <summary>
		/// This clock moves only by the steps given to Advance, not by wall time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_fReal; } }
		public static int frameCount { get { return s_iFrame; } }
		public static float timeScale { get { return s_fScale; } set { s_fScale = Math.Max(0f, value); } }

		internal static void Advance(float step)
		{
			s_iFrame++;
			s_fReal += step;
			s_fDelta = step * s_fScale;
			s_fTime += s_fDelta;
		}
		internal static void ResetClock()
		{
			s_fTime = s_fDelta = s_fReal = 0f;
			s_fScale = 1f;
			s_iFrame = 0;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always false, unlike Unity, which gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		static void Write(string s) { lock (Console.Out) Console.Out.WriteLine(s); }
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception)
		{
			if (exception == null) { Write("Error: Null"); return; }
			// The engine's own reflection frames are left out of the trace, as Unity's player does.
			var lines = exception.ToString().Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("UnityEngine.EngineHost"));
			Write("Error: " + string.Join("\n", lines).TrimEnd());
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	// Kept in <persistentDataPath>/PlayerPrefs.txt, one key a line: type(i|f|s) TAB key TAB value, with \\ \t \n \r escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, KeyValuePair<char, string>> s_Prefs;
		static string s_sFile;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, KeyValuePair<char, string>> Prefs
		{
			get
			{
				string file = FilePath;
				if (s_Prefs != null && s_sFile == file) return s_Prefs;
				s_sFile = file;
				s_Prefs = new Dictionary<string, KeyValuePair<char, string>>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length == 3 && p[0].Length == 1) s_Prefs[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
					}
				return s_Prefs;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Write()
		{
			var sb = new StringBuilder();
			foreach (var kv in Prefs) sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			Directory.CreateDirectory(Path.GetDirectoryName(s_sFile));
			File.WriteAllText(s_sFile, sb.ToString(), new UTF8Encoding(false));
		}

		/// <summary>
		/// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, char type, string value) { Prefs[key ?? ""] = new KeyValuePair<char, string>(type, value ?? ""); Write(); }
		static bool TryGet(string key, char type, out string value)
		{
			value = null;
			if (key == null || !Prefs.TryGetValue(key, out var kv) || kv.Key != type) return false;
			value = kv.Value;
			return true;
		}

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return TryGet(key, 'i', out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return TryGet(key, 'f', out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return TryGet(key, 's', out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { return key != null && Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (key != null && Prefs.Remove(key)) Write(); }
		public static void Save() { Write(); }

		internal static IEnumerable<KeyValuePair<string, string>> All()
		{
			return Prefs.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value.Value)).ToList();
		}
		internal static void Drop() { s_Prefs = null; s_sFile = null; }
	}

	public sealed class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_Ext = { "", ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };
		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static TextAsset LoadText(string path)
		{
			string f = FindFile(path);
			return f == null ? null : new TextAsset { m_sName = Path.GetFileName(path), m_Bytes = File.ReadAllBytes(f) };
		}

		// Unity's resource paths ignore case and extension.
		static string FindFile(string path)
		{
			string dir = Root;
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return null;
				string next = Path.Combine(dir, parts[i]);
				if (!Directory.Exists(next))
					next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (next == null) return null;
				dir = next;
			}
			if (!Directory.Exists(dir)) return null;
			string leaf = parts[parts.Length - 1];
			foreach (string ext in s_Ext)
				if (File.Exists(Path.Combine(dir, leaf + ext))) return Path.Combine(dir, leaf + ext);
			return Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault(x =>
				string.Equals(Path.GetFileNameWithoutExtension(x), leaf, StringComparison.OrdinalIgnoreCase) && s_Ext.Contains(Path.GetExtension(x).ToLowerInvariant()));
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type t = systemTypeInstance ?? typeof(Object);
			GameObject prefab;
			if ((t == typeof(Object) || t == typeof(GameObject)) && EngineHost.Prefabs.TryGetValue(path, out prefab)) return prefab;
			// A component type loads that component of the prefab (an NGUI atlas or font prefab).
			if (typeof(Component).IsAssignableFrom(t)) return EngineHost.Prefabs.TryGetValue(path, out prefab) ? prefab.GetComponent(t) : null;
			if (t == typeof(Object) || t == typeof(TextAsset)) return LoadText(path);
			return null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			// Any type other than Object or TextAsset yields an empty array, unlike Unity, which
			// loads the assets of that type.
			if (systemTypeInstance != typeof(Object) && systemTypeInstance != typeof(TextAsset)) return new Object[0];
			string dir = Path.Combine(Root, path ?? "");
			Object[] prefabs = EngineHost.Prefabs.Where(kv => string.Equals(Path.GetDirectoryName(kv.Key), path, StringComparison.OrdinalIgnoreCase))
				.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => (Object)kv.Value).ToArray();
			if (!Directory.Exists(dir)) return prefabs;
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => LoadText(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).Concat(prefabs).ToArray<Object>();
		}
		/// <summary>
		/// Does nothing, unlike Unity, which frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public enum RuntimePlatform
	{
		Android = 11
	}

	public static class Application
	{
		internal static string s_sLoadedLevelName = "";
		public static string loadedLevelName { get { return s_sLoadedLevelName; } }
		/// <summary>
		/// Always Android, whatever machine runs this.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				return string.IsNullOrEmpty(p) ? AppContext.BaseDirectory : p;
			}
		}

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, null, false); }
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation();
			EngineHost.RequestLoad(levelName, op, false);
			return op;
		}
		/// <summary>
		/// Only logs the URL, whereas Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes and dpi, unlike Unity, which reports the real display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 160f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum DeviceType { Handheld = 1 }
	public enum DeviceOrientation { LandscapeLeft = 3, FaceUp = 5, FaceDown = 6 }

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed strings in place of the device's real values.
		/// </summary>
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static int touchCount { get { return EngineHost.Touches.Count; } }
		public static Touch GetTouch(int index) { if (index < 0 || index >= EngineHost.Touches.Count) throw new IndexOutOfRangeException("Index out of bounds."); return EngineHost.Touches[index]; }
		/// <summary>
		/// Fixed orientation, whatever the device does.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
	}

	public static class Handheld
	{
		/// <summary>
		/// Plays nothing and returns false.
		/// </summary>
		public static bool PlayFullScreenMovie(string path) { return false; }
	}
}
