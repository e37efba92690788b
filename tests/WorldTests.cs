// The world map, run through the host's World scene: entering it, tile taps, balloons, droplet
// rewards, potions, popups, the end of the world and its reset, the HUD buttons, the bird and audio.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test reaches the World scene through Enter: it boots the start scene, sets GameManager
/// state, clears Engine.Errors, loads World and runs one Step. Return does the same as though a
/// level had just been won or lost on a tile. The test then acts with Play.Do clicks, presses and
/// waits, or with Press, which sends a message to the World Manager and steps once. Assertions read
/// GameManager.instance, scene objects and achievements stored in PlayerPrefs. Tile pfbTileN stands
/// for [col,row] with N = row*5 + col; potions[0] counts in steps of three, shown as a third on the
/// HUD label; and static settings a test changes are set back in finally.
/// </summary>
public class WorldTests
{
	/// <summary>
	/// Read on each use so it follows the instance of the current boot.
	/// </summary>
	static GameManager gm { get { return GameManager.instance; } }

	// The world entered as a player enters it: the start scene first (it makes the persistent
	// objects and the achievements manager), then the world with the state setup gives.
	static void Enter(Action<GameManager> setup = null, bool tutorialDone = true)
	{
		Play.Boot();
		// These two stages are the values the tests treat as a finished tutorial; with false,
		// TutorialA shows and only tile 12 plays.
		if (tutorialDone) { gm.TutorialactiveTileStage = 5; gm.worldTutorialStage = 1; }
		// Runs after those defaults so setup can override them, and before World loads so the
		// scene starts from this state.
		setup?.Invoke(gm);
		// Cleared so an empty Engine.Errors judges only the World scene and not the start boot.
		Engine.Errors.Clear();
		Engine.LoadNow(Engine.SceneIndex("World"));
		Engine.Step();
	}

	// Back from a level played on tile (col,row): won or lost.
	static void Return(int col, int row, bool won, Action<GameManager> setup = null)
	{
		// Won is stored as 1 and lost as 0; once World has handled the result it sets the flag and
		// activeTile[0] back to -1.
		Enter(g => { g.activeTile = new[] { col, row }; g.ReversiReturnSuccessfully = won ? 1 : 0; setup?.Invoke(g); });
	}

	static bool Exists(string name) { return GameObject.Find(name) != null; }

	/// <summary>
	/// An achievement counts as unlocked when its "Achievement_" key holds 1.
	/// </summary>
	static bool Achieved(string name) { return PlayerPrefs.GetInt("Achievement_" + name, 0) == 1; }

	/// <summary>
	/// A 5 by 5 array indexed [col,row] with every cell set to value; Grid(-1) is what the reset
	/// leaves in world and newWorld.
	/// </summary>
	static int[,] Grid(int value) { int[,] g = new int[5, 5]; for (int c = 0; c < 5; c++) for (int r = 0; r < 5; r++) g[c, r] = value; return g; }

	static void Press(string method, object arg = null) { Play.Find<WorldManager>("World Manager").SendMessage(method, arg); Engine.Step(); }

	/// <summary>
	/// Stops after 300 frames so a scene that never loads fails the assert instead of hanging the
	/// test.
	/// </summary>
	static void WaitFor(string scene) { for (int i = 0; i < 300 && Application.loadedLevelName != scene; i++) Engine.Step(); Assert.Equal(scene, Application.loadedLevelName); }

