using UnityEngine;

/// <summary>
/// Closes the rate prompt; it comes back once ConfigParams.ratePopupRemindTimeMinutes have passed.
/// </summary>
public class RateLaterButton : MonoBehaviour {
	
	public void click() 
	{	
		((PopUpChild)transform.parent.GetComponent("PopUpChild")).popUpDissmissedByUserNO();
	}
}
