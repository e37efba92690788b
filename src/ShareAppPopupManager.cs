/*
 * Handles a yes/no share prompt: yes finds the "FBManager" object and calls its
 * shareAppOnFaceBook, while no only logs.
 */
using UnityEngine;

public class ShareAppPopupManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
		public void popUpDissmissedByUserYES(){
		Debug.Log("YES popUp Dissmissed By User");
		
			// The manager is looked up again on every yes click rather than cached.
			GameObject FBmanager = GameObject.Find("FBManager");
			FBManager FBmanagerScript = (FBManager)FBmanager.GetComponent("FBManager");
			FBmanagerScript.shareAppOnFaceBook();

		}
		
		public void popUpDissmissedByUserNO(){
		Debug.Log("NO popUp Dissmissed By User");
		}	

}
