using UnityEngine;
using System.Collections;


public class StartManager : MonoBehaviour {

	#region Vars
	bool SHOULDFADESCENES = false;									//Toggles the screenshot fade mode, otherwise the game starts after a short delay

	private GameManager gameManager;								//tracks a copy of the gamemanager main script

	/// <summary>
	/// These are the back ground layers, that the visibility gets turned up and down
	/// </summary>
	public dfPanel startScreen, accessibilityPopup, achievementsPopup, connectPopup,
	creditsPopup, optionsPopup, privacyPopup, termsAndConditionsPopup;
	
	public dfButton facebookLoginButton, facebookLogoutButton;		//needed to show which button is displayed on the facebook connect screen
	public FBManager fbManager;										//used to check whether the user is logged into FB.
	public dfLabel SlideCounter;
	PopUpManager popUpManager;
	
	
	/// <summary>
	/// The next set is all the pointers needed to load the Prefabs of the UI files into them selves
	/// </summary>
	
	//New Prefab Paths
	public GameObject AchievementsManagerPrefab;
	public GameObject FaceBookManagerPrefab;
	public GameObject ScreeShotFadePrefab;

	//Old Prefabs
	public GameObject	AccessibilityPrefab,		AchievementsPrefab,	CreditsPrefab,		GameInfoPrefab,		OptionsPrefab,		PrivacyPrefab,
	StartPrefab,		SUTCPrefab,			TermsAndConditionsPrefab,
	SplashPrefab,		RatePrefab,			BackButtonWarning;
	

	
	/// <summary>
	/// Game Objects
	/// </summary>
	GameObject	AccessibilityGO,	RateGO,			AchievementsGO,		CreditsGO,	GameInfoGO,	OptionsGO,	PrivacyGO,	StartGO,
	SUTCGO,		TermsAndConditionsGO, SplashGO;
	
	/// <summary>
	/// Next lot handle the spinning wheel while the start page loads
	/// </summary>
	dfPanel sdfp; 
	GameObject spinner;
	GameObject creditspanel;
	dfSprite sdfs;
	dfSprite cdfs;
	float timer = 0.8f;

	/// <summary>
	/// the back button warning is the short window of time after the back button has been pressed on the start page where a prompt appears; pressing back again within it quits the app.
	/// </summary>
	bool BackButtonWarningShow = false;
	float BackButtonWarningTimer = 0.0f;
	GameObject BackButtonWarningGO;
	
	string backButtonState = "exit";

	#endregion

