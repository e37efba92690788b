/*
 * Builds the Start and Story scenes. Start makes the persistent managers, a start screen under "UI
 * Root", and a "Start Manager" object with StartManager, its popup manager and audio. Many prefabs
 * are then assembled outside the scene (menu panels, popups, Facebook and achievements managers,
 * terms, splash, rate and back warning) and handed to StartManager's fields for later use.
 * MenuPanel and Popup name each button after its text, so later code finds buttons with
 * transform.Find. Story makes three story screens, each with its text and an Okay button, plus its
 * audio.
 */
using UnityEngine;

public static partial class Scenes
{
	static void BuildStart()
	{
		// Persistent builds the managers only when GameManager.instance is not already set.
		Persistent();
		GameObject root = UiRoot();
		dfPanel screen = Control<dfPanel>("Start Screen", root);

		GameObject manager = Obj("Start Manager");
		StartManager sm = manager.AddComponent<StartManager>();
		manager.AddComponent<StartPopUpManager>();
		StartAudio audio = manager.AddComponent<StartAudio>();
		// The music source starts playing at volume 0, set up through Music.
		audio.as_music = Music(manager);
		audio.as_soundFX = Audio(manager);
		audio.acA_buttonSounds = new AudioClip[] { new AudioClip() };
		audio.ac_startupSting = new AudioClip();

		sm.startScreen = screen;
		sm.SlideCounter = Control<dfLabel>("Slide Counter", screen.gameObject, "");
		sm.facebookLoginButton = Control<dfButton>("Facebook Login Button", screen.gameObject, "Connect");
		sm.facebookLogoutButton = Control<dfButton>("Facebook Logout Button", screen.gameObject, "Disconnect");

		// The Facebook manager prefab, with its share prompt and bird award popups.
		GameObject fb = Prefab("FBManager");
		// The same prefab is kept both as its FBManager component and as the object itself.
		sm.fbManager = fb.AddComponent<FBManager>();
		sm.FaceBookManagerPrefab = fb;
		// The share prompt is a Popup with Yes and No buttons; its body label is added separately
		// below.
		GameObject share = Popup("Share App Popup", "Label_Title", "Share?", "Yes", "No");
		share.AddComponent<ShareAppPopupManager>();
		Control<dfLabel>("Label_Body", share, "");
		sm.fbManager.AskUserTooSharAppPrefab = share;
		sm.fbManager.FaceBookBirdAwardPrefab = Popup("Facebook Bird Award", "Label_Title", "A bird now lives in your world!", "Okay");

		// The achievements manager prefab with its popup.
		GameObject achievements = Prefab("AchievementsManager");
		GameObject popup = Prefab("Achievement Popup");
		popup.AddComponent<dfPanel>();
		popup.AddComponent<PopUpController>();
		Control<dfLabel>("Title", popup, "");
		Add<dfSprite>("Icon", popup);
		Control<dfButton>("Share", popup, "Share");
		achievements.AddComponent<AchievementsManager>().AchievementPopupPrefab = popup;
		sm.AchievementsManagerPrefab = achievements;

		// The menu panels; each button's binding calls the panel's StartPanelBridge.
		GameObject start = MenuPanel("Start Panel", "Play", "Options", "Achievements", "Info", "SUTC", "Reset", "Next Day");
		// The start panel also gets a PopUpChild, which plain MenuPanels lack.
		start.AddComponent<PopUpChild>();
		Control<dfLabel>("Slides Analysed", start, "Slides analysed");
		Add<dfLabel>("Num Slides Analysed Label", start).gameObject.AddComponent<LabelDisabledColour>();
		// Find works because MenuPanel made "Play" a direct child named after its text.
		ButtonReskin reskin = start.transform.Find("Play").gameObject.AddComponent<ButtonReskin>();
		reskin.backgroundSprite = "play-landscape";
		// A chained assignment that sets the four other sprite names to empty strings.
		reskin.focusSprite = reskin.hoverSprite = reskin.pressedSprite = reskin.disabledSprite = "";
		reskin.x = 40;
		reskin.y = -300;
		// Both the start and the options panels get their own Facebook button holder.
		FaceBookConnect(Obj("Start_FaceBookButtonHolder", start));
		sm.StartPrefab = start;

		GameObject options = MenuPanel("Options Panel", "Accessibility", "Credits", "Privacy", "Terms and Conditions", "FAQ", "Back");
		FaceBookConnect(Obj("FaceBookButtonHolder", options));
		sm.OptionsPrefab = options;
		sm.AccessibilityPrefab = MenuPanel("Accessibility Panel", "Back");
		Control<dfLabel>("Text", sm.AccessibilityPrefab, "Colours, sounds and text sizes follow your device's settings.");
		sm.AchievementsPrefab = MenuPanel("Achievements Panel", "Back");
		Control<dfLabel>("Text", sm.AchievementsPrefab, "");
		sm.CreditsPrefab = MenuPanel("Credits Panel", "Back");
		Control<dfLabel>("Text", sm.CreditsPrefab, "Made by a small team with the help of many players.");
		sm.GameInfoPrefab = MenuPanel("Game Info Panel", "More Info", "Back");
		Control<dfLabel>("Text", sm.GameInfoPrefab, "Every slide you analyse helps researchers.");
		sm.PrivacyPrefab = MenuPanel("Privacy Panel", "Privacy Policy", "Back");
		Control<dfLabel>("Text", sm.PrivacyPrefab, "Your progress stays on this device.");
		sm.SUTCPrefab = MenuPanel("SUTC Panel", "Stand Up", "Back");
		Control<dfLabel>("Text", sm.SUTCPrefab, "Find out more about the research.");

		// The terms: RichTextDivider splits its label's text into parts; each part's link click is bound to its dfLinkOpener.
		GameObject terms = MenuPanel("Terms Panel", "Full Terms", "Back");
		RichTextDivider divider = terms.AddComponent<RichTextDivider>();
		// The terms come from the "Text/TermsAndConditions" resource, which must load as a
		// TextAsset for its text to be read.
		divider.t = Control<dfRichTextLabel>("Terms Text", terms, ((TextAsset)Resources.Load("Text/TermsAndConditions")).text);
		divider.rtgo = Prefab("Terms Part");
		divider.rtgo.transform.position = new Vector3(0, 99, 0); // in the band where RichTextDivider shows the parts
		// The part prefab wires itself: a LinkClicked event from its own dfRichTextLabel calls
		// OnLinkClicked on its own dfLinkOpener.
		dfEventBinding binding = divider.rtgo.AddComponent<dfEventBinding>();
		binding.DataSource = divider.rtgo.AddComponent<dfRichTextLabel>();
		binding.EventName = "LinkClicked";
		binding.DataTarget = divider.rtgo.AddComponent<dfLinkOpener>();
		binding.MethodName = "OnLinkClicked";
		sm.TermsAndConditionsPrefab = terms;

		sm.SplashPrefab = Prefab("Splash");
		sm.SplashPrefab.AddComponent<dfPanel>();
		// The splash holds two sprites, "loader" and "credits".
		Add<dfSprite>("loader", sm.SplashPrefab).SpriteName = "loader";
		Add<dfSprite>("creditis", sm.SplashPrefab).SpriteName = "credits";
		sm.RatePrefab = Popup("Rate Popup", "Text", "Enjoying the game? Please rate it!", "Rate Later", "Rate Never");
		// The rate buttons are found by the names Popup gave them, then get their handlers.
		sm.RatePrefab.transform.Find("Rate Later").gameObject.AddComponent<RateLaterButton>();
		sm.RatePrefab.transform.Find("Rate Never").gameObject.AddComponent<RateNeverButton>();
		sm.BackButtonWarning = Prefab("Back Button Warning");
		sm.BackButtonWarning.AddComponent<dfPanel>();
		Control<dfLabel>("Text", sm.BackButtonWarning, "Press back again to quit");
		sm.ScreeShotFadePrefab = Prefab("Screenshot Fade");
		sm.ScreeShotFadePrefab.AddComponent<ScreenShotLoader>();

		// The daily login screen: its own popup manager, to which its okay reports.
		GameObject daily = Popup("Daily Login Screen", "Title", "Welcome back!", "Okay");
		// The daily popup's PopUpChild reports to the DailyLoginPopUpManager on the same object
		// instead of to a manager in the scene.
		daily.GetComponent<PopUpChild>().popUpManager = daily.AddComponent<DailyLoginPopUpManager>();
		Add<DailyLoginManager>("Daily Login Manager").DailyLoginPrefab = daily;
	}

