// Stand-in for the game's own types (H3VR's FistVR namespace), not the game's code: written only from the callers
// and comments in src/, with the members they use.
using UnityEngine;

namespace FistVR
{
	public class Damage
	{
		public enum DamageClass { Abstract, Projectile, Explosive, Melee, Environment }

		public DamageClass Class;
		public float Dam_Blunt, Dam_Piercing, Dam_Cutting, Dam_Thermal, Dam_TotalKinetic, Dam_TotalEnergetic;
		public Vector3 point, hitNormal, strikeDir;
	}

	public interface IFVRDamageable
	{
		void Damage(Damage dam);
	}

	public class FVRQuickBeltSlot : MonoBehaviour { }

	public class FVRPhysicalObject : MonoBehaviour
	{
		public bool IsHeld;
		public FVRQuickBeltSlot QuickbeltSlot;

		public Rigidbody RootRigidbody
		{
			get { return base.GetComponent<Rigidbody>(); }
		}
	}

	public class FVRFusedThrowable : FVRPhysicalObject, IFVRDamageable
	{
		public FVRFuse Fuse;

		// Vanilla: any heat, or kinetic over 100, lights the fuse from its tip; never in a quickbelt slot.
		public void Damage(Damage dam)
		{
			if (this.Fuse != null && base.QuickbeltSlot == null && (dam.Dam_Thermal > 0f || dam.Dam_TotalKinetic > 100f))
			{
				this.Fuse.Ignite(0f);
			}
		}
	}

	public class FVRFuse : MonoBehaviour
	{
		public FVRFusedThrowable Dynamite;
		public Transform DynamiteCenter;
		public Transform[] JointPos;
		public GameObject FuseFire;
		public Renderer FuseRend;
		protected bool hasBoomed;
		private float m_igniteTick;
		private bool m_isIgnited;

		public bool IsIgnited()
		{
			return this.m_isIgnited;
		}

		// A lit fuse is not lit again.
		public void Ignite(float startF)
		{
			if (!this.m_isIgnited)
			{
				this.m_isIgnited = true;
				this.m_igniteTick = startF;
			}
		}

		public void Boom()
		{
			this.hasBoomed = true;
		}
	}

	public class FVRFuseContact : MonoBehaviour, IFVRDamageable
	{
		public FVRFuse Fuse;
		public float StartF;

		// Vanilla: heat lights the fuse from this contact's place along it.
		public void Damage(Damage dam)
		{
			if (this.Fuse != null && dam.Dam_Thermal > 0f)
			{
				this.Fuse.Ignite(this.StartF);
			}
		}
	}
}
