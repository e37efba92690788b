/*
 * Connects the game to Facebook through the FB SDK and persists across scenes. Start picks a login
 * permission string, depending on whether the Android Facebook app is installed, and calls
 * FB.Init. A login leads to a /me/permissions check that either revokes permissions and logs out,
 * or opens a share prompt and sends any post queued before login. Posts go out through FB.Feed
 * from coroutines that wait for end of frame, and their callbacks raise alerts, award the bird and
 * refresh the connect buttons. The queued-post fields and GameManager's userSharedAppInfo and
 * GotTheBird flags carry state between steps.
 */
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;
using SimpleJSON;

public class FBManager : MonoBehaviour
{
	string get_data;
	/// <summary>
	/// Instantiated by openSharePopup outside the Analysis scene; its children Label_Title and
	/// Label_Body receive the prompt text.
	/// </summary>
	public GameObject AskUserTooSharAppPrefab;
	/// <summary>
	/// Instantiated by userHasSharedOurApp the first time the bird reward is granted.
	/// </summary>
	public GameObject FaceBookBirdAwardPrefab;
	public GameObject AnalysisSharePrefab;

	private GameManager gameManager;

	/// <summary>
	/// Queued-post state: ConnectToggleAndWaitAndSendPost fills these four fields before login, and
	/// sendPostThatIsWaiting reads them after the permission check. It then clears isWaitingToSend,
	/// so the post goes out only once.
	/// </summary>
	private string tempStringtoSend = null;
	private int tempIdToSend = 0;
	private string isWaitingType = null;
	private bool isWaitingToSend = false;
	
	
	/// <summary>
	/// Set by OnInitComplete; once true, CallFBInit skips FB.Init.
	/// </summary>
	private bool isInit = false;
	
	//Permissions
	private string permissionNeededtoPost = "publish_actions";


	/// <summary>
	/// Outcome text of the last login or API callback, such as an error message or a cancel notice.
	/// </summary>
	private string lastResponse = string.Empty;

	public string ApiQuery = string.Empty;

	//name
	private string fbname = string.Empty;

	//Share App
	private string shareApp_ImageLink = "http://www.puzzle-game.example/img/facebookicon.png";
	private string shareApp_PostHeader = "Reverse The Odds";
	
	//Achievement
	private string shareAchiev_Link = "Game Link";
	private string shareAchiev_ChunkLink = "http://www.puzzle-game.example";
	private string[] shareAchiev_ImageLink = {"http://www.puzzle-game.example/img/facebookicon.png","http://www.puzzle-game.example/img/facebookicon.png"};
	private string shareAchiev_PostHeader = "Post header";
	private string[] shareAchiev_PostText = {"I got ", " achievement in Reverse the odds"};
	
	private string shareLevelProg_Link = "Game Link";
	private string shareLevelProg_ChunkLink = "http://www.puzzle-game.example";
	/// <summary>
	/// The image arrays hold two entries, so the id given to the level, world and slide senders
	/// must be 0 or 1; any other value throws IndexOutOfRangeException before the coroutine starts.
	/// </summary>
	private string[] shareLevelProg_ImageLink = {"http://www.puzzle-game.example/img/facebookicon.png","http://www.puzzle-game.example/img/facebookicon.png"};
	private string shareLevelProg_PostHeader = "Post header";
	private string[] shareLevelProg_PostText = {"I just completed Level ", " in Reverse The Odds, a fun new puzzle game from Northwind Media that aids in the vital work of Helix Foundation. \nPlease join them and a community of players all directly helping to fight cancer!"};
	
	private string[] shareSlideProg_ImageLink = {"http://www.puzzle-game.example/img/facebookicon.png","http://www.puzzle-game.example/img/facebookicon.png"};
	private string shareSlideProg_PostHeader = "Post header";
	private string[] shareSlideProg_PostText = {"  Slides have now been analysed in Reverse The Odds, a fun new puzzle game from Northwind Media that aids in the vital work of Helix Foundation. \nPlease join me", " and a community of players all directly helping to fight cancer!"};
	
