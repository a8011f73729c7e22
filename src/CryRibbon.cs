/*
 * Builds one camera-facing strip mesh per parent particle and draws it each frame. LateUpdate, or
 * EditorTick while not playing, first refreshes the parent slots from ParentSystem. BuildAndDraw
 * then binds each newly seen own particle to a slot by its random seed, groups the live particles
 * per slot, sorts each group oldest first and hands it to BuildStrip. BuildStrip appends vertices
 * and indices to the shared lists. The slot and seed maps persist across frames and are reset only
 * in OnEnable, so a particle keeps its slot and spawn fraction for its whole life.
 */
using System.Collections.Generic;
using UnityEngine;

// In-editor ribbon preview. Particles of OwnPs are grouped by the nearest parent particle of
// ParentSystem and drawn as camera-facing strips with RibbonMaterial.

[ExecuteInEditMode]
public class CryRibbon : MonoBehaviour
{
	/// <summary>
	/// Used only when SizeOverLife has no keys; the size is offset to each side of the particle, so
	/// the strip is twice this wide.
	/// </summary>
	public float SizeConstant = 1f;
	public AnimationCurve SizeOverLife = new AnimationCurve();
	public AnimationCurve SizeBySpawnFraction = new AnimationCurve();
	/// <summary>
	/// Used only when OpacityOverLife has no keys.
	/// </summary>
	public float OpacityConstant = 1f;
	public AnimationCurve OpacityOverLife = new AnimationCurve();
	public AnimationCurve OpacityBySpawnFraction = new AnimationCurve();
	public Gradient ColorOverLife = new Gradient();
	/// <summary>
	/// Scales V before it wraps into 0..1, so 2 repeats the texture twice over the spawn-fraction
	/// or age range.
	/// </summary>
	public float TextureFrequency = 1f;
	/// <summary>
	/// Null or keyless leaves opacity unchanged, since EvaluateParentAlpha then returns 1; it is
	/// read only when SampleParentAlpha is set.
	/// </summary>
	public AnimationCurve ParentOpacityOverLife = null;
	/// <summary>
	/// Scales opacity by how nearly a segment points along the line of sight; null or keyless skips
	/// the factor.
	/// </summary>
	public AnimationCurve FacingOpacity = null;

	/// <summary>
	/// Expected births per parent; spawn fraction is birth index over (value - 1), with values
	/// below 2 treated as 2.
	/// </summary>
	public int PerParentTotal = 1;
	public float CountMin = 1f;
	public float CountMax = 1f;
	public float LifetimeMin = 1f;
	public float LifetimeMax = 1f;
	public Vector3 AxisLocal = Vector3.up;
	public AnimationCurve SpeedBySpawnFraction = new AnimationCurve();
	public AnimationCurve DragParentAge = null;
	public AnimationCurve DragSpawnFraction = null;
	public bool LifetimePerInstance;

	// Previews registered while not playing.
	public static readonly List<CryRibbon> EditInstances = new List<CryRibbon>();

	public float SpawnDelay;
	public float SpawnDuration;
	public bool RateMode;
	public float SpawnRate;
	public float RestartPeriod;
	public int VelocityMode;
	public float ConeAngle;
	public float SpeedMin;
	public float SpeedMax;
	public float Drag;
	public float GravityScale;

	/// <summary>
	/// Picks V from the particle's normalized age instead of its spawn fraction.
	/// </summary>
	public bool StreamFromAge;
	public bool FlipU;
	public bool FlipV;
	/// <summary>
	/// Adds a closing vertex pair at the live parent's position after the youngest particle.
	/// </summary>
	public bool ConnectToParent;
	public bool SampleParentAlpha;

	private class ParentSlot
	{
		/// <summary>
		/// The particle's randomSeed, used as its identity across frames.
		/// </summary>
		public uint Seed;
		public Vector3 Pos;
		public Vector3 Vel;
		/// <summary>
		/// Set when the parent was absent from the latest GetParticles; the slot stays so indices
		/// in m_vertSlot remain valid.
		/// </summary>
		public bool Dead;
		public float Age01 = 1f;	// normalized lifetime of the parent particle
	}

	/// <summary>
	/// Out-of-range slots count as fully aged, e.g. slot 0 when no parent was ever seen.
	/// </summary>
	private float ParentAge01(int slot)
	{
		if (slot < 0 || slot >= m_parents.Count)
			return 1f;
		return m_parents[slot].Age01;
	}

