// Stand-in for the Unity engine's rendering, audio, gizmos and particles (assembly UnityEngine), not Unity's code:
// nothing is drawn, played or simulated; each keeps what it is given (material floats, clips asked to play,
// meshes drawn, gizmo points, particles the host sets) so that a host can read the result.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) => m_floats[name] = value;
		public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;
	}

	public class MaterialPropertyBlock { }

	public class Renderer : Component
	{
		private Material m_material;
		public Material material => m_material ?? (m_material = new Material());
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class Camera : Behaviour
	{
		public static Camera current;	// set only while a camera renders, which none does here
		public static Camera main => allCameras.FirstOrDefault();
		public static Camera[] allCameras => Engine.objects.SelectMany(g => g.components).OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public bool playOnAwake = true;
		public float spatialBlend, volume = 1f;
		public readonly List<AudioClip> played = new List<AudioClip>();
		public void PlayOneShot(AudioClip clip) => played.Add(clip);
	}

	public static class Gizmos
	{
		public static Color color;
		public static readonly List<Vector3> drawn = new List<Vector3>();
		public static void DrawLine(Vector3 from, Vector3 to) => drawn.AddRange(new[] { from, to });
		/// <summary>
		/// Only the centre is recorded; the radius is dropped.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add(center);
	}

	public static class Graphics
	{
		public static readonly List<Mesh> drawn = new List<Mesh>();

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows)
		{
			drawn.Add(mesh);
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector4[] tangents = new Vector4[0];
		public Color32[] colors32 = new Color32[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = normals = new Vector3[0];
			uv = new Vector2[0];
			tangents = new Vector4[0];
			colors32 = new Color32[0];
			triangles = new int[0];
		}

		public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
		public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
		/// <summary>
		/// The channel is ignored, so every call replaces uv, while Unity writes the given UV
		/// channel.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> inUVs) => uv = inUVs.ToArray();
		public void SetTangents(List<Vector4> inTangents) => tangents = inTangents.ToArray();
		public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();
		/// <summary>
		/// The submesh is ignored and the whole triangles array is replaced, while Unity sets only
		/// that submesh's indices.
		/// </summary>
		public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
		public void MarkDynamic() { }
		public void RecalculateBounds() { }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Keys are joined by straight lines (Unity eases them by their tangents); outside them it holds the end values.
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length => keys.Length;

		public float Evaluate(float time)
		{
			int i = Array.FindIndex(keys, k => k.time >= time);
			if (i <= 0)
			{
				return keys.Length == 0 ? 0f : keys[i < 0 ? keys.Length - 1 : 0].value;
			}
			return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
		}
	}

	// Holds no keys: it is Unity's default gradient, white throughout.
	public class Gradient
	{
		public Color Evaluate(float time) => Color.white;
	}

	public enum ParticleSystemSimulationSpace { Local, World, Custom }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public uint randomSeed;
			public Vector3 position, velocity;
			public float startLifetime, remainingLifetime;
		}

		public class MainModule
		{
			public int maxParticles = 1000;
			public ParticleSystemSimulationSpace simulationSpace;
		}

		public readonly MainModule main = new MainModule();
		private Particle[] m_particles = new Particle[0];

		public int particleCount => m_particles.Length;
		/// <summary>
		/// withChildren is ignored, and a system counts as alive only while it holds particles,
		/// while Unity also counts a system that is still emitting.
		/// </summary>
		public bool IsAlive(bool withChildren) => particleCount > 0;
		public void SetParticles(Particle[] particles, int size) => m_particles = particles.Take(size).ToArray();

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_particles.Length);
			Array.Copy(m_particles, particles, n);
			return n;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
