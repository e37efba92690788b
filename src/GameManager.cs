/*
 * Keeps the player's saved progress and settings in a singleton that survives scene loads, and
 * moves between scenes through the "Loading" scene. Awake keeps the first instance, fills
 * new-player defaults with NewPlayer, then overwrites them with LoadPrefs, so any key missing from
 * PlayerPrefs keeps its default. Reversi levels are tracked as a global progress plus a reserved
 * level per tile, so a tile that lost a game is served that same level until it is won.
 * ZooManager's slide state is held as strings behind get/set pairs, and each tile's recent slides
 * as comma-terminated entries. SavePrefs writes all of it on each scene change, pause and quit.
 */
using UnityEngine;
using System;
using PreviewLabs;

/// <summary>
/// The player's state, kept in PlayerPrefs, and the moves between scenes, which all go through the
/// loading scene. A singleton on the persistent object, with KISSmetricsClient and ZooManager; it
/// lives across scene loads.
/// </summary>
public class GameManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake by the first instance; later copies destroy themselves, so this refers to the
	/// object that loaded the prefs.
	/// </summary>
	public static GameManager instance;

	/// <summary>
	/// ComboAnimationManager.CheckforEndWorldAnimation ends the world once the lowest tile value
	/// reaches this value, 6.
	/// </summary>
	public int MAX_WORLDCOLOURID = 6;

	// Scenes (not saved)
	public string previousSceneName = "";
	/// <summary>
	/// Set by GoToScene to the scene that follows "Loading".
	/// </summary>
	public string nextLevelToLoad = "";
	public bool showCredits = true;								//the splash shows at each launch
	public bool analysisEnteredViaGameFlow = false;				//the Reversi game follows the analysis
	public bool DirectlyGoneIntoSlideAnalysisFromWorld = false;	//a potion was tapped: the analysis returns to the world

	// Reversi levels
	public int[] activeTile = new int[] {-1, -1};				//{col,row} of the tile being played, -1 for none
	public int ReversiReturnSuccessfully = -1;					//-1 none, 0 lost, 1 won
	public int CompleteWorldCount;
	public int[] CompleteWorldCountNEWREVERSILEVELSTART = new int[] {1};		//first fresh level of each later world
	public int reversiLevelsWon;

	// World, [col,row]
	public int[,] world, newWorld, balloons, balloonsBad;
	public int currentWorldColourID;
	public bool firstTimeInWorldTileSet;
	public int NumberOfWorldTilesUpgraded;
	public int askedToResetGame;
	public bool AwardScreenForcompletingAndReseting;
	public bool isFirstDay;
	public int TutorialactiveTileStage;
	public int worldTutorialStage;
	public string triggerWorldPopupWithThisID = string.Empty;
	public bool ShouldShowPopUpWellAnalysedPopup, ShouldShowPopUpForBalloonAward, ShouldShowPopUpForBadBalloonAward, ShouldShowPopUpForMaxAmountOfPotionReached;
	public bool ChainReactionAch, SuperReactionAch, TheFirstStepAch;
	public int[] potions;										//droplets; [0] the special potion
	public int[] reversiSpecialPotions, reversiSpecialPotionsActivated;
	public int[] droplets, dropletsBad;
	public int dropletsEarned;
	public int LastPotionIDused;
	public int noPotionsLeftPopUpCount;
	/// <summary>
	/// At 3 droplets per special potion, NewPlayer's potions[0] of 5 * 3 = 15 is five potions.
	/// </summary>
	public int Number_of_Droplets_That_Make_up_a_SpecialPotion = 3;
	public int SlideRefID = 0;
	public bool isOnline = false;

	// Slides
	public int communitySlidesAnalysed;							//the last community count received, shown when offline
	public int slidesAnalysed;
	public int numControlSlidesQueued, numControlSlidesCompleted;
	public bool awsSupportContentDownloadedForCurrentDataset;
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
	public bool userSharedAppInfo, GotTheBird;

	// Analytics and days
	public bool trackingOn = true;
	public int daysSinceFirstPlay;
	public int CurrentPlayCountFOREVER;
	public float resumeTime;

	/// <summary>
	/// Marks a tile with no reserved level. int.MinValue is set by NewPlayer and
	/// ClearReversiReservedTile and tested by getNextReversiLevelIDForTile.
	/// </summary>
	const int NO_LEVEL = int.MinValue;
	int reversiLevelProgress;									//the next level no tile holds yet
	int reversiLevelToServe;									//the level of the game being played
	int[,] reversiReservedLevels;								//a tile keeps its level until it is won
	bool analysisIntroShown;
	int slideCount = 0;											//the community count received this session
	int tempSlideCounter = 0;
	DateTime firstPlayDate, lastPlayDate;
	bool firstLaunch, newDay;

	string zooniverseSlideIDs = "", zooniverseSlideWorkflowIDs = "", zooniverseSlideZooniverseIDs = "", zooniverseSlideStatus = "";
	int zooniverseCurrentSlideIndex;
	string zooniverseDataSetID = "", zooniverseLastGroupID = "", zooniverseAPIKey = "", awsJSON = "";
	int recentBufferPointer;
	bool firstTimeSeenDataSet;
	string zooOffLineBuffer = "";
	/// <summary>
	/// One string per tile, indexed 0..24 like the world tiles.
	/// </summary>
	string[] zooniverseRecentSlides = new string[25];

	void Awake () {
		// A second GameManager destroys its whole object and returns before loading prefs, so the
		// first instance keeps its state.
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		// NewPlayer must run before LoadPrefs. LoadPrefs passes the current values as fallbacks,
		// so a key that is absent, as on a first launch, keeps the new-player value.
		NewPlayer();
		LoadPrefs();
		// The RunTimeProfiler component must be on this same object; its Quality() result replaces
		// Quality at each launch.
		Quality = ((RunTimeProfiler)GetComponent("RunTimeProfiler")).Quality();

		// Days are counted in calendar days from the first launch.
		DateTime today = DateTime.Today;
		// Only SavePrefs writes FirstPlayDate, so its absence marks the first launch. Both dates
		// are then set to today.
		firstLaunch = !PlayerPrefs.HasKey("FirstPlayDate");
		if (firstLaunch) {
			firstPlayDate = today;
			lastPlayDate = today;
		}
		// Compares the saved last play date with today before overwriting it: a last play
		// yesterday gives true, a last play earlier today gives false.
		newDay = firstLaunch || lastPlayDate != today;
		lastPlayDate = today;
		// Counts whole calendar days from the first launch date, whatever the hour: a first launch
		// two days ago gives 2.
		daysSinceFirstPlay = (today - firstPlayDate).Days;
		isFirstDay = daysSinceFirstPlay == 0;
		CurrentPlayCountFOREVER++;
		// Saving here writes FirstPlayDate, so the next launch is no longer a first launch.
		SavePrefs();
	}

	void Start () {
		// Analytics calls run in Start, after Awake has set firstLaunch and newDay. The first-play
		// and new-day events are sent only when their flag is set; the start event is sent on
		// every launch.
		KISSmetricsClient kc = (KISSmetricsClient)GetComponent("KISSmetricsClient");
		kc.setandSaveTempID();
		if (firstLaunch) kc.sendFirstPlay();
		if (newDay) kc.sendOnStartOfGameinNewDay();
		kc.sendOnStartOfGame();
		resumeTime = Time.time;
	}

	void Update () {
		// Polled every frame; false while ZooManager.instance is missing.
		isOnline = ZooManager.instance && ZooManager.instance.HasInternetConnectivity();
	}

	void OnApplicationPause (bool paused) {
		// Pausing saves and sends the end-of-game event; resuming restarts resumeTime as Start
		// does.
		if (paused) {
			EndSession();
		} else {
			resumeTime = Time.time;
		}
	}

	void OnApplicationQuit () {
		EndSession();
	}

	void EndSession () {
		// Prefs are saved before the end-of-game event is sent.
		SavePrefs();
		((KISSmetricsClient)GetComponent("KISSmetricsClient")).sendOnEndofGame();
	}

	#region Scenes
	void GoToScene (string scene) {
		// Read before LoadLevel so it names the scene being left.
		previousSceneName = Application.loadedLevelName;
		nextLevelToLoad = scene;
		ZooManager.NotifySceneChanged(scene);
		SavePrefs();
		// Every move loads "Loading" first; the target waits in nextLevelToLoad, and the prefs are
		// saved before the switch.
		Application.LoadLevel("Loading");
	}

	public void GoToStartScene () { GoToScene("Start"); }
	public void GoToStory () { GoToScene("Story"); }
	public void GoToWorldScene () { GoToScene("World"); }

	public void GoToReversiScene () {
		// The tile keeps the level from now until it is won.
		if (activeTile[0] > -1 && activeTile[1] > -1) reversiReservedLevels[activeTile[0], activeTile[1]] = reversiLevelToServe;
		GoToScene(ConfigParams.reversiSceneName);
	}

	public void GoToAnalysisScene (bool reversiFollows) {
		analysisEnteredViaGameFlow = reversiFollows;
		// Goes to "Analysis_Tutorial" until analysisIntroShown has been set.
		GoToScene(GetAnalysisIntroShown() ? "Analysis" : "Analysis_Tutorial");
	}

	/// <summary>
	/// The analysis info page, whose exit comes back to the world.
	/// </summary>
	public void GoToHelpScene () {
		DirectlyGoneIntoSlideAnalysisFromWorld = true;
		GoToScene("AnalysisInfoPage");
	}
	#endregion

	#region Reversi levels
	/// <summary>
	/// The active tile's level: the one it holds after a lost game, else the next fresh level.
	/// </summary>
	public void CalculateReversiLevel () {
		// Keeps element 0, the level, and drops the fresh-or-held flag.
		reversiLevelToServe = getNextReversiLevelIDForTile(activeTile[0], activeTile[1])[0];
	}

	/// <summary>
	/// {level, 0} for a fresh level, {level, 1} for the level the tile holds from a lost game.
	/// </summary>
	public int[] getNextReversiLevelIDForTile (int col, int row) {
		// A column or row of -1 skips the lookup. Example: tile (2,3) that lost at level 7 holds 7
		// and gets {7, 1}; a tile holding NO_LEVEL gets {progress, 0}.
		if (col > -1 && row > -1 && reversiReservedLevels[col, row] != NO_LEVEL)
			return new int[] {reversiReservedLevels[col, row], 1};
		return new int[] {reversiLevelProgress, 0};
	}

	public int GetReversiServedLevel () { return reversiLevelToServe; }

	/// <summary>
	/// The active tile's level was won: the tile is free and the progress moves past that level.
	/// </summary>
	public void ClearReversiReservedTile () {
		if (activeTile[0] > -1 && activeTile[1] > -1) reversiReservedLevels[activeTile[0], activeTile[1]] = NO_LEVEL;
		// Progress only moves forward: winning a held level 4 while progress is 9 leaves 9, and
		// winning level 9 sets progress to NextLevel(9).
		if (reversiLevelToServe >= reversiLevelProgress) reversiLevelProgress = NextLevel(reversiLevelToServe);
	}

	/// <summary>
	/// After a tutorial level the next level is served on the same tile.
	/// </summary>
	public void IncrementLevelProgressFromReversi () {
		// Unlike ClearReversiReservedTile, this moves progress even when the served level is
		// behind it, then reserves the new level on the active tile.
		reversiLevelProgress = NextLevel(reversiLevelToServe);
		reversiLevelToServe = reversiLevelProgress;
		if (activeTile[0] > -1 && activeTile[1] > -1) reversiReservedLevels[activeTile[0], activeTile[1]] = reversiLevelToServe;
	}

	/// <summary>
	/// The level after this one: the next level file, or level 1 again after the last file.
	/// </summary>
	int NextLevel (int level) {
		// Probes Resources for the next level file: from 12, a present "reversilevel13" gives 13
		// and an absent one gives 1. Each call loads the asset.
		return Resources.Load("Levels Linear 1/reversilevel" + (level + 1), typeof(TextAsset)) != null ? level + 1 : 1;
	}

	public void SetreversiLevelProgress (int level) { reversiLevelProgress = level; }
	public void SetreversiLevelToServe (int level) { reversiLevelToServe = level; }
	public bool getDEBUG_SKIP_GAME () { return false; }
	#endregion

	#region Slides
	public int GetSlideCount () { return slideCount; }

	public void SetSlideCount (int count) {
		// communitySlidesAnalysed is saved with the prefs but slideCount is not, so GetSlideCount
		// returns 0 until a count arrives in this session.
		slideCount = count;
		communitySlidesAnalysed = count;
	}

	public int GetTempSlideCounter () { return tempSlideCounter; }
	public void IncTempSlideCounter () { tempSlideCounter++; }
	public bool GetAnalysisIntroShown () { return analysisIntroShown; }
	public void SetAnalysisIntroShown (bool shown) { analysisIntroShown = shown; }
	public int GetSlideRefID () { return SlideRefID; }
	#endregion

	#region ZooManager's saved state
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

	// Classifications not yet posted, one "entry," each.
	public string GetZooOffLineBuffer () { return zooOffLineBuffer; }
	public void SetZooOffLineBuffer (string s) { zooOffLineBuffer = s; }
	/// <summary>
	/// Each entry ends with a comma, so splitting the buffer gives an empty last part.
	/// </summary>
	public void AddToZooOffLineBuffer (string entry) { zooOffLineBuffer += entry + ","; }

	// The recent slides of each tile: "S-answers-zooId," entries, S the reward status letter.
	public string GetzooniverseRecentSlides (int tile) { return zooniverseRecentSlides[tile]; }
	/// <summary>
	/// Appends "entry," to the tile's string; tile must be 0..24.
	/// </summary>
	public void AddZooniverseRecentSlides (string entry, int tile) { zooniverseRecentSlides[tile] += entry + ","; }
	public void ResetZooniverseRecentSlides (int tile) { zooniverseRecentSlides[tile] = ""; }

	/// <summary>
	/// Gives the entry with the same answers and id the new entry's status.
	/// </summary>
	public void UpdateZooniverseRecentSlide (string entry, int tile) {
		// Entries match on everything after the first character, the status letter, and each match
		// is replaced. Example: "A-12-x," updated with "B-12-x" becomes "B-12-x,". Parts of one
		// character or fewer, such as the empty part after the last comma, are passed over, and
		// Join restores the trailing comma. entry needs at least one character.
		string[] entries = zooniverseRecentSlides[tile].Split(',');
		for (int i = 0; i < entries.Length; i++) {
			if (entries[i].Length > 1 && entries[i].Substring(1) == entry.Substring(1)) entries[i] = entry;
		}
		zooniverseRecentSlides[tile] = string.Join(",", entries);
	}

	public void RemoveRecentSlidesForTileWithRewardStatus (int tile, string status) {
		// Rebuilds the string from the entries that do not start with status, each followed by a
		// comma; empty parts are dropped.
		string kept = "";
		foreach (string entry in zooniverseRecentSlides[tile].Split(',')) {
			if (entry.Length > 0 && !entry.StartsWith(status)) kept += entry + ",";
		}
		zooniverseRecentSlides[tile] = kept;
	}

	public void RemoveAllRecentSlidesWithRewardStatus (string status) {
		for (int tile = 0; tile < 25; tile++) RemoveRecentSlidesForTileWithRewardStatus(tile, status);
	}

	public bool AreSlideRewardChecksPendingOnAnyTile () {
		for (int tile = 0; tile < 25; tile++) {
			foreach (string entry in zooniverseRecentSlides[tile].Split(',')) {
				// Returns true at the first awaiting-check entry on any of the 25 tiles.
				if (entry.StartsWith(ZooManager.REWARDSTATUS_AWAITING_CHECK)) return true;
			}
		}
		return false;
	}
	#endregion

	#region Facebook, days
	/// <summary>
	/// Tells the analytics that the temporary identity and the Facebook id are one player.
	/// </summary>
	public void linkMetricsIDtoFaceBookID (string facebookID) {
		KISSmetricsClient kc = (KISSmetricsClient)GetComponent("KISSmetricsClient");
		// The temporary id is read from PreviewLabs Prefs under "RandomID", not from PlayerPrefs.
		kc.Alias(Prefs.GetString("RandomID", ""), facebookID);
	}

	/// <summary>
	/// Moves the saved play dates back a day: the next launch is on a new day.
	/// </summary>
	public void GoBackADay () {
		// Both dates move back. At the next launch the last play date is before today, so it
		// counts as a new day, and daysSinceFirstPlay is one higher. The field itself is
		// recomputed only in Awake.
		firstPlayDate = firstPlayDate.AddDays(-1);
		lastPlayDate = lastPlayDate.AddDays(-1);
		SavePrefs();
	}
	#endregion

	#region Prefs
	/// <summary>
	/// A new player's state, tutorial included. Settings, analytics dates and the slide cache stay.
	/// </summary>
	void NewPlayer () {
		world = Grid(-1);
		newWorld = Grid(-1);
		balloons = Grid(0);
		balloonsBad = Grid(0);
		// Every tile starts with no reserved level.
		reversiReservedLevels = Grid(NO_LEVEL);
		potions = new int[] {5 * Number_of_Droplets_That_Make_up_a_SpecialPotion, 0, 0, 0};	//a full stock of 5 special potions, as after a world reset
		reversiSpecialPotions = new int[3];
		reversiSpecialPotionsActivated = new int[3];
		droplets = new int[4];
		dropletsBad = new int[4];
		// Progress and served level both start at -1.
		reversiLevelProgress = -1;
		reversiLevelToServe = -1;
		reversiLevelsWon = 0;
		CompleteWorldCount = 0;
		currentWorldColourID = -1;
		firstTimeInWorldTileSet = true;
		NumberOfWorldTilesUpgraded = 0;
		askedToResetGame = 0;
		AwardScreenForcompletingAndReseting = false;
		TutorialactiveTileStage = 0;
		worldTutorialStage = 0;
		ShouldShowPopUpWellAnalysedPopup = false;
		ShouldShowPopUpForBalloonAward = true;
		ShouldShowPopUpForBadBalloonAward = true;
		ShouldShowPopUpForMaxAmountOfPotionReached = true;
		ChainReactionAch = false;
		SuperReactionAch = false;
		TheFirstStepAch = false;
		dropletsEarned = 0;
		LastPotionIDused = 0;
		noPotionsLeftPopUpCount = 0;
		slidesAnalysed = 0;
		numControlSlidesQueued = 0;
		numControlSlidesCompleted = 0;
		analysisIntroShown = false;
		// The per-tile recent slides are cleared with the rest of the player's state.
		for (int tile = 0; tile < 25; tile++) zooniverseRecentSlides[tile] = "";
	}

	/// <summary>
	/// Back to a new player's state, tutorial included.
	/// </summary>
	public void ResetPrefs () {
		// NewPlayer leaves activeTile alone, so it is cleared here, and the reset is saved at
		// once.
		NewPlayer();
		activeTile[0] = -1;
		activeTile[1] = -1;
		SavePrefs();
	}

	void LoadPrefs () {
		// Each load passes the value NewPlayer left as its fallback.
		world = LoadGrid("world", world);
		newWorld = LoadGrid("newWorld", newWorld);
		balloons = LoadGrid("balloons", balloons);
		balloonsBad = LoadGrid("balloonsBad", balloonsBad);
		reversiReservedLevels = LoadGrid("reversiReservedLevels", reversiReservedLevels);
		potions = LoadInts("potions", potions);
		reversiSpecialPotions = LoadInts("reversiSpecialPotions", reversiSpecialPotions);
		reversiSpecialPotionsActivated = LoadInts("reversiSpecialPotionsActivated", reversiSpecialPotionsActivated);
		droplets = LoadInts("droplets", droplets);
		dropletsBad = LoadInts("dropletsBad", dropletsBad);
		// Per-tile keys run from "zooniverseRecentSlides0" to "zooniverseRecentSlides24".
		for (int tile = 0; tile < 25; tile++) zooniverseRecentSlides[tile] = PlayerPrefs.GetString("zooniverseRecentSlides" + tile, "");

		reversiLevelProgress = PlayerPrefs.GetInt("reversiLevelProgress", reversiLevelProgress);
		reversiLevelToServe = PlayerPrefs.GetInt("reversiLevelToServe", reversiLevelToServe);
		reversiLevelsWon = PlayerPrefs.GetInt("reversiLevelsWon", reversiLevelsWon);
		CompleteWorldCount = PlayerPrefs.GetInt("CompleteWorldCount", CompleteWorldCount);
		currentWorldColourID = PlayerPrefs.GetInt("currentWorldColourID", currentWorldColourID);
		NumberOfWorldTilesUpgraded = PlayerPrefs.GetInt("NumberOfWorldTilesUpgraded", NumberOfWorldTilesUpgraded);
		askedToResetGame = PlayerPrefs.GetInt("askedToResetGame", askedToResetGame);
		TutorialactiveTileStage = PlayerPrefs.GetInt("TutorialactiveTileStage", TutorialactiveTileStage);
		worldTutorialStage = PlayerPrefs.GetInt("worldTutorialStage", worldTutorialStage);
		dropletsEarned = PlayerPrefs.GetInt("dropletsEarned", dropletsEarned);
		LastPotionIDused = PlayerPrefs.GetInt("LastPotionIDused", LastPotionIDused);
		noPotionsLeftPopUpCount = PlayerPrefs.GetInt("noPotionsLeftPopUpCount", noPotionsLeftPopUpCount);
		communitySlidesAnalysed = PlayerPrefs.GetInt("communitySlidesAnalysed", communitySlidesAnalysed);
		slidesAnalysed = PlayerPrefs.GetInt("slidesAnalysed", slidesAnalysed);
		numControlSlidesQueued = PlayerPrefs.GetInt("numControlSlidesQueued", numControlSlidesQueued);
		numControlSlidesCompleted = PlayerPrefs.GetInt("numControlSlidesCompleted", numControlSlidesCompleted);
		CurrentPlayCountFOREVER = PlayerPrefs.GetInt("CurrentPlayCountFOREVER", CurrentPlayCountFOREVER);
		// Stored as the enum's int value and cast back.
		awsDatasetVersion = (ZooManager.AwsDatasetVersion)PlayerPrefs.GetInt("awsDatasetVersion", (int)awsDatasetVersion);

		firstTimeInWorldTileSet = LoadBool("firstTimeInWorldTileSet", firstTimeInWorldTileSet);
		AwardScreenForcompletingAndReseting = LoadBool("AwardScreenForcompletingAndReseting", AwardScreenForcompletingAndReseting);
		ShouldShowPopUpWellAnalysedPopup = LoadBool("ShouldShowPopUpWellAnalysedPopup", ShouldShowPopUpWellAnalysedPopup);
		ShouldShowPopUpForBalloonAward = LoadBool("ShouldShowPopUpForBalloonAward", ShouldShowPopUpForBalloonAward);
		ShouldShowPopUpForBadBalloonAward = LoadBool("ShouldShowPopUpForBadBalloonAward", ShouldShowPopUpForBadBalloonAward);
		ShouldShowPopUpForMaxAmountOfPotionReached = LoadBool("ShouldShowPopUpForMaxAmountOfPotionReached", ShouldShowPopUpForMaxAmountOfPotionReached);
		ChainReactionAch = LoadBool("ChainReactionAch", ChainReactionAch);
		SuperReactionAch = LoadBool("SuperReactionAch", SuperReactionAch);
		TheFirstStepAch = LoadBool("TheFirstStepAch", TheFirstStepAch);
		analysisIntroShown = LoadBool("analysisIntroShown", analysisIntroShown);
		awsSupportContentDownloadedForCurrentDataset = LoadBool("awsSupportContentDownloadedForCurrentDataset", awsSupportContentDownloadedForCurrentDataset);
		soundOn = LoadBool("soundOn", soundOn);
		musicOn = LoadBool("musicOn", musicOn);
		trackingOn = LoadBool("trackingOn", trackingOn);
		userSharedAppInfo = LoadBool("userSharedAppInfo", userSharedAppInfo);
		GotTheBird = LoadBool("GotTheBird", GotTheBird);
		firstTimeSeenDataSet = LoadBool("firstTimeSeenDataSet", firstTimeSeenDataSet);

		// A missing date comes back as today.
		firstPlayDate = LoadDate("FirstPlayDate");
		lastPlayDate = LoadDate("LastPlayDate");

		// From here on, strings and ints default to fixed empty values, not to the current fields.
		zooniverseSlideIDs = PlayerPrefs.GetString("zooniverseSlideIDs", "");
		zooniverseSlideWorkflowIDs = PlayerPrefs.GetString("zooniverseSlideWorkflowIDs", "");
		zooniverseSlideZooniverseIDs = PlayerPrefs.GetString("zooniverseSlideZooniverseIDs", "");
		zooniverseSlideStatus = PlayerPrefs.GetString("zooniverseSlideStatus", "");
		zooniverseCurrentSlideIndex = PlayerPrefs.GetInt("zooniverseCurrentSlideIndex", 0);
		zooniverseDataSetID = PlayerPrefs.GetString("zooniverseDataSetID", "");
		zooniverseLastGroupID = PlayerPrefs.GetString("zooniverseLastGroupID", "");
		zooniverseAPIKey = PlayerPrefs.GetString("zooniverseAPIKey", "");
		awsJSON = PlayerPrefs.GetString("awsJSON", "");
		recentBufferPointer = PlayerPrefs.GetInt("recentBufferPointer", 0);
		zooOffLineBuffer = PlayerPrefs.GetString("zooOffLineBuffer", "");
		// The control slide answers go to ZooManager's static setter as one string. SavePrefs
		// writes them back only while ZooManager.instance exists, otherwise the saved key is left
		// as it was.
		ZooManager.SetControlSlideAnswersFromPrefsString(PlayerPrefs.GetString("controlSlideAnswers", ""));
	}

	/// <summary>
	/// Keys must match those in LoadPrefs; a new saved field needs a line in both methods.
	/// </summary>
	public void SavePrefs () {
		SaveGrid("world", world);
		SaveGrid("newWorld", newWorld);
		SaveGrid("balloons", balloons);
		SaveGrid("balloonsBad", balloonsBad);
		SaveGrid("reversiReservedLevels", reversiReservedLevels);
		SaveInts("potions", potions);
		SaveInts("reversiSpecialPotions", reversiSpecialPotions);
		SaveInts("reversiSpecialPotionsActivated", reversiSpecialPotionsActivated);
		SaveInts("droplets", droplets);
		SaveInts("dropletsBad", dropletsBad);
		for (int tile = 0; tile < 25; tile++) PlayerPrefs.SetString("zooniverseRecentSlides" + tile, zooniverseRecentSlides[tile]);

		PlayerPrefs.SetInt("reversiLevelProgress", reversiLevelProgress);
		PlayerPrefs.SetInt("reversiLevelToServe", reversiLevelToServe);
		PlayerPrefs.SetInt("reversiLevelsWon", reversiLevelsWon);
		PlayerPrefs.SetInt("CompleteWorldCount", CompleteWorldCount);
		PlayerPrefs.SetInt("currentWorldColourID", currentWorldColourID);
		PlayerPrefs.SetInt("NumberOfWorldTilesUpgraded", NumberOfWorldTilesUpgraded);
		PlayerPrefs.SetInt("askedToResetGame", askedToResetGame);
		PlayerPrefs.SetInt("TutorialactiveTileStage", TutorialactiveTileStage);
		PlayerPrefs.SetInt("worldTutorialStage", worldTutorialStage);
		PlayerPrefs.SetInt("dropletsEarned", dropletsEarned);
		PlayerPrefs.SetInt("LastPotionIDused", LastPotionIDused);
		PlayerPrefs.SetInt("noPotionsLeftPopUpCount", noPotionsLeftPopUpCount);
		PlayerPrefs.SetInt("communitySlidesAnalysed", communitySlidesAnalysed);
		PlayerPrefs.SetInt("slidesAnalysed", slidesAnalysed);
		PlayerPrefs.SetInt("numControlSlidesQueued", numControlSlidesQueued);
		PlayerPrefs.SetInt("numControlSlidesCompleted", numControlSlidesCompleted);
		PlayerPrefs.SetInt("CurrentPlayCountFOREVER", CurrentPlayCountFOREVER);
		PlayerPrefs.SetInt("awsDatasetVersion", (int)awsDatasetVersion);

		SaveBool("firstTimeInWorldTileSet", firstTimeInWorldTileSet);
		SaveBool("AwardScreenForcompletingAndReseting", AwardScreenForcompletingAndReseting);
		SaveBool("ShouldShowPopUpWellAnalysedPopup", ShouldShowPopUpWellAnalysedPopup);
		SaveBool("ShouldShowPopUpForBalloonAward", ShouldShowPopUpForBalloonAward);
		SaveBool("ShouldShowPopUpForBadBalloonAward", ShouldShowPopUpForBadBalloonAward);
		SaveBool("ShouldShowPopUpForMaxAmountOfPotionReached", ShouldShowPopUpForMaxAmountOfPotionReached);
		SaveBool("ChainReactionAch", ChainReactionAch);
		SaveBool("SuperReactionAch", SuperReactionAch);
		SaveBool("TheFirstStepAch", TheFirstStepAch);
		SaveBool("analysisIntroShown", analysisIntroShown);
		SaveBool("awsSupportContentDownloadedForCurrentDataset", awsSupportContentDownloadedForCurrentDataset);
		SaveBool("soundOn", soundOn);
		SaveBool("musicOn", musicOn);
		SaveBool("trackingOn", trackingOn);
		SaveBool("userSharedAppInfo", userSharedAppInfo);
		SaveBool("GotTheBird", GotTheBird);
		SaveBool("firstTimeSeenDataSet", firstTimeSeenDataSet);

		// Uses the same "yyyy-MM-dd" format that LoadDate parses.
		PlayerPrefs.SetString("FirstPlayDate", firstPlayDate.ToString("yyyy-MM-dd"));
		PlayerPrefs.SetString("LastPlayDate", lastPlayDate.ToString("yyyy-MM-dd"));

		PlayerPrefs.SetString("zooniverseSlideIDs", zooniverseSlideIDs);
		PlayerPrefs.SetString("zooniverseSlideWorkflowIDs", zooniverseSlideWorkflowIDs);
		PlayerPrefs.SetString("zooniverseSlideZooniverseIDs", zooniverseSlideZooniverseIDs);
		PlayerPrefs.SetString("zooniverseSlideStatus", zooniverseSlideStatus);
		PlayerPrefs.SetInt("zooniverseCurrentSlideIndex", zooniverseCurrentSlideIndex);
		PlayerPrefs.SetString("zooniverseDataSetID", zooniverseDataSetID);
		PlayerPrefs.SetString("zooniverseLastGroupID", zooniverseLastGroupID);
		PlayerPrefs.SetString("zooniverseAPIKey", zooniverseAPIKey);
		PlayerPrefs.SetString("awsJSON", awsJSON);
		PlayerPrefs.SetInt("recentBufferPointer", recentBufferPointer);
		PlayerPrefs.SetString("zooOffLineBuffer", zooOffLineBuffer);
		if (ZooManager.instance) PlayerPrefs.SetString("controlSlideAnswers", ZooManager.instance.GetControlSlideAnswersPrefsString());
		// Writes the PlayerPrefs changes to disk.
		PlayerPrefs.Save();
	}

	// Arrays are saved as comma-joined numbers; a grid column by column.
	static int[,] Grid (int value) {
		int[,] grid = new int[5, 5];
		// i / 5 is the column and i % 5 the row: i = 7 gives [1, 2].
		for (int i = 0; i < 25; i++) grid[i / 5, i % 5] = value;
		return grid;
	}

	static int[] LoadInts (string key, int[] fallback) {
		string[] parts = PlayerPrefs.GetString(key, "").Split(',');
		// A missing key splits to [""], one part, so a longer fallback is returned unchanged. A
		// saved array of any other length also falls back whole, never partly.
		if (parts.Length != fallback.Length) return fallback;
		int[] values = new int[parts.Length];
		// int.Parse throws on a part that is not a number.
		for (int i = 0; i < parts.Length; i++) values[i] = int.Parse(parts[i]);
		return values;
	}

	static void SaveInts (string key, int[] values) {
		string[] parts = new string[values.Length];
		for (int i = 0; i < values.Length; i++) parts[i] = values[i].ToString();
		// Joined with commas and no trailing comma: {15,0,0,0} becomes "15,0,0,0".
		PlayerPrefs.SetString(key, string.Join(",", parts));
	}

	static int[,] LoadGrid (string key, int[,] fallback) {
		int[] flat = new int[25];
		// The fallback is flattened in the same column order SaveGrid uses, so the saved values
		// line up with it.
		for (int i = 0; i < 25; i++) flat[i] = fallback[i / 5, i % 5];
		flat = LoadInts(key, flat);
		int[,] grid = new int[5, 5];
		for (int i = 0; i < 25; i++) grid[i / 5, i % 5] = flat[i];
		return grid;
	}

	static void SaveGrid (string key, int[,] grid) {
		int[] flat = new int[25];
		for (int i = 0; i < 25; i++) flat[i] = grid[i / 5, i % 5];
		SaveInts(key, flat);
	}

	/// <summary>
	/// Stored as 1 and 0; any other saved int reads as false.
	/// </summary>
	static bool LoadBool (string key, bool fallback) { return PlayerPrefs.GetInt(key, fallback ? 1 : 0) == 1; }
	static void SaveBool (string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	static DateTime LoadDate (string key) {
		string s = PlayerPrefs.GetString(key, "");
		// Parses the fixed format SavePrefs writes; the null provider means the current culture is
		// used.
		return s.Length > 0 ? DateTime.ParseExact(s, "yyyy-MM-dd", null) : DateTime.Today;
	}
	#endregion
}
