/*
 * Plays a sprite animation forward on press and backward on release.
 */
using UnityEngine;

public class ButtonAnimation : MonoBehaviour {

	public dfSpriteAnimation buttonAnimation;

	void OnMouseDown()
	{
		buttonAnimation.PlayForward();
	}

	void OnMouseUp()
	{
		buttonAnimation.PlayReverse();
	}

}
