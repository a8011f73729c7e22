using System.Linq;
using UnityEngine;
using Xunit;

public class RibbonTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this resets the shared engine before each
	/// one.
	/// </summary>
	public RibbonTests()
	{
		Engine.Reset();
	}

	private static Vector3[] Vertices()
	{
		return Graphics.drawn.Last().vertices;
	}

	// The middle of each vertex pair, in order.
	private static string Centres()
	{
		Vector3[] v = Vertices();
		return string.Join(" ", Enumerable.Range(0, v.Length / 2).Select(i => (v[2 * i] + v[2 * i + 1]) / 2f));
	}

	[Fact]
	public void PlayModeDrawsOneStripPerParentOncePerFrameFromItsFirstFrame()
	{
		CryRibbon ribbon = Scene.Ribbon();
		Engine.Step();
		// Two parents at x 0 and 5 give four points each. The triangles come to 2 tracks × 3
		// segments × 12.
		Assert.Equal("(0.00, -0.60, 0.00) (0.00, -0.40, 0.00) (0.00, -0.20, 0.00) (0.00, 0.00, 0.00) "
			+ "(5.00, -0.60, 0.00) (5.00, -0.40, 0.00) (5.00, -0.20, 0.00) (5.00, 0.00, 0.00)", Centres());
		Assert.Equal(2, ribbon.TrackCount);
		Assert.Equal(2 * 3 * 12, Graphics.drawn.Last().triangles.Length);
		// In play mode EditorTick draws nothing, so three steps give three draws.
		ribbon.EditorTick();
		Engine.Step(2);
		Assert.Equal(3, Graphics.drawn.Count);
	}

	[Fact]
	public void EditModePreviewRegistersAndDrawsOncePerTick()
	{
		// Outside play mode, only CryEditClock.Tick draws, not Engine.Step, and disabling the
		// ribbon unregisters it.
		Application.isPlaying = false;
		CryRibbon ribbon = Scene.Ribbon();
		Assert.Contains(ribbon, CryRibbon.EditInstances);
		CryEditClock.Tick();
		Engine.Step();
		Assert.Single(Graphics.drawn);
		CryEditClock.Tick();
		Assert.Equal(2, Graphics.drawn.Count);
		ribbon.enabled = false;
		Assert.DoesNotContain(ribbon, CryRibbon.EditInstances);
	}

	[Fact]
	public void StripsFaceTheCameraWithWidthsFromSizeAndFadeAtTheEndOfLife()
	{
		CryRibbon ribbon = Scene.Ribbon();
		Engine.Step();
		Vector3[] v = Vertices();
		Assert.Equal(0.1f, (v[1] - v[0]).magnitude, 4);
		Assert.Equal(0f, Vector3.Dot(v[1] - v[0], (v[0] + v[1]) / 2f - Camera.main.transform.position), 4);
		ribbon.SizeOverLife = new AnimationCurve(new Keyframe(0f, 0.1f), new Keyframe(1f, 0.3f));
		ribbon.OwnPs.SetParticles(new[] { Scene.Particle(20, new Vector3(0f, -0.4f, 0f), 0.95f), Scene.Particle(21, new Vector3(0f, -0.2f, 0f), 0.5f) }, 2);
		Engine.Step();
		v = Vertices();
		// Widths are twice the curve: 0.29 at 0.95 gives 0.58, and 0.2 at 0.5 gives 0.4.
		Assert.Equal(0.58f, (v[1] - v[0]).magnitude, 4);
		Assert.Equal(0.4f, (v[3] - v[2]).magnitude, 4);
		Color32[] colours = Graphics.drawn.Last().colors32;
		Assert.Equal(66, colours[0].a);
		Assert.Equal(255, colours[2].a);
	}

	[Fact]
	public void GoneParentGetsNoClosingPairAndLocalParticlesMoveWithTheSystem()
	{
		CryRibbon ribbon = Scene.Ribbon();
		Engine.Step();
		// The parent keeps one particle, so the other track loses its closing pair.
		ribbon.ParentSystem.SetParticles(new[] { Scene.Particle(1, Vector3.zero, 0.3f) }, 1);
		ribbon.OwnPs.main.simulationSpace = ParticleSystemSimulationSpace.Local;
		// Local particles shift with the system to z 1, but the parent's closing point stays at
		// the origin.
		ribbon.transform.position = new Vector3(0f, 0f, 1f);
		Engine.Step();
		Assert.Equal("(0.00, -0.60, 1.00) (0.00, -0.40, 1.00) (0.00, -0.20, 1.00) (0.00, 0.00, 0.00) "
			+ "(5.00, -0.60, 1.00) (5.00, -0.40, 1.00) (5.00, -0.20, 1.00)", Centres());
	}

	[Fact]
	public void IsBusyFollowsParticlesAndTheParentSystem()
	{
		CryRibbon ribbon = Scene.Ribbon();
		Assert.True(ribbon.IsBusy);
		ribbon.OwnPs.SetParticles(new ParticleSystem.Particle[0], 0);
		Assert.True(ribbon.IsBusy);
		ribbon.ParentSystem.SetParticles(new ParticleSystem.Particle[0], 0);
		Assert.False(ribbon.IsBusy);
	}
}
