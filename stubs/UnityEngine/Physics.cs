// Stand-in for the Unity engine's physics (Physics, RaycastHit, colliders, Rigidbody), written for this build: rays and spheres meet the active, enabled colliders' bounds; no physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Impulse = 1 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit hit; return Raycast(origin, direction, out hit, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

		// The nearest collider whose bounds the ray enters within distance (as in Unity, none it starts inside).
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default;
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				float fEnter = 0f, fExit = distance;
				int iAxis = -1;
				for (int i = 0; i < 3; i++)
				{
					float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
					if (float.IsNaN(t1) || float.IsNaN(t2)) continue;
					if (Math.Min(t1, t2) >= fEnter) { fEnter = Math.Min(t1, t2); iAxis = i; }
					fExit = Math.Min(fExit, Math.Max(t1, t2));
				}
				if (iAxis < 0 || fEnter > fExit || (hitInfo.collider != null && fEnter >= hitInfo.distance))
					continue;
				Vector3 vNormal = Vector3.zero;
				vNormal[iAxis] = -Math.Sign(dir[iAxis]);
				hitInfo = new RaycastHit { point = origin + dir * fEnter, normal = vNormal, distance = fEnter, collider = c };
			}
			return hitInfo.collider != null;
		}

		// Every collider whose bounds meet the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return Colliders(layerMask).Where(c => (Vector3.Max(c.bounds.min, Vector3.Min(position, c.bounds.max)) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return EngineHost.AllGameObjects().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
				.SelectMany(g => g.m_Components.OfType<Collider>()).Where(c => !c.m_bDestroyed && c.enabled);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>
		/// The box keeps its local size on every axis however the transform is rotated, unlike
		/// Unity, whose bounds grow to enclose the rotated collider.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	// Unity's default capsule: radius 0.5, height 2, upright about its centre.
	public class CapsuleCollider : Collider
	{
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, new Vector3(1f, 2f, 1f));
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		/// <summary>
		/// The force and mode are ignored and no velocity changes, unlike Unity, where the
		/// rigidbody picks up the force in the physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { }
	}
}
