using UnityEngine;

/// <summary>
/// Click handler with no action.
/// </summary>
public class RateNeverButton : MonoBehaviour {
	
	public void click() 
	{	
	}
}
