/*
 * A thrown item whose damage goes to its Dynamite first; unhandled heat or over 100 kinetic damage
 * lights it at HeatStartF, but not while in a quickbelt slot.
 */
using FistVR;
using UnityEngine;

namespace GarlaTro.Explosives
{
	public class DynamiteItem : FVRFusedThrowable, IFVRDamageable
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
			if (dam == null)
			{
				return;
			}
			if (base.QuickbeltSlot == null && (dam.Dam_Thermal > 0f || dam.Dam_TotalKinetic > 100f))
			{
				d.IgniteFromHeat(d.HeatStartF);
			}
		}

		void IFVRDamageable.Damage(Damage dam)
		{
			this.Damage(dam);
		}
	}
}
