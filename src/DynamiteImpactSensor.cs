/*
 * Turns collisions into Environment-class blunt damage for the Dynamite below this object, so
 * impacts pass the same sensitivity and toughness rules as other hits.
 */
using FistVR;
using UnityEngine;

namespace GarlaTro.Explosives
{
	/// <summary>Impact sensitivity for a Dynamite item: collisions build damage from speed and the ratio of the other body's mass to the item's own.</summary>
	public class DynamiteImpactSensor : MonoBehaviour
	{
		private void OnCollisionEnter(Collision col)
		{
			if (this.m_fuse == null)
			{
				this.m_fuse = base.GetComponentInChildren<Dynamite>(true);
			}
			if (this.m_fuse == null)
			{
				return;
			}
			DynamiteSensitivity s = this.m_fuse.Sensitivity;
			if (s == null || !s.DetonateOnDamage || !s.FromImpact || col.relativeVelocity.magnitude < Mathf.Max(0f, s.ImpactMinSpeed))
			{
				return;
			}
			if (this.m_rb == null)
			{
				this.m_rb = base.GetComponent<Rigidbody>();
			}
			// Without rigidbodies, own mass falls back to 100 and the other mass to own, giving a
			// ratio of 1.
			float own = this.m_rb != null ? this.m_rb.mass : 100f;
			float other = col.rigidbody != null ? col.rigidbody.mass : own;
			float speed = col.relativeVelocity.magnitude;
			float dam = speed * (other / Mathf.Max(0.0001f, own));
			
			Damage fakeDam = new Damage();
			fakeDam.Class = Damage.DamageClass.Environment;
			// Grows with speed squared times the mass ratio: 4 m/s against an equally heavy body
			// gives 4*4*50 = 800.
			fakeDam.Dam_Blunt = dam * speed * 50f;
			if (col.contacts.Length > 0)
			{
				fakeDam.hitNormal = col.contacts[0].normal;
				fakeDam.point = col.contacts[0].point;
			}
			fakeDam.strikeDir = col.relativeVelocity.normalized;

			this.m_fuse.ReceiveDamage(fakeDam);
		}
		private Dynamite m_fuse;
		private Rigidbody m_rb;
	}
}
