using FistVR;
using UnityEngine;

namespace GarlaTro.Explosives
{
	/// <summary>While the owning fuse burns, fires a small thermal pulse at fuse contacts inside its sphere at a fixed interval.</summary>
	public class FuseFlameIgnitor : MonoBehaviour
	{
		private void OnEnable()
		{
			// Starts full, so the first pulse comes one Interval after enabling, not at once.
			this.m_tick = this.Interval;
		}

		private void Update()
		{
			if (this.Owner == null || !this.Owner.IsIgnited())
			{
				return;
			}
			this.m_tick -= Time.deltaTime;
			if (this.m_tick > 0f)
			{
				return;
			}
			// Reset rather than carried over, so there is at most one pulse per frame and
			// overshoot is dropped.
			this.m_tick = this.Interval;
			this.Pulse();
		}

		/// <summary>Thermal pulse over the current sphere, skipping the own fuse and burning ones. Returns how many contacts were hit.</summary>
		public int Pulse()
		{
			if (this.Owner == null)
			{
				return 0;
			}
			if (this.m_damage == null)
			{
				this.m_damage = new Damage();
			}
			Vector3 center = base.transform.position;
			// The static buffer is shared by all instances. Past 48 colliders, the extra ones are
			// not pulsed.
			int n = Physics.OverlapSphereNonAlloc(center, this.Radius, s_buffer, this.Mask.value, QueryTriggerInteraction.Collide);
			int hit = 0;
			for (int i = 0; i < n; i++)
			{
				Collider col = s_buffer[i];
				if (col == null)
				{
					continue;
				}
				FVRFuseContact contact = col.GetComponent<FVRFuseContact>(); // Dynamite subclasses are FVRFuseContact as well
				if (contact == null || contact.Fuse == null || contact.Fuse == this.Owner || contact.Fuse.IsIgnited())
				{
					continue;
				}
				Vector3 closest = col.ClosestPointOnBounds(center);
				Vector3 dir = center - closest;
				// When the centre lies inside the bounds, the closest point is the centre itself.
				// Up avoids normalizing a zero vector.
				dir = dir.sqrMagnitude > 1e-10f ? dir.normalized : Vector3.up;
				this.m_damage.Class = Damage.DamageClass.Abstract;
				this.m_damage.Dam_Thermal = this.ThermalDamage;
				this.m_damage.Dam_TotalEnergetic = this.ThermalDamage;
				this.m_damage.point = closest;
				this.m_damage.hitNormal = dir;
				this.m_damage.strikeDir = -dir;
				contact.Damage(this.m_damage);
				hit++;
			}
			return hit;
		}

		[Tooltip("Layers searched for fuse contacts (the contact joints sit on Flammable).")]
		public LayerMask Mask;

		[Tooltip("How far from the flame a fuse contact is lit (metres).")]
		public float Radius = 0.02f;

		[Tooltip("Seconds between pulses.")]
		public float Interval = 0.2f;

		[Tooltip("Thermal damage in each pulse. FVRFuseContact ignores the amount; it only needs to be above zero.")]
		public float ThermalDamage = 1f;

		public FVRFuse Owner;
		private static readonly Collider[] s_buffer = new Collider[48];
		private float m_tick;
		private Damage m_damage;
	}
}