	public ParticleSystem OwnPs;
	public ParticleSystem ParentSystem;
	public Transform EffectRoot;
	public Material RibbonMaterial;
	private Mesh m_mesh;

	/// <summary>
	/// True while own particles exist, or while ParentSystem or its children are still alive.
	/// </summary>
	public bool IsBusy
	{
		get
		{
			if (!isActiveAndEnabled)
				return false;
			if (OwnPs == null)
				OwnPs = GetComponent<ParticleSystem>();
			if (OwnPs != null && OwnPs.particleCount > 0)
				return true;
			return ParentSystem != null && ParentSystem.IsAlive(true);
		}
	}

	/// <summary>
	/// Counts every slot registered since OnEnable, dead ones included.
	/// </summary>
	public int InstanceCount
	{
		get { return m_parents.Count; }
	}

	public int TrackCount
	{
		get { return m_parents.Count; }
	}

	// One entry per parent particle seen, in registration order.
	private readonly List<ParentSlot> m_parents = new List<ParentSlot>();
	/// <summary>
	/// Parent seed to index in m_parents.
	/// </summary>
	private readonly Dictionary<uint, int> m_parentIndex = new Dictionary<uint, int>();

	private struct SeedInfo { public int Slot; public float Fraction; }
	/// <summary>
	/// Own particle seed to its slot and spawn fraction, fixed on first assignment.
	/// </summary>
	private readonly Dictionary<uint, SeedInfo> m_vertSlot = new Dictionary<uint, SeedInfo>();

	/// <summary>
	/// Frame a seed was first seen unassigned, used for the velocity grace wait.
	/// </summary>
	private readonly Dictionary<uint, int> m_seedFirstFrame = new Dictionary<uint, int>();
	private readonly List<uint> m_prune = new List<uint>();
	/// <summary>
	/// Births per slot; not pruned when particles die, so later particles of the same slot keep
	/// getting higher fractions.
	/// </summary>
	private readonly Dictionary<int, int> m_slotBirthCount = new Dictionary<int, int>();
	private readonly HashSet<uint> m_liveSeeds = new HashSet<uint>();

	private readonly List<Vector3> m_verts = new List<Vector3>();
	private readonly List<Vector2> m_uvs = new List<Vector2>();
	private readonly List<Color32> m_cols = new List<Color32>();
	private readonly List<Vector3> m_norms = new List<Vector3>();
	private readonly List<Vector4> m_tans = new List<Vector4>();
	private readonly List<int> m_tris = new List<int>();

	// Per-strip scratch; strips are clamped to this capacity.
	private readonly Vector3[] m_posBuf = new Vector3[256];
	private readonly float[] m_fracBuf = new float[256];
	private readonly float[] m_ageBuf = new float[256];
	/// <summary>
	/// Grown to maxParticles on demand and reused.
	/// </summary>
	private ParticleSystem.Particle[] m_ownBuf = new ParticleSystem.Particle[0];
	private ParticleSystem.Particle[] m_parentBuf = new ParticleSystem.Particle[0];

	private void OnEnable()
	{
		// Kept off the list in play mode, so only edit-mode previews are registered.
		if (!Application.isPlaying && !EditInstances.Contains(this))
			EditInstances.Add(this);

		// Resets slot binding so re-enabling starts fresh.
		m_parents.Clear();
		m_parentIndex.Clear();
		m_vertSlot.Clear();
		m_seedFirstFrame.Clear();
		m_slotBirthCount.Clear();

		if (OwnPs == null)
			OwnPs = GetComponent<ParticleSystem>();

		if (m_mesh == null)
		{
			m_mesh = new Mesh { name = "CryRibbon" };
			// Hidden and not saved with the scene; OnDestroy destroys it.
			m_mesh.hideFlags = HideFlags.HideAndDontSave;
			m_mesh.MarkDynamic();
		}
	}

	private void OnDisable()
	{
		EditInstances.Remove(this);
	}

	public void EditorTick()
	{
		// Unity's equality reports a destroyed component as null.
		if (Application.isPlaying || this == null)
			return;
		LateUpdate();
	}

	private void OnDestroy()
	{
		if (m_mesh == null)
			return;
		// Destroy is for play mode; edit mode needs DestroyImmediate.
		if (Application.isPlaying)
			Destroy(m_mesh);
		else
			DestroyImmediate(m_mesh);
	}

	private int m_lastFrame = -1;
	private static Camera s_viewerCamera;