	[Fact]
	public void EnteringBuildsTheTilesFromTheSavedWorldAndShowsThePotions()
	{
		Enter(g => g.world[0, 0] = g.newWorld[0, 0] = 2);
		for (int id = 0; id < 25; id++) Assert.NotNull(Play.Find<Tile>("pfbTile" + id));
		Assert.False(Exists("pfbTile0/Tile00_Dressing"));		// replaced by its UpgradeD prefab
		Assert.True(Exists("pfbTile1/Tile01_Dressing"));
		Assert.True(Play.Find<dfControl>("HUD").IsVisible);
		// The count shows potions[0] divided by three: the default 15 reads "5", and 9 reads "3"
		// in the droplet test.
		Assert.Equal("5", Play.Find<dfLabel>("UI Root/HUD/Potions/Potion 0/Count").Text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AWonLevelUpgradesThePlayedTileStepByStepAndCostsAPotion()
	{
		// newWorld is set to 1 after the shared 0, so the win raises it to 2 while world catches
		// up one level about every 1.1 s.
		Return(2, 2, true, g => { g.world[2, 2] = g.newWorld[2, 2] = 0; g.newWorld[2, 2] = 1; g.NumberOfWorldTilesUpgraded = 24; });
		// A level costs 3 from potions[0]: 15 becomes 12.
		Assert.Equal(15 - 3, gm.potions[0]);
		Assert.Equal(2, gm.newWorld[2, 2]);
		Play.Do("wait 1.1");
		Assert.Equal(1, gm.world[2, 2]);
		Assert.True(Exists("wordPopup_LAND IMPROVED"));
		// Already set after the first step, with the upgraded count starting at 24; the second
		// step brings it to 26.
		Assert.True(Achieved("The Odds Are With You"));
		Play.Do("wait 1.1");
		Assert.Equal(2, gm.world[2, 2]);
		Assert.Equal(26, gm.NumberOfWorldTilesUpgraded);
		Play.Do("wait 0.1");
		Assert.Equal(-1, gm.activeTile[0]);
		Assert.Equal(-1, gm.ReversiReturnSuccessfully);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALostLevelZoomsOutAndCostsAPotionClampedAtZero()
	{
		// 2 minus the cost of 3 would be -1, so it is clamped to 0.
		Return(1, 3, false, g => g.potions[0] = 2);
		Assert.Equal(0, gm.potions[0]);
		Assert.Equal(-20f, Camera.main.transform.position.x);		// over tile 16
		Play.Do("wait 3");
		Assert.InRange(Camera.main.transform.position.x, -0.5f, 0.5f);
		// A lost level leaves the tile at -1.
		Assert.Equal(-1, gm.world[1, 3]);
		Assert.Equal(-1, gm.activeTile[0]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TappingATileShowsItsLevelPanelAndThreeSecondsLaterTheAnalysis()
	{
		Enter(g => g.SetAnalysisIntroShown(true));
		// Tile 7 is row 1, column 2 (7 = 1*5 + 2), so activeTile becomes {2, 1}.
		Play.Do("click pfbTile7");
		Assert.Equal("LEVEL", Play.Find<dfLabel>("TilePanel(Clone)/Title").Text);
		Assert.Equal(new[] { 2, 1 }, gm.activeTile);
		Assert.Equal(15, gm.potions[0]);		// charged when the level result comes back
		Play.Do("wait 2.5");
		// Still in World at 2.5 s; Analysis follows, marked as entered through the game flow,
		// unlike the potion-button path.
		Assert.Equal("World", Application.loadedLevelName);
		WaitFor("Analysis");
		Assert.True(gm.analysisEnteredViaGameFlow);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WithoutEnoughDropletsTheTilePlaysNothingAndTheOutOfPotionsPopupShowsTwice()
	{
		// Two is less than the 3 a level costs.
		Enter(g => g.potions[0] = 2);
		for (int i = 0; i < 3; i++)
		{
			Play.Do("click pfbTile7");
			Assert.Equal(-1, gm.activeTile[0]);
			// The popup opens on the first two short taps only, yet noPotionsLeftPopUpCount still
			// reaches 3.
			Assert.Equal(i < 2, Exists("noPotionsLeftPopUp"));
			Play.Do("press noPotionsLeftPopUp popUpDissmissedByUserOKAY");
			Play.Do("wait 0.6");
		}
		Assert.Equal(3, gm.noPotionsLeftPopUpCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DuringTheTutorialOnlyTheTutorialTilePlaysAndItsTapClosesTutorialA()
	{
		Enter(null, false);
		Assert.True(Exists("TutorialA"));
		// While the tutorial runs, tile 7 is ignored and only the centre tile 12, at [2,2], plays.
		Play.Do("click pfbTile7");
		Assert.Equal(-1, gm.activeTile[0]);
		Play.Do("click pfbTile12");
		Assert.Equal(new[] { 2, 2 }, gm.activeTile);
		Assert.Equal(1, gm.worldTutorialStage);
		Play.Do("wait 1");
		Assert.False(Exists("TutorialA"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AGoodBalloonPopsOnTheFirstTapAndItsPotionStays()
	{
		// Tile 3 is [3,0].
		Enter(g => g.balloons[3, 0] = 1);
		Assert.True(Exists("pfbTile3/good_balloon_3_number"));
		Play.Do("click pfbTile3");
		Assert.Equal(-1, gm.activeTile[0]);		// the tap only popped the balloon
		Assert.Equal(0, gm.balloons[3, 0]);
		// The special potion won is the index that holds 1; its popup is numbered index + 1, and
		// it fills potions[index + 1] with 3, one potion.
		int won = Array.IndexOf(gm.reversiSpecialPotions, 1);
		Play.Do("press balloontapped_" + (won + 1) + " popUpDissmissedByUserOKAY");
		Play.Do("wait 2.5");
		Assert.False(Exists("animating now"));
		Play.Do("click pfbTile3");		// no balloon left: the tile plays; the HUD refresh keeps the potion
		Assert.Equal(new[] { 3, 0 }, gm.activeTile);
		Assert.Equal(1, gm.reversiSpecialPotions[won]);
		Assert.Equal(3, gm.potions[won + 1]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABadBalloonCostsAPotionAfterItsAlertTheFirstTimeAndAtOnceAfter()
	{
		// Tile 20 is [0,4].
		Enter(g => g.balloonsBad[0, 4] = 2);
		Assert.True(Exists("pfbTile20/bad_balloon_20_number"));
		Play.Do("click pfbTile20");
		Assert.True(Exists("AlertPopUp_blackBalloon"));
		// The first tap only opens the alert; the 3 is taken when it is okayed, so 15 becomes 12.
		Assert.Equal(15, gm.potions[0]);
		Play.Do("press AlertPopUp_blackBalloon popUpDissmissedByUserOKAY");
		Assert.Equal(12, gm.potions[0]);
		Play.Do("wait 1.3");
		Play.Do("click pfbTile20");
		// After the alert, a tap takes 3 at once (12 to 9), clears the balloon and plays no level.
		Assert.Equal(9, gm.potions[0]);
		Assert.Equal(0, gm.balloonsBad[0, 4]);
		Assert.Equal(-1, gm.activeTile[0]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AMatchedSlideBecomesADropletThatFliesToItsPotion()
	{
		// With one recent slide and slidesAnalysed at 1, entering gives droplets[0] a value of 1.
		Enter(g => { g.AddZooniverseRecentSlides("N-10221-z1", 4); g.potions[0] = 6; g.slidesAnalysed = 1; });
		Assert.Equal(1, gm.droplets[0]);
		Assert.True(Exists("UI Root/DropletReward/Drop 0"));
		Press("TapDroplets");
		Assert.Equal(0, gm.droplets[0]);
		Play.Do("wait 2");
		// The collected droplet adds 3: 6 becomes 9, which the label shows as "3".
		Assert.Equal(9, gm.potions[0]);
		Assert.Equal("3", Play.Find<dfLabel>("UI Root/HUD/Potions/Potion 0/Count").Text);
		Assert.True(Achieved("Community Match!"));
		Play.Do("wait 5");
		Assert.False(Exists("is_Animating"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OfflineNoDropletRewardShowsAndTheOfflineIndicatorDoes()
	{
		// Reachability is static on Engine, so it is set back in finally for the other tests.
		Engine.Reachability = NetworkReachability.NotReachable;
		try
		{
			Enter(g => g.AddZooniverseRecentSlides("N-10221-z1", 4));
			Assert.False(Exists("DropletReward"));
			Assert.Equal(1f, Play.Find<dfPanel>("DropletRewardOffline").Opacity);
			// Offline, the droplet is still counted but not offered; only the offline panel shows.
			Assert.Equal(1, gm.droplets[0]);
		}
		finally { Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	[Fact]
	public void APotionButtonOpensTheAnalysisWhichReturnsToTheWorld()
	{
		Enter(g => g.SetAnalysisIntroShown(true));
		Press("PotionTapped", 0);
		WaitFor("Analysis");
		// The potion button sets SlideRefID to 4 and does not mark the entry as game flow.
		Assert.Equal(4, gm.SlideRefID);
		Assert.False(gm.analysisEnteredViaGameFlow);
		((MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(AnalysisUI))).SendMessage("OnOooopsError");
		WaitFor("World");
	}

	[Fact]
	public void PopupDismissalsDoWhatTheWorldManagerSays()
	{
		Enter(g => g.potions[0] = 3);
		Press("openPopUpWithID", "AlertPopUp_5GiftyPotions");
		Play.Do("press AlertPopUp_5GiftyPotions popUpDissmissedByUserOKAY");
		Assert.Equal(15, gm.potions[0]);		// five potions, capped at five
		Play.Do("wait 0.1");
		Press("openPopUpWithID", "AlertPopUp_WellAnalysed");
		Assert.Equal("Well Analysed!", Play.Find<dfLabel>("AlertPopUp_WellAnalysed/TextAnalysed/Label_Title").Text);
		Play.Do("press AlertPopUp_WellAnalysed popUpDissmissedByUserOKAY");
		// Okaying Well Analysed opens TutorialPotionAwards.
		Assert.True(Exists("TutorialPotionAwards"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheLastUpgradeEndsTheWorldAndTheResetPopupsStartItAgain()
	{
		// Every tile is at 6 except [4,4] at 5, so winning there is the last upgrade in the world.
		Return(4, 4, true, g => { g.world = Grid(6); g.newWorld = Grid(6); g.world[4, 4] = g.newWorld[4, 4] = 5; g.potions[0] = 3; });
		Play.Do("wait 3.5");
		Assert.Equal(6, gm.world[4, 4]);
		Assert.True(Achieved("The First Step"));
		Assert.True(Achieved("Champion Of The Odds"));
		Assert.Equal(1, gm.CompleteWorldCount);
		// Ending the world counts one completion, sets askedToResetGame to 1, hides the HUD and
		// shows endUI.
		Assert.Equal(1, gm.askedToResetGame);
		Assert.False(Play.Find<dfControl>("HUD").IsVisible);
		Assert.True(Exists("endUI"));
		Engine.LoadNow(Engine.SceneIndex("World"));		// the end UI comes back until the reset
		Play.Do("wait 0.1");
		Assert.True(Exists("endUI"));
		Press("openPopUpWithID", "ResetPopUp");
		// Yes blacks out the screen, and 1.1 s later every tile is -1, potions[0] is 15 and
		// askedToResetGame is 0.
		Play.Do("press ResetPopUp popUpDissmissedByUserYES");
		Assert.True(Exists("BlackOut"));
		Play.Do("wait 1.1");
		Assert.Equal(Grid(-1), gm.world);
		Assert.Equal(Grid(-1), gm.newWorld);
		Assert.Equal(15, gm.potions[0]);
		Assert.Equal(0, gm.askedToResetGame);
		Assert.False(Exists("endUI"));
		Assert.True(Play.Find<dfControl>("HUD").IsVisible);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheWorldSharePostsTheWorldNameItIsGiven()
	{
		// Cleared first because FB is static and Assert.Single needs exactly this one post.
		FB.Posts.Clear();
		Play.Boot();
		Play.Find<FBManager>("FBManager").sendEndofWorldToWall("Two", 0);
		Engine.Step();
		Assert.StartsWith("I just completed the World Two in", Assert.Single(FB.Posts).LinkDescription);
	}

	[Fact]
	public void PauseCancelsTheLevelAboutToStartAndHomeHelpAndEscapeLeave()
	{
		Enter(g => { g.AddZooniverseRecentSlides("N-10221-z1", 4); g.potions[0] = 6; });
		Play.Do("click pfbTile7");
		// Pausing after the tap stops tile 7's level from loading, even 3.5 s later.
		Press("PauseInterupt");
		Play.Do("click pfbTile8");		// touches are blocked while paused
		Assert.Equal(-1, gm.activeTile[0]);
		Play.Do("wait 3.5");
		Assert.Equal("World", Application.loadedLevelName);
		Press("UNPauseInterupt");
		Press("TapDroplets");		// a droplet collected after the cancelled level counts once
		Play.Do("wait 2");
		Assert.Equal(9, gm.potions[0]);
		// Home and Escape lead to Start and help leads to AnalysisInfoPage; each later check
		// enters World again with a new boot.
		Press("homeButtonPressed");
		WaitFor("Start");
		Enter();
		Press("gotoHelp");
		WaitFor("AnalysisInfoPage");
		Enter();
		Play.Do("key Escape");
		WaitFor("Start");
	}

	[Fact]
	public void TheBirdShowsOnceGotAndSavedAudioSettingsMuteTheWorld()
	{
		// Sound off mutes the sound and water sources, while music stays on.
		Enter(g => { g.soundOn = false; g.musicOn = true; });
		SkinnedMeshRenderer bird = Play.Find<SkinnedMeshRenderer>("RewardBird");
		Assert.False(bird.enabled);
		WorldAudio audio = Play.Find<WorldAudio>("AudioController");
		Assert.True(audio.as_soundFX.mute && audio.as_waterLoop.mute);
		Assert.False(audio.as_music.mute);
		gm.GotTheBird = true;
		// The bird renderer is off until GotTheBird is set and is on within 4.5 s.
		Play.Do("wait 4.5");
		Assert.True(bird.enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FillSpritesFollowTheDropletsOfAPotion()
	{
		Enter(g => g.potions[2] = 4);
		Assert.True(Play.Find<dfSprite>("UI Root/HUD/Potions/Potion 2/lable1").IsVisible);
		// Each call moves potion 2 to its next fill sprite, and after two calls
		// reversiSpecialPotions[1], the slot for potions[2], is 2.
		Play.Find<WorldManager>("World Manager").updatePotion(2);
		Assert.True(Play.Find<dfSprite>("UI Root/HUD/Potions/Potion 2/lable2").IsVisible);
		Play.Find<WorldManager>("World Manager").updatePotion(2);
		Assert.True(Play.Find<dfSprite>("UI Root/HUD/Potions/Potion 2/lable3").IsVisible);
		Assert.Equal(2, gm.reversiSpecialPotions[1]);
		// At 15 the potion is full: updatePotion returns false and leaves the count unchanged.
		gm.potions[2] = 15;
		Assert.False(Play.Find<WorldManager>("World Manager").updatePotion(2));
		Assert.Equal(15, gm.potions[2]);
	}
}
