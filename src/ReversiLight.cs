/*
 * Moves a light's intensity down to LowIntensity or up to HighIntensity over time. Each start
 * method stops the opposite coroutine by name before starting its own, and ResetLight stops both
 * and snaps to HighIntensity.
 */
using UnityEngine;
using System.Collections;

public class ReversiLight : MonoBehaviour 
{
	public float LowIntensity = 0.0f;
	public float HighIntensity = 0.8f;

	private Light l_sceneLight;

	public float f_changeSpeed = 0.1f;

	// Use this for initialization
	void Start () 
	{
		l_sceneLight = gameObject.light;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void StartFade()
	{
		StopCoroutine("BrightenLight");
		StartCoroutine("FadeLight");
	}
	
	IEnumerator FadeLight()
	{
		while(l_sceneLight.intensity > LowIntensity)
		{
			yield return new WaitForSeconds(0.01f);
			// The rate is f_changeSpeed per second of frame time, so with the defaults a full 0.8
			// change takes about 8 seconds.
			l_sceneLight.intensity -= f_changeSpeed * Time.deltaTime;
		}
		
		// Removes the overshoot left by the last step.
		l_sceneLight.intensity = LowIntensity;
		
		yield return null;
	}
	
	public void StartBrighten()
	{
		StopCoroutine("FadeLight");
		StartCoroutine("BrightenLight");
	}
	
	IEnumerator BrightenLight()
	{
		while(l_sceneLight.intensity < HighIntensity)
		{
			yield return new WaitForSeconds(0.01f);
			l_sceneLight.intensity += f_changeSpeed * Time.deltaTime;
		}
		
		l_sceneLight.intensity = HighIntensity;
		
		yield return null;
	}

	public void ResetLight()
	{
		StopCoroutine("FadeLight");
		StopCoroutine("BrightenLight");

		l_sceneLight.intensity = HighIntensity;
	}
}