	#region Start
	// Use this for initialization
	void Start () {

		gameManager = GameManager.instance;
		
		// Time scale is reset to 1 in case the menu is entered while the game is paused.
		Time.timeScale = 1;
		
		// The splash runs only when credits are flagged; it opens the start panel itself once it
		// fades.
		if(gameManager.showCredits){
			open_splash();
		}else{
			open_Start();
		}

		
		// Managers are looked up by name before creating, so returning to this scene never makes
		// duplicates.
		GameObject achievementsManagerfound=GameObject.Find("AchievementsManager");
		if(!achievementsManagerfound){
			GameObject achievementsManager=(GameObject) Instantiate(AchievementsManagerPrefab);
			achievementsManager.name = "AchievementsManager";
		}
		
		GameObject FBManagerFound=GameObject.Find("FBManager");
		if(!FBManagerFound){
			GameObject FBManager=(GameObject) Instantiate(FaceBookManagerPrefab);
			FBManager.name = "FBManager";
		}
		
		popUpManager = (PopUpManager)this.GetComponent("PopUpManager");
		
		// Clears held input so a press carried over from the last scene does not act on the menu.
		Input.ResetInputAxes();
		SlideCounterUpdate();
		startScreen.IsVisible = true;

		// The rate prompt waits 3 seconds so the menu is up before it shows.
		if(ConfigParams.immediatelyTestRatePopup) {
			Invoke("ShowRatePopupAfterDelay", 3.0f);
		} else if(RatePopupHandler.ShouldShowRatePopup()) {
			Invoke("ShowRatePopupAfterDelay", 3.0f);
		}

		CheckFacebookStatus();
	}
	#endregion
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape)){	

			// On the start panel the first back press shows a warning and a second press within 2
			// seconds quits.
			if(backButtonState == "exit"){
				if(BackButtonWarningShow){
					Application.Quit();
				}else{
					BackButtonWarningShow = true;
					BackButtonWarningTimer = 2.0f;
					BackButtonWarningGO = (GameObject) Instantiate(BackButtonWarning);
					setRoot(BackButtonWarningGO);
				}
			}
			if(backButtonState == "start"){
				open_Start();
			}
			if(backButtonState == "options"){
				open_Options();
			}
		}
		
		// When the warning timer runs out the prompt is removed and the next back press warns
		// again.
		if(BackButtonWarningShow){
			BackButtonWarningTimer -= Time.deltaTime;
			if(BackButtonWarningTimer < 0.0f){
				if(BackButtonWarningGO){
					Destroy(BackButtonWarningGO);
				}
				BackButtonWarningShow = false;
			}
		}
	}

	void ShowRatePopupAfterDelay() {
		open_RatePopup();
	}

	#region on off app
	void OnApplicationPause (bool paused) {
		// Facebook state is rechecked on resume, since login may have finished in another app.
		if(!paused) {
			CheckFacebookStatus();
		}
	}
	#endregion

	/// <summary>
	/// Shouldnt be needed, its only use is to play the game.  but the Start screen now goes off is a different spot,  without this the whole stack could break.
	/// </summary>
	public void PlayGame(){
		gameManager.GoToStory();
	}
	
	/// <summary>
	/// Loads the scene play game, either through the screenshot fade or after a short coroutined delay
	/// </summary>
	public void startgame(){
		if(SHOULDFADESCENES){
			GameObject loader = (GameObject) Instantiate(ScreeShotFadePrefab);
			ScreenShotLoader l =(ScreenShotLoader) loader.GetComponent("ScreenShotLoader");
			// Scene 3 is what the fade loads.
			l.setSceneID(3);
		}else{
			StartCoroutine (CoroutinePlayGame());
		}
	}
	
	public IEnumerator CoroutinePlayGame(){
		// The half second delay lets the button press finish before the scene changes.
		yield return new WaitForSeconds(.5f);
		gameManager.GoToStory();
	}
	
	//this is our tutorials state.  if we want to show the tutorial again this resets it.
	public void ResetPrefs(){
		gameManager.ResetPrefs();
	}
	
	//used for testing 365 day flow
	public void MaxOutWorld(){
	
		gameManager.world =  new int[,] {{6,6,6,6,6},{6,6,6,6,6},{6,6,6,6,6},{6,6,6,6,6},{6,6,6,6,6}};
		gameManager.newWorld = new int[,] {{6,6,6,6,6},{6,6,6,6,6},{6,6,6,6,6},{6,6,6,6,6},{6,6,6,6,6}};
		gameManager.firstTimeInWorldTileSet = false;
		gameManager.worldTutorialStage = 1;
		gameManager.askedToResetGame = 1;
	}

	//Goes back one day and quits, so the user can test a new day.
	public void NewDay(){
		gameManager.GoBackADay();
		Application.Quit();
	}

	private void CheckFacebookStatus() {
		if(fbManager.isLoggedIn()) {
			facebookLoginButton.Hide();
			facebookLogoutButton.Show();
		} else {
			facebookLoginButton.Show();
			facebookLogoutButton.Hide();
		}
	}

	/// <summary>
	/// This is so that the latest number of played slides is displayed if you play and come back to main menue.
	/// </summary>
	public void SlideCounterUpdate(){
		int slideCount = gameManager.GetSlideCount();
		
		// The player's own count wins; the community total is the fallback; "…" shows when both
		// are zero. "#,#" gives e.g. 12,345.
		if(slideCount > 0)
		{
			SlideCounter.Text = slideCount.ToString("#,#");
		}
		else if(GameManager.instance.communitySlidesAnalysed > 0)
		{
			SlideCounter.Text = GameManager.instance.communitySlidesAnalysed.ToString("#,#");
		}
		else{
			SlideCounter.Text = "…";
		}
	}
	
	
	#region Open Closes panels
	/// <summary>
	/// Only one panel lives at a time; every open call clears the rest first.
	/// </summary>
	void destroyAllGO(){
		if(AccessibilityGO){	Destroy(AccessibilityGO);		}
		if(AchievementsGO){		Destroy(AchievementsGO);		}
		if(CreditsGO){			Destroy(CreditsGO);				}
		if(GameInfoGO){			Destroy(GameInfoGO);			}
		if(OptionsGO){			Destroy(OptionsGO);				}
		if(PrivacyGO){			Destroy(PrivacyGO);				}
		if(StartGO){			Destroy(StartGO);				}
		if(SUTCGO){				Destroy(SUTCGO);				}
		if(TermsAndConditionsGO){Destroy(TermsAndConditionsGO);	}
		if(RateGO){				Destroy(RateGO);				}
		
		
	}
	
	public void open_Accessibility(){
		destroyAllGO();
		AccessibilityGO = (GameObject) Instantiate(AccessibilityPrefab);
		setRoot(AccessibilityGO);
		backButtonState = "options";
	}
	
	public void open_Achievements(){
		// The check runs on the prefab's component, not on the live manager instance.
		AchievementsManager achievementsManager = (AchievementsManager)AchievementsManagerPrefab.GetComponent("AchievementsManager");

		if(achievementsManager.checkifLoggedIntoAchievements()){
			achievementsManager.ShowAchievements();
		}else{
			destroyAllGO();
			AchievementsGO = (GameObject) Instantiate(AchievementsPrefab);
			AchievementsGO.name = "Achievements Popup";
			setRoot(AchievementsGO);
			achievementsManager.setPopupText();
			backButtonState = "start";
		}
	}
	
	public void open_Credits(){
		destroyAllGO();
		CreditsGO = (GameObject) Instantiate(CreditsPrefab);
		setRoot(CreditsGO);
		backButtonState = "options";
	}
	
	public void open_GameInfo(){
		destroyAllGO();
		GameInfoGO = (GameObject) Instantiate(GameInfoPrefab);
		setRoot(GameInfoGO);
		backButtonState = "start";
	}
	
	public void open_Options(){
		destroyAllGO();
		OptionsGO = (GameObject) Instantiate(OptionsPrefab);
		setRoot(OptionsGO);
		backButtonState = "start";
	}
	
	public void open_Privacy(){
		destroyAllGO();
		PrivacyGO = (GameObject) Instantiate(PrivacyPrefab);
		setRoot(PrivacyGO);
		backButtonState = "options";		
	}
	
	public void open_Start(){
		destroyAllGO();
		StartGO = (GameObject) Instantiate(StartPrefab);
		// The counter label lives inside the start prefab, so it must be found again after each
		// instantiate.
		GameObject slideCounterGO = GameObject.Find("Num Slides Analysed Label");
		SlideCounter = (dfLabel) slideCounterGO.GetComponent("dfLabel");
		SlideCounterUpdate();
		setRoot(StartGO);
		backButtonState = "exit";
	}
	
	public void open_SUTC(){
		destroyAllGO();
		SUTCGO = (GameObject) Instantiate(SUTCPrefab);
		setRoot(SUTCGO);
		backButtonState = "start";
	}
	
	public void open_TermsAndConditions(){
		destroyAllGO();
		TermsAndConditionsGO = (GameObject) Instantiate(TermsAndConditionsPrefab);
		setRoot(TermsAndConditionsGO);
		backButtonState = "options";
	}
	
	public void open_RatePopup(){
		// The rate popup opens over the current panel without clearing it.
		RateGO = (GameObject) Instantiate(RatePrefab);
		setRoot(RateGO);
		backButtonState = "options";
	}
	
	public void open_splash(){
		SplashGO = (GameObject) Instantiate(SplashPrefab);
		setRoot(SplashGO);
		sdfp = (dfPanel) SplashGO.GetComponent("dfPanel");
		
		// Children are found by path under the splash's name, so the prefab must keep "loader" and
		// "creditis".
		spinner = GameObject.Find(SplashGO.name+"/loader");
		creditspanel = GameObject.Find(SplashGO.name+"/creditis");
		sdfs = (dfSprite) spinner.GetComponent("dfSprite");
		cdfs = (dfSprite) creditspanel.GetComponent("dfSprite");
		
		StartCoroutine(RotateLoadSymbol());
	}
	
	void setRoot(GameObject go){
		if(go){		
			// Every prefab passed here must carry a dfPanel; it is stretched to screen width and
			// pinned to the top left.
			dfPanel gop = (dfPanel) go.GetComponent("dfPanel");
			GameObject uiRoot = GameObject.Find("UI Root");
			dfGUIManager dguimRoot = (dfGUIManager) uiRoot.GetComponent("dfGUIManager");
			go.transform.parent = uiRoot.transform;
			gop.Width = dguimRoot.GetScreenSize().x;
			Vector2 v = new Vector2(0,0);
			gop.RelativePosition = v;
		}
	}
	#endregion
	
	IEnumerator RotateLoadSymbol(){
		
		while(true){
			GameObject dailyRewd=GameObject.Find("DailyLoginHolder_Loaded");
			// The spinner holds while the daily login screen is loaded, so the splash does not
			// fade over it.
			if(!dailyRewd){ // spins and fades the load screen only while the daily login screen isn't loaded.
				sdfs.transform.Rotate(Vector3.forward,-45);
				timer -= 0.05f;
				if(timer <0){
					// After the 0.8 second timer, opacity drops 0.1 per 0.05 second step, so the
					// fade takes about half a second.
					sdfp.Opacity -= 0.1f;
					if(sdfp.Opacity < 0.06){
						DestroyImmediate(SplashGO);
						gameManager.showCredits = false;
						open_Start();
						yield break;
					}
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
}
