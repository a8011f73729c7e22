/*
 * Drives a light from the moment it is enabled: dark for Delay seconds, then BaseIntensity times a
 * curve over Lifetime, with optional Perlin flicker, after which it turns off the light and
 * itself.
 */
using UnityEngine;

public class ExplosionLightFade : MonoBehaviour
{
	private void Awake()
	{
		if (this.Light == null)
		{
			this.Light = base.GetComponent<Light>();
		}
		// A random offset keeps several lights from flickering in step.
		this.noiseOffset = UnityEngine.Random.value * 1000f;
	}

	private void OnEnable()
	{
		this.startTime = Time.time;
	}

	private void Update()
	{
		if (this.Light == null || this.Lifetime <= 0f)
		{
			return;
		}
		// Normalised life after the delay: Delay 0.1 and Lifetime 0.5, at 0.35 s after enabling,
		// gives 0.5.
		float life = (Time.time - this.startTime - this.Delay) / this.Lifetime;
		if (life < 0f)
		{
			this.Light.intensity = 0f;
			return;
		}
		if (life >= 1f)
		{
			this.Light.enabled = false;
			base.enabled = false;
			return;
		}
		float intensity = (this.IntensityOverLife == null) ? 1f : Mathf.Max(0f, this.IntensityOverLife.Evaluate(life));
		float flicker = 1f;
		if (this.FlickerMax > this.FlickerMin)
		{
			flicker = Mathf.Lerp(this.FlickerMin, this.FlickerMax, Mathf.PerlinNoise(Time.time * this.FlickerSpeed + this.noiseOffset, 0f));
		}
		this.Light.intensity = this.BaseIntensity * intensity * flicker;
	}

	public Light Light;
	public float Delay;
	public float BaseIntensity = 1f;
	public AnimationCurve IntensityOverLife;
	public float Lifetime = 1f;
	public float FlickerMin;
	public float FlickerMax;
	public float FlickerSpeed = 1f;
	private float startTime;
	private float noiseOffset;
}
