/*
 * Call setUpPotionAnimations first: it stores each button's current position as its rest and sizes
 * the timer arrays to match the buttons. The jump and shake calls only set a timer. Update counts
 * each timer down and places the button at its rest plus the offsets, skipping buttons that are
 * gone or idle.
 */
using UnityEngine;

/// <summary>
/// Animates the potion buttons of the world HUD: a jump (once or looping) and a sideways shake,
/// each around the button's resting place.
/// </summary>
public class PotionAnimator : MonoBehaviour {

	dfButton[] potionButtons = new dfButton[0];
	Vector3[] restPositions;
	float[] jumpTimers;
	float[] shakeTimers;
	bool[] jumpLooping;

	float jumpTime = 0.5f;
	float jumpHeight = 20f;
	float shakeTime = 0.5f;
	float shakeWidth = 8f;

	public void setUpPotionAnimations (dfButton[] buttons) {
		potionButtons = buttons;
		restPositions = new Vector3[buttons.Length];
		jumpTimers = new float[buttons.Length];
		shakeTimers = new float[buttons.Length];
		jumpLooping = new bool[buttons.Length];
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i]) restPositions[i] = buttons[i].Position;
		}
	}

	void Update () {
		for (int i = 0; i < potionButtons.Length; i++) {
			if (!potionButtons[i]) continue;
			if (jumpTimers[i] <= 0f && shakeTimers[i] <= 0f) continue;

			Vector3 offset = Vector3.zero;
			if (jumpTimers[i] > 0f) {
				jumpTimers[i] -= Time.deltaTime;
				if (jumpTimers[i] <= 0f && jumpLooping[i]) jumpTimers[i] = jumpTime;
				// The jump follows a sine arch over its timer. At 0.25 s left of 0.5, sin(π/2) ×
				// 20 gives an offset of 20 at the peak. The clamp keeps a negative timer from
				// dipping below rest.
				offset.y = Mathf.Sin(Mathf.Max(jumpTimers[i], 0f) / jumpTime * Mathf.PI) * jumpHeight;
			}
			if (shakeTimers[i] > 0f) {
				shakeTimers[i] -= Time.deltaTime;
				// The shake width shrinks with the time left, so at 0.25 s left it moves at most 4
				// either way.
				offset.x = Mathf.Sin(shakeTimers[i] * 60f) * shakeWidth * Mathf.Max(shakeTimers[i], 0f) / shakeTime;
			}
			potionButtons[i].Position = restPositions[i] + offset;
		}
	}

	public void jumpPotion (int i) {
		jumpTimers[i] = jumpTime;
	}

	public void jumpPotionLoop (int i) {
		jumpLooping[i] = true;
		jumpTimers[i] = jumpTime;
	}

	public void shakePotion (int i) {
		shakeTimers[i] = shakeTime;
	}
}
