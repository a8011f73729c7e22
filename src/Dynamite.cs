/*
 * Extends the game's fuse with its own burn timer, damage-driven detonation set by a
 * DynamiteSensitivity, cook-off, and a sound when a lit stick is thrown fast. Burn progress is
 * stored in the base fuse's private tick field, reached by reflection, with a local float used
 * when that field is absent. All Dynamite components on one item resolve to a single primary, the
 * one found under DynamiteCenter, which owns the toughness pool and the pending-detonation flag;
 * damage reaching any other is forwarded to it. When a hit does not detonate, the damage entry
 * points may light the fuse through IgniteFromHeat.
 */
using System;
using System.Reflection;
using FistVR;
using UnityEngine;
using UnityEngine.Rendering;

namespace GarlaTro.Explosives
{
	public class Dynamite : FVRFuse, IFVRDamageable
	{
		/// <summary>
		/// Lights the fuse part way along, with startF clamped to 0..1; it does nothing once
		/// exploded or already burning.
		/// </summary>
		public void IgniteFromHeat(float startF)
		{
			if (hasBoomed || this.IsIgnited())
			{
				return;
			}
			this.Ignite(Mathf.Clamp01(startF));
		}

		/// <summary>
		/// Runs from 0 at the tip to 1 at the explosion.
		/// </summary>
		public float BurnProgress
		{
			get
			{
				return this.GetTick();
			}
		}

		public bool HasExploded
		{
			get
			{
				return this.hasBoomed;
			}
		}

		/// <summary>
		/// Read from the primary, because only the primary records a damage detonation.
		/// </summary>
		public bool DetonationPending
		{
			get
			{
				return this.Primary.m_detonationPending;
			}
		}

		/// <summary>
		/// An unlit fuse reports the full BurnSeconds; a lit one scales the unburnt share, so tick
		/// 0.25 with 10 s gives 7.5 s.
		/// </summary>
		public float SecondsRemaining
		{
			get
			{
				return this.IsIgnited() ? Mathf.Max(0f, (1f - this.GetTick()) * this.BurnSeconds) : this.BurnSeconds;
			}
		}

		/// <summary>
		/// Toughness lives only on the primary and is seeded the first time it is read.
		/// </summary>
		public float ToughnessRemaining
		{
			get
			{
				Dynamite primary = this.Primary;
				primary.EnsureToughness();
				return primary.m_toughness;
			}
		}

		/// <summary>
		/// Resolved once and cached: the first Dynamite under DynamiteCenter, inactive ones
		/// included, or this component when there is none.
		/// </summary>
		private Dynamite Primary
		{
			get
			{
				if (this.m_primary == null)
				{
					Dynamite below = this.DynamiteCenter == null ? null : this.DynamiteCenter.GetComponentInChildren<Dynamite>(true);
					this.m_primary = below == null ? this : below;
				}
				return this.m_primary;
			}
		}

		/// <summary>
		/// Reading the base class's own field keeps base fuse logic and this class on one progress
		/// value.
		/// </summary>
		private float GetTick()
		{
			return s_tickField == null ? this.m_fallbackTick : (float)s_tickField.GetValue(this);
		}

		private void SetTick(float value)
		{
			if (s_tickField == null)
			{
				this.m_fallbackTick = value;
				return;
			}
			s_tickField.SetValue(this, value);
		}

		/// <summary>
		/// Seeds toughness once from Sensitivity.Toughness, floored at 1, or 100 without a
		/// sensitivity; later hits subtract from it and it is never reset.
		/// </summary>
		private void EnsureToughness()
		{
			if (this.m_toughnessReady)
			{
				return;
			}
			this.m_toughnessReady = true;
			this.m_toughness = this.Sensitivity == null ? 100f : Mathf.Max(1f, this.Sensitivity.Toughness);
		}

