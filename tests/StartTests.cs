// The start menu, story, daily login, achievements, rate prompt and Facebook flows, run through the host's scenes.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game through Play and Engine, then asserts on scene objects,
/// GameManager.instance, ConfigParams, Engine.Reported, Engine.Errors and FB. Play.Do takes command
/// strings such as "press &lt;object&gt; &lt;method&gt; [arg]", "key", "click" and "wait
/// &lt;seconds&gt;". Most tests begin with BootMenu, which logs FB out, clears its posts, boots and
/// waits three seconds, so the start panel exists before anything is pressed. GameManager.instance,
/// ConfigParams and FB are static and outlive a test. Tests that change ConfigParams set the old
/// value back, and ANewDay and RateNever share one data folder across several boots to act as later
/// launches.
/// </summary>
public class StartTests
{
	/// <summary>
	/// Kept in quotes, like the other multi-word names passed to Play.Do, so the name with its
	/// spaces and parentheses reads as a single argument.
	/// </summary>
	const string StartPanel = "\"Start Panel(Clone)\"";

	// Boots the start scene with Facebook logged out and waits until the splash has gone.
	static void BootMenu(string dataPath = null)
	{
		// FB is static, so a login or posts left by an earlier test would otherwise change the
		// buttons shown and the FB.Posts counts asserted later.
		FB.Logout();
		FB.Posts.Clear();
		// A null dataPath boots with the default store; a given folder lets a test boot again onto
		// the same saved data.
		Play.Boot(null, dataPath);
		// Three seconds is enough for the splash to go; the launch test checks that it is gone by
		// then.
		Play.Do("wait 3");
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so an inactive object counts as absent here.
	/// </summary>
	static bool Exists(string name) { return GameObject.Find(name) != null; }

	/// <summary>
	/// Unlike Exists, the object must be found and must carry a dfControl; the result is that
	/// control's visibility.
	/// </summary>
	static bool Visible(string name) { return Play.Find<dfControl>(name).IsVisible; }

	[Fact]
	public void LaunchShowsTheSplashThenTheStartPanelWithTheSlideCounter()
	{
		FB.Logout();
		// Booted without the three-second wait, so the splash can be seen before the start panel.
		Play.Boot();
		Assert.True(Exists("Splash(Clone)/loader"));
		Assert.False(Exists("Start Panel(Clone)"));
		Play.Do("wait 3");
		Assert.False(Exists("Splash(Clone)"));
		Assert.Equal("…", Play.Find<dfLabel>("Num Slides Analysed Label").Text);
		// Loading scene 0 again, then expecting exactly one AchievementsManager and one FBManager,
		// shows the start scene makes no second copy of these objects.
		Engine.LoadNow(0);
		Play.Do("wait 1");
		Assert.Single(Object.FindObjectsOfType(typeof(AchievementsManager)));
		Assert.Single(Object.FindObjectsOfType(typeof(FBManager)));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MenuPanelsOpenThroughTheBridgeAndTheBackKeyGoesBackOneLevel()
	{
		BootMenu();
		Play.Do("press " + StartPanel + " open_Options");
		Assert.True(Exists("Options Panel(Clone)"));
		Assert.False(Exists("Start Panel(Clone)"));
		// The same call as a press, made through SendMessage on the options panel's bridge; the
		// Loading control shows first and the credits panel exists one Step later.
		Play.Find<StartPanelBridge>("Options Panel(Clone)").SendMessage("open_Credits");
		Assert.True(Visible("Options Panel(Clone)/Loading"));
		Engine.Step();
		Assert.True(Exists("Credits Panel(Clone)"));
		Play.Do("key Escape");
		Assert.True(Exists("Options Panel(Clone)"));
		Play.Do("key Escape");
		Assert.True(Exists("Start Panel(Clone)"));
		// From the start panel the first Escape only shows a warning instead of quitting.
		Play.Do("key Escape");
		Assert.True(Exists("Back Button Warning(Clone)"));
		Play.Do("wait 2.5");
		Assert.False(Exists("Back Button Warning(Clone)"));
		// Once the warning has gone after 2.5 s, one Escape still does not quit; the next one
		// does.
		Play.Do("key Escape");
		Assert.False(Engine.QuitRequested);
		Play.Do("key Escape");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void LinkButtonsAndTheTermsRichTextLinkOpenTheirUrls()
	{
		BootMenu();
		Play.Do("press " + StartPanel + " open_Options");
		Play.Do("press \"Options Panel(Clone)\" openURL_FAQ");
		Play.Do("press \"Options Panel(Clone)\" openURL_termsandconditions");
		Play.Do("press \"Options Panel(Clone)\" openURL_privacy");
		Play.Do("press \"Options Panel(Clone)\" openURL_Standup");
		Play.Do("press \"Options Panel(Clone)\" openURL_info");
		GameManager gm = GameManager.instance;
		string[] urls = { gm.FAQURL, gm.termsandconditionsURL, gm.privacyURL, gm.StandupURL, gm.infoURL };
		// Engine.Reported must equal these five entries in this order, so the presses above have
		// to stay in the same order as the urls array.
		Assert.Equal(urls.Select(u => "[OpenURL] " + u), Engine.Reported);
		Play.Do("press \"Options Panel(Clone)\" open_TermsAndConditions");
		Play.Do("wait 0.5");
		// Half a second after the terms panel opens, four dfLinkOpener components are in the
		// scene.
		Assert.Equal(4, Object.FindObjectsOfType(typeof(dfLinkOpener)).Length);
		// ClickLink reports the URL it is given, and that entry is appended to Engine.Reported.
		Play.Do("press part_3 ClickLink http://www.puzzle-game.example/terms");
		Assert.Equal("[OpenURL] http://www.puzzle-game.example/terms", Engine.Reported.Last());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PlayGoesThroughTheLoadingSceneToTheStoryWhoseOkaysEndInTheWorld()
	{
		BootMenu();
		// Dismissal id 0 is the play path: it goes through the loading scene and reaches Story
		// within three seconds.
		Play.Do("press " + StartPanel + " popUpDissmissedByUserALT 0");
		Play.Do("wait 3");
		Assert.Equal("Story", Application.loadedLevelName);
		// previousSceneName records the scene that was left, here Start, and Story once the world
		// loads.
		Assert.Equal("Start", GameManager.instance.previousSceneName);
		Assert.True(Visible("Story 1"));
		// Each okay reveals the next story part; the third one leads to the World scene.
		Play.Do("press \"Story 1\" popUpDissmissedByUserOKAY");
		Assert.True(Visible("Story 2"));
		Play.Do("press \"Story 2\" popUpDissmissedByUserOKAY");
		Play.Do("press \"Story 3\" popUpDissmissedByUserOKAY");
		Play.Do("wait 3");
		Assert.Equal("World", Application.loadedLevelName);
		Assert.Equal("Story", GameManager.instance.previousSceneName);
	}

	[Fact]
	public void StartPopUpManagerIdsResetTheSavedStateAndGoBackADayAndQuit()
	{
		BootMenu();
		GameManager.instance.worldTutorialStage = 1;
		// Id 1 leaves worldTutorialStage as it was, id 3 resets it to 0 without leaving Start, and
		// id 4 requests a quit.
		Play.Do("press " + StartPanel + " popUpDissmissedByUserALT 1");
		Assert.Equal(1, GameManager.instance.worldTutorialStage);
		Play.Do("press " + StartPanel + " popUpDissmissedByUserALT 3");
		Assert.Equal(0, GameManager.instance.worldTutorialStage);
		Assert.Equal("Start", Application.loadedLevelName);
		Play.Do("press " + StartPanel + " popUpDissmissedByUserALT 4");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ANewDayShowsTheDailyLoginScreenUntilOkay()
	{
		// A new temporary folder gives this test empty saved data that its three boots share.
		string data = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		BootMenu(data);
		Assert.False(Exists("DailyLoginHolder_Loaded"));
		// Quitting with id 4 ends the first launch; the next BootMenu on the same folder acts as a
		// later launch.
		Play.Do("press " + StartPanel + " popUpDissmissedByUserALT 4");
		BootMenu(data);
		Assert.True(Exists("DailyLoginHolder_Loaded"));
		// The daily login screen stays over the splash, which has not gone even after the
		// three-second wait.
		Assert.True(Exists("Splash(Clone)"));
		Play.Do("press DailyLoginHolder_Loaded popUpDissmissedByUserOKAY");
		Assert.False(Exists("DailyLoginHolder_Loaded"));
		Play.Do("wait 3");
		// After the okay, the start panel appears within three seconds.
		Assert.True(Exists("Start Panel(Clone)"));
		// A third launch after the okay shows no daily login screen.
		BootMenu(data);
		Assert.False(Exists("DailyLoginHolder_Loaded"));
	}

	[Fact]
	public void TheRatePromptOpensThreeSecondsAfterTheMenuWhenDue()
	{
		BootMenu();
		Play.Do("wait 2");
		Assert.False(Exists("Rate Popup(Clone)"));
		// Reaching the required count is what makes the prompt due, and it appears only after the
		// menu loads again.
		GameManager.instance.reversiLevelsWon = ConfigParams.ratePopupLevelCompletionsRequired;
		Engine.LoadNow(0);
		Play.Do("wait 2.9");
		// Not shown at 2.9 s but shown by 3.1 s.
		Assert.False(Exists("Rate Popup(Clone)"));
		Play.Do("wait 0.2");
		Assert.True(Visible("Rate Popup(Clone)/Rate Later"));
		Play.Do("press \"Rate Popup(Clone)\" popUpDissmissedByUserNO");
		Assert.False(Exists("Rate Popup(Clone)"));
	}

	[Fact]
	public void TheRatePromptIsDueAfterTheLevelsAndThenEveryRemindTime()
	{
		BootMenu();
		int minutes = ConfigParams.ratePopupRemindTimeMinutes;
		GameManager.instance.reversiLevelsWon = ConfigParams.ratePopupLevelCompletionsRequired - 1;
		Assert.False(RatePopupHandler.ShouldShowRatePopup());
		GameManager.instance.reversiLevelsWon++;
		// The call that returns true also starts the remind interval, so the next call at once
		// returns false.
		Assert.True(RatePopupHandler.ShouldShowRatePopup());
		Assert.False(RatePopupHandler.ShouldShowRatePopup());
		// With a zero remind time the prompt is due again straight away; the old value is set back
		// after.
		ConfigParams.ratePopupRemindTimeMinutes = 0;
		Assert.True(RatePopupHandler.ShouldShowRatePopup());
		ConfigParams.ratePopupRemindTimeMinutes = minutes;
	}

	[Fact]
	public void RateNeverKeepsThePromptAwayOnLaterLaunchesPastTheRemindTime()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		BootMenu(data);
		GameManager.instance.reversiLevelsWon = ConfigParams.ratePopupLevelCompletionsRequired;
		// Saved so the level count is still there on the later boot onto the same folder.
		GameManager.instance.SavePrefs();
		Engine.LoadNow(0);
		Play.Do("wait 3.1");
		Play.Do("press \"Rate Popup(Clone)/Rate Never\" click");
		Assert.False(Exists("Rate Popup(Clone)"));
		int minutes = ConfigParams.ratePopupRemindTimeMinutes;
		// A zero remind time would make the prompt due again at once; the later boot shows that
		// Rate Never still keeps it away.
		ConfigParams.ratePopupRemindTimeMinutes = 0;
		try
		{
			BootMenu(data);
			Play.Do("wait 3.1");
			Assert.False(Exists("Rate Popup(Clone)"));
		}
		finally { ConfigParams.ratePopupRemindTimeMinutes = minutes; }
	}

	[Fact]
	public void AnAchievementShowsItsPopupOnceAndTheButtonOpensTheAchievementsPanel()
	{
		BootMenu();
		AchievementsManager am = Play.Find<AchievementsManager>("AchievementsManager");
		am.ActivateAchievement("Harmony");
		Engine.Step();
		Assert.Equal("Harmony", Play.Find<dfLabel>("AchievementPopup/Title").Text);
		Assert.Equal("achievement_11", Play.Find<dfSprite>("AchievementPopup/Icon").SpriteName);
		Play.Do("press AchievementPopup kill");
		// Activating the same achievement again after its popup was killed opens no new popup.
		am.ActivateAchievement("Harmony");
		Engine.Step();
		Assert.False(Exists("AchievementPopup"));
		Play.Do("press " + StartPanel + " open_Achievements");
		// The panel text gives the unlocked count out of 15 and then the unlocked names.
		Assert.Equal("1 of 15 achievements unlocked\nHarmony", Play.Find<dfLabel>("Achievements Popup/Text").Text);
	}

	[Fact]
	public void FacebookConnectSharesTheAppForTheBirdAndDisconnectLogsOut()
	{
		BootMenu();
		Assert.True(Visible("Start Screen/Facebook Login Button"));
		Assert.False(Visible("Start Screen/Facebook Logout Button"));
		Assert.True(Visible("Start_FaceBookButtonHolder/Connect"));
		// Connect logs in and offers the Share App popup.
		Play.Do("press Start_FaceBookButtonHolder buttonClicked");
		Assert.True(FB.IsLoggedIn);
		Assert.False(Visible("Start_FaceBookButtonHolder/Connect"));
		// Yes makes one post, sets GotTheBird and creates the bird award; one Step later the
		// achievement popup reads "Successfully Posted".
		Play.Do("press \"Share App Popup(Clone)\" popUpDissmissedByUserYES");
		Assert.Single(FB.Posts);
		Assert.True(GameManager.instance.GotTheBird);
		Assert.True(Exists("Facebook Bird Award(Clone)"));
		Engine.Step();
		Assert.Equal("Successfully Posted", Play.Find<dfLabel>("AchievementPopup/Title").Text);
		Assert.False(Exists("Share App Popup(Clone)"));
		Play.Do("press " + StartPanel + " open_Options");
		Assert.True(Visible("FaceBookButtonHolder/Disconnect"));
		Play.Do("press FaceBookButtonHolder buttonClicked");
		// Logging out from the options panel is checked one second after the press.
		Play.Do("wait 1");
		Assert.False(FB.IsLoggedIn);
		Assert.True(Visible("FaceBookButtonHolder/Connect"));
		Assert.False(Visible("FaceBookButtonHolder/Disconnect"));
		// Connecting a second time does not offer the Share App popup again.
		Play.Do("press FaceBookButtonHolder buttonClicked");
		Assert.False(Exists("Share App Popup(Clone)"));
		// OnApplicationPause(false) is the resume message; on it the start screen buttons switch
		// to the logged-in state.
		Engine.Broadcast("OnApplicationPause", false);
		Assert.False(Visible("Start Screen/Facebook Login Button"));
		Assert.True(Visible("Start Screen/Facebook Logout Button"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnAchievementShareOfAnyIdPostsItsName()
	{
		BootMenu();
		// Logs in first so the achievement share can post.
		Play.Do("press Start_FaceBookButtonHolder buttonClicked");
		Play.Find<AchievementsManager>("AchievementsManager").ActivateAchievement("Extraoddinary");
		Play.Do("wait 0.1");
		Play.Do("press AchievementPopup shareToFaceBook");
		// The post names the achievement followed by " achievement".
		Assert.Contains("Extraoddinary achievement", FB.Posts.Last().LinkDescription);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheStartMusicFadesInAndTheSavedSoundAndMusicSettingsMuteTheStartAndStoryAudio()
	{
		BootMenu();
		// Every AudioSource on Start Manager, both music and sound, is unmuted when sound and
		// music are on.
		AudioSource[] sources = GameObject.Find("Start Manager").GetComponents<AudioSource>();
		Assert.DoesNotContain(sources, s => s.mute);
		AudioSource music = Play.Find<StartAudio>("Start Manager").as_music;
		Assert.True(music.isPlaying);
		// The music starts quiet, between 0.2 and 0.4, and has reached full volume seven seconds
		// later.
		Assert.InRange(music.volume, 0.2f, 0.4f);
		Play.Do("wait 7");
		Assert.True(music.volume >= 1f);
		GameManager.instance.soundOn = false;
		GameManager.instance.musicOn = false;
		// One Step is needed for the changed settings to mute the sources.
		Engine.Step();
		Assert.All(sources, s => Assert.True(s.mute));
		// The story scene reads the same settings, so its audio is muted three seconds after
		// leaving for it.
		GameManager.instance.GoToStory();
		Play.Do("wait 3");
		Assert.All(GameObject.Find("StoryAudio").GetComponents<AudioSource>(), s => Assert.True(s.mute));
	}
}