	private void LateUpdate()
	{
		if (RibbonMaterial == null)
			return;

		// Run at most once per frame.
		int frame = CryEditClock.Frame;
		// Shared by EditorTick and LateUpdate, so only the first call per frame number rebuilds.
		if (m_lastFrame == frame)
			return;
		m_lastFrame = frame;

		if (OwnPs == null)
			OwnPs = GetComponent<ParticleSystem>();
		if (OwnPs == null)
			return;

		UpdateParents();

		Camera cam = ResolveViewerCamera();
		if (cam == null)
			return;

		BuildAndDraw(cam.transform.position);
	}

	private void UpdateParents()
	{
		if (ParentSystem == null)
			return;

		int n = ParentSystem.main.maxParticles;
		if (m_parentBuf.Length < n)
			m_parentBuf = new ParticleSystem.Particle[n];
		int got = ParentSystem.GetParticles(m_parentBuf);

		// Sized before any new slot is added, so slots created in this call are never marked here
		// and stay alive.
		bool[] seenCapped = new bool[m_parents.Count];
		for (int i = 0; i < got; ++i)
		{
			uint seed = m_parentBuf[i].randomSeed;
			int idx;
			ParentSlot ps;
			if (!m_parentIndex.TryGetValue(seed, out idx))
			{
				ps = new ParentSlot { Seed = seed };
				idx = m_parents.Count;
				m_parents.Add(ps);
				m_parentIndex[seed] = idx;
			}
			ps = m_parents[idx];
			ps.Pos = ToWorldPoint(ParentSystem, m_parentBuf[i].position);
			ps.Vel = ToWorldVector(ParentSystem, m_parentBuf[i].velocity);
			// A parent with no lifetime counts as fully aged.
			float total = m_parentBuf[i].startLifetime;
			float living = total - m_parentBuf[i].remainingLifetime;
			// E.g. startLifetime 2 and remainingLifetime 0.5 give living 1.5 and Age01 0.75.
			ps.Age01 = total > 1e-6f ? Mathf.Clamp01(living / total) : 1f;
			ps.Dead = false;
			if (idx < seenCapped.Length)
				seenCapped[idx] = true;
		}

		for (int s = 0; s < m_parents.Count; ++s)
		{
			if (s < seenCapped.Length && !seenCapped[s])
				m_parents[s].Dead = true;
		}
	}

