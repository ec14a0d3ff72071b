// Stand-in for the Unity engine's player loop and object registry (UnityEngine.EngineHost, not a Unity API), written for this build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep = 1f / 30f;
		public static Action<string> LevelLoader;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Ticked = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		sealed class DestroyEntry { public Object m_Obj; public float m_fTime; }
		static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		sealed class LoadEntry { public string m_sName; public AsyncOperation m_Op; public bool m_bAdditive; }
		static readonly List<LoadEntry> s_Loads = new List<LoadEntry>();
		static bool s_bInFrame, s_bLoading;

		// ---- frame loop ----
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		public static void RunFrame()
		{
			s_bInFrame = true;
			try
			{
				// No FixedUpdate or physics step runs in this frame loop, unlike Unity's player
				// loop, which runs them before Update.
				Time.Advance(FrameStep);
				Phase(c => !c.m_bStarted, c => { c.m_bStarted = true; c.EngineStart(); });
				Phase(c => c.m_bStarted, c => c.EngineUpdate());
				RunCoroutines();
				Phase(c => c.m_bStarted, c => c.EngineLateUpdate());
				// OnGUI runs once per frame here; Unity calls it several times per frame, at least
				// once for layout and once for repaint.
				Phase(c => c.m_bStarted, c => c.EngineOnGUI());
				GUIClick = null;
				RunDestroys();
			}
			finally { s_bInFrame = false; }
			RunLoads();
			s_Objects.RemoveAll(g => g.m_bDestroyed);
			s_Ticked.RemoveAll(c => c.m_bDestroyed);
		}

		static void Phase(Func<Component, bool> when, Action<Component> what)
		{
			foreach (Component c in s_Ticked.ToArray())
				if (!c.m_bDestroyed && c.m_bEnabledCalled && when(c)) Safe(() => what(c), c);
		}

		// Destroys every object at once (no messages) and clears all queues; used between tests.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_bDestroyed = true;
				foreach (Component c in go.m_Components) c.m_bDestroyed = true;
			}
			s_Objects.Clear(); s_Ticked.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Loads.Clear();
			s_bInFrame = s_bLoading = s_bHolding = false;
			s_Held.Clear(); s_HeldSet.Clear();
			Time.ResetClock();
			Application.s_sLoadedLevelName = "";
			AudioListener.volume = 1f;
			Prefabs.Clear(); Touches.Clear(); MicrophoneSound = null;
			GUIClick = null;
		}

		// ---- what a test lays in place of the built assets and the device ----
		// Prefabs by Resources path, the touches on the screen, the sound the microphone hears (none: no microphone).
		public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		public static readonly List<Touch> Touches = new List<Touch>();
		public static float[] MicrophoneSound;
		// The label of the GUI button a tap presses: its GUI.Button answers true in the next frame's OnGUI.
		public static string GUIClick;

		// The object leaves the scene and becomes an asset under the path: not found, not ticked; Instantiate copies it active.
		public static GameObject AddPrefab(string path, GameObject go)
		{
			var tree = go.m_Transform.SelfAndDescendants().Select(t => t.m_GameObject).ToList();
			s_Objects.RemoveAll(tree.Contains); s_Ticked.RemoveAll(c => tree.Contains(c.m_GameObject));
			go.m_bActiveSelf = true;
			Prefabs[path] = go;
			return go;
		}

		internal static void Safe(Action a, Object context)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, context); }
			catch (Exception e) { Debug.LogException(e, context); }
		}

		// ---- registry ----
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void Track(Component c)
		{
			if (c is MonoBehaviour mb ? mb.HasUpdateLike : c.NeedsTick) s_Ticked.Add(c);
		}
		internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(g => !g.m_bDestroyed).ToArray(); }
		public static GameObject[] RootObjects() { return AllGameObjects().Where(g => g.m_Transform.m_Parent == null).ToArray(); }

		internal static void RefreshTree(Transform root)
		{
			foreach (Transform t in root.SelfAndDescendants().ToList())
				foreach (Component c in t.m_GameObject.m_Components.ToArray()) c.RefreshState();
		}

		static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();
		internal static Type FindComponentType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_TypeCache)
			{
				if (s_TypeCache.TryGetValue(name, out Type cached)) return cached;
				Type found = null;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
						if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
					if (found != null) break;
				}
				if (found != null) s_TypeCache[name] = found;
				return found;
			}
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object obj, float t)
		{
			if (Object.IsNull(obj)) return;
			s_Destroys.Add(new DestroyEntry { m_Obj = obj, m_fTime = Time.time + Math.Max(0f, t) });
		}

		static void RunDestroys()
		{
			foreach (DestroyEntry e in s_Destroys.ToArray())
			{
				if (e.m_fTime > Time.time && !Object.IsNull(e.m_Obj)) continue;
				s_Destroys.Remove(e);
				DestroyNow(e.m_Obj, true);
			}
		}

		internal static void DestroyNow(Object obj, bool messages)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				List<Component> all = go.m_Transform.SelfAndDescendants().SelectMany(t => t.m_GameObject.m_Components).ToList();
				if (messages)
				{
					foreach (Component c in all)
						if (c.m_bEnabledCalled && !c.m_bDestroyed) { c.m_bEnabledCalled = false; Safe(c.EngineOnDisable, c); }
					foreach (Component c in all)
						if (c.m_bAwoken && !c.m_bDestroyed) Safe(c.EngineOnDestroy, c);
				}
				Transform tr = go.m_Transform;
				tr.m_Parent?.m_Children.Remove(tr);
				tr.m_Parent = null;
				foreach (Transform t in tr.SelfAndDescendants().ToList()) t.m_GameObject.m_bDestroyed = true;
				foreach (Component c in all) c.m_bDestroyed = true;
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				if (messages)
				{
					if (c.m_bEnabledCalled) { c.m_bEnabledCalled = false; Safe(c.EngineOnDisable, c); }
					if (c.m_bAwoken) Safe(c.EngineOnDestroy, c);
				}
				c.m_bDestroyed = true;
				c.m_GameObject?.m_Components.Remove(c);
			}
			else obj.m_bDestroyed = true;
		}

		// ---- instantiate ----
		internal static Object CloneAsset(Object original)
		{
			return original is Material m ? new Material(m) { name = m.name + "(Clone)" } : original.CopyAsset();
		}

		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src.m_Transform, null, map);
			root.m_sName = src.m_sName + "(Clone)";
			root.m_Transform.m_LocalPosition = position;
			root.m_Transform.m_LocalRotation = rotation;
			root.m_Transform.m_LocalScale = src.m_Transform.m_LocalScale;
			foreach (KeyValuePair<object, object> kv in map.ToList())
				if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			RefreshTree(root.m_Transform);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map)
		{
			GameObject sgo = src.m_GameObject;
			var go = new GameObject(sgo.m_sName);
			go.tag = sgo.tag;
			go.layer = sgo.layer;
			go.m_bActiveSelf = sgo.m_bActiveSelf;
			Transform t = go.m_Transform;
			map[sgo] = go;
			map[src] = t;
			t.m_LocalPosition = src.m_LocalPosition;
			t.m_LocalRotation = src.m_LocalRotation;
			t.m_LocalScale = src.m_LocalScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in sgo.m_Components.ToArray())
			{
				if (c is Transform || c.m_bDestroyed) continue;
				Component nc = go.AttachComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).m_bEnabled = b.m_bEnabled;
				map[c] = nc;
			}
			foreach (Transform child in src.m_Children.ToArray()) CloneTree(child, t, map);
			return go;
		}

		// Field copy of a component: references to the source's own objects are pointed at the copies.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			// Private fields without SerializeField, such as auto-property backing fields, are
			// copied here too; Unity's Instantiate copies only serialized fields, so in Unity
			// those keep their initial values in the clone.
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType) || IsUnserializedCollection(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
		}

		// Dictionaries, sets, queues... are not serialized by Unity: the copy keeps its own fresh one.
		static bool IsUnserializedCollection(Type t)
		{
			return t != typeof(string) && !t.IsArray && typeof(IEnumerable).IsAssignableFrom(t)
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && !typeof(Object).IsAssignableFrom(t);
		}

		static int s_iCopyDepth;
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Array arr)
			{
				var copy = (Array)arr.Clone();
				if (!arr.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) list.Add(vt.GetGenericArguments()[0].IsValueType ? e : Remap(e, map));
				return list;
			}
			// A [Serializable] class of the game's is copied by value, as Unity's serializer does.
			if (vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false) && vt.Assembly != typeof(object).Assembly && !(v is Delegate) && s_iCopyDepth < 8)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				s_iCopyDepth++;
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, f.IsDefined(typeof(NonSerializedAttribute)) ? f.GetValue(v) : Remap(f.GetValue(v), map));
				s_iCopyDepth--;
				return copy;
			}
			return v;
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_MethodCache = new Dictionary<(Type, string, Type), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			var key = (type, name, value?.GetType());
			lock (s_MethodCache)
			{
				if (s_MethodCache.TryGetValue(key, out MethodInfo cached)) return cached;
				MethodInfo zero = null, one = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && (one == null || zero == null); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 0) zero = zero ?? m;
						else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
							one = m;
					}
				MethodInfo found = value != null ? (one ?? zero) : (zero ?? one);
				s_MethodCache[key] = found;
				return found;
			}
		}

		internal static bool Deliver(GameObject go, string methodName, object value)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy || string.IsNullOrEmpty(methodName)) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.m_bDestroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				object r = mb.Call(m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
				if (r is IEnumerator e && go.activeInHierarchy) mb.StartCoroutine(e);
			}
			return any;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.m_bDestroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			Step(co);
			if (!co.m_bDone) s_Coroutines.Add(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_bDone)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.m_Owner); co.m_bDone = true; return; }
				if (co.m_bDone) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { co.m_bDone = true; return; }
					continue;
				}
				object cur = top.Current;
				co.m_iWaitFrame = Time.frameCount + 1;
				co.m_Wait = cur;
				if (cur is IEnumerator inner) { co.m_Stack.Push(inner); co.m_Wait = null; continue; }
				if (cur is Coroutine c && c.m_bDone) { co.m_Wait = null; continue; }
				if (cur is WaitForSeconds w) co.m_fWaitUntil = Time.time + w.m_fSeconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (Time.frameCount < co.m_iWaitFrame) return false;
			switch (co.m_Wait)
			{
				case WaitForSeconds _: return Time.time >= co.m_fWaitUntil;
				case WWW w: return w.isDone;
				case AsyncOperation op: return op.isDone;
				case Coroutine c: return c.m_bDone;
				// Any other yielded value resumes in the next frame's coroutine phase here,
				// including WaitForEndOfFrame if it is defined; Unity resumes WaitForEndOfFrame at
				// the end of the same frame.
				default: return true;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_bDone) continue;
				if (co.m_Owner.m_bDestroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.m_bDone = true; continue; }
				if (Ready(co)) Step(co);
				if (co.m_bDone) ResumeWaiters(co);
			}
			s_Coroutines.RemoveAll(c => c.m_bDone);
		}

		// A coroutine waiting on one that just finished goes on in the same frame, as in Unity.
		static void ResumeWaiters(Coroutine done)
		{
			foreach (Coroutine w in s_Coroutines.ToArray())
				if (!w.m_bDone && w.m_Wait == (object)done && Time.frameCount >= w.m_iWaitFrame)
				{
					Step(w);
					if (w.m_bDone) ResumeWaiters(w);
				}
		}

		internal static void StopCoroutinesOf(Component owner)
		{
			if (s_Coroutines.Count == 0 || !(owner is MonoBehaviour)) return;
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)owner) c.m_bDone = true;
		}

		// ---- level loading ----
		internal static void RequestLoad(string name, AsyncOperation op, bool additive)
		{
			s_Loads.Add(new LoadEntry { m_sName = name, m_Op = op, m_bAdditive = additive });
			if (!s_bInFrame && !s_bLoading) RunLoads();
		}

		static void RunLoads()
		{
			for (int n = s_Loads.Count; n > 0 && s_Loads.Count > 0 && !s_bLoading; n--)
			{
				LoadEntry e = s_Loads[0];
				if (e.m_Op != null && !e.m_Op.m_bAllow) return;
				s_Loads.RemoveAt(0);
				s_bLoading = true;
				try
				{
					if (!e.m_bAdditive)
						foreach (GameObject go in RootObjects())
							if (!go.m_bKeepOnLoad) DestroyNow(go, true);
					s_Destroys.RemoveAll(d => Object.IsNull(d.m_Obj));
					Application.s_sLoadedLevelName = e.m_sName;
					s_bHolding = true;
					try { if (LevelLoader != null) Safe(() => LevelLoader(e.m_sName), null); }
					finally { s_bHolding = false; }
					foreach (Component c in s_Held.ToArray()) c.RefreshState();
				}
				finally { s_bLoading = s_bHolding = false; s_Held.Clear(); s_HeldSet.Clear(); }
				if (e.m_Op != null) e.m_Op.m_bDone = true;
			}
		}

		// While the host lays a scene, Awake/OnEnable wait until the whole scene is there, as Unity loads a scene before waking it.
		static bool s_bHolding;
		static readonly List<Component> s_Held = new List<Component>();
		static readonly HashSet<Component> s_HeldSet = new HashSet<Component>(ReferenceEqualityComparer.Instance);
		internal static bool Hold(Component c)
		{
			if (!s_bHolding) return false;
			if (s_HeldSet.Add(c)) s_Held.Add(c);
			return true;
		}

		// ---- PlayerPrefs access for the host ----
		public static IEnumerable<KeyValuePair<string, string>> AllPrefs() { return PlayerPrefs.All(); }
		public static void ReloadPrefs() { PlayerPrefs.Drop(); }
	}
}
