using FistVR;
using GarlaTro.Explosives;
using UnityEngine;

// The host's part: builds the mod's objects as their prefabs would, each filled while inactive, then activated.
public static class Scene
{
	public const int Flammable = 9;

	// A stick: the item (Rigidbody, DynamiteItem, DynamiteImpactSensor) and its fuse (Dynamite with FuseRend,
	// a FuseFire that carries a flickering light and a FuseFlameIgnitor, and a DynamiteFuseContact box at each JointPos).
	public static Dynamite Dynamite(string name, Vector3 position)
	{
		GameObject item = new GameObject(name);
		item.SetActive(false);
		item.transform.position = position;
		item.AddComponent<Rigidbody>();
		DynamiteItem throwable = item.AddComponent<DynamiteItem>();
		item.AddComponent<DynamiteImpactSensor>();
		Dynamite fuse = Child(item.transform, "Fuse", new Vector3(0f, 0.1f, 0f)).AddComponent<Dynamite>();
		throwable.Fuse = fuse;
		fuse.Dynamite = throwable;
		fuse.FuseRend = fuse.gameObject.AddComponent<Renderer>();
		fuse.FuseFire = Child(fuse.transform, "FuseFire", Vector3.zero);
		fuse.FuseFire.SetActive(false);
		fuse.FuseFire.AddComponent<Light>();
		FireLightFlicker flicker = fuse.FuseFire.AddComponent<FireLightFlicker>();
		flicker.FlickerMin = 0.6f;
		flicker.FlickerSpeed = 7.3f;
		FuseFlameIgnitor flame = fuse.FuseFire.AddComponent<FuseFlameIgnitor>();
		flame.Owner = fuse;
		flame.Mask = 1 << Flammable;
		fuse.JointPos = new Transform[4];
		for (int i = 0; i < fuse.JointPos.Length; i++)
		{
			GameObject joint = Child(fuse.transform, "Joint" + i, new Vector3(0f, 0.03f * (3 - i), 0f));
			joint.layer = Flammable;
			joint.AddComponent<BoxCollider>().size = new Vector3(0.01f, 0.01f, 0.01f);
			DynamiteFuseContact contact = joint.AddComponent<DynamiteFuseContact>();
			contact.Fuse = fuse;
			contact.StartF = i / 4f;
			fuse.JointPos[i] = joint.transform;
		}
		item.SetActive(true);
		return fuse;
	}

	public static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent);
		child.transform.localPosition = localPosition;
		return child;
	}

	// A particle whose age is age01 of a one-second life.
	public static ParticleSystem.Particle Particle(uint seed, Vector3 position, float age01)
	{
		return new ParticleSystem.Particle { randomSeed = seed, position = position, velocity = Vector3.up, startLifetime = 1f, remainingLifetime = 1f - age01 };
	}

	// A ribbon whose ParentSystem holds two parents five metres apart, each with three particles of OwnPs
	// trailing below it (oldest lowest), seen by a camera; all in world space.
	public static CryRibbon Ribbon()
	{
		new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
		ParticleSystem parents = new GameObject("Sparks").AddComponent<ParticleSystem>();
		parents.main.simulationSpace = ParticleSystemSimulationSpace.World;
		parents.SetParticles(new[] { Particle(1, Vector3.zero, 0.2f), Particle(2, new Vector3(5f, 0f, 0f), 0.2f) }, 2);
		GameObject trail = new GameObject("Trail");
		trail.SetActive(false);
		ParticleSystem own = trail.AddComponent<ParticleSystem>();
		own.main.simulationSpace = ParticleSystemSimulationSpace.World;
		ParticleSystem.Particle[] kids = new ParticleSystem.Particle[6];
		for (int i = 0; i < 6; i++)
		{
			kids[i] = Particle((uint)(10 + i), new Vector3(i < 3 ? 0f : 5f, -0.2f - 0.2f * (i % 3), 0f), 0.2f + 0.2f * (i % 3));
		}
		own.SetParticles(kids, 6);
		CryRibbon ribbon = trail.AddComponent<CryRibbon>();
		ribbon.ParentSystem = parents;
		ribbon.RibbonMaterial = new Material();
		ribbon.ConnectToParent = true;
		ribbon.SizeConstant = 0.05f;
		trail.SetActive(true);
		return ribbon;
	}
}
