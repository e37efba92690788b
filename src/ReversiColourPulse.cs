using UnityEngine;

/// <summary>
/// Pulses the brightness of a move highlight's material.
/// </summary>
public class ReversiColourPulse : MonoBehaviour {

	/// <summary>
	/// pulses per second
	/// </summary>
	public float f_pulseSpeed = 1.0f;

	/// <summary>
	/// lowest brightness of the pulse
	/// </summary>
	public float f_minBrightness = 0.5f;

	private float f_pulseTime;

	void Update() {
		f_pulseTime += Time.deltaTime;
		float brightness = Mathf.Lerp(f_minBrightness, 1.0f, Mathf.PingPong(f_pulseTime * f_pulseSpeed * 2.0f, 1.0f));
		Color colour = renderer.material.color;
		renderer.material.color = new Color(brightness, brightness, brightness, colour.a);
	}

	/// <summary>
	/// Restarts the pulse from full brightness.
	/// </summary>
	public void Reset() {
		f_pulseTime = 1.0f / (f_pulseSpeed * 2.0f);
	}
}
