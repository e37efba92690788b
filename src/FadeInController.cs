using UnityEngine;

/// <summary>
/// Fades the material of a tile child in while its renderer is shown, then removes only this
/// component. MaxAlhpa skips the fade.
/// </summary>
public class FadeInController : MonoBehaviour {

	float fadeFactor = 0.0f;
	float TimeToFadeIn = 3.0f;
	float targetAlpha = 1.0f;

	void Update () {
		if (gameObject.renderer.enabled) {
			fadeFactor += targetAlpha / TimeToFadeIn * Time.deltaTime;
			setAlpha();
			if (fadeFactor >= targetAlpha) {
				Destroy(this);
			}
		}
	}

	void setAlpha () {
		Color aColor = gameObject.renderer.material.color;
		aColor.a = Mathf.Min(fadeFactor, targetAlpha);
		gameObject.renderer.material.color = aColor;
	}

	public void MaxAlhpa () {
		fadeFactor = targetAlpha;
		setAlpha();
	}
}
