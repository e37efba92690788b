/*
 * Shows either a connect or a disconnect button according to FBManager's login state, and forwards
 * clicks to FBManager.ConnectToggle. FBManager greys both buttons through SetNull while a login or
 * logout runs, and restores them through upDateButton.
 */
using UnityEngine;

public class FaceBookConnectController : MonoBehaviour {

	public dfButton connect;
	public dfButton disconnect;

	private GameObject FBManagerGO;
	private FBManager fbm;

	// Use this for initialization
	void Start () 
	{
		FBManagerGO = GameObject.Find("FBManager");
		fbm = (FBManager)FBManagerGO.GetComponent("FBManager");		
		
		upDateButton();
	}
	
	public void upDateButton()
	{
		connect.IsInteractive = true;
		disconnect.IsInteractive = true;
		connect.Opacity = 1.0f;
		disconnect.Opacity = 1.0f;
		if(fbm.isLoggedIn()){
			connect.Hide();
			disconnect.Show();
		}else{
			connect.Show();
			disconnect.Hide();
		}
		
		// The start-screen holder hides disconnect even when logged in.
		if(gameObject.name == "Start_FaceBookButtonHolder")
		{
			disconnect.Hide();
		}
	}
	
	public void buttonClicked(){
		
		fbm.ConnectToggle();
	
	}
	
	public void SetNull()
	{
		connect.Opacity = 0.5f;
		disconnect.Opacity = 0.5f;
		connect.IsInteractive = false;
		disconnect.IsInteractive = false;
	}
	
	
}
