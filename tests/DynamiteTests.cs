using FistVR;
using GarlaTro.Explosives;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DynamiteTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this resets the shared engine before each
	/// one.
	/// </summary>
	public DynamiteTests()
	{
		Engine.Reset();
	}

	// A hit on the part it struck, as the game delivers it.
	private static void Shoot(Component struck, Damage.DamageClass kind, float piercing, float thermal = 0f)
	{
		((IFVRDamageable)struck).Damage(new Damage { Class = kind, Dam_Piercing = piercing, Dam_TotalKinetic = piercing, Dam_Thermal = thermal });
	}

	/// <summary>
	/// A stick that detonates from damage, which most toughness tests need.
	/// </summary>
	private static Dynamite Sensitive(string name = "stick")
	{
		Dynamite d = Scene.Dynamite(name, Vector3.zero);
		d.Sensitivity.DetonateOnDamage = true;
		return d;
	}

	[Fact]
	public void LitFuseBurnsForBurnSecondsThenExplodes()
	{
		Dynamite d = Scene.Dynamite("stick", Vector3.zero);
		d.BurnSeconds = 2f;
		d.IgniteFromHeat(0f);
		Engine.Run(1f);
		Assert.InRange(d.BurnProgress, 0.49f, 0.51f);
		Assert.InRange(d.SecondsRemaining, 0.98f, 1.02f);
		Assert.Equal(d.BurnProgress, d.FuseRend.material.GetFloat("_DissolveCutoff"));
		Assert.True(d.FuseFire.activeSelf);
		// Halfway through the burn, the flame sits between joint 3 and joint 0 and stays clear of
		// the joint 0 end.
		Assert.InRange(d.FuseFire.transform.position.y, d.JointPos[3].position.y, d.JointPos[0].position.y - 0.01f);
		// 1 + 0.96 = 1.96 s is short of the 2 s burn; the next 0.06 s passes it.
		Engine.Run(0.96f);
		Assert.False(d.HasExploded);
		Engine.Run(0.06f);
		Assert.True(d.HasExploded);
	}

	[Fact]
	public void BulletsWearToughnessDownUntilItDetonates()
	{
		Dynamite d = Sensitive();
		// Two 60-point hits on 100 toughness: the first leaves 40, and the second is more than
		// what remains.
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 60f);
		Assert.Equal(40f, d.ToughnessRemaining);
		Assert.False(d.HasExploded || d.IsIgnited());
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 60f);
		Assert.True(d.HasExploded);
	}

	[Fact]
	public void UncountedClassesAndResistancesSpareToughness()
	{
		Dynamite d = Sensitive();
		// A melee hit takes no toughness, yet the test still expects it to light the fuse.
		Shoot(d.Dynamite, Damage.DamageClass.Melee, 500f);
		Assert.Equal(100f, d.ToughnessRemaining);
		Assert.True(d.IsIgnited());
		// With threshold 10 and factor 0.5, a 30 hit takes off 10 and a 5 hit takes off nothing.
		// With factor 2, the full 30 still comes off.
		d.Sensitivity.ResistPiercing = new Vector2(10f, 0.5f);
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 30f);
		Assert.Equal(90f, d.ToughnessRemaining);
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 5f);
		Assert.Equal(90f, d.ToughnessRemaining);
		d.Sensitivity.ResistPiercing = new Vector2(0f, 2f);
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 30f);
		Assert.Equal(60f, d.ToughnessRemaining);
	}

	[Fact]
	public void QuickbeltSlotShieldsUnlessWorksInQuickbelt()
	{
		Dynamite d = Sensitive();
		// In a quickbelt slot, hits are ignored unless WorksInQuickbelt is set.
		d.Dynamite.QuickbeltSlot = new GameObject("slot").AddComponent<FVRQuickBeltSlot>();
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 150f);
		Assert.Equal(100f, d.ToughnessRemaining);
		d.Sensitivity.WorksInQuickbelt = true;
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 150f);
		Assert.True(d.HasExploded);
	}

	[Fact]
	public void DelaySecondsHoldsTheExplosionBack()
	{
		Dynamite d = Sensitive();
		d.Sensitivity.DelaySeconds = 0.5f;
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 150f);
		Assert.True(d.DetonationPending);
		// 0.46 s is inside the 0.5 s delay; 0.52 s is past it.
		Engine.Run(0.46f);
		Assert.False(d.HasExploded);
		Engine.Run(0.06f);
		Assert.True(d.HasExploded);
	}

	[Fact]
	public void SticksUnderOneCenterWearOneToughness()
	{
		Transform bundle = new GameObject("bundle").transform;
		Dynamite primary = Sensitive("a"), other = Sensitive("b");
		primary.Dynamite.transform.SetParent(bundle);
		other.Dynamite.transform.SetParent(bundle);
		// Sticks that share a center share one toughness, so hitting one sets off the primary and
		// leaves the other pending.
		primary.DynamiteCenter = other.DynamiteCenter = bundle;
		Shoot(other.Dynamite, Damage.DamageClass.Projectile, 60f);
		Assert.Equal(40f, primary.ToughnessRemaining);
		Shoot(other.Dynamite, Damage.DamageClass.Projectile, 60f);
		Assert.True(primary.HasExploded);
		Assert.True(other.DetonationPending);
	}

	[Fact]
	public void HotHitThatDoesNotDetonateLightsTheFuseOnlyWhenThermalLightsFuse()
	{
		Dynamite d = Sensitive();
		// A 10-point hit with heat does not detonate. It lights the fuse at HeatStartF, and the
		// cold stick still loses the 10 toughness.
		d.HeatStartF = 0.5f;
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 10f, 5f);
		Assert.Equal(0.5f, d.BurnProgress);
		Dynamite cold = Sensitive("cold");
		cold.Sensitivity.ThermalLightsFuse = false;
		Shoot(cold.Dynamite, Damage.DamageClass.Projectile, 10f, 5f);
		Assert.False(cold.IsIgnited());
		Assert.Equal(90f, cold.ToughnessRemaining);
	}

	[Fact]
	public void FuseContactHitGoesToSensitivityElseLightsFromItsSegment()
	{
		Dynamite d = Scene.Dynamite("vanilla", Vector3.zero);
		// On a stick without damage detonation, a melee hit on the fuse lights nothing, but heat
		// on segment 2 lights it at 0.5.
		Shoot(d.JointPos[2].GetComponent<DynamiteFuseContact>(), Damage.DamageClass.Melee, 150f);
		Assert.False(d.IsIgnited());
		Shoot(d.JointPos[2].GetComponent<DynamiteFuseContact>(), Damage.DamageClass.Abstract, 0f, 1f);
		Assert.Equal(0.5f, d.BurnProgress);
		Dynamite s = Sensitive();
		DynamiteFuseContact segment = s.JointPos[2].GetComponent<DynamiteFuseContact>();
		Shoot(segment, Damage.DamageClass.Projectile, 50f);
		Assert.False(s.IsIgnited());
		// On a sensitive stick, hits on a fuse segment count against toughness: 50 + 50 reaches
		// 100.
		Shoot(segment, Damage.DamageClass.Projectile, 50f);
		Assert.True(s.HasExploded);
	}

	[Fact]
	public void ItemHitOverHundredLightsFromHeatStartFButNotInAQuickbelt()
	{
		Dynamite d = Scene.Dynamite("vanilla", Vector3.zero);
		d.HeatStartF = 0.25f;
		// 90 is under the 100 needed to light the fuse.
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 90f);
		Assert.False(d.IsIgnited());
		d.Dynamite.QuickbeltSlot = new GameObject("slot").AddComponent<FVRQuickBeltSlot>();
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 150f);
		Assert.False(d.IsIgnited());
		d.Dynamite.QuickbeltSlot = null;
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 150f);
		Assert.Equal(0.25f, d.BurnProgress);
	}

	[Fact]
	public void DamagedPastCookOffAfterItGoesOffByItselfAfterCookOffSeconds()
	{
		Dynamite d = Sensitive();
		d.Sensitivity.CookOff = true;
		d.Sensitivity.CookOffSeconds = 2f;
		// This first hit never sets the stick off on its own, even after 5 s. The second hit
		// starts the 2 s cook-off: not at 1.9 s, but by 2.1 s.
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 40f);
		Engine.Run(5f);
		Assert.False(d.HasExploded);
		Shoot(d.Dynamite, Damage.DamageClass.Projectile, 10f);
		Engine.Run(1.9f);
		Assert.False(d.HasExploded);
		Engine.Run(0.2f);
		Assert.True(d.HasExploded);
	}

	/// <summary>
	/// The engine is reset here because one test calls this several times. The stick is held for
	/// one step and released, then waits heldBackSeconds before the velocity is set.
	/// </summary>
	private static AudioSource Throw(bool lit, float speed, float heldBackSeconds = 0f)
	{
		Engine.Reset();
		Dynamite d = Scene.Dynamite("stick", Vector3.zero);
		d.fastThrowClips = new[] { new AudioClip(), new AudioClip() };
		if (lit)
		{
			d.IgniteFromHeat(0f);
		}
		d.Dynamite.IsHeld = true;
		Engine.Step();
		d.Dynamite.IsHeld = false;
		Engine.Run(heldBackSeconds);
		d.Dynamite.RootRigidbody.velocity = new Vector3(speed, 0f, 0f);
		Engine.Run(0.3f);
		return d.fastThrowAudioSource;
	}

	[Fact]
	public void FastThrowOfALitStickPlaysOneClipOnce()
	{
		Assert.Single(Throw(true, 15f).played);
	}

	[Fact]
	public void NoThrowSoundWhenSlowLateOrUnlit()
	{
		Assert.Empty(Throw(true, 5f).played);
		// Moving 0.6 s after release counts as too late for the throw sound.
		Assert.Empty(Throw(true, 15f, 0.6f).played);
		Assert.Empty(Throw(false, 15f).played);
	}

	[Fact]
	public void ImpactAboveMinSpeedIsAnEnvironmentHitScaledByMassRatio()
	{
		Dynamite d = Sensitive();
		d.Sensitivity.FromImpact = true;
		GameObject item = d.Dynamite.gameObject;
		// 11 is under the minimum speed. 13 from a 0.001-mass pebble takes off 13 × 0.001 × 13 ×
		// 50 = 8.45. The same speed without a rigidbody detonates.
		item.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, -11f, 0f) });
		Assert.Equal(100f, d.ToughnessRemaining);
		Rigidbody pebble = new GameObject("pebble").AddComponent<Rigidbody>();
		pebble.mass = 0.001f;
		item.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, -13f, 0f), rigidbody = pebble });
		Assert.Equal(100f - 13f * 0.001f * 13f * 50f, d.ToughnessRemaining, 3);
		item.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, -13f, 0f) });
		Assert.True(d.HasExploded);
	}

	[Fact]
	public void BurningFuseLightsUnlitFusesInsideItsRadius()
	{
		Dynamite first = Scene.Dynamite("first", Vector3.zero);
		// At 0.015 the stick is inside the flame radius; at 1 it is outside.
		Dynamite near = Scene.Dynamite("near", new Vector3(0.015f, 0f, 0f)), far = Scene.Dynamite("far", new Vector3(1f, 0f, 0f));
		first.IgniteFromHeat(0f);
		Engine.Run(0.3f);
		Assert.True(near.IsIgnited());
		Assert.False(far.IsIgnited());
	}

	[Fact]
	public void FlamePulseSkipsItsOwnFuseAndBurningOnes()
	{
		Dynamite own = Scene.Dynamite("own", Vector3.zero), near = Scene.Dynamite("near", new Vector3(0.015f, 0f, 0f));
		near.IgniteFromHeat(0f);
		// Pulse returns how many fuses it lit: its own fuse is skipped and near is already
		// burning, so 0.
		Assert.Equal(0, own.FuseFire.GetComponent<FuseFlameIgnitor>().Pulse());
		Assert.False(own.IsIgnited());
	}
}
