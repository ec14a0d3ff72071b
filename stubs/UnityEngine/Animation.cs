// Stand-in for the Unity engine's legacy animation (Animation, AnimationState), written for this build: no clips play.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1 }
	public enum PlayMode { StopAll = 4 }
	public enum AnimationCullingType { BasedOnRenderers = 1 }

	public sealed class AnimationState : TrackedReference
	{
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }
		/// <summary>
		/// Always false in this stub, since no clip ever plays; Unity reports true while an
		/// animation is playing.
		/// </summary>
		public bool isPlaying { get { return false; } }

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in m_States) if (s.name == name) return s; return null; }
		}
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		public bool Play(string animation) { return this[animation] != null; }
		public bool Play(string animation, PlayMode mode) { return this[animation] != null; }
		public bool IsPlaying(string name) { return false; }
		public void Sample() { }
	}
}
