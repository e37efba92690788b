/*
 * Places the object at fractions of the screen, distance units in front of the main camera, also
 * in edit mode. Start snaps it to startScreenPosFloat and Update eases it toward screenPosFloat.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SpritePossitioner : MonoBehaviour {
	
	public Vector2 screenPosFloat = new Vector2(0.5f, 0.5f);
	public Vector2 startScreenPosFloat = new Vector2(0.5f, 0.5f);
	public float distance = 100;
	public bool showStartpos = true;
	public float speed = 0.2f;

	void Start () {
		Vector3 v= Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * startScreenPosFloat.x, Screen.height * startScreenPosFloat.y, distance));
		transform.position = v;
	}
	
	void Update () {
		setpos();
	}
	
	void setpos(){
		Vector3 v= Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * screenPosFloat.x, Screen.height * screenPosFloat.y, distance));
		// With speed 0.2, each frame closes a fifth of the remaining gap.
		transform.position = Vector3.Lerp(transform.position,v, speed);
	}
}
