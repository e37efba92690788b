/*
 * Raises the alpha of this renderer's material tint each frame while the renderer is enabled,
 * stepping from 0 toward 0.6, then removes only this component.
 */
using UnityEngine;

public class RainbowFade : MonoBehaviour
{
	
	private Material GOmaterial;
	private Color StartColour;
	float fadeFactor = 0.0f;
	float FadeInTime = 0.0f;
	float TimeToFadeIn = 3.0f;
	float targetAlpha = 0.6f;
	
	void Start()
	{
		GOmaterial = gameObject.renderer.material;
	}

	void Update()
	{
		if(gameObject.renderer.enabled)
		{
			FadeInTime += Time.deltaTime;
			float increment = targetAlpha / TimeToFadeIn;
			if(gameObject.renderer.enabled)
			{
				// The step is per frame, not per second: 0.6 / 3 * 0.02 = 0.004, so about 150
				// enabled frames pass 0.6.
				fadeFactor = fadeFactor + increment * 0.02f;
				Color aColor = new Color(0.5f,0.5f,0.5f, fadeFactor);
				gameObject.renderer.material.SetColor ("_TintColor", aColor);
				if(fadeFactor > targetAlpha)
				{
					Destroy(this);
				}
			}
		}
	}

	public void MaxAlhpa()
	{
		fadeFactor = targetAlpha+0.1f;
	}

	public float  GetTime()
	{
		return TimeToFadeIn;
	}
}
