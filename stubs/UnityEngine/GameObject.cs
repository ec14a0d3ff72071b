// Stand-in for the Unity engine's GameObject, Component and Behaviour (UnityEngine), written for this build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_bActiveSelf = true;
		internal bool m_bKeepOnLoad;
		string m_sTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			m_sName = name ?? "";
			m_Transform = (Transform)AttachComponent(typeof(Transform));
			EngineHost.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return m_sTag; } set { m_sTag = value ?? "Untagged"; } }
		public int layer { get; set; }
		public bool activeSelf { get { return m_bActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_bActiveSelf) return false;
				return !m_bDestroyed;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value || m_bDestroyed) return;
			m_bActiveSelf = value;
			EngineHost.RefreshTree(m_Transform);
		}
		[Obsolete] public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_Transform.SelfAndDescendants()) t.m_GameObject.m_bActiveSelf = state;
			EngineHost.RefreshTree(m_Transform);
		}

		public bool CompareTag(string tag) { return m_sTag == tag; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		// Components
		internal Component AttachComponent(Type type)
		{
			Component.s_PendingOwner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Component.s_PendingOwner = null; }
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (m_bDestroyed) return null;
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = AttachComponent(componentType);
			c.RefreshState();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent asking for \"" + className + "\" which is not a Unity engine type.");
				return null;
			}
			return AddComponent(t);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_bDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			Type t = EngineHost.FindComponentType(type);
			return t == null ? null : GetComponent(t);
		}
		public Component[] GetComponents(Type type)
		{
			return (Component[])TypedArray(type, typeof(Component), m_Components.Where(c => !c.m_bDestroyed && type.IsInstanceOfType(c)).ToList());
		}
		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_bDestroyed && c is T).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			foreach (Transform t in m_Transform.SelfAndDescendants())
				if (includeInactive || t.m_GameObject.activeInHierarchy) list.AddRange(t.m_GameObject.GetComponents(type));
			return (Component[])TypedArray(type, typeof(Component), list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		// Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent) any |= EngineHost.Deliver(t.m_GameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in m_Transform.SelfAndDescendants().ToList()) any |= EngineHost.Deliver(t.m_GameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Scene queries
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				if (!go.activeInHierarchy || go.m_sName != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_Parent;
					ok = t != null && t.m_GameObject.m_sName == parts[i];
				}
				if (ok && (!rooted || t.m_Parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.AllGameObjects().Where(g => g.activeInHierarchy && g.m_sTag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_PendingOwner;
		internal GameObject m_GameObject;
		internal bool m_bAwoken, m_bStarted, m_bEnabledCalled;

		public Component() { m_GameObject = s_PendingOwner; }

		public override string name { get { return m_GameObject != null ? m_GameObject.name : m_sName; } set { if (m_GameObject != null) m_GameObject.name = value; else m_sName = value ?? ""; } }
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

		// Engine lifecycle hooks; MonoBehaviour maps them to the script's messages.
		internal virtual bool IsEnabledForEngine { get { return true; } }
		internal virtual void EngineAwake() { }
		internal virtual void EngineOnEnable() { }
		internal virtual void EngineOnDisable() { }
		internal virtual void EngineOnDestroy() { }
		internal virtual void EngineStart() { }
		internal virtual void EngineUpdate() { }
		internal virtual void EngineLateUpdate() { }
		internal virtual void EngineFixedUpdate() { }
		internal virtual void EngineOnGUI() { }
		internal virtual bool HasStart { get { return false; } }
		internal virtual bool NeedsTick { get { return false; } }

		// Awake when the object first becomes active; OnEnable/OnDisable as the enabled state changes.
		internal void RefreshState()
		{
			if (m_bDestroyed || m_GameObject == null) return;
			if (!m_bAwoken && EngineHost.Hold(this)) return;
			bool goActive = m_GameObject.activeInHierarchy;
			if (goActive && !m_bAwoken)
			{
				m_bAwoken = true;
				EngineHost.Track(this);
				EngineHost.Safe(EngineAwake, this);
				if (m_bDestroyed) return;
			}
			bool want = goActive && IsEnabledForEngine && m_bAwoken;
			if (want && !m_bEnabledCalled)
			{
				m_bEnabledCalled = true;
				EngineHost.Safe(EngineOnEnable, this);
			}
			else if (!want && m_bEnabledCalled)
			{
				m_bEnabledCalled = false;
				EngineHost.Safe(EngineOnDisable, this);
			}
			if (!goActive) EngineHost.StopCoroutinesOf(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;
		public bool enabled
		{
			get { return m_bEnabled; }
			set { if (m_bEnabled == value) return; m_bEnabled = value; RefreshState(); }
		}
		internal override bool IsEnabledForEngine { get { return m_bEnabled; } }
	}
}