		/// <summary>
		/// Returns true when the hit is consumed. Returns false when sensitivity is missing or off,
		/// damage is null, the item is in a blocked quickbelt slot, the class is not counted, or a
		/// surviving thermal hit may light the fuse; callers then apply their own ignition.
		/// </summary>
		public bool ReceiveDamage(Damage d)
		{
			Dynamite primary = this.Primary;
			// Forwarding makes every stick on the item share one toughness pool and one
			// detonation.
			if (primary != this)
			{
				return primary.ReceiveDamage(d);
			}
			DynamiteSensitivity s = this.Sensitivity;
			if (s == null || !s.DetonateOnDamage || d == null)
			{
				return false;
			}
			// Already exploding: report the hit as handled so callers don't also try to light the
			// fuse.
			if (this.hasBoomed || this.m_detonationPending)
			{
				return true;
			}
			if (!s.WorksInQuickbelt && this.Dynamite != null && this.Dynamite.QuickbeltSlot != null)
			{
				return false;
			}
			// Each damage class has its own switch; Environment maps to FromImpact, which is the
			// class the impact sensor sends.
			bool counts;
			switch (d.Class)
			{
				case FistVR.Damage.DamageClass.Projectile:
					counts = s.FromBullets;
					break;
				case FistVR.Damage.DamageClass.Explosive:
					counts = s.FromExplosions;
					break;
				case FistVR.Damage.DamageClass.Melee:
					counts = s.FromMelee;
					break;
				case FistVR.Damage.DamageClass.Environment:
					counts = s.FromImpact;
					break;
				default:
					counts = false;
					break;
			}
			if (!counts)
			{
				return false;
			}
			this.EnsureToughness();
			// Only blunt, cutting and piercing wear toughness down; thermal damage does not.
			float dmg = Resisted(d.Dam_Blunt, s.ResistBlunt) + Resisted(d.Dam_Cutting, s.ResistCutting) + Resisted(d.Dam_Piercing, s.ResistPiercing);
			this.m_toughness -= dmg;
			if (this.m_toughness <= 0f)
			{
				this.Detonate(s);
				return true;
			}
			// A surviving hit returns false only for thermal damage with ThermalLightsFuse set, so
			// the caller goes on to light the fuse.
			return !s.ThermalLightsFuse || d.Dam_Thermal <= 0f;
		}

		/// <summary>
		/// Subtracts the flat threshold resist.x, scales by resist.y and clamps to 0..dam; dam 30
		/// with resist (10, 0.5) gives 10.
		/// </summary>
		private static float Resisted(float dam, Vector2 resist)
		{
			return Mathf.Clamp((dam - resist.x) * resist.y, 0f, Mathf.Max(0f, dam));
		}

		/// <summary>
		/// The pending flag is set first so further hits and cook-off stop; delays of 0.001 s or
		/// less explode at once, longer ones go through Invoke.
		/// </summary>
		private void Detonate(DynamiteSensitivity s)
		{
			this.m_detonationPending = true;
			if (s.DelaySeconds <= 0.001f)
			{
				this.Boom();
				return;
			}
			this.Invoke("DetonateNow", s.DelaySeconds);
		}

		/// <summary>
		/// Called by name from Detonate through Invoke, so its name must match that string.
		/// </summary>
		private void DetonateNow()
		{
			this.Boom();
		}

		/// <summary>
		/// Hits not consumed by ReceiveDamage light the fuse at HeatStartF when they carry heat or
		/// more than 100 total kinetic damage.
		/// </summary>
		void IFVRDamageable.Damage(Damage dam)
		{
			if (this.ReceiveDamage(dam))
			{
				return;
			}
			if (dam == null)
			{
				return;
			}
			if (dam.Dam_Thermal > 0f || dam.Dam_TotalKinetic > 100f)
			{
				this.IgniteFromHeat(this.HeatStartF);
			}
		}

		public void Damage(Damage dam)
		{
			((IFVRDamageable)this).Damage(dam);
		}

