// Stand-in for the Unity engine's immediate-mode GUI, legacy GUIText/GUITexture and Gizmos, written for this build: nothing is drawn; a button answers a tap that EngineHost.GUIClick names by its label.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }

	public sealed class Event
	{
		static readonly Event s_Current = new Event();
		public static Event current { get { return s_Current; } }
		/// <summary>
		/// Always Layout in this stub; Unity's current event changes with each GUI pass and each
		/// input event.
		/// </summary>
		public EventType type { get; } = EventType.Layout;
	}

	public sealed class GUIContent
	{
		public string text { get; }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font { get; set; }
	}

	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static void Box(Rect position, string text) { }
		/// <summary>
		/// True in this stub only when EngineHost.GUIClick equals the label, and the rectangle is
		/// ignored; Unity answers a real click or tap inside the rectangle.
		/// </summary>
		public static bool Button(Rect position, string text) { return text == EngineHost.GUIClick; }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content.text); }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return text == EngineHost.GUIClick; }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
	}

	public sealed class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }
		public Rect pixelInset { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}
