/*
 * Each frame sets a light's intensity to BaseIntensity times a value between FlickerMin and
 * FlickerMax chosen by Perlin noise, with a random offset per light.
 */
using UnityEngine;

public class FireLightFlicker : MonoBehaviour
{
	private void Awake()
	{
		if (this.Light == null)
		{
			this.Light = base.GetComponent<Light>();
		}
		this.noiseOffset = UnityEngine.Random.value * 1000f;
	}

	private void Update()
	{
		if (this.Light == null)
		{
			return;
		}
		float noise = Mathf.PerlinNoise(Time.time * this.FlickerSpeed + this.noiseOffset, 0f);
		this.Light.intensity = this.BaseIntensity * Mathf.Lerp(this.FlickerMin, this.FlickerMax, noise);
	}

	public Light Light;

	public float BaseIntensity = 1f;

	public float FlickerMin = 1f;

	public float FlickerMax = 1f;

	public float FlickerSpeed = 1f;

	private float noiseOffset;
}