		/// <summary>
		/// Caches the physical object used for hold and throw tracking, and creates a 3D one-shot
		/// audio source when none is assigned or present.
		/// </summary>
		private void Awake()
		{
			this.m_physicalObject = this.Dynamite != null ? this.Dynamite : base.GetComponentInParent<FVRPhysicalObject>();
			if (fastThrowAudioSource == null)
			{
				fastThrowAudioSource = GetComponent<AudioSource>();
				if (fastThrowAudioSource == null)
				{
					fastThrowAudioSource = gameObject.AddComponent<AudioSource>();
					fastThrowAudioSource.playOnAwake = false;
					fastThrowAudioSource.spatialBlend = 1f;
					fastThrowAudioSource.volume = 1f;
				}
			}
		}

		private void Update()
		{
			if (this.hasBoomed)
			{
				return;
			}
			if (this.m_physicalObject == null)
			{
				this.m_physicalObject = this.Dynamite != null ? this.Dynamite : base.GetComponentInParent<FVRPhysicalObject>();
			}

			// wasHeld keeps last frame's state so pickup and release are each handled once.
			bool isHeld = this.m_physicalObject != null && this.m_physicalObject.IsHeld;
			
			if (isHeld && !this.wasHeld)
			{
				// Just picked up - reset sound flags and disable velocity check
				this.hasPlayedFastThrowSound = false;
				this.shouldCheckVelocity = false;
				this.timeSinceRelease = 0f;
				this.wasHeld = true;
			}
			else if (!isHeld && this.wasHeld)
			{
				// Just released - enable velocity check for a limited time window
				this.shouldCheckVelocity = this.IsIgnited();
				this.timeSinceRelease = 0f;
				this.wasHeld = false;
			}
			
			// Cook-off runs whether or not the fuse is lit.
			this.TickCookOff();

			// Cook-off above runs even when unlit; everything below advances only a lit fuse.
			if (!this.IsIgnited())
			{
				return;
			}
			
			if (s_tickField == null && !s_warned)
			{
				s_warned = true;
				Debug.LogWarning("[Dynamite] FVRFuse.m_igniteTick was not found (the game changed). Burn time still works, but touching a fuse segment no longer skips ahead.");
			}

			this.FuseFire.SetActive(true);
			// With BurnSeconds 10 and a 0.02 s frame, progress grows by 0.002; the 0.05 s floor
			// keeps tiny burn times finite.
			float tick = this.GetTick() + Time.deltaTime / Mathf.Max(0.05f, this.BurnSeconds);
			this.SetTick(tick);
			if (tick >= 1f)
			{
				this.Boom();
			}
			// For 5 joints at tick 0.34, tick*count is 1.7, so index is 1 (floor) and nextIndex is
			// 2 (round); both are clamped into the array.
			int jointCount = this.JointPos.Length;
			int index = Mathf.Clamp(Mathf.FloorToInt(tick * jointCount), 0, jointCount - 1);
			int nextIndex = Mathf.Clamp(Mathf.RoundToInt(tick * jointCount), 0, jointCount - 1);
			this.FuseFire.transform.position = Vector3.Lerp(this.JointPos[index].position, this.JointPos[nextIndex].position, tick);
			this.FuseRend.material.SetFloat("_DissolveCutoff", tick);
		}
		
		/// <summary>
		/// After a lit release, root rigidbody speed is checked for releaseWindow seconds and the
		/// sound plays once above the threshold; when the window ends, checking stops until the
		/// next release.
		/// </summary>
		private void FixedUpdate()
		{
			if (this.hasBoomed)
			{
				return;
			}
			if (this.m_physicalObject == null)
			{
				this.m_physicalObject = this.Dynamite != null ? this.Dynamite : base.GetComponentInParent<FVRPhysicalObject>();
			}
			
			// Check velocity only for a limited time after release (to catch throws)
			if (this.shouldCheckVelocity && this.IsIgnited() && m_physicalObject != null && !m_physicalObject.IsHeld)
			{
				this.timeSinceRelease += Time.fixedDeltaTime;
				
				if (this.timeSinceRelease <= this.releaseWindow)
				{
					Rigidbody rb = this.m_physicalObject.RootRigidbody;
					if (rb != null && rb.velocity.magnitude > fastThrowVelocityThreshold && !hasPlayedFastThrowSound)
					{
						PlayFastThrowSound();
					}
				}
				else
				{
					// Time window expired, stop checking
					this.shouldCheckVelocity = false;
				}
			}
		}
		
