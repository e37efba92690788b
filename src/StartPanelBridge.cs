/*
 * Receives panel button calls and forwards them to the StartManager on "Start Manager". Most open
 * calls show the loading label and store a target name. LateUpdate then makes the matching
 * StartManager call and clears the name, so the panel change happens after the frame's updates.
 * Achievements and Options are forwarded at once. The openURL methods open addresses held on
 * GameManager.instance.
 */
using UnityEngine;

//This handles the start panels passback to the main StartMenu.
//It checks the start manager
public class StartPanelBridge : MonoBehaviour {

	GameObject startgo;
	StartManager sm;
	
	string toloadString = string.Empty;
	public dfLabel loading;

	// Use this for initialization
	void Start () {
		startgo = GameObject.Find("Start Manager");
		if(startgo){
			sm = (StartManager) startgo.GetComponent("StartManager");
		}
	}
	/// <summary>
	/// Only one request runs per frame. A later call in the same frame overwrites an earlier one,
	/// and an empty name matches nothing.
	/// </summary>
	void LateUpdate(){
		if(toloadString == "open_Accessibility") 	sm.open_Accessibility();
		if(toloadString == "open_Achievements") 	sm.open_Achievements();
		if(toloadString == "open_Credits") 			sm.open_Credits();
		if(toloadString == "open_GameInfo") 		sm.open_GameInfo();		
		if(toloadString == "open_Privacy") 			sm.open_Privacy();
		if(toloadString == "open_Start") 			sm.open_Start();
		if(toloadString == "open_SUTC") 			sm.open_SUTC();	
		if(toloadString == "open_TermsAndConditions") 	sm.open_TermsAndConditions();	
		toloadString = string.Empty;


		
	}
	
	public void open_Accessibility(){
		loading.IsVisible = true;
		toloadString = "open_Accessibility";
	}
	public void open_Achievements(){
		sm.open_Achievements();
	}
	public void open_Credits(){
		loading.IsVisible = true;
		toloadString = "open_Credits";
	}
	public void open_GameInfo(){
		// Unlike Accessibility, Credits and Privacy, this call works with no loading label
		// assigned.
		if(loading){
			loading.IsVisible = true;
		}
		toloadString = "open_GameInfo";
	}
	public void open_Options(){
		sm.open_Options();
	}
	public void open_Privacy(){
		loading.IsVisible = true;
		toloadString = "open_Privacy";
	}
	public void open_Start(){
		if(loading){
			loading.IsVisible = true;
		}
		toloadString = "open_Start";
	}
	public void open_SUTC(){
		if(loading){
			loading.IsVisible = true;
		}
		toloadString = "open_SUTC";
	}
	
	public void open_TermsAndConditions(){
		if(loading){
			loading.IsVisible = true;
		}
		toloadString = "open_TermsAndConditions";
	}	
	
	public void openURL_termsandconditions(){
		Application.OpenURL(GameManager.instance.termsandconditionsURL);
	}
	
	public void openURL_privacy(){
		Application.OpenURL(GameManager.instance.privacyURL);
	}
	
	public void openURL_FAQ(){
		Application.OpenURL(GameManager.instance.FAQURL);
	}

	public void openURL_Standup(){
		Application.OpenURL(GameManager.instance.StandupURL);
	}
	
	public void openURL_info(){
		Application.OpenURL(GameManager.instance.infoURL);
	}
}
