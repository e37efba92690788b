/*
 * Forwards popup dismissals to the StoryManager on the "IntroManager" object, found in Start; only
 * dismissal code 0 triggers HandleScreenOkayClick, and other codes are just logged.
 */
using UnityEngine;

public class StoryPopUpManager : PopUpManager {
	
	private GameObject intromanager;
		private StoryManager sm;
	
	// Use this for initialization
	void Start () {
		intromanager = GameObject.Find("IntroManager");
		sm = (StoryManager)intromanager.GetComponent("StoryManager");
		
	}
	
	public override void closePopUpWithID(string id){
	
		if(id=="popup name"){
			Debug.Log("somthing to close");
		}
	}
	
	public override void popUpDissmissedByUser(string name, int TrueFalseOrNill){
		Debug.Log("override popUp Dissmissed By User:: "+name);
		
		
		if(TrueFalseOrNill==0){
			sm.HandleScreenOkayClick();
		}
		
	}
	
}
