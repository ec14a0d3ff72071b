// Stand-in for the Unity engine's navigation (NavMesh, NavMeshAgent), written for this build: the agent walks a straight line to its destination.
using System;

namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
	public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathComplete;
		public void ClearCorners() { corners = new Vector3[0]; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		static readonly string[] s_Layers = { "Default", "Not Walkable", "Jump" };
		static readonly float[] s_Costs = new float[32];
		public static int GetNavMeshLayerFromName(string layerName) { return Array.IndexOf(s_Layers, layerName); }
		public static void SetLayerCost(int layer, float cost) { if (layer >= 0 && layer < 32) s_Costs[layer] = cost; }
		public static float GetLayerCost(int layer) { return layer >= 0 && layer < 32 ? (s_Costs[layer] == 0 ? 1f : s_Costs[layer]) : 1f; }
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit { position = sourcePosition, hit = true };
			return true;
		}
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_bHasPath, m_bStopped;
		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float baseOffset { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool autoBraking { get; set; } = true;
		public bool autoRepath { get; set; } = true;
		public int walkableMask { get; set; } = -1;
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 desiredVelocity { get { return velocity; } }
		public bool pathPending { get { return false; } }
		public bool hasPath { get { return m_bHasPath; } }
		public bool isOnNavMesh { get { return true; } }
		public bool isStopped { get { return m_bStopped; } set { m_bStopped = value; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public Vector3 nextPosition { get { return transform.position; } set { } }
		public Vector3 steeringTarget { get { return m_bHasPath ? m_Destination : transform.position; } }
		public Vector3 destination { get { return m_bHasPath ? m_Destination : transform.position; } set { SetDestination(value); } }
		public float remainingDistance { get { return m_bHasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

		public bool SetDestination(Vector3 target) { m_Destination = target; m_bHasPath = true; m_bStopped = false; return true; }
		public void ResetPath() { m_bHasPath = false; velocity = Vector3.zero; }
		public void Stop() { m_bStopped = true; velocity = Vector3.zero; }
		public void Stop(bool stopUpdates) { Stop(); }
		public void Resume() { m_bStopped = false; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; m_bHasPath = false; return true; }
		public void Move(Vector3 offset) { transform.position += offset; }
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { return NavMesh.CalculatePath(transform.position, targetPosition, walkableMask, path); }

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
