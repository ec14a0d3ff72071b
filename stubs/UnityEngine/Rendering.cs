// Stand-in for the Unity engine's rendering (Renderer, Material, Shader, Texture, Camera, Mesh, ParticleSystem, Font), written for this build: no pixels are drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = Math.Max(1, width);
			this.height = Math.Max(1, height);
			this.format = format;
			m_Pixels = new Color[this.width * this.height];
		}
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
		public void Apply() { }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { m_sName = name ?? "" }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader) { this.shader = shader; m_sName = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			m_sName = source.m_sName;
			foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
			foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_Offsets) m_Offsets[kv.Key] = kv.Value;
			foreach (var kv in source.m_Scales) m_Scales[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		/// <summary>
		/// True only for a property already set on this material, unlike Unity, which asks whether
		/// the shader declares it.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return m_Floats.ContainsKey(propertyName) || m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}
		public float GetFloat(string propertyName) { return m_Floats.TryGetValue(propertyName, out float f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Texture GetTexture(string propertyName) { return m_Textures.TryGetValue(propertyName, out Texture t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { return m_Offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
	}

	public class Renderer : Component
	{
		Material[] m_Materials;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// The getter hands back the stored array and the materials themselves, unlike Unity, which
		/// returns instanced copies that must be assigned back.
		/// </summary>
		public Material[] materials { get { return Mats(); } set { m_Materials = value ?? new Material[0]; } }
		public Material sharedMaterial { get { var m = Mats(); return m.Length > 0 ? m[0] : null; } set { Mats(); if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
		/// <summary>
		/// The shared material is returned as it is, unlike Unity, which makes a per-renderer copy
		/// on first access.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		Material[] Mats()
		{
			if (m_Materials == null) m_Materials = new[] { new Material(Shader.Find("Diffuse")) };
			return m_Materials;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];
		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position; }
		public void SetWidth(float start, float end) { }
	}

	public sealed class Mesh : Object
	{
		public Mesh() { }
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
	}

	public sealed class Font : Object
	{
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// With no camera tagged MainCamera this falls back to the first enabled camera, unlike
		/// Unity, which returns null.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in allCameras)
				{
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				return EngineHost.AllGameObjects().Where(g => g.activeInHierarchy)
					.SelectMany(g => g.m_Components.OfType<Camera>()).Where(c => !c.m_bDestroyed && c.enabled).ToArray();
			}
		}

		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelHeight { get { return pixelRect.height; } }

		// Trivial orthographic mapping: orthographicSize world units from the centre to the top of the view.
		float UnitsPerPixel { get { return orthographicSize * 2f / Math.Max(1f, pixelHeight); } }
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = transform.InverseTransformPoint(position);
			Rect pr = pixelRect;
			return new Vector3(pr.x + pr.width / 2f + l.x / UnitsPerPixel, pr.y + pr.height / 2f + l.y / UnitsPerPixel, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			return transform.TransformPoint(new Vector3((position.x - pr.x - pr.width / 2f) * UnitsPerPixel, (position.y - pr.y - pr.height / 2f) * UnitsPerPixel, position.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			Rect pr = pixelRect;
			return new Vector3((s.x - pr.x) / pr.width, (s.y - pr.y) / pr.height, s.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float time { get; set; }
		public float startDelay { get; set; }
		public void Play() { Play(true); }
		/// <summary>
		/// Play leaves isPlaying false and IsAlive always reports false, unlike Unity, where a
		/// started system plays and is alive.
		/// </summary>
		public void Play(bool withChildren) { isPlaying = false; }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { time = t; }
		public bool IsAlive(bool withChildren) { return false; }
	}
}
