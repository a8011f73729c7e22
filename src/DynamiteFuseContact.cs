/*
 * A fuse contact that sends damage to its Dynamite first and lights the fuse at this contact's
 * StartF only for unhandled thermal hits.
 */
using FistVR;
using UnityEngine;

namespace GarlaTro.Explosives
{
	// Drop-in replacement for FVRFuseContact.
	public class DynamiteFuseContact : FVRFuseContact, IFVRDamageable
	{
		public new void Damage(Damage dam)
		{
			Dynamite d = this.Fuse as Dynamite;
			if (d == null)
			{
				base.Damage(dam);
				return;
			}
			if (d.ReceiveDamage(dam))
			{
				return;
			}
			if (dam != null && dam.Dam_Thermal > 0f)
			{
				d.IgniteFromHeat(this.StartF);
			}
		}

		void IFVRDamageable.Damage(Damage dam)
		{
			this.Damage(dam);
		}
	}
}
