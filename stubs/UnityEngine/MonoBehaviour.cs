// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions (UnityEngine), written for this build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_bDone;
		internal bool m_bAllow = true;
		public bool isDone { get { return m_bDone; } }
		/// <summary>
		/// Progress stays fixed at 0.9 until the operation is done and then becomes 1, unlike
		/// Unity, where the value rises as loading goes on.
		/// </summary>
		public float progress { get { return m_bDone ? 1f : 0.9f; } }
		public bool allowSceneActivation { get { return m_bAllow; } set { m_bAllow = value; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_iWaitFrame;
		internal float m_fWaitUntil;
		internal bool m_bDone;
	}

	public class MonoBehaviour : Behaviour
	{
		// Engine messages found by name on the runtime type, public or not, most-derived first.
		internal sealed class Messages
		{
			public MethodInfo Awake, OnEnable, OnDisable, OnDestroy, Start, Update, LateUpdate, OnGUI;
		}
		static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
		Messages m_Msg;

		internal Messages Msg
		{
			get
			{
				if (m_Msg != null) return m_Msg;
				Type t = GetType();
				lock (s_Messages)
				{
					if (!s_Messages.TryGetValue(t, out m_Msg))
					{
						m_Msg = new Messages
						{
							Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), OnDisable = Find(t, "OnDisable"),
							OnDestroy = Find(t, "OnDestroy"), Start = Find(t, "Start"), Update = Find(t, "Update"),
							LateUpdate = Find(t, "LateUpdate"), OnGUI = Find(t, "OnGUI"),
						};
						s_Messages[t] = m_Msg;
					}
				}
				return m_Msg;
			}
		}
		static MethodInfo Find(Type t, string name, params Type[] args)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				if (m != null && !m.IsAbstract) return m;
			}
			return null;
		}
		internal object Call(MethodInfo m, params object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(this, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); return null; }
		}

		internal override void EngineAwake() { Call(Msg.Awake); }
		internal override void EngineOnEnable() { Call(Msg.OnEnable); }
		internal override void EngineOnDisable() { Call(Msg.OnDisable); }
		internal override void EngineOnDestroy() { Call(Msg.OnDestroy); }
		internal override void EngineStart()
		{
			if (Call(Msg.Start) is IEnumerator e) StartCoroutine(e);
		}
		internal override void EngineUpdate() { Call(Msg.Update); }
		internal override void EngineLateUpdate() { Call(Msg.LateUpdate); }
		internal override void EngineOnGUI() { Call(Msg.OnGUI); }
		internal bool HasUpdateLike { get { Messages m = Msg; return m.Update != null || m.LateUpdate != null || m.OnGUI != null || m.Start != null; } }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { EngineHost.StopCoroutinesOf(this); }
	}
}
