using UnityEngine;

/// <summary>
/// A balloon over a world tile. When popped it plays its "flyaway" or "burst" animation and is
/// removed after the delay.
/// </summary>
public class Balloon : MonoBehaviour {

	public void killWithDelayAndAnimation (float delay, string anim) {
		Animator animator = GetComponentInChildren<Animator>();
		if (animator) animator.Play(anim, -1, 0f);
		Destroy(gameObject, delay);
	}
}