		/// <summary>
		/// The played flag is set even with no clips or source, so the same throw is not retried.
		/// </summary>
		private void PlayFastThrowSound()
		{
			if (fastThrowClips != null && fastThrowClips.Length > 0 && fastThrowAudioSource != null)
			{
				AudioClip clip = fastThrowClips[UnityEngine.Random.Range(0, fastThrowClips.Length)];
				fastThrowAudioSource.PlayOneShot(clip);
			}
			hasPlayedFastThrowSound = true;
		}

		/// <summary>Once the damaged share of toughness reaches <see cref="DynamiteSensitivity.CookOffAfter"/>, the remaining toughness drains over the cook-off time; reaching zero detonates.</summary>
		private void TickCookOff()
		{
			// Only the primary keeps toughness, so other sticks skip cook-off.
			if (this.Primary != this)
			{
				return;
			}
			DynamiteSensitivity s = this.Sensitivity;
			if (s == null || !s.DetonateOnDamage || !s.CookOff || this.m_detonationPending)
			{
				return;
			}
			this.EnsureToughness();
			float max = Mathf.Max(1f, s.Toughness);
			// An undamaged stick never cooks off.
			if (this.m_toughness >= max)
			{
				return;
			}
			// The lost share of toughness: max 100 with 40 left gives 0.6.
			float damagedNorm = 1f - this.m_toughness / max;
			if (damagedNorm < Mathf.Clamp01(s.CookOffAfter))
			{
				return;
			}
			// Drains what was left at the threshold in CookOffSeconds (min 0.1): max 100,
			// CookOffAfter 0.6, 8 s gives 40/8 = 5 per second.
			float drain = max * (1f - Mathf.Clamp01(s.CookOffAfter)) / Mathf.Max(0.1f, s.CookOffSeconds);
			this.m_toughness -= drain * Time.deltaTime;
			if (this.m_toughness <= 0f)
			{
				this.Detonate(s);
			}
		}

		// m_igniteTick lives on FVRFuse and drives burn progress.
		private static readonly FieldInfo s_tickField = typeof(FVRFuse).GetField("m_igniteTick", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
		/// <summary>
		/// Static, so the missing-field warning is logged once across all sticks.
		/// </summary>
		private static bool s_warned;
		private float m_fallbackTick;
		private Dynamite m_primary;
		private bool m_toughnessReady;
		private float m_toughness;
		/// <summary>
		/// Set when a damage detonation starts; blocks repeat hits and cook-off.
		/// </summary>
		private bool m_detonationPending;
		private FVRPhysicalObject m_physicalObject;

		[Tooltip("Seconds from lighting the tip to the explosion. Vanilla FVRFuse is fixed at 10.")]
		public float BurnSeconds = 10f;

		[Tooltip("How far along the fuse a lighter, flame or hot hit on the item starts it, 0 = the tip (full burn time). Touching a fuse segment still starts at that segment's own position.")]
		[Range(0f, 0.9f)]
		public float HeatStartF;

		public DynamiteSensitivity Sensitivity = new DynamiteSensitivity();

		[Header("Fast Throw Sound")]
		public AudioSource fastThrowAudioSource;
		public AudioClip[] fastThrowClips;
		public float fastThrowVelocityThreshold = 10f;
		/// <summary>
		/// Seconds after release during which a fast throw can play the sound.
		/// </summary>
		public float releaseWindow = 0.5f;
		
		private bool hasPlayedFastThrowSound = false;
		private bool shouldCheckVelocity = false;
		private float timeSinceRelease = 0f;
		private bool wasHeld = false;
	}
}