	private void BuildAndDraw(Vector3 camPos)
	{
		m_verts.Clear();
		m_uvs.Clear();
		m_cols.Clear();
		m_norms.Clear();
		m_tans.Clear();
		m_tris.Clear();

		int n = OwnPs.main.maxParticles;
		if (m_ownBuf.Length < n)
			m_ownBuf = new ParticleSystem.Particle[n];
		int got = OwnPs.GetParticles(m_ownBuf);

		// Counts dead slots too, so the waiting and selection logic run whenever any parent was
		// ever seen.
		bool hasParents = m_parents.Count > 0;
		int frame = CryEditClock.Frame;

		// ---- assign new particles to a parent slot ----
		for (int i = 0; i < got; ++i)
		{
			uint seed = m_ownBuf[i].randomSeed;

			// Assignment is permanent for the particle's life.
			if (m_vertSlot.ContainsKey(seed))
				continue;

			// Wait for a spawn velocity, at most three frames.
			if (!m_seedFirstFrame.ContainsKey(seed)) m_seedFirstFrame[seed] = frame;
			Vector3 birthVel = ToWorldVector(OwnPs, m_ownBuf[i].velocity);
			bool velocityReady = birthVel.sqrMagnitude > 1e-8f;
			bool graceElapsed = frame - m_seedFirstFrame[seed] >= 3;

			// Without parents every particle goes straight to slot 0.
			if (!velocityReady && !graceElapsed && hasParents)
				continue;

			SeedInfo info = new SeedInfo { Slot = 0, Fraction = 0f };
			if (hasParents)
			{
				// Nearest live parent wins when it is clearly closer than the runner-up;
				// otherwise the parent whose velocity best matches the particle's heading.
				int nearest = 0;
				// Squared distances of the closest and second-closest live parents.
				float dist0 = float.MaxValue;
				float dist1 = float.MaxValue;
				Vector3 bpos = ToWorldPoint(OwnPs, m_ownBuf[i].position);
				for (int s = 0; s < m_parents.Count; ++s)
				{
					if (m_parents[s].Dead)
						continue;
					float d = (bpos - m_parents[s].Pos).sqrMagnitude;
					if (d < dist0)
					{
						dist1 = dist0;
						dist0 = d;
						nearest = s;
					}
					else if (d < dist1)
					{
						dist1 = d;
					}
				}

				// On squared distances, 0.25 means the nearest is at most half as far as the
				// runner-up: 1 m against 3 m gives 1 <= 2.25, so it is decided. With one live
				// parent dist1 stays MaxValue, so that parent wins.
				bool decided = dist1 > 1e-12f && dist0 <= dist1 * 0.25f;
				// Parents with near-zero velocity are skipped; if none qualify, the distance
				// winner is kept.
				if (!decided && velocityReady)
				{
					float bestDot = -2f;
					Vector3 heading = birthVel.normalized;
					for (int s = 0; s < m_parents.Count; ++s)
					{
						if (m_parents[s].Dead)
							continue;
						Vector3 pv = m_parents[s].Vel;
						if (pv.sqrMagnitude < 1e-8f)
							continue;
						float dot = Vector3.Dot(heading, pv.normalized);
						if (dot > bestDot)
						{
							bestDot = dot;
							nearest = s;
						}
					}
					decided = true;
				}

				if (decided)
					info.Slot = nearest;
				else
					continue;
			}

			// Spawn fraction: this particle's share of its slot's births.
			int birth = 0;
			m_slotBirthCount.TryGetValue(info.Slot, out birth);
			int total = Mathf.Max(2, PerParentTotal);
			// E.g. PerParentTotal 5: births 0, 1 and 4 give 0, 0.25 and 1, and later births clamp
			// to 1.
			info.Fraction = Mathf.Clamp01((float)birth / (total - 1));
			m_slotBirthCount[info.Slot] = birth + 1;
			m_vertSlot[seed] = info;
		}

		// ---- prune dead pairs ----
		m_liveSeeds.Clear();
		// Seeds not present this frame have died; their map entries are dropped.
		for (int i = 0; i < got; ++i) m_liveSeeds.Add(m_ownBuf[i].randomSeed);
		m_prune.Clear();
		foreach (KeyValuePair<uint, SeedInfo> kv in m_vertSlot)
		{
			if (!m_liveSeeds.Contains(kv.Key)) m_prune.Add(kv.Key);
		}
		for (int k = 0; k < m_prune.Count; ++k)
		{
			m_vertSlot.Remove(m_prune[k]);
			m_seedFirstFrame.Remove(m_prune[k]);
		}

		// ---- one strip per slot ----
		var bySlot = new Dictionary<int, List<int>>();
		for (int i = 0; i < got; ++i)
		{
			SeedInfo info;
			if (!m_vertSlot.TryGetValue(m_ownBuf[i].randomSeed, out info))
				continue;
			List<int> list;
			if (!bySlot.TryGetValue(info.Slot, out list))
			{
				list = new List<int>();
				bySlot[info.Slot] = list;
			}
			list.Add(i);
		}

		foreach (KeyValuePair<int, List<int>> kv in bySlot)
		{
			// Oldest first.
			var order = kv.Value;
			// Oldest first, so strips run from old particles toward the newest and then the
			// parent.
			order.Sort(new AgeComparer(m_ownBuf));
			BuildStrip(order, kv.Key, camPos);
			// Stops starting new strips past 500 vertices; the strip just built may exceed it.
			if (m_verts.Count >= 500) break;
		}

		// Cleared first, so fewer than 4 vertices leaves an empty mesh and nothing is drawn.
		m_mesh.Clear();
		if (m_verts.Count < 4)
			return;
		m_mesh.SetVertices(m_verts);
		m_mesh.SetUVs(0, m_uvs);
		m_mesh.SetColors(m_cols);
		m_mesh.SetNormals(m_norms);
		m_mesh.SetTangents(m_tans);
		m_mesh.SetTriangles(m_tris, 0);
		m_mesh.RecalculateBounds();

		// Identity matrix because vertices are already in world space; no camera is given, and
		// shadows are neither cast nor received.
		Graphics.DrawMesh(m_mesh, Matrix4x4.identity, RibbonMaterial, gameObject.layer, null, 0, null, false, false);
	}

