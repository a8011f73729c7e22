/*
 * Holds per-object settings for how dynamite reacts to damage, impacts and heat, with optional
 * delayed or cook-off detonation. It computes nothing itself; its fields are only read and copied.
 */
using System;
using UnityEngine;

namespace GarlaTro.Explosives
{
    // Settings for how a dynamite object reacts to being hit.
    [Serializable]
    public class DynamiteSensitivity
    {
        [Tooltip("Master switch. Off: hits behave as vanilla (kinetic over 100 or any heat lights the fuse).")]
        public bool DetonateOnDamage = false;

        [Tooltip("Damage the dynamite soaks up before it goes off. 100 = one hit that would have lit the vanilla fuse.")]
        public float Toughness = 100f;

        [Tooltip("x = flat amount ignored from each hit, y = multiplier on the rest. Same as FVRDestroyableObject.")]
        public Vector2 ResistBlunt = new Vector2(0f, 1f);
        public Vector2 ResistPiercing = new Vector2(0f, 1f);
        public Vector2 ResistCutting = new Vector2(0f, 1f);

        [Header("What counts")]
        public bool FromBullets = true;
        public bool FromExplosions = true;
        public bool FromMelee = false;
        [Tooltip("Hard knocks: dropped or thrown fast enough. Uses the barrel's collision formula.")]
        public bool FromImpact = false;
        [Tooltip("Minimum collision speed (m/s) before an impact counts. The barrel uses 2.5; a throw is faster than that.")]
        public float ImpactMinSpeed = 12f;

        [Header("Behaviour")]
        [Tooltip("A hit that carries heat (an incendiary round) still lights the fuse as vanilla does, when it did not set the dynamite off.")]
        public bool ThermalLightsFuse = true;
        [Tooltip("Seconds between the killing hit and the explosion. 0 = instant.")]
        public float DelaySeconds = 0f;
        [Tooltip("Dynamite hit by something while in a quickbelt slot (vanilla never lights a fuse there).")]
        public bool WorksInQuickbelt = false;

        [Header("Cook-off")]
        [Tooltip("Once damaged past CookOffAfter, toughness drains by itself and it goes off on its own (the barrel's decay).")]
        public bool CookOff = false;
        [Tooltip("Fraction of toughness already lost before the cook-off begins (0..1).")]
        public float CookOffAfter = 0.5f;
        [Tooltip("Seconds from the start of the cook-off to the explosion.")]
        public float CookOffSeconds = 3f;

        public DynamiteSensitivity Clone()
        {
            // Every field is a bool, float or Vector2, so the shallow copy is fully independent of
            // the source.
            return (DynamiteSensitivity)MemberwiseClone();
        }
    }
}
