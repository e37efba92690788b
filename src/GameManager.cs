using UnityEngine;
using System;

/// <summary>
/// The player's state, saved to PlayerPrefs, and the moves between scenes (always through the loading scene).
/// Lives on the persistent object with KISSmetricsClient and ZooManager.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;

	public int MAX_WORLDCOLOURID = 6;

	// Scenes
	public string previousSceneName = "";
	public string nextLevelToLoad = "";
	public bool showCredits = true;
	public bool analysisEnteredViaGameFlow = false;
	public bool DirectlyGoneIntoSlideAnalysisFromWorld = false;

	// Reversi levels
	public int[] activeTile = new int[] {-1, -1};
	public int ReversiReturnSuccessfully = -1;
	public int CompleteWorldCount = 0;
	public int[] CompleteWorldCountNEWREVERSILEVELSTART = new int[] {1};
	public int reversiLevelsWon = 0;

	// World
	public int[,] world = new int[5, 5];
	public int[,] newWorld = new int[5, 5];
	public int currentWorldColourID = 0;
	public bool firstTimeInWorldTileSet = true;
	public int NumberOfWorldTilesUpgraded = 0;
	public int askedToResetGame = 0;
	public bool AwardScreenForcompletingAndReseting = false;
	public bool isFirstDay = true;
	public int TutorialactiveTileStage = 0;
	public int worldTutorialStage = 0;
	public string triggerWorldPopupWithThisID = string.Empty;
	public bool ShouldShowPopUpWellAnalysedPopup = false;
	public bool ShouldShowPopUpForBalloonAward = true;
	public bool ShouldShowPopUpForBadBalloonAward = true;
	public bool ShouldShowPopUpForMaxAmountOfPotionReached = true;
	public bool ChainReactionAch = false;
	public bool SuperReactionAch = false;
	public bool TheFirstStepAch = false;
	public int[,] balloons = new int[5, 5];
	public int[,] balloonsBad = new int[5, 5];
	public int[] potions = new int[4];
	public int[] reversiSpecialPotions = new int[3];
	public int[] reversiSpecialPotionsActivated = new int[3];
	public int[] droplets = new int[4];
	public int[] dropletsBad = new int[4];
	public int dropletsEarned = 0;
	public int LastPotionIDused = 0;
	public int noPotionsLeftPopUpCount = 0;
	public int Number_of_Droplets_That_Make_up_a_SpecialPotion = 3;
	public int SlideRefID = 0;
	public bool isOnline = false;

	// Slides
	public int communitySlidesAnalysed = 0;
	public int slidesAnalysed = 0;
	public int numControlSlidesQueued = 0;
	public int numControlSlidesCompleted = 0;
	public bool awsSupportContentDownloadedForCurrentDataset = false;
	public ZooManager.AwsDatasetVersion awsDatasetVersion = ZooManager.AwsDatasetVersion.Production;

	// Settings, links, Facebook
	public bool soundOn = true;
	public bool musicOn = true;
	public string Quality = "High";
	public string termsandconditionsURL = "http://assets.example/terms.html";
	public string privacyURL = "http://assets.example/privacy.html";
	public string FAQURL = "http://assets.example/faq.html";
	public string StandupURL = "http://assets.example/standup.html";
	public string infoURL = "http://assets.example/info.html";
	public string sharedAppPageLink = "http://assets.example/";
	public bool userSharedAppInfo = false;
	public bool GotTheBird = false;

	// Analytics and days
	public bool trackingOn = true;
	public int daysSinceFirstPlay = 0;
	public int CurrentPlayCountFOREVER = 0;
	public double resumeTime = 0;

	int reversiLevelProgress = 1;
	int reversiLevelToServe = 1;
	int reversiServedLevel = 1;
	int slideCount = 0;
	int tempSlideCounter = 0;
	bool analysisIntroShown = false;

	string zooniverseSlideIDs = "";
	string zooniverseSlideWorkflowIDs = "";
	string zooniverseSlideZooniverseIDs = "";
	string zooniverseSlideStatus = "";
	int zooniverseCurrentSlideIndex = 0;
	string zooniverseDataSetID = "";
	string zooniverseLastGroupID = "";
	string zooniverseAPIKey = "";
	string awsJSON = "";
	int recentBufferPointer = 0;
	bool firstTimeSeenDataSet = false;
	string zooOffLineBuffer = "";
	string[] zooniverseRecentSlides = new string[25];

	void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// Scenes

	void GoToScene (string scene) {
		previousSceneName = Application.loadedLevelName;
		nextLevelToLoad = scene;
		SavePrefs();
		Application.LoadLevel("Loading");
	}

	public void GoToStartScene () { GoToScene("Start"); }
	public void GoToStory () { GoToScene("Story"); }
	public void GoToWorldScene () { GoToScene("World"); }
	public void GoToReversiScene () { GoToScene(ConfigParams.reversiSceneName); }
	public void GoToHelpScene () { GoToScene("AnalysisInfoPage"); }

	public void GoToAnalysisScene (bool reversiFollows) {
		analysisEnteredViaGameFlow = reversiFollows;
		GoToScene(GetAnalysisIntroShown() ? "Analysis" : "Analysis_Tutorial");
	}

	// Reversi levels

	public void CalculateReversiLevel () { reversiServedLevel = reversiLevelToServe; }
	public int[] getNextReversiLevelIDForTile (int col, int row) { return new int[] {reversiLevelToServe, 0}; }
	public int GetReversiServedLevel () { return reversiServedLevel; }
	public void ClearReversiReservedTile () { }
	public void IncrementLevelProgressFromReversi () { reversiLevelProgress++; reversiLevelToServe = reversiLevelProgress; }
	public void SetreversiLevelProgress (int level) { reversiLevelProgress = level; }
	public void SetreversiLevelToServe (int level) { reversiLevelToServe = level; }
	public bool getDEBUG_SKIP_GAME () { return false; }

	// Slides

	public int GetSlideCount () { return slideCount; }
	public void SetSlideCount (int count) { slideCount = count; }
	public int GetTempSlideCounter () { return tempSlideCounter; }
	public void IncTempSlideCounter () { tempSlideCounter++; }
	public bool GetAnalysisIntroShown () { return analysisIntroShown; }
	public void SetAnalysisIntroShown (bool shown) { analysisIntroShown = shown; }
	public int GetSlideRefID () { return SlideRefID; }

	// ZooManager's saved state

	public string GetZooniverseSlideIDs () { return zooniverseSlideIDs; }
	public void SetZooniverseSlideIDs (string s) { zooniverseSlideIDs = s; }
	public string GetZooniverseSlideWorkflowIDs () { return zooniverseSlideWorkflowIDs; }
	public void SetZooniverseSlideWorkflowIDs (string s) { zooniverseSlideWorkflowIDs = s; }
	public string GetZooniverseSlideZooniverseIDs () { return zooniverseSlideZooniverseIDs; }
	public void SetZooniverseSlideZooniverseIDs (string s) { zooniverseSlideZooniverseIDs = s; }
	public string GetZooniverseSlideStatus () { return zooniverseSlideStatus; }
	public void SetZooniverseSlideStatus (string s) { zooniverseSlideStatus = s; }
	public int GetZooniverseCurrentSlideIndex () { return zooniverseCurrentSlideIndex; }
	public void SetZooniverseCurrentSlideIndex (int i) { zooniverseCurrentSlideIndex = i; }
	public string GetZooniverseDataSetID () { return zooniverseDataSetID; }
	public void SetZooniverseDataSetID (string s) { zooniverseDataSetID = s; }
	public string GetZooniverseLastGroupID () { return zooniverseLastGroupID; }
	public void SetZooniverseLastGroupID (string s) { zooniverseLastGroupID = s; }
	public string GetZooniverseAPIKey () { return zooniverseAPIKey; }
	public void SetZooniverseAPIKey (string s) { zooniverseAPIKey = s; }
	public string GetAWSJSON () { return awsJSON; }
	public void SetAWSJSON (string s) { awsJSON = s; }
	public int GetRecentBufferPointer () { return recentBufferPointer; }
	public void SetRecentBufferPointer (int p) { recentBufferPointer = p; }
	public bool GetfirstTimeSeenDataSet () { return firstTimeSeenDataSet; }
	public void SetfirstTimeSeenDataSet (bool b) { firstTimeSeenDataSet = b; }
	public string GetZooOffLineBuffer () { return zooOffLineBuffer; }
	public void SetZooOffLineBuffer (string s) { zooOffLineBuffer = s; }
	public void AddToZooOffLineBuffer (string entry) { zooOffLineBuffer += entry + ","; }

	public string GetzooniverseRecentSlides (int tile) { return zooniverseRecentSlides[tile] ?? ""; }
	public void AddZooniverseRecentSlides (string entry, int tile) { zooniverseRecentSlides[tile] = GetzooniverseRecentSlides(tile) + entry + ","; }
	public void ResetZooniverseRecentSlides (int tile) { zooniverseRecentSlides[tile] = ""; }
	public void UpdateZooniverseRecentSlide (string entry, int tile) { }
	public void RemoveRecentSlidesForTileWithRewardStatus (int tile, string status) { }
	public void RemoveAllRecentSlidesWithRewardStatus (string status) { }
	public bool AreSlideRewardChecksPendingOnAnyTile () { return false; }

	// Facebook, analytics, days

	public void linkMetricsIDtoFaceBookID (string facebookID) { }
	public void GoBackADay () { }
	public void ResetPrefs () { }
	public void SavePrefs () { }
}