	private string shareWorldWin_Link = "Game Link";
	private string shareWorldWin_ChunkLink = "http://www.puzzle-game.example";
	private string[] shareWorldWin_ImageLink = {"http://www.puzzle-game.example/img/facebookicon.png","http://www.puzzle-game.example/img/facebookicon.png"};
	private string shareWorldWin_PostHeader = "Post header";
	private string[] shareWorldWin_PostText = {"I just completed the World ", " in Reverse The Odds, a fun new puzzle game from Northwind Media that aids in the vital work of Helix Foundation. \nPlease join them and a community of players all directly helping to fight cancer!"};




	/// <summary>
	/// Title and body written into the share prompt by openSharePopup and openAnalysisSharePopup.
	/// </summary>
	string sharelabelText = "Share?";
	string sharelabelBody = "Tell your friends about Reverse The Odds and we'll give you a Special Reward!";
	
	/// <summary>
	/// Keeping the object alive lets the queued post and the callbacks registered with the SDK
	/// survive scene loads.
	/// </summary>
	void Awake()
	{
		// Prevent the game object from being destroyed.
		DontDestroyOnLoad(transform.gameObject);
	}
	
	/// <summary>
	/// Chooses the permission string that CallFBLogin will pass to FB.Login, then starts the SDK;
	/// GameManager.instance must already exist when this runs.
	/// </summary>
	void Start ()
	{	

		// Get reference to GameManager.
		gameManager = GameManager.instance;
		setNewPermissions();
		CallFBInit();
	}

	/// <summary>
	/// Sets the FB.Login scope: email, user_friends and publish_actions when the Facebook app is
	/// installed, otherwise publish_actions alone, which is also the field's initial value.
	/// </summary>
	private void setNewPermissions()
	{
		bool isFacebookInstalled = false;
		
		Debug.Log(">>>>>>>>>>>>>>>>>>>>>>ISfacebookappisinstalledonthisdevice");
			//if custom fb installed, add user_friends to permissions
		if(CheckForApp("com.facebook.katana"))
		{
			
			isFacebookInstalled = true;
		}

		if(isFacebookInstalled){
			Debug.Log(">>>>>>>>>>>>>>>>>>>>>>facebookappISinstalledonthisdevice");
			permissionNeededtoPost = "email,user_friends,publish_actions";
		}else{
			Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>facebookappis NOT installedonthisdevice");
			permissionNeededtoPost = "publish_actions";
		}
	}
	
	/// <summary>
	/// Walks every installed package over the Java bridge, so it costs one JNI call per package; off
	/// an Android device it reports the app as not installed.
	/// </summary>
	bool CheckForApp(string appID)
	{
		if(Application.platform != RuntimePlatform.Android) return false;
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
		// Flag 0 requests plain package entries, which is enough to read packageName.
		AndroidJavaObject appArray = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
		int appCount = appArray.Call<int> ("size");
		for (int ari=0; ari<appCount; ari++)
		{
			AndroidJavaObject appInfo = appArray.Call<AndroidJavaObject>("get", ari);
			string packageName = appInfo.Get<string>("packageName");
			// Exact name match; the loop returns at the first hit, and false after the last entry.
			if(packageName.CompareTo(appID)==0)
			{
				return true;
			}

		}
		return false;
	}

	public bool IsLoggedIn()
	{
		return true;
	}
	
	// Initiation
	
	void CallFBInit()
	{
		// Guards against a second FB.Init when this is reached again after initialization.
		if(!isInit){
			FB.Init(OnInitComplete, OnHideUnity);	
		}
	}
	
	/// <summary>
	/// Refreshes the buttons so they reflect whatever login state the SDK reports after init.
	/// </summary>
	void OnInitComplete()
	{
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		isInit = true;
		attemptToUpdatebuttons();
	}
	
