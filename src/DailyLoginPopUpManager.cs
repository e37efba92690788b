/*
 * Routes popup dismissals to the DailyLoginManager on the "Daily Login Manager" object, which
 * Start looks up by name; only dismissal code 0 reaches its okay-click handler.
 */
using UnityEngine;

public class DailyLoginPopUpManager : PopUpManager {
	
	private GameObject DailyManagerLoaded;
	private DailyLoginManager dlm;
	
	// Use this for initialization
	void Start () {
		DailyManagerLoaded = GameObject.Find("Daily Login Manager");
		dlm = (DailyLoginManager)DailyManagerLoaded.GetComponent("DailyLoginManager");
	}
	
	public override void closePopUpWithID(string id){
		if(id=="popup name"){
			Debug.Log("somthing to close");
		}
	}
	public override void popUpDissmissedByUser(string name, int TrueFalseOrNill){
		Debug.Log("override popUp Dissmissed By User:: "+name);
		// Any other dismissal code is only logged.
		if(TrueFalseOrNill==0){
			dlm.HandleScreenOkayClick();
		}
	}
}
