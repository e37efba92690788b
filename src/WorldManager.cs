/*
 * Runs the 5x5 world map scene. Start settles the result of a returning Reversi game, rebuilds
 * every tile from its stored upgrade step, aims the camera at the active tile and restores
 * balloons, droplet rewards and pending popups. Each Update refreshes balloons on a timer, steps
 * the tile-upgrade state machine in runningAnimationSingle and counts down to the analysis scene.
 * Taps reach requestTileUpgradeOrPlayReversiTap2, which pops balloons, checks special-potion
 * droplets and sets gameManager.activeTile, the cell that the upgrade machine and the scene change
 * both read. Persistent state (world, newWorld, potions, droplets, balloons) lives on GameManager;
 * this class keeps only transient animation and input flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour {

    /// <summary>
    /// Copied from gameManager.isOnline on every RefreshDroplets call. It decides whether a droplet
    /// reward can be spawned or only the offline panel is shown.
    /// </summary>
    bool isconnected = false;
    /// <summary>
    /// When true, scene changes go through a screenshot fade prefab instead of calling GameManager
    /// directly. Used by GoToAnalysisScene and homeButtonPressed.
    /// </summary>
    bool SHOULDFADESCENES = false;
    /// <summary>
    /// When true, a tap on a tile already at MAX_WORLDCOLOURID triggers nothing in
    /// requestTileUpgradeOrPlayReversiTap2, so finished tiles cannot be replayed.
    /// </summary>
    bool LIMIT_COMPLETED_SLIDE_AND_GAMEPLAY = true;
    bool DEBUG_SKIP_GAME = false;
    /// <summary>
    /// When true, a tapped tile whose newWorld step is ahead of its world step first plays the
    /// pending upgrade animation and then launches the slides, instead of going straight to the
    /// potion check.
    /// </summary>
    bool SHOULD_UPDATE_BEFORE_PLAY = false;
    /// <summary>
    /// Gates the CheckforThree call in runningAnimationSingle. While it is false, the match-three
    /// counters and popups stay at their defaults.
    /// </summary>
    bool MATCHTHREEACTIVE = false;
    private bool doOnceInUpdate = true;
    /// <summary>
    /// Upper bound for the potion index used in UpdatePotionLabels and for clamping potionValue.
    /// With the value 1 only pool 0, the special-potion pool, is walked.
    /// </summary>
    int MAX_POTIONNUMBER = 1;
    /// <summary>
    /// Cap measured in whole potions. The droplet cap is this times
    /// gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion; with a threshold of 3 the pools
    /// stop at 15 droplets.
    /// </summary>
    int MAX_NUMBER_OF_POTIONS = 5;
    bool paused = false;
    bool SHOULD_LIMIT_SPECIAL_POTIONS = false;

    public dfPanel pausePopup;
	public dfPanel optionsPopup;
    public dfPanel termsAndConditionsPopup;
	public dfPanel connectPopup;
	public dfPanel accessibilityPopup;
    public dfPanel creditsPopup;
    public dfPanel privacyPopup;

    public dfPanel hud;

    public dfLabel[] SpecialpotionLabels = new dfLabel[7];
    public dfLabel[] potionLabels = new dfLabel[7];
    public dfButton[] potionButtons = new dfButton[7];

    public GameObject[,] tiles;
	public GameObject balloonPrefab;
    public GameObject badBalloonPrefab;
    public GameObject DropletRewardPrefab;
    public dfPanel DropletRewardButton;
    public dfPanel DropletRewardOnline;
    public dfPanel DropletRewardOffline;

    public GameObject ReversiSpritePrefab;

    public GameObject HotAirBalloon;

    public dfLabel PotionButtonGraphic;
    string PotionButtonGraphicText = "buy";

    public GameObject potionIncreaseParicle;

    PotionAnimator potionanimator;

    /// <summary>
    /// Pending change to the displayed potion count, paired with potionShouldUpdateID.
    /// decreasePotions sets -1 for pool 0, UpdateSpecialPotionLabels adds it to the label, and
    /// GoToAnalysisScene clears both before leaving.
    /// </summary>
    int potionShouldUpdate = 0;
    int potionShouldUpdateID = -1;

    public bool lastInteractionWasADrag = false;
    public bool lastInteractionWasAPinch = false;

	public LayerMask tileLayerMask;

    GameManager gameManager = null;
    RankManager rankMan = null;
    ComboAnimationManager comboanimation;
    popupWordsManager wordspopup;


    WorldAudio sound;
    WorldAudio audioContoller;

    float tileSelectionTweenConfigTime = 0.5f;
    int tileSelectionTweenConfigIterations = 6;
    GoTweenConfig tileSelectionTweenConfig;

    /// <summary>
    /// The countdown that triggerGotoSlidesSequence arms and GoToAnalysisSceneTimerRun drains. The
    /// 3 seconds let the tile flash tween and reward animations finish before the scene changes.
    /// </summary>
    private bool ShouldRunGoToAnalysisSceneTimer;
    private float GoToAnalysisSceneTimer = 3f;
    GoTweenConfig tileSelectionFailedTweenConfig;
    GoTweenConfig tutorialTileSelectionTweenConfig;

    bool triggeringGame = false;

    bool GOTOGREY = false;
    float goToGreyTimer = 0f;
    int goToGreyStep = 6;
    GameObject colourWorldForGreyFade;


    /// <summary>
    /// Flags and timers of the per-tile upgrade state machine in runningAnimationSingle.
    /// showingSingleUpgradeStart drives one visible upgrade step per second while
    /// gameManager.newWorld is ahead of gameManager.world at the active tile.
    /// </summary>
    bool showingTileSelection = false;
    bool showingUpgrade = false;
    bool showingSingleUpgradeLoop = false;
    bool showingSingleUpgradeStart = false;
    bool showingSingleUpgradeAnimationIsPlaying = false;
    float showingSingleUpgradeTimerStart = 0f;
    float showingSingleUpgradeAnimationIsPlaying_Timer = 0f;

    /// <summary>
    /// Set by requestTileUpgradeOrPlayReversiTap2 when the upgrade plays before a game. Once the
    /// steps catch up, the state machine launches the slides sequence instead of releasing the
    /// camera.
    /// </summary>
    bool showingUpgradeBeforeGoingIntoGame = false;
    /// <summary>
    /// Tile components indexed by row * 5 + col, filled by InstantiateTile.
    /// highlightALLworldTilesAnimated tweens through this array, so every tile must have been built
    /// first.
    /// </summary>
    Tile[] TileCS = new Tile[25];

    int[,] tiletappedCount = new int[5, 5];


    public GameObject TilePartilePrefab;
    public GameObject[] TilePartilePrefabs;
    public GameObject TileParticleMatchThree;

    /// <summary>
    /// Lowest upgrade step over the whole world grid, computed by findCurrentWorldColourID. It is
    /// -1 while any tile is still unupgraded.
    /// </summary>
    public int currentWorldColourID;

    /// <summary>
    /// Set in Start when the Reversi game returned 0. runningAnimationSingle consumes it on its
    /// first frame to release the camera and drop the active tile.
    /// </summary>
    bool zoomOutFromTileAfterFailedReversiGame = false;
    Camera camera;
    CameraManager camMan;

    Vector3 cameraTarget;
    float cameraDepthTarget;
    bool cameraisMovingSoBlockTouches;


    int[,] cameraToTile = new int[,] {
		{80, 95, 115, 140, 155},
		{55, 70, 90, 115, 140},
		{35, 40, 60, 100, 115},
		{30, 35, 55, 75, 90}, 
		{30, 30, 40, 45, 65} };

    /// <summary>
    /// Balloon refresh cycle. While updatedBalloons is true, the next Update builds missing balloon
    /// objects once. Afterwards updatedBalloonsTimer counts down only while updatedBalloonsTimerSet
    /// is true, and reaching zero asks for another build. The initial values give one build on the
    /// first frame and one more 2.4 s later.
    /// </summary>
    bool updatedBalloons = true;
    private bool updatedBalloonsTimerSet = true;
    private float updatedBalloonsTimer = 2.4f;

    public GameObject popupmanGO;
	WorldPopUpManager popMan;

	public GameObject FloatingLevelTilePopupPrefab;
    private GameObject FloatingLevelTilePopup;

    public GameObject EndOfGameHUDprefab;

    public GameObject HighLightTileObjectPrefab;

    public GameObject ScreeShotFadePrefab;

    
    /// <summary>
    /// TutorialactiveTile has this many guided stages. gameManager.TutorialactiveTileStage counts
    /// up to it, and stage 4 triggers the full-world highlight sweep once.
    /// </summary>
    int MaxTutorialactiveTileStage = 4;
    int[] TutorialactiveTile = new int[4];

    GameObject AchievementsGO;
    private AchievementsManager am;

    /// <summary>
    /// Number of extra steps found by CheckforThree. Values 1, 2 and 3 pick the chain-reaction
    /// achievements and word popups.
    /// </summary>
    private int CheckforThreeCount = 0;

    // Use this for initialization
    void Start() {
        Debug.Log("NEW WORLD");

        // Tutorial targets are tile indices row * 5 + col. 12 is row 2, col 2; 17 is row 3, col 2;
        // 16 is row 3, col 1. The stage advances once per successful Reversi return.
        TutorialactiveTile[0] = 12;
        TutorialactiveTile[1] = 17;
        TutorialactiveTile[2] = 16;
        TutorialactiveTile[3] = 16;

        // Zeroes all input for one frame, so a press still held when the scene loads is not read
        // as a tile tap.
        Input.ResetInputAxes();

        camera = Camera.main;
        camMan = (CameraManager)camera.GetComponent("CameraManager");
		popMan = (WorldPopUpManager)popupmanGO.GetComponent("WorldPopUpManager");
        rankMan = (RankManager)this.GetComponent("RankManager");
        gameManager = GameManager.instance;
        comboanimation = (ComboAnimationManager)this.GetComponent("ComboAnimationManager");
        potionanimator = (PotionAnimator)this.GetComponent("PotionAnimator");
        potionanimator.setUpPotionAnimations(potionButtons);
        wordspopup = (popupWordsManager)this.GetComponent("popupWordsManager");
        sound = (WorldAudio)this.GetComponent("WorldAudio");
        audioContoller = GameObject.Find("AudioController").GetComponent<WorldAudio>();

        DEBUG_SKIP_GAME = gameManager.getDEBUG_SKIP_GAME();

        // am stays null when the scene has no AchievementsManager object.
        // TriggerEndofWorldAchievement checks for that; the other ActivateAchievement calls expect
        // it to be set.
        AchievementsGO = GameObject.Find("AchievementsManager");
        if (AchievementsGO) am = (AchievementsManager)AchievementsGO.GetComponent("AchievementsManager");

        // activeTile still holds the cell played before the scene change. Any Reversi result other
        // than -1 charges one special potion's worth of droplets from potions[0], clamped at 0.
        // With a threshold of 3, a pool of 2 becomes 0.
        if (gameManager.activeTile[0] > -1 && gameManager.activeTile[1] > -1) {
            if (gameManager.ReversiReturnSuccessfully != -1) {
                
                int cost = gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;

                gameManager.potions[0] -= cost ;
                if (gameManager.potions[0]<0) gameManager.potions[0]=0;

                gameManager.ShouldShowPopUpWellAnalysedPopup = true;
            }
            // A win raises only newWorld. The visible world step catches up later because
            // InitialiseTiles runs CheckTileUpgrades after this, sees newWorld ahead of world and
            // starts the upgrade animation. Example: world 1, newWorld 1 becomes newWorld 2, which
            // is one animated step.
            if (gameManager.ReversiReturnSuccessfully == 1) {
                gameManager.firstTimeInWorldTileSet = false;
                UpgradeNewWorldStore();
                gameManager.ClearReversiReservedTile();
                gameManager.TutorialactiveTileStage++;

                KISSmetricsClient kc = (KISSmetricsClient)gameManager.GetComponent("KISSmetricsClient");
                if (kc)
                    kc.sendReversiLevel();
            }
            // On a loss the camera is released from the tile on the first frame of
            // runningAnimationSingle.
            if (gameManager.ReversiReturnSuccessfully == 0) {
                zoomOutFromTileAfterFailedReversiGame = true;
            }
        }
        // Clearing the result makes a later reload of this scene neither charge again nor upgrade
        // again.
        gameManager.ReversiReturnSuccessfully = -1;

        // All option popups start hidden, before any code below opens one through openPopUpWithID.
        pausePopup.IsVisible = false;
		optionsPopup.IsVisible = false;
        termsAndConditionsPopup.IsVisible = false;
		connectPopup.IsVisible = false;
		accessibilityPopup.IsVisible = false;
        creditsPopup.IsVisible = false;
        privacyPopup.IsVisible = false;

        // Tweens must exist before TutorialactiveTileManager uses
        // tutorialTileSelectionTweenConfig. Tiles must exist before the tutorial highlight and the
        // colour search look for them by name.
        InitialiseTweens();

        if (gameManager.isFirstDay) GOTOGREY = true;
        GOTOGREY = false;
        if (GOTOGREY) intiGrey();

        InitialiseTiles();

		TutorialactiveTileManager();
		findCurrentWorldColourID();

        gameManager.DirectlyGoneIntoSlideAnalysisFromWorld = false;

        UpdatePotionLabels();

        gameManager.SlideRefID = 0;

        // A reset was requested earlier, so a TestForEndOfGame component is added.
        if (gameManager.askedToResetGame == 1) {
            gameObject.AddComponent("TestForEndOfGame");
        }

        // A completed-and-reset world opens its award popup. openPopUpWithID sets blockTouches
        // again depending on whether the popup actually opened.
        if (gameManager.AwardScreenForcompletingAndReseting) {
            camMan.blockTouches = true;
            openPopUpWithID("RestartAward");
        }

		comboanimation.init();
		// The HUD is hidden when every tile is complete, which also stops RefreshDroplets and Tap1
		// from acting.
		bool Worldcomplete = comboanimation.allTilesAreComplete(gameManager.MAX_WORLDCOLOURID);
		if (Worldcomplete) hud.IsVisible = false;
       
        // Reward statuses from analysed slides become droplets, and RefreshDroplets then spawns at
        // most one reward object.
        findSlideSuccessesAndPopulateDroplets();
        Debug.Log("WORLD===worldTutorialStage" + gameManager.worldTutorialStage);

        GameObject.Instantiate(HotAirBalloon);

        // A popup ID queued on GameManager by another scene is shown once and then cleared.
        triggerWorldPopupWithThisIDFromStart();
        RefreshDroplets();
    }

  

    // Update is called once per frame
    void Update() {

        // Escape, which Unity also reports for the Android back button, leaves for the start
        // scene.
        if (Input.GetKeyUp("escape")) {
            gameManager.GoToStartScene();
        }

        // The HUD fades in at 0.1 opacity per frame, so a panel starting at 0 reaches full opacity
        // after ten frames.
        hud.Opacity += 0.1f;


        checkandGenerateSingleBalloonsinWorld();


        if (GOTOGREY) runGrey();
        
        runningAnimationSingle();

        
        GoToAnalysisSceneTimerRun();

		// Runs on the first Update only. At stage 4 the sweep highlight plays and the stage moves
		// to 5, so neither the sweep nor TutorialactiveTileManager (which needs a stage below 4)
		// runs again in later loads.
		if (doOnceInUpdate) {
			doOnceInUpdate = false;
			if (gameManager.TutorialactiveTileStage == MaxTutorialactiveTileStage) {
				StartCoroutine(highlightALLworldTilesAnimated());
				gameManager.TutorialactiveTileStage++;
			}
		}
    }

    /// <summary>
    /// Waits 6 s, then plays every dfTweenVector3 named "SlideOut" on the "noPotionsLeftPopUp"
    /// panel. The panel must still exist by then, because the result of Find is not checked.
    /// </summary>
    public IEnumerator HideNoPotsPopup() {
        yield return new WaitForSeconds(6.0f);

        dfPanel noPotsPanel = GameObject.Find("noPotionsLeftPopUp").GetComponent<dfPanel>();

        dfTweenVector3[] tweens = noPotsPanel.GetComponents<dfTweenVector3>();

        foreach(dfTweenVector3 tween in tweens)
        {
            if (tween.TweenName == "SlideOut") tween.Play();
        }
        
    }

    /// <summary>
    /// Splits a linear tile ID into row and column and writes the same step to both grids, so no
    /// upgrade is left pending. Example: ID 7 gives row 1, col 2, which writes world[2,1] and
    /// newWorld[2,1].
    /// </summary>
    void setTilesonID(int ID, int val) {
        int row = ID / 5;
        int col = ID - (row * 5);
        gameManager.world[col, row] = val;
        gameManager.newWorld[col, row] = val;
    }

    /// <summary>
    /// Finds the minimum step over all 25 cells of world; 1000 is only a starting value above any
    /// step. If any cell is -1 the result is -1. The value is stored both here and on gameManager.
    /// </summary>
    void findCurrentWorldColourID() {
        int m = 1000;
        for (int r = 0; r < 5; r++) {
            for (int c = 0; c < 5; c++) {

                int tileColour = gameManager.world[c, r];

                if (tileColour<m) {
                    m = tileColour;
                }
            }
        }
        currentWorldColourID = m;
        Debug.Log("currentWorldColourID = " + currentWorldColourID);
        gameManager.currentWorldColourID=currentWorldColourID;
    }

    /// <summary>
    /// Scene tiles start with an "a" suffix and are renamed to the bare name once processed, so
    /// both names are tried. Tile 7 is looked up as "pfbTile7a" and then "pfbTile7".
    /// </summary>
    GameObject findTile(int col, int row) {
        string name = "pfbTile" + (row * 5 + col);
        GameObject tileObject = GameObject.Find(name + "a");
        if (!tileObject) {
            tileObject = GameObject.Find(name);
        }
        return tileObject;
    }

    /// <summary>
    /// Replaces a tile's scene object with the prefab for its upgrade step and attaches a fresh
    /// Tile component. A step of -1 keeps the existing object. Steps 0..MAX_WORLDCOLOURID load from
    /// Resources, where the letter is 'B' plus the step: col 2, row 1, step 0 loads
    /// "UpgradeB/pfbTile7b", and step 1 loads "UpgradeC/pfbTile7c".
    /// </summary>
    void InstantiateTile(int col, int row, int upgradeStep, bool isNew) {

        int tileShape = row * 5 + col;
        string tileName = "pfbTile" + (row * 5 + col);

        GameObject tileObject = GameObject.Find(tileName + "a");
		if (!tileObject) {
			tileObject = GameObject.Find(tileName);
		}

        tileObject.name = tileName;

        if (upgradeStep > -1 && upgradeStep < gameManager.MAX_WORLDCOLOURID + 1) {

            

            // DestroyImmediate removes the old object at once. Destroy would leave it until the
            // end of the frame, so a Find by the same name could still return it.
            GameObject.DestroyImmediate(tileObject);

            char tileLetter1 = (char)(upgradeStep + 66);
            char tileLetter2 = (char)(upgradeStep + 98);
            string path = "Upgrade" + tileLetter1 + "/" + tileName + tileLetter2;  
            tileObject = (GameObject)GameObject.Instantiate(Resources.Load(path));

            tileObject.name = tileName;

            int goLayer;
            // Picks the lowest layer set in tileLayerMask. A mask with only bit 8 set gives layer
            // 8; an empty mask leaves the loop at 30.
            for (goLayer = 0; goLayer < 30; goLayer++) {
                if ((tileLayerMask.value & (1 << goLayer)) > 0) {
                    break;
                }
            }
            tileObject.layer = goLayer;

        }
        // Every call adds a new Tile component and records it in both tiles and TileCS, so later
        // lookups see the new object.
        Tile tileCS = (Tile)tileObject.AddComponent("Tile");
        tileCS.worldManager = this;
        tileCS.col = col;
        tileCS.row = row;

        tiles[col, row] = tileObject;
        TileCS[tileShape] = tileCS;

        // Dressing children use two-digit numbers: tile 7 is found at "pfbTile7/Tile07_Dressing",
        // tile 12 at "pfbTile12/Tile12_Dressing".
        string zeroStuff = string.Empty;

        if (tileShape < 10)
            zeroStuff = "0";


        string dressing = tileName + "/Tile" + zeroStuff + tileShape + "_Dressing";

        var dressGO = GameObject.Find(dressing);
        if (dressGO) {
            var anims = dressGO.GetComponentsInChildren<Animator>();
            foreach (Animator anim in anims) {
                if (anim) {
					// A newly upgraded tile replays its dressing from the hidden state through
					// "Appear"; tiles rebuilt at load jump straight to "Static".
					if (isNew) {
						anim.Play("Hidden", -1, 0f);
						anim.SetTrigger("Appear");
						anim.Play("Appear", -1, 0f);
					} else {
						anim.Play("Static", -1, 0f);
					}
                }
            }
        }

        // Tiles rebuilt at load below the maximum step show their FadeInController children at
        // full alpha immediately rather than fading them in.
        if (!isNew && upgradeStep<gameManager.MAX_WORLDCOLOURID) {
            foreach (Transform child in tileObject.transform) {
                var ob = child.gameObject;
                FadeInController fade = (FadeInController)ob.GetComponent("FadeInController");
                if (fade) {
                    fade.MaxAlhpa();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds a tile from the base "A" set, for example "UpgradeA/pfbTile7a", and records it only
    /// in tiles. resetWorld uses it after setting every cell to -1.
    /// </summary>
    void InstantiateStartTile(int col, int row) {

        string tileName = "pfbTile" + (row * 5 + col);

        GameObject tileObject = GameObject.Find(tileName + "a");
        if (!tileObject) {
            tileObject = GameObject.Find (tileName);
        }

        tileObject.name = tileName;

        
        GameObject.DestroyImmediate(tileObject);

        char tileLetter1 = 'A';
        char tileLetter2 = 'a';
        string path = "Upgrade" + tileLetter1 + "/" + tileName + tileLetter2; 
		tileObject = (GameObject)GameObject.Instantiate(Resources.Load(path));

        tileObject.name = tileName;

        int goLayer;
        for (goLayer = 0; goLayer < 30; goLayer++) {
            if ((tileLayerMask.value & (1 << goLayer)) > 0) {
                break;
            }
        }
        tileObject.layer = goLayer;


        Tile tileCS = (Tile)tileObject.AddComponent("Tile");
        tileCS.worldManager = this;
        tileCS.col = col;
        tileCS.row = row;

        tiles[col, row] = tileObject;

    }


    
    /// <summary>
    /// Builds all 25 tiles from gameManager.world, with i as column and j as row. The camera and
    /// the pending-upgrade check for the active tile then run on the rebuilt objects.
    /// </summary>
    void InitialiseTiles() {
        tiles = new GameObject[5, 5];

        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < 5; j++) {
                InstantiateTile(i, j, gameManager.world[i, j], false);
            }
        }

        InitialiseCameraZoom(gameManager.activeTile[0], gameManager.activeTile[1]);
        CheckTileUpgrades(gameManager.activeTile[0], gameManager.activeTile[1]);
    }

    /// <summary>
    /// Starts the upgrade animation only for an active tile below the maximum step whose newWorld
    /// differs from world. With no active tile (-1) nothing starts.
    /// </summary>
    void CheckTileUpgrades(int activeTileCol, int activeTileRow) {
        if (activeTileCol != -1 && activeTileRow != -1 && gameManager.world[activeTileCol, activeTileRow] < gameManager.MAX_WORLDCOLOURID && gameManager.world[activeTileCol, activeTileRow] != gameManager.newWorld[activeTileCol, activeTileRow]) {
            int valueMatch = gameManager.world[activeTileCol, activeTileRow] + 1;
            if (valueMatch > -1 && valueMatch == 0)
                valueMatch = 1;

            showingSingleUpgradeStart = true;
            Debug.Log("Start matching with " + gameManager.world[activeTileCol, activeTileRow]);
        }
    }

    /// <summary>
    /// Flood-fills same-step neighbours in newWorld around the active tile. If the group holds
    /// three or more tiles, that tile's newWorld rises by one and the search repeats with the new
    /// step, so one tap can chain several steps. Each extra step adds to CheckforThreeCount.
    /// </summary>
    bool CheckforThree() {
        int activeTileCol = gameManager.activeTile[0];
        int activeTileRow = gameManager.activeTile[1];

		bool match3Found = false;
		if (gameManager.world[activeTileCol, activeTileRow] < gameManager.MAX_WORLDCOLOURID) {
			Debug.Log("Trying Finding match3Found");
			if (activeTileCol != -1 && activeTileRow != -1) {
				do {
					Debug.Log("Finding match3Found");
					match3Found = false;
					int[,] tempWorld = new int[5, 5];
					MatchBlob(activeTileCol, activeTileRow, tempWorld);
					int tilesFound = 0;
					for (int r = 0; r < 5; r++) {
						for (int c = 0; c < 5; c++) {
							tilesFound += tempWorld[c, r];
						}
					}
					if (tilesFound >= 3) {
						match3Found = true;
						Debug.Log("Fond match3Found");
                        gameManager.newWorld[activeTileCol, activeTileRow]++;
                        CheckforThreeCount++;
					}

				} while (match3Found);
			}
		}
		return match3Found;
	}

    /// <summary>
    /// Per-frame upgrade state machine for gameManager.activeTile, which returns at once when there
    /// is none. During the start phase it spawns one particle and shakes the camera. Every full
    /// second while newWorld is ahead, it raises world by one and rebuilds the tile, so world 0 and
    /// newWorld 2 take two one-second steps. When the two values match, it either launches the
    /// slides or wraps up with match-three, tutorial, combo and camera release.
    /// </summary>
    void runningAnimationSingle() {

        int activeTileCol = gameManager.activeTile[0];
        int activeTileRow = gameManager.activeTile[1];
        if (activeTileCol == -1 || activeTileRow == -1) return;

        // After a lost Reversi game the camera is released. activeTile is cleared unless a new
        // game is launching, which ends this method early from the next frame on.
        if (zoomOutFromTileAfterFailedReversiGame) {

            camMan.unPause(1.0f);
            zoomOutFromTileAfterFailedReversiGame = false;

            if (!triggeringGame) {
                gameManager.activeTile[0] = -1;
                gameManager.activeTile[1] = -1;
            }
        }

        if (showingSingleUpgradeStart) {

            showingSingleUpgradeTimerStart += Time.deltaTime;

            PlayTileParticles(activeTileCol, activeTileRow);
            camMan.shakeCamera();



            if (showingSingleUpgradeTimerStart > 1.0f) {
                if (gameManager.newWorld[activeTileCol, activeTileRow] > gameManager.world[activeTileCol, activeTileRow]) {

                    UpgradeWorldStore();
                    InstantiateTile(activeTileCol, activeTileRow, gameManager.world[activeTileCol, activeTileRow], true);

                    audioContoller.PlayTileUpgraded();

                    gameManager.NumberOfWorldTilesUpgraded++;

                    // NumberOfWorldTilesUpgraded is kept on GameManager across sessions, so these
                    // achievements fire when the running total reaches exactly 25 or 75.
                    if (gameManager.NumberOfWorldTilesUpgraded == 25)
                        am.ActivateAchievement("The Odds Are With You");

                    if (gameManager.NumberOfWorldTilesUpgraded == 75)
                        am.ActivateAchievement("What Are The Odds?");

                    // Word popup 0 shows for every step; popup 5 is added when the tile reaches
                    // the maximum step.
                    wordspopup.newWordPopUpbyID(0, false);
                    if (gameManager.newWorld[activeTileCol, activeTileRow] == gameManager.MAX_WORLDCOLOURID)
                        wordspopup.newWordPopUpbyID(5, true);


                    showingSingleUpgradeTimerStart = 0f;

                    showingSingleUpgradeStart = false;
                    // After UpgradeWorldStore has raised world, the start phase stays armed only
                    // if more steps are pending. The equality check below runs in the same frame,
                    // so the final step wraps up without another second of delay.
                    if (gameManager.newWorld[activeTileCol, activeTileRow] > gameManager.world[activeTileCol, activeTileRow]) {
                        showingSingleUpgradeStart = true;
                    }

                    showingSingleUpgradeAnimationIsPlaying = true;
                }


                if (gameManager.newWorld[activeTileCol, activeTileRow] == gameManager.world[activeTileCol, activeTileRow]) {

                    // This path was entered from a tap with SHOULD_UPDATE_BEFORE_PLAY on. Once the
                    // steps catch up, the tile flashes and the analysis countdown starts instead
                    // of the camera being released.
                    if (showingUpgradeBeforeGoingIntoGame) {
                        GameObject TILE = findTile(activeTileCol, activeTileRow);

                        gameManager.activeTile[0] = activeTileCol;
                        gameManager.activeTile[1] = activeTileRow;

                        triggerGotoSlidesSequence(TILE);
                        triggeringGame = true;
                    } else {

                        bool FoundMatch = false;
                        Debug.Log("gameManager.newWorld[col, row]" + gameManager.newWorld[activeTileCol, activeTileRow] + " gameManager.world[col, row] " + gameManager.world[activeTileCol, activeTileRow]);


						// The match-three search runs only when enabled and only for a tile whose
						// step is at least 0 and below the maximum.
						if (gameManager.world[gameManager.activeTile[0], gameManager.activeTile[1]] < gameManager.MAX_WORLDCOLOURID
							&& gameManager.world[gameManager.activeTile[0], gameManager.activeTile[1]] > -1
							&& MATCHTHREEACTIVE) {
							CheckforThree();
						}

                        // The first time the count reaches 1 or 2, the matching achievement flag
                        // on GameManager is set and not set again.
                        if (CheckforThreeCount == 1 && !gameManager.ChainReactionAch) {
                            Debug.Log("ActivateAchievementActivateAchievementActivateAchievementActivateAchievementActivateAchievement");
                            gameManager.ChainReactionAch = true;
                        }

                        if (CheckforThreeCount == 2 && !gameManager.SuperReactionAch) {
                            gameManager.SuperReactionAch = true;
                        }

                        if (CheckforThreeCount > 0)
                            PlayMatchThreeParticles(activeTileCol, activeTileRow);

                        if (CheckforThreeCount == 1) wordspopup.newWordPopUpbyID(1, true);
                        if (CheckforThreeCount == 2) wordspopup.newWordPopUpbyID(2, true);
                        if (CheckforThreeCount == 3) wordspopup.newWordPopUpbyID(3, true);



						// Re-highlights the tile for the current tutorial stage, which may have
						// advanced in Start.
						TutorialactiveTileManager();

			
                        // A match-three step raised newWorld again, so the start phase is re-armed
                        // to animate those extra steps before wrapping up.
                        if (gameManager.newWorld[activeTileCol, activeTileRow] > gameManager.world[activeTileCol, activeTileRow]) {

                            showingSingleUpgradeStart = false;
                            if (gameManager.newWorld[activeTileCol, activeTileRow] > gameManager.world[activeTileCol, activeTileRow]) {
                                showingSingleUpgradeStart = true;
                            }
                        } else {
                            // When this upgrade completes a combo, the combo animation plays and
                            // the camera waits 2 s instead of 1 before leaving the tile.
                            bool comboUpgrade = comboanimation.istoBeUpgradedComboWise(activeTileRow * 5 + activeTileCol);
                            if (comboUpgrade)
                                comboanimation.TimerCoCoCoComboAnimator(1f);

                            float unPauseDelay = 1f;
                            if (comboUpgrade)
                                unPauseDelay = 2f;

                            camMan.unPause(unPauseDelay);
                            Debug.Log("activeTile B" + comboUpgrade);

                            if (!triggeringGame) {
                                gameManager.activeTile[0] = -1;
                                gameManager.activeTile[1] = -1;
                            }

                            showingSingleUpgradeStart = false;
                            showingSingleUpgradeTimerStart = 0f;
                            showingSingleUpgradeLoop = false;
                        }

                        Debug.Log("AReset gameManager.activeTile" + FoundMatch);
                        Debug.Log("gameManager.newWorld[col, row]" + gameManager.newWorld[activeTileCol, activeTileRow] + " gameManager.world[col, row] " + gameManager.world[activeTileCol, activeTileRow]);
                    }

                }
            }

        }

        if (showingSingleUpgradeLoop) {



            if (showingSingleUpgradeAnimationIsPlaying) {
                PlayTileParticles(activeTileCol, activeTileRow);
            } else {
                if (gameManager.newWorld[activeTileCol, activeTileRow] > gameManager.world[activeTileCol, activeTileRow]) {

                    UpgradeWorldStore();
                    InstantiateTile(activeTileCol, activeTileRow, gameManager.world[activeTileCol, activeTileRow], true);
                    showingSingleUpgradeAnimationIsPlaying = true;
                    showingSingleUpgradeAnimationIsPlaying_Timer = 0f;

                } else {
                    showingSingleUpgradeLoop = false;
                    if (showingUpgradeBeforeGoingIntoGame) {

                        GameObject TILE = findTile(activeTileCol, activeTileRow);

                        int potionValue = gameManager.world[activeTileCol, activeTileRow] + 1;
                        if (potionValue > MAX_POTIONNUMBER)
                            potionValue = MAX_POTIONNUMBER;

                        Debug.Log("potionValue" + potionValue);
                        if (gameManager.potions[potionValue] != 0) {

                            setLastPotionIDused(potionValue);
                            UpdatePotionLabels();

                            gameManager.activeTile[0] = activeTileCol;
                            gameManager.activeTile[1] = activeTileRow;

                            triggerGotoSlidesSequence(TILE);
                            triggeringGame = true;
                        } else {
                            noPotionsLeftAnimation(potionValue);

                            if (!triggeringGame) {
                                gameManager.activeTile[0] = -1;
                                gameManager.activeTile[1] = -1;
                            }
                            Debug.Log("activeTile C");
                            Debug.Log("BReset gameManager.activeTile");

                            Tile tl = (Tile)TILE.GetComponent("Tile");
                            camMan.StartWithTarget(activeTileRow * 5 + activeTileCol, tl.getRealCenter(), tl.GetRendererSize(), true);
                        }

                    } else {
                        Debug.Log("activeTile D");

                        if (!triggeringGame) {
                            gameManager.activeTile[0] = -1;
                            gameManager.activeTile[1] = -1;
                        }

                        Debug.Log("CReset gameManager.activeTile");
                        camMan.unPause(0f);


                    }
                }
            }

            if (showingSingleUpgradeAnimationIsPlaying) {
                showingSingleUpgradeAnimationIsPlaying_Timer += Time.deltaTime;
                if (showingSingleUpgradeAnimationIsPlaying_Timer > 1.0f) {
                    showingSingleUpgradeAnimationIsPlaying = false;
                }
            } else {
                showingSingleUpgradeAnimationIsPlaying_Timer = 0f;
            }

        }


    }

    /// <summary>
    /// Stops the upgrade phases and zeroes their timer. Unlike PauseInterupt it leaves activeTile,
    /// triggeringGame and the camera as they are.
    /// </summary>
    public void resetTileUpgradeOrPlayReversiVariables() {

        Debug.Log("activeTile A");
        showingSingleUpgradeTimerStart = 0f;
        showingSingleUpgradeStart = false;
        showingSingleUpgradeLoop = false;
    }

    /// <summary>
    /// Only one object named "tileParticle" exists at a time, so calling this every frame spawns
    /// once. The prefab index is newWorld + 1, so step -1 uses entry 0; TilePartilePrefabs needs
    /// MAX_WORLDCOLOURID + 2 entries.
    /// </summary>
    void PlayTileParticles(int col, int row) {
        GameObject particle = GameObject.Find("tileParticle");
        if (!particle) {
            Tile thetile = (Tile)tiles[col, row].GetComponent("Tile");
            particle = (GameObject)GameObject.Instantiate(TilePartilePrefabs[gameManager.newWorld[col, row] + 1]);
            particle.transform.position = thetile.getRealCenter();
            particle.name = "tileParticle";
        }
    }
    /// <summary>
    /// Same single-instance guard as PlayTileParticles, under the name "MatchThreetileParticle".
    /// </summary>
    void PlayMatchThreeParticles(int col, int row) {
        Debug.Log("===========matchthree===========");
        GameObject particle = GameObject.Find("MatchThreetileParticle");
        if (!particle) {
            Tile thetile = (Tile)tiles[col, row].GetComponent("Tile");
            particle = (GameObject)GameObject.Instantiate(TileParticleMatchThree);
            particle.transform.position = thetile.getRealCenter();
            particle.name = "MatchThreetileParticle";
        }
    }

    /// <summary>
    /// Looks up the renamed tile and adds a Tile component if it lacks one. The camera is aimed at
    /// its centre, and the last argument is true only while the tile can still be upgraded.
    /// </summary>
    void InitialiseCameraZoom(int activeTileCol, int activeTileRow) {
        if (activeTileCol == -1 || activeTileRow == -1) return;

        string name = "pfbTile" + (activeTileRow * 5 + activeTileCol);

        GameObject tileObject = GameObject.Find(name);
        Debug.Log(activeTileCol + "//" + activeTileCol + " tile:" + tileObject);
        Tile thetile = (Tile)tileObject.GetComponent("Tile");
        if (!thetile) {
            thetile = (Tile)tileObject.AddComponent("Tile");
            thetile.worldManager = this;
            thetile.col = activeTileCol;
            thetile.row = activeTileRow;

        }
        Debug.Log(activeTileCol + "//" + activeTileRow + " tile:" + thetile);

		if (gameManager.world[activeTileCol, activeTileRow] < gameManager.MAX_WORLDCOLOURID) {
            camMan.StartWithTarget(activeTileRow * 5 + activeTileCol, thetile.getRealCenter(), thetile.GetRendererSize(), true);
        } else {
            camMan.StartWithTarget(activeTileRow * 5 + activeTileCol, thetile.getRealCenter(), thetile.GetRendererSize(), false);
        }
    }

    /// <summary>
    /// Depth-first flood fill over four neighbours. It marks 1 in blob for every cell connected to
    /// (col,row) with the same newWorld value, and a cell already marked is not entered again.
    /// </summary>
    void MatchBlob(int col, int row, int[,] blob) {
        blob[col, row] = 1;
        int colour = gameManager.newWorld[col, row];
        if (row > 0 && gameManager.newWorld[col, row - 1] == colour && blob[col, row - 1] == 0) MatchBlob(col, row - 1, blob);
        if (row < 4 && gameManager.newWorld[col, row + 1] == colour && blob[col, row + 1] == 0) MatchBlob(col, row + 1, blob);
        if (col > 0 && gameManager.newWorld[col - 1, row] == colour && blob[col - 1, row] == 0) MatchBlob(col - 1, row, blob);
        if (col < 4 && gameManager.newWorld[col + 1, row] == colour && blob[col + 1, row] == 0) MatchBlob(col + 1, row, blob);
    }

	void ShockWave(int col, int row, float p, int idc) {
		int colour = gameManager.newWorld[col, row];
		float p2 = p;
		p2 *= 0.9f;
		if (p2 > 0.2) {
			int tileShape = row * 5 + col;
			if (TileCS[tileShape]) TileCS[tileShape].setPower(p2);

			if (row > 0 && idc == 0) ShockWave(col, row - 1, p2, 1);
			if (row < 4 && idc == 0) ShockWave(col, row + 1, p2, 2);
			if (col > 0		 && (idc == 0 || idc == 1))	ShockWave(col - 1, row, p2, 3);
			if (col < 4		 && (idc == 0 || idc == 1))	ShockWave(col + 1, row, p2, 4);
		}
	}

    /// <summary>
    /// Reacts to a tap on a tile object. While the tutorial is running, tapping the current
    /// tutorial tile marks worldTutorialStage 1 and closes "TutorialA". The tap is then always
    /// forwarded to requestTileUpgradeOrPlayReversiTap2, which repeats the tutorial gate and
    /// applies it.
    /// </summary>
    public void requestTileUpgradeOrPlayReversi(GameObject go) {
        Tile tile = (Tile)go.GetComponent("Tile");
        if (tile) {
            int countint = 0;
            if (tiletappedCount[tile.col, tile.row] == 1)
                countint = 2;
            if (tiletappedCount[tile.col, tile.row] == 0)
                countint = 1;

            tiletappedCount = new int[5, 5];
            tiletappedCount[tile.col, tile.row] = countint;

            bool triggerTile = true;
            if (gameManager.TutorialactiveTileStage < MaxTutorialactiveTileStage && TutorialactiveTile[gameManager.TutorialactiveTileStage] != -1) {
                int Tutorial_row = TutorialactiveTile[gameManager.TutorialactiveTileStage] / 5;
                int Tutorial_col = TutorialactiveTile[gameManager.TutorialactiveTileStage] - (Tutorial_row * 5);
                triggerTile = false;
                if(tile.col == Tutorial_col && tile.row == Tutorial_row){
                    triggerTile = true;
                    gameManager.worldTutorialStage = 1;
                    closePopUpWithID("TutorialA");
                }
            }
            requestTileUpgradeOrPlayReversiTap2(go);
        }
    }


    /// <summary>
    /// Acts as a tap on the tile with the given linear ID. It is used when the "TutorialA" popup is
    /// dismissed, and it also closes the no-potions popup.
    /// </summary>
    void requestSpecificTileUpgradeOrPlayReversi(int ID)
    {
        int row = ID / 5;
        int col = ID - (row * 5);

        string tileName = "pfbTile" + (row * 5 + col);

        Debug.Log("tile name = " + tileName);
        GameObject go = GameObject.Find(tileName);
        requestTileUpgradeOrPlayReversi(go);
        closePopUpWithID("noPotionsLeftPopUp");
    }

    /// <summary>
    /// Opens the floating level panel over a tile, only while the HUD is visible. Any panel already
    /// open is closed first, and the new one is parented under "UI Root".
    /// </summary>
    public void requestTileUpgradeOrPlayReversiTap1(GameObject go) {

		if (hud.IsVisible) {
			closeTileFloatingPanel(go);

			Tile tile = (Tile)go.GetComponent("Tile");
						
			FloatingLevelTilePopup = (GameObject)(GameObject.Instantiate (FloatingLevelTilePopupPrefab));

            setRoot(FloatingLevelTilePopup);
			TilePanelDFforge tpdfg = (TilePanelDFforge)FloatingLevelTilePopup.GetComponent("TilePanelDFforge");
			tpdfg.setTargetAndStuff(tile.getRealCenter(), tile.col, tile.row);

            audioContoller.PlayTileSelected();
	    }
    }

	void closeTileFloatingPanel(GameObject go) {

		if (FloatingLevelTilePopup) {
			TilePanelDFforge tpdfg = (TilePanelDFforge)FloatingLevelTilePopup.GetComponent("TilePanelDFforge");
			tpdfg.close();
		}	
	}

	/// <summary>
	/// Moves a GUI object under "UI Root" and returns that manager's screen size; a null object
	/// gives (0,0).
	/// </summary>
	Vector2 setRoot(GameObject go) {
		if (go) {
			GameObject guiBase = GameObject.Find("UI Root");
			dfGUIManager gui = (dfGUIManager)guiBase.GetComponent("dfGUIManager");
			go.transform.parent = guiBase.transform;
			return gui.GetScreenSize();
		}
		return new Vector2(0, 0);
	}

    /// <summary>
    /// Handles a confirmed tap. Balloon objects are named like "good_balloon_7_number", which
    /// splits on '_' into four parts with "balloon" second, so the tap is redirected to "pfbTile7".
    /// Any name with three or fewer parts is used as it is.
    /// </summary>
    public void requestTileUpgradeOrPlayReversiTap2(GameObject go) {
        Debug.Log("requestTileUpgradeOrPlayReversi,  " + go);
        // detect if came from a balloon
        string[] s = go.name.Split("_"[0]);
        if (s.Length > 3) {
            if (s[1] == "balloon") {
                string nameN = "pfbTile" + s[2];
                Debug.Log("openig from balloon,  " + nameN);
                go = GameObject.Find(nameN);
            }
        }



        if (go) {
            Tile tile = (Tile)go.GetComponent("Tile");

            bool triggerTile = true;
            // While the tutorial runs (stage below 4), only the current tutorial tile may launch
            // anything. Example: at stage 0 only tile 12 (row 2, col 2) passes.
            if (gameManager.TutorialactiveTileStage < MaxTutorialactiveTileStage && TutorialactiveTile[gameManager.TutorialactiveTileStage] != -1) {
                int Tutorial_row = TutorialactiveTile[gameManager.TutorialactiveTileStage] / 5;
                int Tutorial_col = TutorialactiveTile[gameManager.TutorialactiveTileStage] - (Tutorial_row * 5);
                triggerTile = false;
                if (tile.col == Tutorial_col && tile.row == Tutorial_row) {
                    triggerTile = true;
                    gameManager.worldTutorialStage = 1;
                    closePopUpWithID("TutorialA");
                }
            }

            Debug.Log(tile.col    +       ","        +   tile.row);
			if (LIMIT_COMPLETED_SLIDE_AND_GAMEPLAY
				&& tile.col > -1 && tile.row > -1
				&& gameManager.world[tile.col, tile.row] == gameManager.MAX_WORLDCOLOURID)
				triggerTile = false;

            // popBalloon runs before the other conditions. A tile holding a balloon loses one
            // balloon and returns false, so that tap does nothing else, even on a tile the
            // tutorial gate blocks. Only a tile with no balloons left goes on.
            if (popBalloon(tile.col, tile.row) && tile.col > -1 && tile.row > -1 && triggerTile) {

                // Tiles at the maximum step reach the else branch only when
                // LIMIT_COMPLETED_SLIDE_AND_GAMEPLAY is false, and they go to the slides without a
                // potion check.
                if (gameManager.world[tile.col, tile.row] < gameManager.MAX_WORLDCOLOURID) {

                    audioContoller.PlayTileZoom();

                    gameManager.activeTile[0] = tile.col;
                    gameManager.activeTile[1] = tile.row;

                    if (gameManager.newWorld[tile.col, tile.row] > gameManager.world[tile.col, tile.row] &&
						SHOULD_UPDATE_BEFORE_PLAY)
				 {
                        showingSingleUpgradeStart = true;
                        showingUpgradeBeforeGoingIntoGame = true;
                        camMan.GoToTargetSetup(tile.realCenter);

                    } else {
                        int potionValue = 0;
                        if (potionValue > MAX_POTIONNUMBER)
                            potionValue = MAX_POTIONNUMBER;

                        // Playing needs at least one full special potion of droplets in
                        // potions[0]. With a threshold of 3, a pool of 2 shows the no-potions
                        // animation and clears the active tile. The droplets themselves are
                        // deducted in Start when the game returns.
                        if (gameManager.potions[potionValue] >= gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion) {
                            camMan.GoToTargetSetup(tile.realCenter);

                            gameManager.activeTile[0] = tile.col;
                            gameManager.activeTile[1] = tile.row;
                            gameManager.SlideRefID = 0;

                            Debug.Log("Playing game trigger" + tile.col + "," + tile.row + "potionValue   "+ potionValue);
                            triggerGotoSlidesSequence(go);
                            triggeringGame = true;
                            // decreasePotions animates the pool-0 icon and marks a -1 display
                            // offset so the label reads one potion less until the scene changes.
                            decreasePotions(potionValue);

                            setLastPotionIDused(potionValue);
                            UpdatePotionLabels();
                        } else {

                            noPotionsLeftAnimation(potionValue);

                            gameManager.activeTile[0] = -1;
                            gameManager.activeTile[1] = -1;
                        }
                    }
                } else {
                    gameManager.activeTile[0] = tile.col;
                    gameManager.activeTile[1] = tile.row;
                    gameManager.SlideRefID = 0;

                    triggerGotoSlidesSequence(tile.gameObject);
                    triggeringGame = true;
                    camMan.GoToTargetSetup(tile.realCenter);
                }
            }
        }
    }

    /// <summary>
    /// newWorld is the target step and world the displayed step. Each of these two methods raises
    /// its grid at the active tile by one, never past MAX_WORLDCOLOURID.
    /// </summary>
    void UpgradeNewWorldStore() {

        Debug.Log("Trying to Upgrade " + gameManager.activeTile[0] + "," + gameManager.activeTile[1]);
        if (gameManager.newWorld[gameManager.activeTile[0], gameManager.activeTile[1]] < gameManager.MAX_WORLDCOLOURID)
            gameManager.newWorld[gameManager.activeTile[0], gameManager.activeTile[1]]++;

    }

    void UpgradeWorldStore() {
        if (gameManager.world[gameManager.activeTile[0], gameManager.activeTile[1]] < gameManager.MAX_WORLDCOLOURID)
           gameManager.world[gameManager.activeTile[0], gameManager.activeTile[1]]++;

    }

    /// <summary>
    /// Builds reusable tween configs: a white tint that ping-pongs six times to flash a selected
    /// tile, an opacity ping-pong of four iterations, and an endless white ping-pong (-1
    /// iterations) for the tutorial tile.
    /// </summary>
    void InitialiseTweens() {

        tileSelectionTweenConfig = new GoTweenConfig();
        tileSelectionTweenConfig.setEaseType(GoEaseType.QuadInOut);

        tileSelectionTweenConfig.materialColor(Color.white, "_Color", false);
        tileSelectionTweenConfig.setIterations(tileSelectionTweenConfigIterations, GoLoopType.PingPong);

        tileSelectionFailedTweenConfig = new GoTweenConfig();
        tileSelectionFailedTweenConfig.setEaseType(GoEaseType.QuadInOut);

        tileSelectionFailedTweenConfig.floatProp("Opacity", 0.0f, false);
        tileSelectionFailedTweenConfig.setIterations(4, GoLoopType.PingPong);

        tutorialTileSelectionTweenConfig = new GoTweenConfig();
        tutorialTileSelectionTweenConfig.setEaseType(GoEaseType.QuadInOut);

        tutorialTileSelectionTweenConfig.materialColor(Color.white, "_Color", false);
        tutorialTileSelectionTweenConfig.setIterations(-1, GoLoopType.PingPong);

    }

	/// <summary>
	/// Sweeps a highlight over all 25 tiles in five waves starting at tile 20 (row 4, col 0); the
	/// waves hold 1, 3, 5, 7 and 9 tiles, and -1 only pads the rows. A new wave starts every 0.2 s.
	/// Each tile runs a chain: 3 s to white, 0.1 s to grey, 0.4 s white, 0.2 s grey, 1.6 s to 0.7
	/// white, 0.4 s grey, then a 0.6 s pause.
	/// </summary>
	IEnumerator highlightALLworldTilesAnimated() {
		int highlightWorldTilesSeq = 0;
		float iterationtime = 0.2f;
		float tweenlength = 0.4f;
		GoTweenConfig gotoWhite = new GoTweenConfig();
		gotoWhite.setEaseType(GoEaseType.QuadInOut);
		float whitefactor = 1f;
		gotoWhite.materialColor(new Color(whitefactor, whitefactor, whitefactor), "_Color", false);
		gotoWhite.setIterations(1);
		GoTweenConfig gotoWhiteLess = new GoTweenConfig();
		gotoWhiteLess.setEaseType(GoEaseType.QuadInOut);
		whitefactor = 0.7f;
		gotoWhiteLess.materialColor(new Color(whitefactor, whitefactor, whitefactor), "_Color", false);
		gotoWhiteLess.setIterations(1);
		GoTweenConfig gotoBlack = new GoTweenConfig();
		gotoBlack.setEaseType(GoEaseType.QuadInOut);
		gotoBlack.materialColor(Color.grey, "_Color", false);
		gotoBlack.setIterations(1);

        int[,] seq = new int[,] { { 20, -1, -1, -1, -1, -1, -1, -1, -1, -1 } , 
            { 21, 15, 16, -1, -1, -1, -1, -1, -1, -1 }  , 
            { 10, 11, 12, 22, 17, -1, -1, -1, -1, -1 }  , 
            { 5 , 6 , 7 , 8 , 23, 18, 13, -1, -1, -1 }  , 
            { 0 , 1 , 2 , 3 , 4 , 24, 19, 14, 9 , -1 }   };

		while (highlightWorldTilesSeq < 5) {
			for (int i = 0; i < 10; i++) {
				if (seq[highlightWorldTilesSeq, i] > -1) {
					GoTween PreTween = new GoTween(TileCS[seq[highlightWorldTilesSeq, i]].transform, 3, gotoWhite);
					GoTween PreTween2 = new GoTween(TileCS[seq[highlightWorldTilesSeq, i]].transform, 0.1f, gotoBlack);
					GoTween Tween = new GoTween(TileCS[seq[highlightWorldTilesSeq, i]].transform, tweenlength, gotoWhite);
					GoTween Tween2 = new GoTween(TileCS[seq[highlightWorldTilesSeq, i]].transform, (tweenlength) / 2, gotoBlack);
					GoTween Tween3 = new GoTween(TileCS[seq[highlightWorldTilesSeq, i]].transform, (tweenlength) * 4, gotoWhiteLess);
					GoTween Tween4 = new GoTween(TileCS[seq[highlightWorldTilesSeq, i]].transform, tweenlength, gotoBlack);
					GoTweenChain Chain = new GoTweenChain(new GoTweenCollectionConfig().setIterations(1));

					Chain.append(PreTween).append(PreTween2).append(Tween).append(Tween2).append(Tween3).append(Tween4);
					Chain.appendDelay(0.6f);
					Chain.play();
					Chain.autoRemoveOnComplete = true;
				}
			}

			highlightWorldTilesSeq++;
			yield return new WaitForSeconds(iterationtime);
		}
	}

    /// <summary>
    /// Flashes the tile and arms the 3 s countdown. Calling it again restarts the countdown from 3
    /// s.
    /// </summary>
    void triggerGotoSlidesSequence(GameObject go) {
        Go.to(go.transform, tileSelectionTweenConfigTime, tileSelectionTweenConfig);

        ShouldRunGoToAnalysisSceneTimer = true;
        GoToAnalysisSceneTimer = 3f;
    }
    /// <summary>
    /// When the countdown expires, droplet rewards still flying (named "is_Animating") of type 0
    /// are credited as one potion each, capped. With a threshold of 3 and cap 15, a pool of 13 plus
    /// one flying reward gives 16, clamped to 15.
    /// </summary>
    private void GoToAnalysisSceneTimerRun() {
        if (ShouldRunGoToAnalysisSceneTimer) {
            GoToAnalysisSceneTimer -= Time.deltaTime;
            if (GoToAnalysisSceneTimer < 0) {
                ShouldRunGoToAnalysisSceneTimer = false;

                int specialRewardsCollected = 0;
                GameObject[] objectlist = GameObject.FindGameObjectsWithTag("DropletReward");

                foreach (GameObject ob in objectlist) {
                    if (ob.name == "is_Animating") {
                        DropletAwardController DAC = ob.GetComponent<DropletAwardController>();
                        if (DAC.getPotionType() == 0) {
                            specialRewardsCollected += 1;
                        }
                    }
                }
                gameManager.potions[0] += specialRewardsCollected * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;

                if (gameManager.potions[0] > MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion)
                    gameManager.potions[0] = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
                GoToAnalysisScene();
            }
        }
    }

    /// <summary>
    /// Leaves only while not paused and with an active tile, so PauseInterupt cancels a pending
    /// launch. The Reversi level is calculated before the scene change.
    /// </summary>
    void GoToAnalysisScene() {
        if (!paused && gameManager.activeTile[0] > -1 && gameManager.activeTile[1] > -1) {
            gameManager.ReversiReturnSuccessfully = -1;

            if (potionShouldUpdateID > -1) {
                potionShouldUpdate = 0;
                potionShouldUpdateID = -1;
            }

            gameManager.CalculateReversiLevel();
            if (SHOULDFADESCENES) {
                GameObject ssf = (GameObject)Instantiate(ScreeShotFadePrefab);
                ScreenShotLoader ssc = (ScreenShotLoader)ssf.GetComponent("ScreenShotLoader");
                ssc.setSceneID(1);
            } else {
                if (DEBUG_SKIP_GAME) {
                    gameManager.GoToStory(); 
                } else {
                    Debug.Log("Going to analysis scene. triggeringGame: " + triggeringGame);

                    gameManager.GoToAnalysisScene(triggeringGame);

                }
            }
        }
    }

    void findSlideSuccessesAndPopulateBalloons() {

        for (int i = 0; i < 25; i++) {
            string canidateString = ZooManager.instance.GetRewardForTile(i);
            string[] canidateList = canidateString.Split(","[0]);

            if (canidateList.Length > 0) {
                int alreadyGot = 0;
                int alreadyGotBad = 0;
                for (int k = 0; k < canidateList.Length; k++) {

                    string candidate = canidateList[k].Replace(" ", string.Empty);

                    if (candidate.StartsWith("N")) {
                        alreadyGot += 1;
                    }
                    if (candidate.StartsWith("B")) {
                        alreadyGotBad += 1;
                    }
                }

                int row = i / 5;
                int col = i - (row * 5);

                gameManager.balloons[col, row] += alreadyGot;
                gameManager.balloonsBad[col, row] += alreadyGotBad;

                gameManager.ResetZooniverseRecentSlides (i);


            }
        }

    }

    /// <summary>
    /// Gives each tile at most one balloon object. When bad balloons outnumber good ones the tile
    /// gets a bad balloon, otherwise a good one; good 1 and bad 2 gives a bad balloon. A tile that
    /// already has either balloon is skipped. The balloon shares the tile's layer, so tile raycasts
    /// also hit it.
    /// </summary>
    void checkandGenerateSingleBalloonsinWorld() {
        if (updatedBalloons) {
            updatedBalloons = false;
            for (int i = 0; i < 5; i++) {
                for (int j = 0; j < 5; j++) {


                    if (gameManager.balloons[i, j] > 0 || gameManager.balloonsBad[i, j] > 0) {

                        GameObject tileToAttach = GameObject.Find("pfbTile" + (j * 5 + i));


                        bool isNegative = false;
                        if (gameManager.balloons[i, j] < gameManager.balloonsBad[i, j])
                            isNegative = true;

                        float ballScale = 2f;

                        if (tileToAttach) {
                            BoxCollider realcoll = tileToAttach.collider as BoxCollider;
                            GameObject tempBalloon = GameObject.Find("good_balloon_" + (j * 5 + i) + "_number");
                            GameObject tempBalloonBad = GameObject.Find("bad_balloon_" + (j * 5 + i) + "_number");

                            if (!tempBalloon && !tempBalloonBad) {

								if (!isNegative && gameManager.balloons[i, j] > 0) {
									tempBalloon = (GameObject)GameObject.Instantiate(balloonPrefab);
									tempBalloon.transform.parent = tileToAttach.transform;
									tempBalloon.transform.localScale = new Vector3(ballScale, ballScale, ballScale);
									tempBalloon.name = "good_balloon_" + (j * 5 + i) + "_number";
									BoxCollider bc = (BoxCollider)tempBalloon.AddComponent("BoxCollider");
									tempBalloon.transform.localPosition = realcoll.center + new Vector3(-30, -30, 20);
									bc.size = new Vector3(4, 42.7f, 4);
									tempBalloon.layer = tileToAttach.layer;
								}
								if (isNegative && gameManager.balloonsBad[i, j] > 0) {
									tempBalloonBad = (GameObject)GameObject.Instantiate(badBalloonPrefab);
									tempBalloonBad.transform.parent = tileToAttach.transform;
									tempBalloonBad.transform.localScale = new Vector3(ballScale, ballScale, ballScale);
									tempBalloonBad.name = "bad_balloon_" + (j * 5 + i) + "_number";
									BoxCollider bcc = (BoxCollider)tempBalloonBad.AddComponent("BoxCollider");
									tempBalloonBad.transform.localPosition = realcoll.center + new Vector3(-30, -30, 20);
									bcc.size = new Vector3(4, 42.7f, 4);
									tempBalloonBad.layer = tileToAttach.layer;
								}
                            }
                        }
                    }
                }
            }
        } else if(updatedBalloonsTimerSet){
            updatedBalloonsTimer-=Time.deltaTime;
            if (updatedBalloonsTimer < 0) {
                updatedBalloons = true;
                updatedBalloonsTimerSet = false;
            }
        }

    }


    /// <summary>
    /// Pops one balloon and returns false, so the tap does nothing else. The collider is removed
    /// and the object renamed, so it can be neither tapped nor found again while it animates away.
    /// Returns true only for a tile with no balloons at all.
    /// </summary>
    bool popBalloon(int col, int row) {
        if (gameManager.balloons[col, row] > 0 || gameManager.balloonsBad[col, row] > 0) {
            bool match3balloon = false;
            GameObject tileToAttach = GameObject.Find("pfbTile" + (row * 5 + col));
            if (tileToAttach) {

                GameObject tempBalloon = GameObject.Find("good_balloon_" + (row * 5 + col) + "_number");
                GameObject tempBalloonBad = GameObject.Find("bad_balloon_" + (row * 5 + col) + "_number");

                if (tempBalloon) {

                    BoxCollider bc = (BoxCollider)tempBalloon.GetComponent("BoxCollider");
                    GameObject.Destroy(bc);

                    Balloon ss = (Balloon)tempBalloon.GetComponent("Balloon");
                    ss.killWithDelayAndAnimation(2.4f, "flyaway");
                    tempBalloon.name = "animating now";
                    gameManager.balloons[col, row] -= 1;
                    if (gameManager.balloons[col, row] < 0)
                        gameManager.balloons[col, row] = 0;

                    // Random.Range with int bounds excludes the upper bound, so the bonus is 0, 1
                    // or 2. The matching special pool 1..3 gains one whole potion, and the sprite
                    // shows the same index.
                    int randonmBonusNumber = UnityEngine.Random.Range(0, 3);
                    if (gameManager.ShouldShowPopUpForBalloonAward) {
                        openPopUpWithID("balloontapped_"+ (randonmBonusNumber + 1));
                        gameManager.ShouldShowPopUpForBalloonAward =false; 
                    }

                    updatePotionToNextLevel(randonmBonusNumber + 1);

                    Tile tile = (Tile)tileToAttach.GetComponent("Tile");
                    showAdditionalReversiSprite(randonmBonusNumber, tile.getRealCenter() + new Vector3(-20f, 10, 20f));
                    // After 0.8 s the balloon pass runs again, so a tile with more balloons shows
                    // the next one.
                    SetLookAgainForBalloonsTimer(0.8f);
                    return false;
                }

                if (tempBalloonBad) {

                    BoxCollider bc = (BoxCollider)tempBalloonBad.GetComponent("BoxCollider");
                    GameObject.Destroy(bc);

                    GameObject fx = GameObject.Find(tempBalloonBad.transform.parent.name + "/" + tempBalloonBad.name + "/BlackBalloon_LightningFX");
                    GameObject subfx = GameObject.Find(tempBalloonBad.transform.parent.name + "/" + tempBalloonBad.name + "/BlackBalloon_LightningFX/SubEmitter_Lightning");
                    ParticleSystem ps = (ParticleSystem)fx.GetComponent("ParticleSystem");
                    ParticleSystem pss = (ParticleSystem)subfx.GetComponent("ParticleSystem");

                    Balloon ss = (Balloon)tempBalloonBad.GetComponent("Balloon");
                    ss.killWithDelayAndAnimation(2.4f, "burst");
                    tempBalloonBad.name = "animating now";
                    gameManager.balloonsBad[col, row] -= 1;
                    if (gameManager.balloonsBad[col, row] < 0)
                        gameManager.balloonsBad[col, row] = 0;

                    // On the first bad balloon the penalty waits for the warning popup to be
                    // dismissed (see popupDissmissed); afterwards one potion is removed at once.
                    if (gameManager.ShouldShowPopUpForBadBalloonAward) {
                        openPopUpWithID("AlertPopUp_blackBalloon");
                        gameManager.ShouldShowPopUpForBadBalloonAward = false;
                    } else {
                        decreasePotionsWithShake(currentWorldColourID + 1);
                    }

                    pss.Play();
                    ps.Play();

                    SetLookAgainForBalloonsTimer(1.2f);
                    return false;

                }

                if (match3balloon) {
                    UpdatePotionLabels();
                }
            }
        }

        return areThereNoMoreBalloonsLeftOnThisTile(col, row);

    }

    /// <summary>
    /// True only when both the good and the bad balloon counts for the tile are zero.
    /// </summary>
    bool areThereNoMoreBalloonsLeftOnThisTile(int col, int row) {
        if (gameManager.balloonsBad[col, row] > 0) {
            return false;
        }
        if (gameManager.balloons[col, row] > 0) {
            return false;
        }

        return true;
    }
    void showAdditionalReversiSprite(int id, Vector3 pos) {
        GameObject tS = (GameObject)Instantiate(ReversiSpritePrefab);
        tS.transform.position = pos;
        ReversiPotionSpriteUpgrade tSpUp = (ReversiPotionSpriteUpgrade)tS.GetComponent("ReversiPotionSpriteUpgrade");
        tSpUp.changeSprite(id);
    }

    /// <summary>
    /// After the delay, checkandGenerateSingleBalloonsinWorld rebuilds missing balloons.
    /// </summary>
    public void SetLookAgainForBalloonsTimer(float delay) {
        updatedBalloonsTimer = delay;
        updatedBalloonsTimerSet = true;
    }



    /// <summary>
    /// Turns reward entries for indices 0..4 into droplets. Each comma-separated entry starting
    /// with "N" adds one good droplet and each starting with "B" one bad droplet. Indices 1..3 map
    /// to droplet types 1..3 and index 4 to type 0. Entries are then cleared by status, and the
    /// reward display refreshes.
    /// </summary>
    void findSlideSuccessesAndPopulateDroplets() {

        for (int i = 0; i < 5; i++) {
            string canidateString = ZooManager.instance.GetRewardForTile(i);
            string[] canidateList = canidateString.Split(","[0]);

            if (canidateList.Length > 0) {

                for (int k = 0; k < canidateList.Length; k++) {

                    int alreadyGot = 0;
                    int alreadyGotBad = 0;
                    string candidate = canidateList[k].Replace(" ", string.Empty);

                    if (candidate.StartsWith("N")) {
                        alreadyGot += 1;
                    }
                    if (candidate.StartsWith("B")) {
                        alreadyGotBad += 1;
                    }

                    int dropletType = i;

                    if (i == 4) {
                        dropletType = 0;
                    }

                    // Index 0 picks a random type from a list that holds 0 twice plus each
                    // activated special type. With only the first activated, the list is [0,0,1]
                    // and type 0 has a two-in-three chance.
                    if (i == 0) {// if row==0 select withing available reversi options
                        List<int> numbers = new List<int>();
                        numbers.Add(0);
                        numbers.Add(0);
                        if (gameManager.reversiSpecialPotionsActivated[0] == 1)
                            numbers.Add(1);
                        if (gameManager.reversiSpecialPotionsActivated[1] == 1)
                            numbers.Add(2);
                        if (gameManager.reversiSpecialPotionsActivated[2] == 1)
                            numbers.Add(3);
                        
                        int numberOfRandomOptions = numbers.Count;
                        dropletType = numbers[UnityEngine.Random.Range(0, numberOfRandomOptions)];
                        Debug.Log(numbers+"======"+ numberOfRandomOptions);
                    }

                    gameManager.droplets[dropletType] += alreadyGot;
                    gameManager.dropletsBad[dropletType] += alreadyGotBad;
                }
            }
        }

        gameManager.RemoveAllRecentSlidesWithRewardStatus("N");
        gameManager.RemoveAllRecentSlidesWithRewardStatus("B");

        RefreshDroplets();
    }

    /// <summary>
    /// Collects the on-screen reward: it starts the reward's fly-to-potion animation and removes
    /// one droplet of its type, clamped at 0. For type 0, if the pool plus any type-0 rewards
    /// reaches the cap, the spare type-0 droplets are moved to activated special types, or dropped
    /// when the first special is not activated.
    /// </summary>
    public void TapDroplets() {
        Debug.Log("TapDroplets");
        GameObject tempReward = GameObject.Find("DropletReward");
        if (tempReward) {

            DropletAwardController DAC = (DropletAwardController)tempReward.GetComponent("DropletAwardController");
            DAC.gotoPotion();

            int dropletTypeColected = DAC.getPotionType();
            gameManager.droplets[dropletTypeColected] -= 1;
            if (gameManager.droplets[dropletTypeColected] < 0)
                gameManager.droplets[dropletTypeColected] = 0;

            if (dropletTypeColected == 0) {

                int specialRewardsCollected = 0;
                bool recentColected = false;
                GameObject tempReward_isAnimating = GameObject.Find("is_Animating");
                if (tempReward_isAnimating) {
                    GameObject[] objectlist = GameObject.FindGameObjectsWithTag("DropletReward");

                    foreach (GameObject ob in objectlist) {

                        DropletAwardController DAC2 = ob.GetComponent<DropletAwardController>();
                        if (DAC2.getPotionType() == 0) {
                            specialRewardsCollected += gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
                        }
                    }
                }
                if (specialRewardsCollected + gameManager.potions[0] >= MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion) {
                    recentColected = true;
                }
                if (recentColected) {
                    if (gameManager.reversiSpecialPotionsActivated[0] == 1) {
                        divideLivesExeciveDropletReserve();
                    }
                    else {
                        gameManager.droplets[0] = 0;
                    }
                }
            }
        }



 
        // The explanation popup depends on which panel RefreshDroplets left visible: online when
        // slide checks are pending, offline otherwise.
        if (DropletRewardOnline.Opacity > 0f)
            openPopUpWithID("SlideComparisonExplanation");
        if (DropletRewardOffline.Opacity > 0f)
            openPopUpWithID("OfflineExplanation");

        audioContoller.PlayBubbleSelected();
        closePopUpWithID("TutorialPotionAwards");

        RefreshDroplets();
    }

    /// <summary>
    /// Works only while the HUD is visible and no reward object exists. It spawns at most one
    /// reward of a random type that still has droplets and whose pool is below the cap. Each spawn
    /// counts towards the "Community Match!" (1) and "Harmony" (10) achievements. Offline, only the
    /// offline panel shows.
    /// </summary>
    public void RefreshDroplets() {
        if(hud.IsVisible) { 
        GameObject tempReward = GameObject.Find("DropletReward");

        DropletRewardOnline.Opacity = 0.0f;
        DropletRewardOffline.Opacity = 0.0f;

        if (!tempReward) {

            DropletRewardButton.Opacity = 1f;

			// The reward button stays hidden until at least one slide has been analysed.
			if (gameManager.slidesAnalysed == 0) DropletRewardButton.Opacity = 0f;

            DropletRewardOnline.Opacity = 1f;
            DropletRewardOffline.Opacity = 0f;

                Debug.Log("gameManager.AreSlideRewardChecksPendingOnAnyTile() is returning " + gameManager.AreSlideRewardChecksPendingOnAnyTile());
            
                if(!gameManager.AreSlideRewardChecksPendingOnAnyTile()) DropletRewardOnline.Opacity = 0f;

                List<int> numbersPositive = new List<int>();
            int specialPotionsMax = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;

            // A full special pool cannot take more droplets, so its spare droplets are moved to
            // the special types first.
            if (gameManager.potions[0] == specialPotionsMax) {
                divideLivesExeciveDropletReserve();
            }

            if (gameManager.droplets[0] > 0 && gameManager.potions[0] < specialPotionsMax)
                numbersPositive.Add(0);
            if (gameManager.droplets[1] > 0 && gameManager.potions[1] < specialPotionsMax)
                numbersPositive.Add(1);
            if (gameManager.droplets[2] > 0 && gameManager.potions[2] < specialPotionsMax)
                numbersPositive.Add(2);
            if (gameManager.droplets[3] > 0 && gameManager.potions[3] < specialPotionsMax)
                numbersPositive.Add(3);

            int NumberOfNumbers2 = numbersPositive.Count;

            isconnected = gameManager.isOnline;

            if (isconnected) {

                if (NumberOfNumbers2 > 0) {

                    gameManager.dropletsEarned++;
                    if (gameManager.dropletsEarned == 1) {
                        am.ActivateAchievement("Community Match!");
                    }
                    if (gameManager.dropletsEarned == 10) {
                        am.ActivateAchievement("Harmony");
                    }

					// After more than three Reversi wins the well-analysed popup is suppressed;
					// otherwise it shows once, and its dismissal opens "TutorialPotionAwards".
					if (gameManager.reversiLevelsWon > 3)
						gameManager.ShouldShowPopUpWellAnalysedPopup = false;

                    if (gameManager.ShouldShowPopUpWellAnalysedPopup) {
                        openPopUpWithID("AlertPopUp_WellAnalysed");
                    }
                    gameManager.ShouldShowPopUpWellAnalysedPopup = false;

                    DropletRewardButton.Opacity = 0f; // hide potion button for now

                    int DropletType = numbersPositive[UnityEngine.Random.Range(0, NumberOfNumbers2)];
                    if (gameManager.droplets[DropletType] > 0) {
                        tempReward = (GameObject)GameObject.Instantiate(DropletRewardPrefab);
                        tempReward.name = "DropletReward";
                        setRoot(tempReward);
                        DropletAwardController DAC = (DropletAwardController)tempReward.GetComponent("DropletAwardController");
                        DAC.setPotiontype(DropletType);
                    }
                }
            } else {
                DropletRewardOnline.Opacity = 0f;
                DropletRewardOffline.Opacity = 1f;
            }
        }
        }
    }

    /// <summary>
    /// With more than 3 type-0 droplets, each pass moves one to every activated special type,
    /// stopping at 3 or after 50 passes. Example: 7 with two activated gives 5, then 3. With 3 or
    /// fewer, up to 30 random tries pick type 1 or 2 and move one droplet only if that type is
    /// activated.
    /// </summary>
    private void divideLivesExeciveDropletReserve() {
        if (gameManager.droplets[0] > 3) {
            for (int i = 0; gameManager.droplets[0] > 3 && i < 50; i++) {
                int counter = 0;
                if (gameManager.reversiSpecialPotionsActivated[0] == 1) {
                    gameManager.droplets[1] += 1;
                    counter++;
                }
                if (gameManager.reversiSpecialPotionsActivated[1] == 1) {
                    gameManager.droplets[2] += 1;
                    counter++;
                }
                if (gameManager.reversiSpecialPotionsActivated[2] == 1) {
                    gameManager.droplets[3] += 1;
                    counter++;
                }
                gameManager.droplets[0] -= counter;
            }
        }
        else {
            for (int i = 0; gameManager.droplets[0] > 0 && i < 30; i++) {
                int randSpecPot = UnityEngine.Random.Range(0, 2);
                if (gameManager.reversiSpecialPotionsActivated[randSpecPot] == 1) {
                    gameManager.droplets[randSpecPot + 1] += 1;
                    gameManager.droplets[0] -= 1;
                }
            }
        }
    }

	/// <summary>
	/// Adds one droplet to a pool. Going over the cap clamps the pool, shows word popup 6 and
	/// returns false. For pools 1..3 the whole-potion count is copied to reversiSpecialPotions.
	/// Pool 0 also spawns the increase particle.
	/// </summary>
	public bool updatePotion(int ID) {

        gameManager.potions[ID] += 1;

		int specialPotionsMax = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
		int negativePotionsMax = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
        if (ID == 0) {
            increasePotionsParticle();
            if (gameManager.potions[ID] > specialPotionsMax) {
                gameManager.potions[ID] = specialPotionsMax;
                wordspopup.newWordPopUpbyID(6, true); 
                return false;
            }
        }

        if (ID > 0 && gameManager.potions[ID] > negativePotionsMax) {
            gameManager.potions[ID] = negativePotionsMax;
            wordspopup.newWordPopUpbyID(6, true); 
            return false;
        }
		if (ID > 0) {
			int[] result = converdropletsIntoPotionNumber(gameManager.potions[ID]);
			gameManager.reversiSpecialPotions[ID - 1] = result[0];
		}

        UpdatePotionLabels();
        wordspopup.newWordPopUpbyID(4, true);  
        return true;
    }

    /// <summary>
    /// Like updatePotion, but adds a whole potion's worth. With a threshold of 3 and cap 15, a pool
    /// of 13 becomes 16, is clamped to 15 and returns false.
    /// </summary>
    public bool updatePotionToNextLevel(int ID) {
        gameManager.potions[ID] += gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;

        int specialPotionsMax = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
        int negativePotionsMax = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
        if (ID == 0) {
            increasePotionsParticle();
            if (gameManager.potions[ID] > specialPotionsMax) {
                gameManager.potions[ID] = specialPotionsMax;
                wordspopup.newWordPopUpbyID(6, true); 
                return false;
            }
        }

        if (ID > 0 && gameManager.potions[ID] > negativePotionsMax) {
            gameManager.potions[ID] = negativePotionsMax;
            wordspopup.newWordPopUpbyID(6, true); 
            return false;
        }
        if (ID > 0) {
            int[] result = converdropletsIntoPotionNumber(gameManager.potions[ID]);
            gameManager.reversiSpecialPotions[ID - 1] = result[0];
        }

        UpdatePotionLabels();
        wordspopup.newWordPopUpbyID(4, true); 
        return true;
    }

    /// <summary>
    /// Second element of converdropletsIntoPotionNumber: the partial fill level of the current
    /// bottle.
    /// </summary>
    public int getPotionBottleState(int ID) {
        int[] result = converdropletsIntoPotionNumber(gameManager.potions[ID]);
        return result[1];
    }

    /// <summary>
    /// Returns {whole potions, partial fill level}. With a threshold of 3 and n = 7: levels 2, dd
    /// 2.333, (0.333 * 10) / 3 = 1.11, floored to 1, giving {2,1}. n = 5 gives {1,2}, n = 3 gives
    /// {1,0}, and n of 0 or less gives {0,0}.
    /// </summary>
    int[] converdropletsIntoPotionNumber(int n) {
        int dropletThreshold = gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
        if (n > 0) {
            int levels = n / dropletThreshold;
            float dd = (float)n / (float)dropletThreshold;
            float fDropletCal = (dd - (float)levels) * 10 / dropletThreshold;
            int dropletCal = (int)Mathf.Floor(fDropletCal);
            Debug.Log(levels + "====" + dd + "====" + dropletCal + "====fDropletCal" + fDropletCal);
            return new int[] { levels, dropletCal };
        }
        else
            return new int[2];
    }

    /// <summary>
    /// Pool 0's label shows whole potions plus any pending offset; a negative count reads "∞".
    /// Pools 1..3 also copy their whole counts back into gameManager.reversiSpecialPotions before
    /// their labels are set.
    /// </summary>
    void UpdateSpecialPotionLabels() {
        int[] result = converdropletsIntoPotionNumber(gameManager.potions[0]);
        int number = result[0];

        updatePotionLevel(-1, result[0], result[1]);

        potionLabels[0].Text = number >= 0 ? "" + number.ToString() : "inf";
        if (potionShouldUpdateID == 0) number += potionShouldUpdate;
        potionLabels[0].Text = number >= 0 ? "" + number.ToString() : "∞";
		

        for (int i = 0; i < 3; i++) {
            result = converdropletsIntoPotionNumber(gameManager.potions[i + 1]);
            number = result[0];


            gameManager.reversiSpecialPotions[i] = number;

            updatePotionLevel(i, result[0], result[1]);

            SpecialpotionLabels[i].Text = number >= 0 ? "" + number.ToString() : "inf";
            SpecialpotionLabels[i].Opacity = 1f;
        }

        UpdateSpecialPotionsActive();
    }

    /// <summary>
    /// Shows at most one of the four "lable" sprites under "Potion {ID+1}", so ID -1 targets
    /// "Potion 0". lable0 means empty, lable1 and lable2 are partial levels 1 and 2, and lable3
    /// means whole potions with no partial. A partial level of 3 or more shows none.
    /// </summary>
    void updatePotionLevel(int ID, int number, int level) {

        for (int i = 0; i < 4; i++) {

            GameObject go2 = GameObject.Find("UI Root/HUD/Potions/Potion " + (ID + 1) + "/lable" + i);
            dfSprite sprite = (dfSprite)go2.GetComponent("dfSprite");
            sprite.IsVisible = false;

            if (i == 0 && level == 0 && number == 0) {// normal set to zero
                sprite.IsVisible = true;
            }
            if (i == 1 && level == 1) {// first potion level
                sprite.IsVisible = true;
            }
            if (i == 2 && level == 2) {// second potion level
                sprite.IsVisible = true;
            }
            if (i == 3 && level == 0 && number > 0) {// all potions
                sprite.IsVisible = true;
            }
        }
    }

    /// <summary>
    /// Special potions that are not activated are dimmed to 0.33 opacity and lose their buy
    /// buttons.
    /// </summary>
    void UpdateSpecialPotionsActive() {
        for (int i = 0; i < 3; i++) {
            GameObject go = GameObject.Find("UI Root/HUD/Potions/Potion " + (i + 1));
            dfButton bu = (dfButton)go.GetComponent("dfButton");
            if (gameManager.reversiSpecialPotionsActivated[i] == 0) {
                bu.Opacity = 0.33f;
                togglePotionButtons(i + 1, false);
            }
            else {
                bu.Opacity = 1f;
                togglePotionButtons(i + 1, true);
            }
        }
    }
    /// <summary>
    /// With no network the buttons are always hidden. With SHOULD_LIMIT_SPECIAL_POTIONS on, they
    /// are also hidden while the pool holds any droplets.
    /// </summary>
    void togglePotionButtons(int i, bool b) {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            b = false;

        GameObject go = GameObject.Find("UI Root/HUD/Potions/Potion " + i + "/PotionButton");
        dfButton bu = (dfButton)go.GetComponent("dfButton");

        GameObject go2 = GameObject.Find("UI Root/HUD/Potions/PotionButtonBack " + i);
        dfButton bu2 = (dfButton)go2.GetComponent("dfButton");

        if (b) {

            bu2.IsVisible = true;
            bu.IsVisible = true;

            if (gameManager.potions[i] > 0 && SHOULD_LIMIT_SPECIAL_POTIONS)
            {
                bu2.IsVisible = false;
                bu.IsVisible = false;
            }

        } else {
            bu2.IsVisible = false;
            bu.IsVisible = false;
        }
    }

    /// <summary>
    /// Pool 0's buy buttons show only while it is below the cap. With MAX_POTIONNUMBER 1 the loop
    /// handles index 0 only, and the special labels refresh afterwards.
    /// </summary>
    void UpdatePotionLabels() {
         
        for (int i = 0; i < MAX_POTIONNUMBER; i++) {


            int PotionCount = gameManager.potions[i];

            if (i > 0 && PotionCount == MAX_NUMBER_OF_POTIONS && 
                gameManager.ShouldShowPopUpForMaxAmountOfPotionReached) {

                gameManager.ShouldShowPopUpForMaxAmountOfPotionReached = false;
                openPopUpWithID("AlertPopUp_MaxPotionsReached");

            }

            if (i==0) {
                GameObject go = GameObject.Find("UI Root/HUD/Potions/Potion " + i + "/PotionButton");
                dfButton bu = (dfButton)go.GetComponent("dfButton");

                GameObject go2 = GameObject.Find("UI Root/HUD/Potions/PotionButtonBack " + i);
                dfButton bu2 = (dfButton)go2.GetComponent("dfButton");
                if (PotionCount < MAX_NUMBER_OF_POTIONS*gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion)
                {
                    bu2.IsVisible = true;
                    bu.IsVisible = true;
                }
                else
                {
                    bu2.IsVisible = false;
                    bu.IsVisible = false;

                }
            }
        }

        UpdateSpecialPotionLabels();
    }

    void setLastPotionIDused(int p) {
        int i = 0;
        potionanimator.jumpPotion(i);
        gameManager.LastPotionIDused = i;
    }

    void decreasePotions(int p) {
		int i = 0;
        potionanimator.jumpPotion(i);

		if (gameManager.potions[i] < 0)
			gameManager.potions[i] = 0;
            
        potionShouldUpdate = -1;
        potionShouldUpdateID = i;
        UpdatePotionLabels();
    }

    /// <summary>
    /// Removes one potion's worth from pool 0, clamped at 0, and shakes its icon. With a threshold
    /// of 3, a pool of 4 becomes 1.
    /// </summary>
    void decreasePotionsWithShake(int p) {
        int i = 0;
        potionanimator.shakePotion(i);
        gameManager.potions[i]-=gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
        if (gameManager.potions[i] < 0)
            gameManager.potions[i] = 0;
		UpdatePotionLabels();
	}
    /// <summary>
    /// Adds num whole potions to pool 0, capped; the gift popup passes 5, which with a threshold of
    /// 3 adds 15 droplets.
    /// </summary>
    void increasePotions(int p, int num) {
        int i = 0;

        Debug.Log("INCREASE POTIONS");
        potionanimator.jumpPotion(i);
        upgradePotionsAnimation(i);
        gameManager.potions[i]+=num*gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion ;
        if (gameManager.potions[i] > MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion)
            gameManager.potions[i] = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;
        UpdatePotionLabels();

        increasePotionsParticle();
        wordspopup.newWordPopUpbyID(4, false);  
    }

    /// <summary>
    /// Converts the first potion button's GUI position into a world point 100 units in front of the
    /// main camera, and parents the particle to the camera so it stays on screen.
    /// </summary>
    void increasePotionsParticle() {
        GameObject particle = (GameObject)(Instantiate(potionIncreaseParicle));
        Vector3 screenpos = Camera.main.ScreenToWorldPoint(new Vector3((potionButtons[0].transform.position.x + 0.62f) * Screen.width, (potionButtons[0].transform.position.y+0.5f*2) / 2 * Screen.height, 100.0f));
        particle.transform.parent = Camera.main.transform;
        particle.transform.position = screenpos;
    }


    /// <summary>
    /// Shakes the pool-0 icon. The no-potions popup opens only for the first two occurrences,
    /// counted on GameManager across scenes.
    /// </summary>
    void noPotionsLeftAnimation(int p) {
        int i = 0;

        potionanimator.shakePotion(i);

        if(gameManager.noPotionsLeftPopUpCount<2)
            openPopUpWithID("noPotionsLeftPopUp");

        gameManager.noPotionsLeftPopUpCount++;
    }

    void upgradePotionsAnimation(int p) {
        int i = 0;
        potionanimator.jumpPotion(i);
    }

    void animateBottomPotions() {
        PotionButtonGraphic.IsVisible = false;
        for (int i = 0; i < MAX_POTIONNUMBER; i++) {

            potionanimator.jumpPotionLoop(i);

            PotionButtonGraphic.Text = PotionButtonGraphicText;
            PotionButtonGraphic.IsVisible = true;

            PotionButtonGraphic.Position = new Vector2(potionButtons[i].Position.x, -155f);

        }
    }

    /// <summary>
    /// Ignored while a game launch is pending. The string is parsed with int.Parse, so non-numeric
    /// text throws. Pool 0 maps to slide set 4, and the scene goes straight to analysis.
    /// </summary>
    public void PotionTapped(string id) {
        if (!triggeringGame) {
            int ID = int.Parse(id);

            Debug.Log("should PotionTapped" + ID + ",  " + currentWorldColourID);
            gameManager.LastPotionIDused = ID;
            gameManager.DirectlyGoneIntoSlideAnalysisFromWorld = true;
            gameManager.LastPotionIDused = ID;
            gameManager.SlideRefID = ID;
            if (ID == 0) {
                gameManager.SlideRefID = 4;// SpecialPotionSlide
            }
            closePopUpWithID("noPotionsLeftPopUp");
            Debug.Log("Going to analysis scene. triggeringGame: " + triggeringGame);
            gameManager.GoToAnalysisScene(triggeringGame);

        }

    }

    void intiGrey() {
        camMan.blockTouches = true;

        colourWorldForGreyFade = new GameObject();
        colourWorldForGreyFade.name = "colourWorldForGreyFade";
        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < 5; j++) {
                InstantiateTileForBegingIntro(j, i, goToGreyStep, false);
            }
        }
        colourWorldForGreyFade.transform.position = new Vector3(-7.450464f, 20f, 7.450464f);
        float scale = 1.08f;
        colourWorldForGreyFade.transform.localScale = new Vector3(scale, scale, scale);
    }


    void runGrey() {
        goToGreyTimer += Time.deltaTime;
        if (goToGreyTimer > 2.3) {
            float scale = 0.95f;
            colourWorldForGreyFade.transform.localScale = Vector3.Lerp(colourWorldForGreyFade.transform.localScale,
                new Vector3(scale, scale, scale), Time.deltaTime * 4.5f);
            colourWorldForGreyFade.transform.position = Vector3.Lerp(colourWorldForGreyFade.transform.position,
                new Vector3(2, -100, -2), Time.deltaTime * 0.30f);

            if (colourWorldForGreyFade.transform.position.y < -80f) {
                GOTOGREY = false;
                GameObject.Destroy(colourWorldForGreyFade);
                camMan.blockTouches = false;
            }
        }
    }

    void InstantiateTileForBegingIntro(int col, int row, int upgradeStep, bool isNew) {
        string tileName = "pfbTile" + (row * 5 + col);
        string upgradeName = tileName;

        char tileLetter1 = (char)(upgradeStep + 66);
        char tileLetter2 = (char)(upgradeStep + 98);
        string path = "Upgrade" + tileLetter1 + "/" + upgradeName + tileLetter2;
        GameObject tileObject = (GameObject)GameObject.Instantiate(Resources.Load(path));

        tileObject.name = "Dummy" + (row * 5 + col);

        tileObject.transform.parent = colourWorldForGreyFade.transform;

        string dressing = tileName + "/Tile" + row + col + "_Dressing";

        var dressGO = GameObject.Find(dressing);
        if (dressGO) {
            var anims = dressGO.GetComponentsInChildren<Animator>();
            foreach (Animator anim in anims) {
                if (anim) {
                    anim.Play("Static", -1, 0f);
                }
            }
        }
    }


    /// <summary>
    /// The ID is cleared after opening, so the popup shows once per request.
    /// </summary>
    void triggerWorldPopupWithThisIDFromStart() {
        if (gameManager.triggerWorldPopupWithThisID.Length > 0) {
            openPopUpWithID(gameManager.triggerWorldPopupWithThisID);
            gameManager.triggerWorldPopupWithThisID = string.Empty;
        }
    }

	/// <summary>
	/// Touch blocking follows the result: touches stay blocked only while a popup actually opened.
	/// </summary>
	public void openPopUpWithID(string id) {
		if (popMan.openPopUp(id)) {
			camMan.blockTouches = true;
		} else {
			camMan.blockTouches = false;
		}
	}

    void closePopUpWithID(string id)
    {
        popMan.closePopUpWithID(id);

    }

	/// <summary>
	/// Every dismissal unblocks touches before its follow-up runs. A black balloon applies the
	/// penalty held back by popBalloon, the gift adds five potions, well-analysed chains to
	/// "TutorialPotionAwards", and "TutorialA" acts as a tap on the current tutorial tile.
	/// </summary>
	public void popupDissmissed(string n) {
		Debug.Log("[Potions] popupDissmissed, n=" + n);
        camMan.blockTouches = false;

        if (n == "AlertPopUp_blackBalloon") {
            decreasePotionsWithShake(currentWorldColourID + 1);
        }
        if (n == "AlertPopUp_5GiftyPotions") {
            increasePotions(0, 5);
            UpdatePotionLabels();
        }
        if (n == "AlertPopUp_WellAnalysed") {
            openPopUpWithID("TutorialPotionAwards");
        }
        if (n == "TutorialA") {
            gameManager.worldTutorialStage = 1;
            requestSpecificTileUpgradeOrPlayReversi(TutorialactiveTile[gameManager.TutorialactiveTileStage]);

        }
        
		if (n == "AlertPopUp_matchThree") {
			openPopUpWithID("AlertPopUp_matchThree");
		}
	}

    public void popUpEnded(string n) {
    }

	/// <summary>
	/// Either reset confirmation, when accepted, opens "BlackOut"; its custom trigger then calls
	/// resetWorld.
	/// </summary>
	public void popupDissmissedOptions(string n, bool b) {
		Debug.Log(n + "popupEnded With options" + b);
		camMan.blockTouches = false;

		if (n == "ResetPopUp" && b) {// confirmation popup
			openPopUpWithID("BlackOut");
		}
		if (n == "ResetPopUpSure" && b) {// second confirmation popup
			openPopUpWithID("BlackOut");
		}
	}

	public void popUpCustomTrigger(string name) {
		if (name == "BlackOut") {
			resetWorld();
		}
	}


    public void hasBeenUnPaused() {
    }

    /// <summary>
    /// Cancels everything in progress: active tile, pending launch and upgrade phases, then
    /// releases and resets the camera. With paused set, GoToAnalysisScene refuses to leave until
    /// UNPauseInterupt.
    /// </summary>
    public void PauseInterupt() {

        Debug.Log("PauseInterupt");
        camMan.blockTouches = true;
        paused = true;

        gameManager.activeTile[0] = -1;
        gameManager.activeTile[1] = -1;
        triggeringGame = false;

        Debug.Log("activeTile F");
        showingSingleUpgradeTimerStart = 0f;
        showingSingleUpgradeStart = false;
        showingSingleUpgradeLoop = false;
        camMan.unPause(0f);
        camMan.GotoReset();
    }

    public void UNPauseInterupt() {
        camMan.blockTouches = false;
        paused = false;
    }

    public void homeButtonPressed() {
        Debug.Log("Home Button Pressed");

        if (SHOULDFADESCENES) {
            GameObject ssf = (GameObject)Instantiate(ScreeShotFadePrefab);
            ScreenShotLoader ssc = (ScreenShotLoader)ssf.GetComponent("ScreenShotLoader");
            ssc.setSceneID(2);
        } else {
            goHome();
        }

    }

    public void gotoHelp() {
        gameManager.GoToHelpScene();
    }

    public void goHome() {
        gameManager.GoToStartScene();
    }

    public void BlockTouches(bool b) {
        camMan.blockTouches = b;
    }

    void tiggerTurorialFirstLaunch() {
        if (gameManager.worldTutorialStage == 0) {
            int Tutorial_row = TutorialactiveTile[gameManager.TutorialactiveTileStage] / 5;
            int Tutorial_col = TutorialactiveTile[gameManager.TutorialactiveTileStage] - (Tutorial_row * 5);

            openPopUpWithID("TutorialA");
            GameObject HighlightTileObject = (GameObject)Instantiate(HighLightTileObjectPrefab);

            string name = "pfbTile" + (Tutorial_row * 5 + Tutorial_col);
			GameObject TILE = GameObject.Find(name);
			Go.to(TILE.transform, 0.5f, tutorialTileSelectionTweenConfig);

            Tile thetile = (Tile)TILE.GetComponent("Tile");
            HighlightTileObject.transform.position = thetile.getRealCenter() + new Vector3(0, -7f, 0);
        }
    }

    /// <summary>
    /// While the tutorial runs, it spawns a highlight marker 7 units below the target tile's centre
    /// and starts the endless flash tween on that tile. "TutorialA" opens only at stage 0.
    /// </summary>
    void TutorialactiveTileManager() {
		if (gameManager.TutorialactiveTileStage < MaxTutorialactiveTileStage) {
            int Tutorial_row = TutorialactiveTile[gameManager.TutorialactiveTileStage] / 5;
            int Tutorial_col = TutorialactiveTile[gameManager.TutorialactiveTileStage] - (Tutorial_row * 5);

            if (gameManager.TutorialactiveTileStage == 0) {
                openPopUpWithID("TutorialA");
            }

            GameObject HighlightTileObject = (GameObject)Instantiate(HighLightTileObjectPrefab);
            
            string name = "pfbTile" + (Tutorial_row * 5 + Tutorial_col);
			GameObject TILE = GameObject.Find(name);
			Go.to(TILE.transform, 0.5f, tutorialTileSelectionTweenConfig);

            Tile thetile = (Tile)TILE.GetComponent("Tile");
            HighlightTileObject.transform.position = thetile.getRealCenter() + new Vector3(0, -7f, 0);
        }
    }

    public void hideNormalUIelements(bool b) {
        hud.IsVisible = b;
    }

    /// <summary>
    /// Creates the end-of-world UI once, found later by its name "endUI", and draws it at z-index 8
    /// under "UI Root".
    /// </summary>
    public void openEndWorldUI() {
        GameObject oo = GameObject.Find("endUI");
        if (!oo) {
            oo = (GameObject)Instantiate(EndOfGameHUDprefab);
            oo.name = "endUI";
            dfPanel ee = (dfPanel)oo.GetComponent("dfPanel");
            ee.zindex = 8;
            setRoot(oo);
        }
    }

    public bool ShouldWeTriggerEndAnimation() {

        bool endw = comboanimation.CheckforEndWorldAnimation();
        if (endw) hud.IsVisible = false;
        return endw;
    }

    /// <summary>
    /// The end UI opens only when no popup is blocking touches.
    /// </summary>
    public void testForendOfgame() {
        if (!camMan.blockTouches) {
            openEndWorldUI();
        }
    }

    /// <summary>
    /// Sets every cell of both grids back to -1, rebuilds the base tiles, restores the HUD, removes
    /// the end UI, clears the reset request and fills pool 0 to the cap.
    /// </summary>
    void resetWorld() {
        for (int j = 0; j < 5; j++) {
            for (int i = 0; i < 5; i++) {

                gameManager.world[i, j] = -1;
                gameManager.newWorld[i, j] = -1;

                InstantiateStartTile(i, j);
            }
        }
        hud.IsVisible = true;
        GameObject oo = GameObject.Find("endUI");
        GameObject.Destroy(oo);
        gameManager.askedToResetGame = 0;

        gameManager.potions[0] = MAX_NUMBER_OF_POTIONS * gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion;

        UpdatePotionLabels();
    }



    /// <summary>
    /// A lowest world step above -1 means every tile has been upgraded at least once. That awards
    /// "The First Step" the first time only.
    /// </summary>
    public void checkForWorldColourUpgrade() {

        if (!gameManager.TheFirstStepAch) {
            findCurrentWorldColourID();
            if (currentWorldColourID > -1) {
                gameManager.TheFirstStepAch = true;
                am.ActivateAchievement("The First Step");
            }
        }
    }

    /// <summary>
    /// The first and second world completions award different achievements, and the count then
    /// selects the next Reversi starting level.
    /// </summary>
    public void TriggerEndofWorldAchievement() {

        if (AchievementsGO) {
            if (gameManager.CompleteWorldCount == 0) am.ActivateAchievement("Champion Of The Odds");
            if (gameManager.CompleteWorldCount == 1) am.ActivateAchievement("Extraoddinary");
            gameManager.CompleteWorldCount++;
            setNewStartLevelForRevesi();
        }
    }

    /// <summary>
    /// Indexes the start-level table by the completion count, clamped to the last entry. With three
    /// entries and a count of 5, index 2 is used.
    /// </summary>
    void setNewStartLevelForRevesi() {
        int arrayLength = gameManager.CompleteWorldCountNEWREVERSILEVELSTART.Length;
        int choosenID = 0;
        if (gameManager.CompleteWorldCount < arrayLength) {
            choosenID = gameManager.CompleteWorldCount;
        } else {
            choosenID = arrayLength - 1;
        }

        gameManager.SetreversiLevelProgress(gameManager.CompleteWorldCountNEWREVERSILEVELSTART[choosenID]);
        gameManager.SetreversiLevelToServe(gameManager.CompleteWorldCountNEWREVERSILEVELSTART[choosenID]);

    }

}
