using UnityEngine;

public class ReversiGemRotate : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Spins one full turn per second whatever the frame rate.
		transform.Rotate(Vector3.back, 360.0f * Time.deltaTime);
	}
}