	private sealed class AgeComparer : IComparer<int>
	{
		private readonly ParticleSystem.Particle[] m_buf;
		public AgeComparer(ParticleSystem.Particle[] buf) { m_buf = buf; }
		/// <summary>
		/// Larger age sorts first.
		/// </summary>
		public int Compare(int a, int b)
		{
			float ageA = m_buf[a].startLifetime - m_buf[a].remainingLifetime;
			float ageB = m_buf[b].startLifetime - m_buf[b].remainingLifetime;
			if (ageA > ageB) return -1;
			if (ageA < ageB) return 1;
			return 0;
		}
	}

	private void BuildStrip(List<int> order, int slot, Vector3 camPos)
	{
		int kids = order.Count;
		bool useParent = ConnectToParent
			&& ParentSystem != null
			&& slot >= 0 && slot < m_parents.Count && !m_parents[slot].Dead;
		// A strip needs at least two point pairs, counting the parent.
		if (kids + (useParent ? 1 : 0) < 2)
			return;

		// Capped at the scratch size; since order is oldest first, the youngest particles are
		// dropped.
		if (kids > m_posBuf.Length) { kids = m_posBuf.Length; }

		// Index of this strip's first vertex in the shared list.
		int baseVert = m_verts.Count;

		// ---- Capture per-particle position / spawn fraction / age ----
		for (int j = 0; j < kids; ++j)
		{
			int k = order[j];
			m_posBuf[j] = ToWorldPoint(OwnPs, m_ownBuf[k].position);
			float f = 0f;
			SeedInfo info;
			if (m_vertSlot.TryGetValue(m_ownBuf[k].randomSeed, out info))
				f = info.Fraction;
			m_fracBuf[j] = f;
			float total = m_ownBuf[k].startLifetime;
			float living = total - m_ownBuf[k].remainingLifetime;
			m_ageBuf[j] = total > 1e-6f ? Mathf.Clamp01(living / total) : 1f;
		}

		bool hasFacing = FacingOpacity != null && FacingOpacity.length > 0;

		// Opacity fades out over the last 15% of a particle's life.
		const float FadeStart = 0.85f;

		// Fallbacks for degenerate side vectors and for the closing parent pair.
		Vector3 prevRight = Vector3.right;
		float lastHalf = 0f;
		Color32 lastCol = new Color32(255, 255, 255, 0);
		float lastV = 0f;
		Vector3 lastNormal = Vector3.forward;

		for (int j = 0; j < kids; ++j)
		{
			float age01 = m_ageBuf[j];

			// Central difference, one-sided at the strip's ends.
			Vector3 next = m_posBuf[Mathf.Min(j + 1, kids - 1)];
			Vector3 prev = m_posBuf[Mathf.Max(j - 1, 0)];
			Vector3 segDir = next - prev;

			Vector3 viewCenter = m_posBuf[j] - camPos;

			// Side vector; reuse the previous one when degenerate.
			Vector3 right = Vector3.Cross(segDir, viewCenter);
			if (right.sqrMagnitude < 1e-12f)
				right = prevRight;
			else
				right.Normalize();
			prevRight = right;

			float sz = SizeOverLife != null && SizeOverLife.length > 0 ? SizeOverLife.Evaluate(age01) : SizeConstant;
			if (SizeBySpawnFraction != null && SizeBySpawnFraction.length > 0)
				sz *= SizeBySpawnFraction.Evaluate(m_fracBuf[j]);
			float half = Mathf.Max(sz, 0f);

			float opacityRaw = OpacityOverLife != null && OpacityOverLife.length > 0 ? OpacityOverLife.Evaluate(age01) : OpacityConstant;
			if (OpacityBySpawnFraction != null && OpacityBySpawnFraction.length > 0)
				opacityRaw *= OpacityBySpawnFraction.Evaluate(m_fracBuf[j]);
			if (SampleParentAlpha)
				opacityRaw *= EvaluateParentAlpha(ParentAge01(slot));

			if (hasFacing)
			{
				float segLen = segDir.magnitude;
				if (segLen > 1e-6f)
					opacityRaw *= FacingOpacity.Evaluate(Mathf.Clamp01(Mathf.Abs(Vector3.Dot(segDir / segLen, viewCenter.normalized))));
			}

			Color col = ColorOverLife != null ? ColorOverLife.Evaluate(age01) : Color.white;

			// E.g. age01 0.925 gives t 0.5, and smoothstep halves the opacity; at age 1 it reaches
			// 0.
			float t = Mathf.Clamp01((age01 - FadeStart) / 0.15f);
			opacityRaw *= 1f - Mathf.SmoothStep(0f, 1f, t);

			col.a = Mathf.Clamp01(opacityRaw);
			Color32 c32 = col;

			// E.g. fraction 0.75 and frequency 2 give -0.5, which wraps to 0.5.
			float v = 1f - (StreamFromAge ? age01 : m_fracBuf[j]) * TextureFrequency;
			v -= Mathf.Floor(v);

			if (FlipV)
				v = 1f - v;

			float uLeft = FlipU ? 1f : 0f;
			float uRight = FlipU ? 0f : 1f;

			// Points from the vertex toward the camera.
			Vector3 normal = -viewCenter.normalized;
			Vector4 tangent = new Vector4(right.x, right.y, right.z, -1f);

			m_verts.Add(m_posBuf[j] - right * half);
			m_uvs.Add(new Vector2(uLeft, v));
			m_cols.Add(c32);
			m_norms.Add(normal);
			m_tans.Add(tangent);
			m_verts.Add(m_posBuf[j] + right * half);
			m_uvs.Add(new Vector2(uRight, v));
			m_cols.Add(c32);
			m_norms.Add(normal);
			m_tans.Add(tangent);
			lastHalf = half;
			lastCol = c32;
			lastV = v;
			lastNormal = normal;
		}

		// ---- closing pair at the parent's position ----
		int totalVerts = kids;
		if (useParent)
		{
			Vector3 ppos = m_parents[slot].Pos;

			// Reuses the last particle's side vector, width, colour and V so the closing segment
			// continues the strip.
			Vector3 r = prevRight;
			Vector3 toCam = ppos - camPos;
			Vector3 normal = toCam.sqrMagnitude < 1e-12f ? lastNormal : -toCam.normalized;
			Vector4 tangent = new Vector4(r.x, r.y, r.z, -1f);

			m_verts.Add(ppos - r * lastHalf);
			m_uvs.Add(new Vector2(FlipU ? 1f : 0f, lastV));
			m_cols.Add(lastCol);
			m_norms.Add(normal);
			m_tans.Add(tangent);
			m_verts.Add(ppos + r * lastHalf);
			m_uvs.Add(new Vector2(FlipU ? 0f : 1f, lastV));
			m_cols.Add(lastCol);
			m_norms.Add(normal);
			m_tans.Add(tangent);
			totalVerts = kids + 1;
		}

		// Per segment: two triangles, written for both faces (12 indices).
		for (int i = 0; i < totalVerts - 1; ++i)
		{
			int v0 = baseVert + i * 2;
			m_tris.Add(v0); m_tris.Add(v0 + 2); m_tris.Add(v0 + 1);
			m_tris.Add(v0 + 1); m_tris.Add(v0 + 2); m_tris.Add(v0 + 3);

			m_tris.Add(v0); m_tris.Add(v0 + 1); m_tris.Add(v0 + 2);
			m_tris.Add(v0 + 1); m_tris.Add(v0 + 3); m_tris.Add(v0 + 2);
		}
	}

