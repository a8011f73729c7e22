// Stand-in for the Unity engine's physics (assembly UnityEngine), not Unity's code: axis-aligned BoxCollider boxes
// answer Raycast and OverlapSphereNonAlloc with layer masks; Rigidbody only holds mass and velocity, nothing is simulated;
// a Collision carries what the host gives it (delivered with SendMessage("OnCollisionEnter", collision)).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private static IEnumerable<Collider> Colliders(int layerMask)
		{
			return Engine.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<Collider>());
		}

		/// <summary>
		/// queryTriggerInteraction is ignored and no collider is a trigger here, while Unity
		/// filters trigger colliders by it.
		/// </summary>
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			int n = 0;
			foreach (Collider c in Colliders(layerMask))
			{
				if (n < results.Length && (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius)
				{
					results[n++] = c;
				}
			}
			return n;
		}

		// Nearest box entered along the ray within maxDistance; a ray that starts inside a box does not hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = maxDistance };
			bool hit = false;
			Vector3 d = direction.normalized;
			foreach (Collider c in Colliders(layerMask))
			{
				Vector3 min = c.Center - c.Extents, max = c.Center + c.Extents, normal = Vector3.zero;
				float near = 0f, far = hitInfo.distance;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f)
					{
						far = origin[i] < min[i] || origin[i] > max[i] ? -1f : far;
						continue;
					}
					float enter = ((d[i] > 0f ? min[i] : max[i]) - origin[i]) / d[i];
					far = Math.Min(far, ((d[i] > 0f ? max[i] : min[i]) - origin[i]) / d[i]);
					if (enter > near)
					{
						near = enter;
						normal = Vector3.zero;
						normal[i] = d[i] > 0f ? -1f : 1f;
					}
				}
				if (near <= far && normal.sqrMagnitude > 0f)
				{
					hit = true;
					hitInfo = new RaycastHit { distance = near, point = origin + d * near, normal = normal };
				}
			}
			return hit;
		}
	}

	public class Collider : Component
	{
		internal virtual Vector3 Center => transform.position;
		internal virtual Vector3 Extents => Vector3.zero;

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Vector3 c = Center, e = Extents;
			return new Vector3(Mathf.Clamp(position.x, c.x - e.x, c.x + e.x), Mathf.Clamp(position.y, c.y - e.y, c.y + e.y), Mathf.Clamp(position.z, c.z - e.z, c.z + e.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3(1f, 1f, 1f);
		internal override Vector3 Center => transform.TransformPoint(center);
		/// <summary>
		/// The size is halved as given and ignores the transform's scale and rotation, which Unity
		/// applies to a BoxCollider's bounds.
		/// </summary>
		internal override Vector3 Extents => size * 0.5f;
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
}
