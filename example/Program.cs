/*
 * Builds a test scene with Scene's helpers, then runs Engine.Step frame by frame until the second
 * dynamite stick has exploded, printing what the components did. Main lights stick 1 and shoots
 * stick 3, which has DetonateOnDamage set. Main never lights stick 2, which sits 0.015 m from
 * stick 1, so the loop ends only once the stepped frames make it explode. The explosion light is
 * placed and switched on from inside the loop.
 */
using System;
using System.Linq;
using FistVR;
using GarlaTro.Explosives;
using UnityEngine;

// The start: the host's part of H3VR and Unity. It builds a scene as the mod's prefabs would, runs frames
// through the stand-in engine and prints what each component did.
public static class Program
{
	public static void Main()
	{
		Dynamite first = Scene.Dynamite("Dynamite 1", Vector3.zero);
		first.BurnSeconds = 4f;
		Dynamite second = Scene.Dynamite("Dynamite 2", new Vector3(0.015f, 0f, 0f));
		Dynamite third = Scene.Dynamite("Dynamite 3", new Vector3(2f, 0f, 0f));
		third.Sensitivity.DetonateOnDamage = true;

		GameObject blast = new GameObject("ExplosionLight");
		// Stays inactive until the loop sees stick 1 exploded, moves the light to it and activates
		// it.
		blast.SetActive(false);
		blast.AddComponent<Light>();
		ExplosionLightFade fade = blast.AddComponent<ExplosionLightFade>();
		fade.BaseIntensity = 8f;
		fade.IntensityOverLife = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));

		GameObject rifle = new GameObject("Rifle");
		GunStockLace lace = Scene.Child(rifle.transform, "Lace", new Vector3(0f, 0f, -0.3f)).AddComponent<GunStockLace>();
		CustomWaggleJoint sling = Scene.Child(rifle.transform, "SlingSwivel", Vector3.zero).AddComponent<CustomWaggleJoint>();
		sling.rotationAxis = Vector3.forward;
		sling.waggleAxis = Vector3.right;
		sling.hingeGraphic = Scene.Child(sling.transform, "Swivel", Vector3.zero).transform;

		GameObject decal = new GameObject("ScorchDecal");
		decal.transform.rotation = Quaternion.Euler(20f, 45f, 10f);
		decal.AddComponent<DecalLayFlat>();
		Console.WriteLine("Decal laid flat: " + decal.transform.rotation.eulerAngles);

		GameObject coin = new GameObject("HuntDollar");
		Scene.Child(coin.transform, "Rim", Vector3.zero).AddComponent<BoxCollider>();
		coin.AddComponent<HuntDollarSR>();

		CryRibbon ribbon = Scene.Ribbon();

		first.IgniteFromHeat(0f);
		Console.WriteLine("Dynamite 1 lit, burns " + first.BurnSeconds + " s");
		((IFVRDamageable)third.Dynamite).Damage(new Damage { Class = Damage.DamageClass.Projectile, Dam_Piercing = 150f });
		Console.WriteLine("Dynamite 3 shot with a 150 piercing bullet: exploded " + third.HasExploded);

		bool secondLit = false;
		while (!second.HasExploded)
		{
			// The rifle's x is 0.02 m times the frame count, capped at frame 25: 0.1 m at frame 5,
			// then held at 0.5 m from frame 25 on, so the lace and swivel are moved and then kept
			// still.
			rifle.transform.position = new Vector3(Mathf.Min(Time.frameCount, 25) * 0.02f, 0f, 0f);
			Engine.Step();
			// The flag limits this message to the first frame on which stick 2 reports ignition.
			if (!secondLit && second.IsIgnited())
			{
				secondLit = true;
				Console.WriteLine($"t={Time.time:F2} Dynamite 2 lit by Dynamite 1's flame ({first.FuseFire.GetComponent<FuseFlameIgnitor>().Radius} m), from {second.BurnProgress:F2}");
			}
			// Checking activeSelf makes this block run once, since the block itself activates the
			// light.
			if (first.HasExploded && !blast.activeSelf)
			{
				Console.WriteLine($"t={Time.time:F2} Dynamite 1 exploded; explosion light on");
				blast.transform.position = first.transform.position;
				blast.SetActive(true);
			}
			if (Time.frameCount % 50 == 0)
			{
				Console.WriteLine($"t={Time.time:F1} fuse 1 {first.BurnProgress:P0} burnt, {first.SecondsRemaining:F1} s left, fire at {first.FuseFire.transform.position}, "
					+ $"dissolve {first.FuseRend.material.GetFloat("_DissolveCutoff"):F2}, fire light {first.FuseFire.GetComponent<Light>().intensity:F2}; "
					+ $"explosion light {blast.GetComponent<Light>().intensity:F2} (on {fade.isActiveAndEnabled}); "
					+ $"lace {Vector3.Angle(lace.transform.rotation * Vector3.down, Vector3.down):F1} deg from rest, swivel {Vector3.Angle(sling.hingeGraphic.rotation * Vector3.forward, Vector3.right):F1} deg; coin '{coin.name}'");
			}
		}
		// Passing true includes colliders on inactive children in the list.
		Console.WriteLine($"t={Time.time:F2} Dynamite 2 exploded; coin parts: {string.Join(", ", coin.GetComponentsInChildren<Collider>(true).Select(c => c.gameObject.name))}");

		Console.WriteLine($"Ribbon: {Graphics.drawn.Count} draws over {Time.frameCount} frames, {ribbon.TrackCount} parents tracked, last mesh "
			+ $"{Graphics.drawn.Last().vertices.Length} vertices in {Graphics.drawn.Last().triangles.Length / 12 } segments");
	}
}