	void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}

	// Login/Logout
	void CallFBLogin()
	{
		// Login starts only when logged out; the SDK reports back to LoginCallback.
		if(!FB.IsLoggedIn){
			FB.Login(permissionNeededtoPost, LoginCallback);
		}
	}
	
	/// <summary>
	/// Returns the literal "Empty" when logged out, so callers must test for that string, not for
	/// null.
	/// </summary>
	public string getUserID()
	{
		if(FB.IsLoggedIn){
			return FB.UserId;
		}
		return "Empty";
	}

	/// <summary>
	/// Tells three outcomes apart: an error, a cancel (no error but still logged out) and a
	/// success, which alone starts the permission check. Buttons refresh in every case, undoing the
	/// greyed state set by waitToattemptToUpdatebuttons.
	/// </summary>
	void LoginCallback(FBResult result)
	{
		removeFacebookBonkersPanel();
		if (result.Error != null)
			lastResponse = "Error Response:\n" + result.Error;
		else if (!FB.IsLoggedIn)
		{
			lastResponse = "Login cancelled by Player";
		}
		else
		{
		    lastResponse = "Login was successful!";
			OnLoginSuccessEvent();

		}

		attemptToUpdatebuttons();
	}
	
	public void removeFacebookBonkersPanel()
	{
		GameObject FBGameObject = GameObject.Find("UnityFacebookSDKPlugin");
		
		if(FBGameObject)
		{
		}
	}
	
	/// <summary>
	/// Waits for the end of the frame, then asks for the granted permissions; the reply goes to
	/// gotThePermissions.
	/// </summary>
	IEnumerator CheckPermissionsOnLogin()
	{
		yield return new WaitForEndOfFrame();
		FB.API("/me/permissions", Facebook.HttpMethod.GET, gotThePermissions);
	}

	// Check permissions and logout if not set properly
	void gotThePermissions(FBResult result)
	{
		// Expects a "data" list whose rows carry "permission" and "status"; an error reply with no
		// "data" has no rows.
		var dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
		
		bool callToLogout = false;

		//-  Convert the result to a dictionary "/me/permissions" 
		var dictionary = (dict != null && dict.ContainsKey("data") ? dict["data"] as List<object> : null) ?? new List<object>();
		foreach(IDictionary current in dictionary)
		{
			//- For each index in that dictionary
		  
			var row = (Dictionary<string, object>) current;
			
			// Both casts assume each row has string "permission" and "status" entries; a row
			// missing either key throws KeyNotFoundException.
			string thisPermission = (string)row["permission"];
			string status = (string)row["status"];
			
			// Only a publish_actions row whose status is not "granted" forces a logout; a missing row
			// does not.
			if(thisPermission == "publish_actions" && status != "granted")
			{
				callToLogout = true;
			}
			
		}
		
		// On logout the queued post stays flagged, so it is sent after a later login passes this
		// check.
		if(callToLogout)
		{
			CallFBLogout();
		}else{
			//user has accepted and we can send the post on the wall
			if(Application.loadedLevelName == "Analysis")
			{
				// The Analysis scene reuses a panel inside AnalysisUI; other scenes instantiate
				// the prompt prefab.
				openAnalysisSharePopup();
			}else{
				openSharePopup();
			}
			// Sends the post queued by ConnectToggleAndWaitAndSendPost, if any, now that
			// publish_actions has not been refused.
			sendPostThatIsWaiting();
		}
	}
	
	public bool isLoggedIn()
	{
		return FB.IsLoggedIn;
	}
	
	/// <summary>
	/// Logout runs as a chain: removePermissions deletes /me/permissions, nopermissions calls
	/// FB.Logout, and waitingForLogOut polls until the SDK agrees.
	/// </summary>
	void CallFBLogout()
	{
		StartCoroutine(removePermissions());
	}
	
	IEnumerator removePermissions()
	{
		yield return new WaitForEndOfFrame();
		FB.API("/me/permissions", Facebook.HttpMethod.DELETE, nopermissions);
	}
	
	/// <summary>
	/// FB.Logout runs whatever the DELETE result was; waitingForLogOut refreshes the buttons again
	/// once the SDK reports the logout.
	/// </summary>
	void nopermissions(FBResult result)
	{
		FB.Logout();
		attemptToUpdatebuttons();
		StartCoroutine(waitingForLogOut());
	}
	
	/// <summary>
	/// Polls every half second until logged out, then refreshes again. If logout settles at 1.2 s,
	/// the checks at 0.5 and 1.0 s still see a login, and the refresh follows the 1.5 s check.
	/// </summary>
	IEnumerator waitingForLogOut()
	{
		yield return new WaitForSeconds(0.5f);
		while(isLoggedIn()){
			yield return new WaitForSeconds(0.5f);
		}
		attemptToUpdatebuttons();
	}
	
	//Publish
	
	void CallFBPublishInstall()
	{
		FB.PublishInstall(PublishComplete);
	}
	
	void PublishComplete(FBResult result)
	{
		print("publish response: " + result.Text);
	}
		
	void Callback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
			lastResponse = "Error Response:\n" + result.Error;
		else if (!ApiQuery.Contains("/picture"))
		{
			lastResponse = "Success Response:\n" + result.Text;
			
			userHasSharedOurApp();
		}
		else
		{
			lastResponse = "Success Response:\n";
			userHasSharedOurApp();

		}
		print(lastResponse);
		attemptToUpdatebuttons();
	}
	
	void postUpdateCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
			lastResponse = "Error Response:\n" + result.Error;
		else if (!ApiQuery.Contains("/picture"))
		{
			lastResponse = "Success Response:\n" + result.Text;
			
			UseAchievementClassToSendAlertToUser();
		}
		else
		{
			lastResponse = "Success Response:\n";
			UseAchievementClassToSendAlertToUser();
		}
		print(lastResponse);
	}
	

	void OnLoginSuccessEvent()
	{
		
		StartCoroutine(CheckPermissionsOnLogin());

	}
	
	/// <summary>
	/// The prompt appears at most once while userSharedAppInfo stays saved as true. The flag is set
	/// and saved before the labels are filled, and userHasSharedOurApp also requires it before
	/// granting the bird.
	/// </summary>
	void openSharePopup()
	{
		
		attemptToUpdatebuttons();
		if(!gameManager.userSharedAppInfo)
		{
			GameObject go = (GameObject)Instantiate(AskUserTooSharAppPrefab);
			
			dfPanel panel = (dfPanel)go.GetComponent("dfPanel");
			
			// setRoot parents the prompt under UI Root and returns the screen size, whose width
			// the panel takes.
			Vector2 ScreenSize = setRoot(go);
			
			panel.Width = ScreenSize.x;
			
			gameManager.userSharedAppInfo = true;
			gameManager.SavePrefs();
			
			// go.name already has Unity's "(Clone)" suffix, so this path addresses the new
			// instance's children.
			GameObject goLabelTitle = GameObject.Find(go.name + "/Label_Title");
			dfLabel labelTitle = (dfLabel)goLabelTitle.GetComponent("dfLabel");
			labelTitle.Text = sharelabelText;
			
			GameObject goLabelBody = GameObject.Find(go.name + "/Label_Body");
			dfLabel labelBody = (dfLabel)goLabelBody.GetComponent("dfLabel");
			labelBody.Text = sharelabelBody;
		}
		//Metric  
		gameManager.linkMetricsIDtoFaceBookID(FB.UserId);
	}
	
	void openAnalysisSharePopup()
	{
		
		attemptToUpdatebuttons();
		if(!gameManager.userSharedAppInfo)
		{

			// Requires an object named AnalysisUI in the scene; without it this line throws
			// NullReferenceException.
			AnalysisUI analUI = GameObject.Find("AnalysisUI").GetComponent<AnalysisUI>();

			GameObject goPanel = analUI.AnalysisSharePanel;

			goPanel.SetActive(true);
			
			gameManager.userSharedAppInfo = true;
			gameManager.SavePrefs();
			
			// The label path runs through Panel_Popup inside the reused panel, unlike the prefab's
			// direct children.
			GameObject goLabelTitle = GameObject.Find(goPanel.name + "/Panel_Popup/Label_Title");
			dfLabel labelTitle = (dfLabel)goLabelTitle.GetComponent("dfLabel");
			labelTitle.Text = sharelabelText;
			
			GameObject goLabelBody = GameObject.Find(goPanel.name + "/Panel_Popup/Label_Body");
			dfLabel labelBody = (dfLabel)goLabelBody.GetComponent("dfLabel");
			labelBody.Text = sharelabelBody;
		}
		//Metric  
		gameManager.linkMetricsIDtoFaceBookID(FB.UserId);
	}

	/// <summary>
	/// Grants the bird once: only after the share prompt has set userSharedAppInfo, and while
	/// GotTheBird is still false. FaceBookBirdManager shows the bird and plays its call whenever
	/// GotTheBird is true.
	/// </summary>
	void userHasSharedOurApp()
	{
		
		if(!gameManager.GotTheBird && gameManager.userSharedAppInfo)
		{
			gameManager.GotTheBird = true;
			
			GameObject go = (GameObject)Instantiate(FaceBookBirdAwardPrefab);
			
			dfPanel panel = (dfPanel)go.GetComponent("dfPanel");
			
			Vector2 ScreenSize = setRoot(go);
			
			panel.Width = ScreenSize.x;
		}
	}
	
	/// <summary>
	/// Re-reads GameManager.instance rather than relying on the value cached in Start. The shared
	/// page link is passed as both link name and link, and the reply goes to ShareAppCallback.
	/// </summary>
	public void shareAppOnFaceBook()
	{
		gameManager = GameManager.instance;
		string ShareAppLink = GameManager.instance.sharedAppPageLink;
		string m_PostText = "I am now playing Reverse The Odds, a fun new puzzle game from Northwind Media that aids in the vital work of Helix Foundation. \nPlease join them and a community of players all directly helping to fight cancer!";
		
		StartCoroutine(SendPostWithSharedApp(ShareAppLink,ShareAppLink, shareApp_ImageLink, shareApp_PostHeader, m_PostText));

	}
    
    /// id number for image used in category of 2 used
	public void sendSlideProgressToWall(int id)
	{
		string m_SlideText;
		if(gameManager.slidesAnalysed == 1)
		{
			m_SlideText = "I have analysed my first slide";
		}
		else
		{
			m_SlideText = "I have now analysed "+gameManager.slidesAnalysed+" slides";
		}

		string moretext = " in Reverse The Odds, a fun new puzzle game from Northwind Media that aids in the vital work of Helix Foundation. \nPlease join me and a community of players all directly helping to fight cancer!";

		string thetext =  m_SlideText+moretext;
		
		string l = GameManager.instance.sharedAppPageLink;

		StartCoroutine(SendPostWithMagic(l,l, shareSlideProg_ImageLink[id], shareSlideProg_PostHeader, thetext, ShareSlideCountCallback));
		
	}
	
	/// <summary>
	/// Maps the Feed reply to an alert: an error, or a reply whose cancelled field is "true",
	/// counts as failure; any other parsed reply counts as success.
	/// </summary>
	void ShareSlideCountCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("[Facebook] Error sending slide count share post: " + result.Error);
			UseAchievementClassToSendAlertToUser(false);
		}
		else
		{
			Debug.Log("[Facebook] Result text: " + result.Text);
			JSONNode response = JSON.Parse(result.Text);
			if (response != null)
			{
				if (response["cancelled"] != null && response["cancelled"].Value == "true")
				{
					Debug.Log("[Facebook] Slide count share post cancelled.");
					UseAchievementClassToSendAlertToUser(false);
				}
				else
				{
					Debug.Log("[Facebook] Slide count share post sent successfully.");
					UseAchievementClassToSendAlertToUser(true);
				}
			}
		}
		attemptToUpdatebuttons();
	}
	
	/// <summary>
	/// Same reply handling as ShareSlideCountCallback, except that a successful share first tries
	/// to grant the bird through userHasSharedOurApp.
	/// </summary>
	void ShareAppCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("[Facebook] Error sending app share post: " + result.Error);
			UseAchievementClassToSendAlertToUser(false);
		}
		else
		{
			Debug.Log("[Facebook] Result text: " + result.Text);
			JSONNode response = JSON.Parse(result.Text);
			if (response != null)
			{
				if (response["cancelled"] != null && response["cancelled"].Value == "true")
				{
					Debug.Log("[Facebook] App share post cancelled.");
					UseAchievementClassToSendAlertToUser(false);
				}
				else
				{
					Debug.Log("[Facebook] App share post sent successfully.");
					userHasSharedOurApp();
					UseAchievementClassToSendAlertToUser(true);
				}
			}
		}
		attemptToUpdatebuttons();
	}
	
    /// <summary>
    /// Posts at the next end of frame with no callback, so no alert or button refresh follows the
    /// reply; the level and world senders behave the same way.
    /// </summary>
    public void sendAchievementToWall(string s, int id)
    {
		StartCoroutine(SendPostWithMagic(shareAchiev_Link, shareAchiev_ChunkLink, shareAchiev_ImageLink[0], shareAchiev_PostHeader, fbname + shareAchiev_PostText[0] + s + shareAchiev_PostText[1]));
		
    }
	
	public void sendLevelProgressToWall(string s, int id)
	{
		StartCoroutine(SendPostWithMagic(shareLevelProg_Link,shareLevelProg_ChunkLink, shareLevelProg_ImageLink[id], shareLevelProg_PostHeader, fbname + shareLevelProg_PostText[0] + s + shareLevelProg_PostText[1]));
	
	}
	
	public void sendEndofWorldToWall(string s, int id)
	{
		StartCoroutine(SendPostWithMagic(shareWorldWin_Link,shareWorldWin_ChunkLink, shareWorldWin_ImageLink[id], shareWorldWin_PostHeader, fbname + shareWorldWin_PostText[0] + s + shareWorldWin_PostText[1]));
	
	}

	/// <summary>
	/// Defers FB.Feed to the end of the frame. PostText becomes the link description, and callback,
	/// which may be null, receives the dialog result.
	/// </summary>
	IEnumerator SendPostWithMagic(string Linkname, string Link, string ImageLink, string PostHeader, string PostText, Facebook.FacebookDelegate callback = null)
	{
		yield return new WaitForEndOfFrame();
		
		Debug.Log("[Facebook] Doing FB.Feed for slide count share");
		
		FB.Feed(
			
			link: "http://www.puzzle-game.example/",
			linkName: "Reverse The Odds",
			linkCaption: "Reverse The Odds",
			linkDescription: PostText,
			callback: callback
			);
	}
	

	/// <summary>
	/// Like SendPostWithMagic, but always routes the dialog result to ShareAppCallback.
	/// </summary>
	IEnumerator SendPostWithSharedApp(string Linkname, string Link, string ImageLink, string PostHeader, string PostText)
	{
		yield return new WaitForEndOfFrame();
		
		Debug.Log("[Facebook] Doing FB.Feed for app share");
		
		FB.Feed(
			
			link: "http://www.puzzle-game.example/",
			linkName: "Reverse The Odds",
			linkCaption: "Reverse The Odds",
			linkDescription: PostText,
			callback: ShareAppCallback
			);

	}
	
	IEnumerator GetfacebookName()
	{
		yield return new WaitForEndOfFrame();
		FB.API("/me?fields=id,first_name", Facebook.HttpMethod.GET, UserCallBack);
		print("----------------------------first name--------------------------------------------------" + fbname);
		Debug.Log("--GetfacebookName----first name is " + fbname);
	}
	
	
	/// <summary>
	/// Looks up the AchievementsManager object by name. Without it the call does nothing; with it,
	/// a success shows the "Successfully Posted" alert.
	/// </summary>
	void UseAchievementClassToSendAlertToUser(bool success = true)
	{
		GameObject go = GameObject.Find("AchievementsManager");
		if(go)
		{
			AchievementsManager am = (AchievementsManager)go.GetComponent("AchievementsManager");
			if(success)
			{
				am.ShowAlert("Successfully Posted");
			}else{
				
				
			}
		}
	}
	
	void UserCallBack(FBResult result)
	{
		if (result.Error != null)
		{
			get_data = result.Text;
		}else{
			get_data = result.Text;
		}
		
		IDictionary dict = Facebook.MiniJSON.Json.Deserialize(get_data) as IDictionary;
		
		Debug.Log("------first name is "+ fbname);
	}
	
	public void attemptToUpdatebuttons()
	{
		//update the login buttons on the start screen, and the profile screen
		GameObject go = GameObject.Find("FaceBookButtonHolder");
		if(go){
			FaceBookConnectController fbcc = (FaceBookConnectController)go.GetComponent("FaceBookConnectController");
			fbcc.upDateButton();
		}
		
		GameObject goWorld = GameObject.Find("Start_FaceBookButtonHolder");
		if(goWorld){
			FaceBookConnectController fbcc = (FaceBookConnectController)goWorld.GetComponent("FaceBookConnectController");
			fbcc.upDateButton();
		}
	}
	
	/// <summary>
	/// Greys out and disables both connect holders while a login or logout is in progress;
	/// attemptToUpdatebuttons restores them.
	/// </summary>
	public void waitToattemptToUpdatebuttons()
	{
		//update the login buttons on the start screen, and the profile screen
		GameObject go = GameObject.Find("FaceBookButtonHolder");
		if(go){
			FaceBookConnectController fbcc = (FaceBookConnectController)go.GetComponent("FaceBookConnectController");
			fbcc.SetNull();
		}
		
		GameObject goWorld = GameObject.Find("Start_FaceBookButtonHolder");
		if(goWorld){
			FaceBookConnectController fbcc = (FaceBookConnectController)goWorld.GetComponent("FaceBookConnectController");
			fbcc.SetNull();
		}
	}
	
	/// <summary>
	/// Buttons are greyed first and come back when LoginCallback or the logout chain calls
	/// attemptToUpdatebuttons.
	/// </summary>
	public void ConnectToggle()
	{
		waitToattemptToUpdatebuttons();
		if(!isLoggedIn()){
			CallFBLogin();
		}else{
			CallFBLogout();
		}
	}
	
	/// <summary>
	/// Stores one post to send after login; a second call before the permission check overwrites
	/// the first.
	/// </summary>
	public void ConnectToggleAndWaitAndSendPost(string type, string s, int id)
	{
		isWaitingToSend = true;
		isWaitingType = type;
		tempStringtoSend = s;
		tempIdToSend = id;
		
		waitToattemptToUpdatebuttons();
		if(!isLoggedIn()){
			CallFBLogin();
		}else{
			CallFBLogout();
		}
	}
	
	/// <summary>
	/// The type strings match those FaceBookShareButton produces; an empty or unknown type sends
	/// nothing but still clears the flag.
	/// </summary>
	void sendPostThatIsWaiting()
	{
		if(isWaitingToSend)
		{
			if(isWaitingType == "Reversi")
			{
				sendLevelProgressToWall(tempStringtoSend, tempIdToSend);
			}
			if(isWaitingType == "Analysis")
			{
				sendSlideProgressToWall(tempIdToSend);
			}
			if(isWaitingType == "Achievement")
			{
				sendAchievementToWall(tempStringtoSend, tempIdToSend);
			}
			if(isWaitingType == "GOnameID")
			{
				sendEndofWorldToWall(tempStringtoSend, tempIdToSend);
			}
			isWaitingToSend = false;
		}
	}
	
	
	
	
	/// <summary>
	/// Requires an object named UI Root with a dfGUIManager; a null go skips reparenting and
	/// returns (0, 0).
	/// </summary>
	Vector2 setRoot(GameObject go)
	{
		if(go)
		{
			GameObject root = GameObject.Find("UI Root");
			dfGUIManager Dfroot = (dfGUIManager)root.GetComponent("dfGUIManager");
			go.transform.parent = root.transform;		
			return Dfroot.GetScreenSize();
		}
		return new Vector2(0.0f,0.0f);
	}
}
