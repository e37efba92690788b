/*
 * Fades a line out by lowering the alpha of both end colours by 0.2 per second each frame, so a
 * fully opaque line turns transparent after about five seconds.
 */
using UnityEngine;

public class ReversiLineSpawn : MonoBehaviour 
{
	public Color c_startColour;
	public Color c_endColour;
	
	private Color c_currentStartColour;
	private Color c_currentEndColour;
	
	private LineRenderer lr_lineRenderer;
	
	// Use this for initialization
	void Start () 
	{
		lr_lineRenderer = GetComponent<LineRenderer>();

		c_currentStartColour = c_startColour;
		c_currentEndColour = c_endColour;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		c_currentStartColour.a -= Time.deltaTime * 0.2f;
		c_currentEndColour.a -= Time.deltaTime * 0.2f;
		
		lr_lineRenderer.SetColors(c_currentStartColour, c_currentEndColour);
	}
}
