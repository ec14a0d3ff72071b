// Stand-in for the Unity engine's navigation (NavMesh, NavMeshAgent), written for this build: the agent walks a straight line to its destination.
using System;

namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete = 0, PathInvalid = 2 }

	public static class NavMesh
	{
		static readonly string[] s_Layers = { "Default", "Not Walkable", "Jump" };
		static readonly float[] s_Costs = new float[32];
		public static int GetNavMeshLayerFromName(string layerName) { return Array.IndexOf(s_Layers, layerName); }
		public static void SetLayerCost(int layer, float cost) { if (layer >= 0 && layer < 32) s_Costs[layer] = cost; }
	}

	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_bHasPath, m_bStopped;
		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public Vector3 velocity { get; set; }
		/// <summary>
		/// This always reports PathComplete, even for a destination Unity would find unreachable,
		/// because this agent never plans a path.
		/// </summary>
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public Vector3 destination { get { return m_bHasPath ? m_Destination : transform.position; } set { SetDestination(value); } }
		public float remainingDistance { get { return m_bHasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

		public bool SetDestination(Vector3 target) { m_Destination = target; m_bHasPath = true; m_bStopped = false; return true; }
		public void ResetPath() { m_bHasPath = false; velocity = Vector3.zero; }

		internal override bool NeedsTick { get { return true; } }
		internal override void EngineUpdate()
		{
			if (!m_bHasPath || m_bStopped || !updatePosition) { velocity = Vector3.zero; return; }
			Vector3 pos = transform.position, to = m_Destination - pos;
			float dist = to.magnitude, step = speed * Time.deltaTime;
			if (dist <= Math.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; return; }
			Vector3 dir = to / dist;
			float move = Math.Min(step, dist - stoppingDistance > 0 ? dist - stoppingDistance : dist);
			transform.position = pos + dir * move;
			velocity = Time.deltaTime > 0 ? dir * (move / Time.deltaTime) : Vector3.zero;
			if (updateRotation && (dir.x != 0 || dir.z != 0))
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z)), angularSpeed * Time.deltaTime);
		}
	}
}
