/*
 * Maps start-screen popup button IDs to StartManager actions, where StartManager is read from this
 * same GameObject. ID 0 starts the game, 3 resets prefs and 4 runs NewDay, and every other ID does
 * nothing.
 */
using UnityEngine;

public class StartPopUpManager : PopUpManager {

	private StartManager startmanager;
	
	// Use this for initialization
	void Start () {
		startmanager = (StartManager)GetComponent("StartManager");
	}
	
	public override void closePopUpWithID(string id){
		if(id=="popup name"){
			Debug.Log("somthing to close");
		}
	}
	public override void popUpDissmissedByUser(string name, int TrueFalseOrNill){
		Debug.Log("override popUp Dissmissed By User:: "+name);
		
	}
	public override void popUpDissmissedByUserALT(string name , int ID){
		if(ID==0){
			Debug.Log("StartCoroutine to play game");
			startmanager.startgame();
			}
		if(ID==1){
			
			}
		if(ID==3){
			startmanager.ResetPrefs();
			}
		if(ID==4){
			startmanager.NewDay();
			}
	}

}
