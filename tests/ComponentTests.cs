using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	public ComponentTests()
	{
		Engine.Reset();
	}

	private static ExplosionLightFade Blast(AnimationCurve intensityOverLife)
	{
		GameObject go = new GameObject("blast");
		go.SetActive(false);
		go.AddComponent<Light>();
		ExplosionLightFade fade = go.AddComponent<ExplosionLightFade>();
		fade.Delay = 0.1f;
		fade.BaseIntensity = 4f;
		fade.IntensityOverLife = intensityOverLife;
		go.SetActive(true);
		return fade;
	}

	[Fact]
	public void ExplosionLightFollowsItsCurveAfterDelayThenSwitchesOff()
	{
		ExplosionLightFade fade = Blast(new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
		Engine.Step(4);
		Assert.Equal(0f, fade.Light.intensity);
		Engine.Run(0.5f);
		Assert.Equal(4f * (1f - 0.48f), fade.Light.intensity, 3);
		Engine.Run(0.6f);
		Assert.False(fade.Light.enabled || fade.enabled);
	}

	[Fact]
	public void ExplosionLightWithoutCurveHoldsBaseIntensityTimesFlicker()
	{
		ExplosionLightFade fade = Blast(null);
		Engine.Run(0.5f);
		Assert.Equal(4f, fade.Light.intensity);
		fade.FlickerMin = 0.5f;
		fade.FlickerMax = 0.75f;
		Engine.Step();
		Assert.InRange(fade.Light.intensity, 2f, 3f);
	}

	[Fact]
	public void FireLightFlickersWithinItsBoundsOnTheLightOfItsObject()
	{
		GameObject go = new GameObject("fire");
		go.AddComponent<Light>();
		FireLightFlicker flicker = go.AddComponent<FireLightFlicker>();
		flicker.BaseIntensity = 2f;
		flicker.FlickerMin = 0.5f;
		flicker.FlickerMax = 1.5f;
		float[] seen = Enumerable.Range(0, 300).Select(i => { Engine.Step(); return flicker.Light.intensity; }).ToArray();
		Assert.InRange(seen.Min(), 1f, 3f);
		Assert.InRange(seen.Max(), 1f, 3f);
		Assert.True(seen.Max() - seen.Min() > 0.3f);
	}

	private static float Swing(GunStockLace lace)
	{
		return Vector3.Angle(lace.transform.rotation * Vector3.down, Vector3.down);
	}

	// Moves the lace's rifle 0.5 m along x in half a second, then holds it, and returns the widest swing.
	private static float Sway(GunStockLace lace, BoxCollider keepOut = null)
	{
		float widest = 0f;
		for (int i = 0; i < 100; i++)
		{
			lace.transform.parent.position = new Vector3(Math.Min(i, 25) * 0.02f, 0f, 0f);
			Engine.Step();
			widest = Math.Max(widest, Swing(lace));
			Vector3 tip = lace.transform.position + lace.transform.rotation * Vector3.down * lace.length;
			Assert.True(keepOut == null || (keepOut.ClosestPointOnBounds(tip) - tip).sqrMagnitude > 0f);
		}
		return widest;
	}

	private static GunStockLace Lace()
	{
		GunStockLace lace = Scene.Child(new GameObject("rifle").transform, "lace", Vector3.zero).AddComponent<GunStockLace>();
		lace.maxDeviationAngle = 40f;
		lace.collisionMask = 1 << 8;
		return lace;
	}

	[Fact]
	public void LaceHangsAtRestSwingsWhenMovedWithinItsLimitAndDrawsGizmos()
	{
		GunStockLace lace = Lace();
		Engine.Run(1f);
		Assert.Equal(0f, Swing(lace));
		Assert.InRange(Sway(lace), 39f, 40.01f);
		lace.gameObject.SendMessage("OnDrawGizmos");
		Assert.Empty(Gizmos.drawn);
		lace.showGizmos = true;
		lace.gameObject.SendMessage("OnDrawGizmos");
		Assert.Equal(3, Gizmos.drawn.Count);
	}

	[Fact]
	public void LaceIsKeptOutOfAColliderOnItsMask()
	{
		GameObject wall = new GameObject("stock");
		wall.layer = 8;
		wall.transform.position = new Vector3(0.25f, -0.4f, -0.25f);
		BoxCollider box = wall.AddComponent<BoxCollider>();
		box.size = new Vector3(1f, 0.4f, 0.2f);
		Assert.InRange(Sway(Lace(), box), 10f, 25f);
	}

	private static CustomWaggleJoint Waggle(bool invert = false, bool manual = false)
	{
		GameObject go = new GameObject("swivel");
		go.SetActive(false);
		CustomWaggleJoint joint = go.AddComponent<CustomWaggleJoint>();
		joint.rotationAxis = Vector3.forward;
		joint.waggleAxis = Vector3.right;
		joint.angleLimitRight = 30f;
		joint.angleLimitLeft = 60f;
		joint.invertWaggleAxis = invert;
		joint.ManualExecution = manual;
		joint.hingeGraphic = Scene.Child(go.transform, "graphic", Vector3.zero).transform;
		go.SetActive(true);
		return joint;
	}

	// Where the graphic points, in degrees about z from +x.
	private static float Heading(CustomWaggleJoint joint)
	{
		Vector3 f = joint.hingeGraphic.rotation * Vector3.forward;
		return (float)Math.Atan2(f.y, f.x) * Mathf.Rad2Deg;
	}

	[Fact]
	public void WaggleJointFallsToItsLimitAndResets()
	{
		CustomWaggleJoint joint = Waggle();
		Engine.Run(2f);
		Assert.Equal(-30f, Heading(joint), 2);
		joint.gravityScale = 0f;
		joint.ResetParticlePos();
		Engine.Step();
		Assert.Equal(0f, Heading(joint), 2);
	}

	[Fact]
	public void InvertedWaggleAxisSwapsTheLimits()
	{
		CustomWaggleJoint joint = Waggle(invert: true);
		Engine.Run(2f);
		Assert.Equal(-150f, Heading(joint), 2);
		joint.gravityScale = -1f;
		Engine.Run(2f);
		Assert.Equal(120f, Heading(joint), 2);
	}

	[Fact]
	public void WaggleSpringBringsItBackTowardRest()
	{
		foreach (bool spring in new[] { false, true })
		{
			Engine.Reset();
			CustomWaggleJoint joint = Waggle();
			joint.gravityScale = 0f;
			joint.useSpring = spring;
			Engine.Step();
			joint.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
			Engine.Run(4f);
			Assert.Equal(spring ? 20f : 0f, Heading(joint), 0);
		}
	}

	[Fact]
	public void ManualWaggleMovesOnlyOnExecute()
	{
		CustomWaggleJoint joint = Waggle(manual: true);
		Engine.Run(1f);
		Assert.Equal(1f, (joint.hingeGraphic.rotation * Vector3.forward).z);
		joint.Execute();
		Assert.InRange(Heading(joint), -2f, -0.1f);
	}

	private static void AssertFlat(GameObject go, float yaw)
	{
		Vector3 euler = go.transform.rotation.eulerAngles;
		Assert.Equal(90f, euler.x, 2);
		Assert.Equal(yaw, euler.y, 2);
	}

	[Fact]
	public void DecalLiesFlatKeepingItsYawOnAwakeAndOnEnableOnlyWhilePlaying()
	{
		Application.isPlaying = false;
		GameObject go = new GameObject("decal");
		go.transform.rotation = Quaternion.Euler(20f, 45f, 10f);
		DecalLayFlat decal = go.AddComponent<DecalLayFlat>();
		AssertFlat(go, 45f);
		go.transform.rotation = Quaternion.Euler(0f, 120f, 30f);
		decal.enabled = false;
		decal.enabled = true;
		Assert.Equal(30f, go.transform.rotation.eulerAngles.z, 2);
		Application.isPlaying = true;
		decal.enabled = false;
		decal.enabled = true;
		AssertFlat(go, 120f);
	}

	[Fact]
	public void RenamerRenamesItemAndChildCollidersAfterThreeSeconds()
	{
		GameObject coin = new GameObject("coin");
		GameObject rim = Scene.Child(coin.transform, "rim", Vector3.zero), hidden = Scene.Child(coin.transform, "hidden", Vector3.zero);
		GameObject plain = Scene.Child(coin.transform, "plain", Vector3.zero);
		rim.AddComponent<BoxCollider>();
		hidden.AddComponent<BoxCollider>();
		hidden.SetActive(false);
		coin.AddComponent<HuntDollarSR>();
		Engine.Run(2.9f);
		Assert.Equal("coin", coin.name);
		Engine.Run(0.2f);
		Assert.All(new[] { coin, rim, hidden }, g => Assert.Equal("CharcoalBriquette(Clone)", g.name));
		Assert.Equal("plain", plain.name);
	}
}
