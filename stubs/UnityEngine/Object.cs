// Stand-in for the Unity engine's Object base class and TrackedReference (UnityEngine), written for this build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_iNextId;
		int m_iId = ++s_iNextId;
		internal bool m_bDestroyed;
		internal string m_sName = "";

		internal Object CopyAsset() { Object o = (Object)MemberwiseClone(); o.m_iId = ++s_iNextId; o.m_sName = m_sName + "(Clone)"; return o; }
		public virtual string name { get { return m_sName; } set { m_sName = value ?? ""; } }
		public override int GetHashCode() { return m_iId; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && IsNull(this)); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o.m_bDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
		public static void DestroyObject(Object obj) { EngineHost.QueueDestroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj, true); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!IsNull(go)) go.transform.root.gameObject.m_bKeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_bDestroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return (Object[])TypedArray(type, typeof(Object), list);
		}

		// Unity hands back arrays of the asked-for type, so callers may cast them, e.g. (FriendlyStart[])FindObjectsOfType(...).
		internal static Array TypedArray(Type type, Type fallback, System.Collections.IList items)
		{
			Array a = Array.CreateInstance(fallback.IsAssignableFrom(type) ? type : fallback, items.Count);
			items.CopyTo(a, 0);
			return a;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Transform t = (original as GameObject)?.transform ?? (original as Component)?.transform;
			return t != null ? EngineHost.Clone(original, t.position, t.rotation) : EngineHost.CloneAsset(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return (original is GameObject || original is Component) ? EngineHost.Clone(original, position, rotation) : EngineHost.CloneAsset(original);
		}
	}

	public class TrackedReference
	{
		/// <summary>
		/// Only a null reference converts to false here, whereas Unity also gives false once the
		/// native object behind the reference is gone.
		/// </summary>
		public static implicit operator bool(TrackedReference r) { return (object)r != null; }
	}

	public class ScriptableObject : Object
	{
	}
}