	private float EvaluateParentAlpha(float parentAge01)
	{
		// Clamped on both input and output.
		if (ParentOpacityOverLife == null || ParentOpacityOverLife.length == 0)
			return 1f;
		return Mathf.Clamp01(ParentOpacityOverLife.Evaluate(Mathf.Clamp01(parentAge01)));
	}

	private static Vector3 ToWorldPoint(ParticleSystem ps, Vector3 p)
	{
		// Positions from a non-world-space system are transformed by that system's own transform.
		return ps.main.simulationSpace != ParticleSystemSimulationSpace.World ? ps.transform.TransformPoint(p) : p;
	}

	private static Vector3 ToWorldVector(ParticleSystem ps, Vector3 v)
	{
		return ps.main.simulationSpace != ParticleSystemSimulationSpace.World ? ps.transform.TransformVector(v) : v;
	}

	// =========================================================================
	// Singleton viewer camera
	// =========================================================================

	private static Camera ResolveViewerCamera()
	{
		if (s_viewerCamera != null && s_viewerCamera.isActiveAndEnabled)
			return s_viewerCamera;
		s_viewerCamera = Camera.main;
		if (s_viewerCamera != null && s_viewerCamera.isActiveAndEnabled)
			return s_viewerCamera;
		s_viewerCamera = Camera.current;
		if (s_viewerCamera != null && s_viewerCamera.isActiveAndEnabled)
			return s_viewerCamera;
		Camera[] all = Camera.allCameras;
		s_viewerCamera = (all != null && all.Length > 0) ? all[0] : null;
		return s_viewerCamera;
	}
}