	static void BuildStory()
	{
		GameObject root = UiRoot();
		GameObject intro = Obj("IntroManager");
		StoryManager story = intro.AddComponent<StoryManager>();
		intro.AddComponent<StoryPopUpManager>();
		// One story screen is made per text, so three texts give "Story 1" to "Story 3".
		string[] texts = {
			"The Odds lived in a bright and colourful land.",
			"Then the colour drained away and the land turned to stone.",
			"Win games, analyse slides and use potions to bring the colour back." };
		story.storyScreens = new dfPanel[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			// Every story screen is created visible under the root.
			story.storyScreens[i] = Control<dfPanel>("Story " + (i + 1), root);
			story.storyScreens[i].gameObject.AddComponent<PopUpChild>();
			Control<dfLabel>("Text", story.storyScreens[i].gameObject, texts[i]);
			Control<dfButton>("Okay", story.storyScreens[i].gameObject, "Okay");
		}
		StoryAudio audio = Add<StoryAudio>("StoryAudio");
		audio.as_music = Music(audio.gameObject);
		audio.as_soundFX = Audio(audio.gameObject);
		audio.ac_buttonClick = new AudioClip();
	}

	/// <summary>A menu panel prefab: a root dfPanel with StartPanelBridge and its hidden loading label, and buttons.</summary>
	static GameObject MenuPanel(string name, params string[] buttons)
	{
		GameObject panel = Prefab(name);
		panel.AddComponent<dfPanel>();
		// The hidden "Loading..." label is handed to the panel's StartPanelBridge.
		panel.AddComponent<StartPanelBridge>().loading = Control<dfLabel>("Loading", panel, "Loading...", false);
		// Each button is named and labelled with the same string.
		foreach (string button in buttons) Control<dfButton>(button, panel, button);
		return panel;
	}

	/// <summary>A popup prefab: a root dfPanel with PopUpChild, a label and buttons.</summary>
	static GameObject Popup(string name, string label, string text, params string[] buttons)
	{
		GameObject popup = Prefab(name);
		popup.AddComponent<dfPanel>();
		popup.AddComponent<PopUpChild>();
		Control<dfLabel>(label, popup, text);
		// Popup buttons are named after their text, as in MenuPanel.
		foreach (string button in buttons) Control<dfButton>(button, popup, button);
		return popup;
	}

	/// <summary>Facebook connect and disconnect buttons under holder, swapped by its FaceBookConnectController.</summary>
	static void FaceBookConnect(GameObject holder)
	{
		// The controller is given both buttons; neither is hidden here.
		FaceBookConnectController controller = holder.AddComponent<FaceBookConnectController>();
		controller.connect = Control<dfButton>("Connect", holder, "Connect to Facebook");
		controller.disconnect = Control<dfButton>("Disconnect", holder, "Disconnect Facebook");
	}
}
