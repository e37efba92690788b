using UnityEngine;

/// <summary>
/// Closes the rate prompt for good: RatePopupHandler no longer shows it.
/// </summary>
public class RateNeverButton : MonoBehaviour {
	
	public void click() 
	{	
		PlayerPrefs.SetInt(RatePopupHandler.NEVERKEY, 1);
		((PopUpChild)transform.parent.GetComponent("PopUpChild")).popUpDissmissedByUserNO();
	}
}
