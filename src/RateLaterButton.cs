using UnityEngine;

/// <summary>
/// Click handler with no action.
/// </summary>
public class RateLaterButton : MonoBehaviour {
	
	public void click() 
	{	
	}
}
