/*
 * Builds the world map scene in code. BuildWorld creates the camera, the 5×5 tile grid, the audio
 * sources, the reward bird, the World Manager with its HUD and prefabs, and the popup manager,
 * then wires their fields to one another. Popup gives each popup prefab a dfPanel, a PopUpChild
 * that reports to the given manager, and the named labels; TutorialPopup builds on Popup with a
 * tween and extra panels. Other code finds objects by these names, for example "pfbTile" + i and
 * "AudioController", so renaming an object breaks those lookups.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The world map: "World Manager" with its HUD, potions, popups and prefabs, the popup manager,
	/// "AudioController", the main camera, the 25 tiles "pfbTile&lt;N&gt;" (5 units of 20 apart in x/y,
	/// row 0 on top) and the reward bird. The upgrade prefabs the tiles load are art: blank.
	/// </summary>
	static void BuildWorld()
	{
		Persistent();
		GameObject root = UiRoot();

		GameObject cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		// Orthographic size 100 shows a view 200 units tall, more than the 100 units the grid
		// spans from -50 to 50.
		cam.AddComponent<Camera>().orthographicSize = 100f;
		cam.transform.position = new Vector3(0f, 0f, -100f);
		// AddComponent runs CameraManager's Awake at once, and Awake takes the current position as
		// the home view, so the position has to be set before this line.
		cam.AddComponent<CameraManager>();

		for (int id = 0; id < 25; id++)
		{
			GameObject tile = Obj("pfbTile" + id);
			// Column is id % 5 and row is id / 5, each shifted by 2 so the middle tile sits at the
			// origin: tile 0 lands at (-40, 40), tile 12 at (0, 0) and tile 24 at (40, -40).
			tile.transform.position = new Vector3((id % 5 - 2) * 20f, (2 - id / 5) * 20f, 0f);
			// Layer 8 is the layer that wm.tileLayerMask selects further down (1 << 8 = 256), so
			// the two must change together.
			tile.layer = 8;
			// The 20×20 collider matches the 20-unit spacing, so neighbouring tiles touch without
			// overlapping.
			tile.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 2f);
			// The "00" format pads the id, so tile 7 gets a child "Tile07_Dressing" under
			// "pfbTile7".
			GameObject dressing = Obj("Tile" + id.ToString("00") + "_Dressing", tile);
			dressing.AddComponent<Animator>();
			dressing.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Transparent/Diffuse"));
			dressing.AddComponent<FadeInController>();
		}

		// ComboAnimationManager finds this object by the name "AudioController" and reads
		// WorldAudio from it.
		WorldAudio audio = Add<WorldAudio>("AudioController");
		audio.as_music = Music(audio.gameObject);
		audio.as_waterLoop = Music(audio.gameObject);
		audio.as_soundFX = Audio(audio.gameObject);

		GameObject bird = Obj("RewardBird");
		bird.AddComponent<SkinnedMeshRenderer>();
		bird.AddComponent<FaceBookBirdManager>();

		GameObject wmGO = Obj("World Manager");
		WorldManager wm = wmGO.AddComponent<WorldManager>();
		wmGO.AddComponent<ComboAnimationManager>();
		wmGO.AddComponent<PotionAnimator>();
		wmGO.AddComponent<RankManager>();
		popupWordsManager words = wmGO.AddComponent<popupWordsManager>();
		words.wordsPopupPrefab = Prefab("WordsPopup");
		Control<dfLabel>("dfLabel", words.wordsPopupPrefab);

		// These popups hang from the UI root, not from the HUD.
		wm.pausePopup = Control<dfPanel>("Pause Popup", root);
		wm.optionsPopup = Control<dfPanel>("Options Popup", root);
		wm.termsAndConditionsPopup = Control<dfPanel>("Terms Popup", root);
		wm.connectPopup = Control<dfPanel>("Connect Popup", root);
		wm.accessibilityPopup = Control<dfPanel>("Accessibility Popup", root);
		wm.creditsPopup = Control<dfPanel>("Credits Popup", root);
		wm.privacyPopup = Control<dfPanel>("Privacy Popup", root);

		// The HUD: "Potion 0" the special potion, 1..3 the Reversi potions, each with its count,
		// its four fill sprites, its buy button and the button's back.
		wm.hud = Control<dfPanel>("HUD", root);
		GameObject potions = Obj("Potions", wm.hud.gameObject);
		// Slot 0's count goes to potionLabels[0] and slots 1..3 go to SpecialpotionLabels[0..2],
		// so potionButtons needs 4 entries, potionLabels at least 1 and SpecialpotionLabels 3. The
		// buttons step 120 in x from 100: 100, 220, 340, 460.
		for (int i = 0; i < 4; i++)
		{
			dfButton potion = Control<dfButton>("Potion " + i, potions);
			potion.Position = new Vector3(100f + 120f * i, -1000f, 0f);
			dfLabel count = Control<dfLabel>("Count", potion.gameObject, "0");
			if (i == 0) wm.potionLabels[0] = count; else wm.SpecialpotionLabels[i - 1] = count;
			for (int l = 0; l < 4; l++) Control<dfSprite>("lable" + l, potion.gameObject);
			Control<dfButton>("PotionButton", potion.gameObject, "+");
			// The back button is placed under "Potions", beside its potion rather than inside it.
			Control<dfButton>("PotionButtonBack " + i, potions);
			wm.potionButtons[i] = potion;
		}
		wm.PotionButtonGraphic = Control<dfLabel>("PotionButtonGraphic", wm.hud.gameObject, "", false);
		wm.DropletRewardButton = Control<dfPanel>("DropletButton", wm.hud.gameObject);
		wm.DropletRewardOnline = Control<dfPanel>("DropletRewardOnline", wm.hud.gameObject);
		wm.DropletRewardOffline = Control<dfPanel>("DropletRewardOffline", wm.hud.gameObject);

		wm.tileLayerMask = 1 << 8;
		// Eight particle prefabs, "TileParticle0" to "TileParticle7", one per array slot.
		wm.TilePartilePrefabs = new GameObject[8];
		for (int i = 0; i < 8; i++) wm.TilePartilePrefabs[i] = Prefab("TileParticle" + i);
		wm.TileParticleMatchThree = Prefab("TileParticleMatchThree");
		wm.potionIncreaseParicle = Prefab("PotionIncreaseParticle");
		wm.HotAirBalloon = Prefab("HotAirBalloon");
		wm.HighLightTileObjectPrefab = Prefab("HighLightTile");

		// Both balloon prefabs carry Balloon and an Animator. Balloon.killWithDelayAndAnimation
		// plays through GetComponentInChildren<Animator>, which also finds an Animator on the
		// object itself.
		wm.balloonPrefab = Prefab("Balloon");
		wm.balloonPrefab.AddComponent<Balloon>();
		wm.balloonPrefab.AddComponent<Animator>();
		wm.badBalloonPrefab = Prefab("BlackBalloon");
		wm.badBalloonPrefab.AddComponent<Balloon>();
		wm.badBalloonPrefab.AddComponent<Animator>();
		// Only the black balloon gets the lightning effect, with its sub-emitter as a child.
		GameObject lightning = Obj("BlackBalloon_LightningFX", wm.badBalloonPrefab);
		lightning.AddComponent<ParticleSystem>();
		Obj("SubEmitter_Lightning", lightning).AddComponent<ParticleSystem>();

		wm.ReversiSpritePrefab = Prefab("ReversiPotionSprite");
		wm.ReversiSpritePrefab.AddComponent<SpriteRenderer>();
		// Three sprites, one for each Reversi potion.
		wm.ReversiSpritePrefab.AddComponent<ReversiPotionSpriteUpgrade>().potionSprites = new[] { new Sprite(), new Sprite(), new Sprite() };

		wm.DropletRewardPrefab = Prefab("DropletReward");
		wm.DropletRewardPrefab.tag = "DropletReward";
		wm.DropletRewardPrefab.AddComponent<DropletAwardController>().pParticlePreFab = Prefab("DropletParticle");
		// The particle prefab is read back through GetComponent, so it relies on the AddComponent
		// in the line above having run.
		wm.DropletRewardPrefab.GetComponent<DropletAwardController>().pParticlePreFab.AddComponent<ParticleSystem>();
		// The four drop sprites start hidden while the ring piece shows.
		for (int i = 0; i < 4; i++) Control<dfSprite>("Drop " + i, wm.DropletRewardPrefab, null, false);
		Control<dfSprite>("RingPiece", wm.DropletRewardPrefab);

		wm.FloatingLevelTilePopupPrefab = Prefab("TilePanel");
		GameObject panel = wm.FloatingLevelTilePopupPrefab;
		panel.AddComponent<dfPanel>();
		TilePanelDFforge tp = panel.AddComponent<TilePanelDFforge>();
		tp.topArrow = Control<dfSprite>("TopArrow", panel);
		tp.bottomArrow = Control<dfSprite>("BottomArrow", panel);
		tp.freshBacking = Control<dfSprite>("FreshBacking", panel);
		tp.soiledBacking = Control<dfSprite>("SoiledBacking", panel);
		tp.title = Control<dfLabel>("Title", panel);
		tp.levelNumber = Control<dfLabel>("LevelNumber", panel);
		// Fills icons with "Mode1Icon" to "Mode5Icon", so the array must hold at least five slots.
		for (int i = 0; i < 5; i++) tp.icons[i] = Control<dfSprite>("Mode" + (i + 1) + "Icon", panel);

		wm.EndOfGameHUDprefab = Prefab("EndOfGameHUD");
		wm.EndOfGameHUDprefab.AddComponent<dfPanel>();
		Control<dfLabel>("Text", wm.EndOfGameHUDprefab, "The Odds' world is restored!");
		Control<dfButton>("endofworld", wm.EndOfGameHUDprefab, "Share").gameObject.AddComponent<FaceBookShareButton>().UseNameToID = true;

		// The popups, each with PopUpChild reporting to the world popup manager.
		WorldPopUpManager pm = Add<WorldPopUpManager>("PopUpManager");
		// The world manager and the popup manager point at each other.
		wm.popupmanGO = pm.gameObject;
		pm.worldManager = wm;
		pm.AlertPopupPrefab = Popup("AlertPopUp", pm, "Body_Text", "Title_Text");
		pm.AlertPopupPrefabMatchThree = Popup("AlertPopUpMatchThree", pm, "Body_Text", "Title_Text");
		Control<dfPanel>("PanelHolder3inarow", pm.AlertPopupPrefabMatchThree);
		Control<dfPanel>("PanelHolderupgrade", pm.AlertPopupPrefabMatchThree, null, false);
		pm.AwardPopupPrefab = Popup("AwardPopUp", pm);
		// The balloon parts show unless the popup's type turns the others on.
		foreach (string part in new[] { "TextBalloon", "oddsBalloons", "oddsGift", "oddsAnalysed" }) Control<dfPanel>(part, pm.AwardPopupPrefab, null, part.Contains("Balloon"));
		foreach (string part in new[] { "TextGift", "TextAnalysed" })
		{
			dfPanel text = Control<dfPanel>(part, pm.AwardPopupPrefab, null, false);
			Control<dfLabel>("Label_Title", text.gameObject);
			Control<dfLabel>("Label_Body", text.gameObject);
		}
		pm.TutorialPopUps = new[] { TutorialPopup("TutorialPopUpA", pm), TutorialPopup("TutorialPopUpB", pm) };
		pm.GameResetPopUPprefab = Popup("ResetPopUp", pm, "Text");
		// Find("Text") returns the label that Popup created from the "Text" name, so the text can
		// only be set after that call.
		pm.GameResetPopUPprefab.transform.Find("Text").GetComponent<dfLabel>().Text = "Start the world again?";
		pm.GameResetPopUPSureprefab = Popup("ResetPopUpSure", pm, "Text");
		pm.GameResetPopUPSureprefab.transform.Find("Text").GetComponent<dfLabel>().Text = "Are you sure?";
		pm.BlackOutPopUPprefab = Popup("BlackOut", pm);
		// Only the blackout popup gets a trigger time, 1 second.
		pm.BlackOutPopUPprefab.GetComponent<PopUpChild>().customTriggerTime = 1f;
		pm.RestartAwardPopUPprefab = Popup("RestartAward", pm, "Text");
	}

	/// <summary>A popup prefab: a dfPanel with PopUpChild reporting to pm and the labels named.</summary>
	static GameObject Popup(string name, PopUpManager pm, params string[] labels)
	{
		GameObject popup = Prefab(name);
		popup.AddComponent<dfPanel>();
		// The manager is assigned as soon as the PopUpChild is added.
		popup.AddComponent<PopUpChild>().popUpManager = pm;
		// Each name becomes one dfLabel child; with no names, as for the award and blackout
		// popups, none are added.
		foreach (string label in labels) Control<dfLabel>(label, popup);
		return popup;
	}

	/// <summary>A tutorial popup: two texts and two arrows on a back panel, two odds panels, a slide-out tween.</summary>
	static GameObject TutorialPopup(string name, PopUpManager pm)
	{
		// Passes no label names, so the tutorial's labels come only from the panels below.
		GameObject popup = Popup(name, pm);
		dfTweenVector3 slideOut = popup.AddComponent<dfTweenVector3>();
		slideOut.TweenName = "SlideOut";
		slideOut.Length = 0.5f;
		// Slides the popup to y -1200 over 0.5 seconds when the "SlideOut" tween runs.
		slideOut.EndValue = new Vector3(0f, -1200f, 0f);
		GameObject back = Control<dfPanel>("BackPannel", popup).gameObject;
		// The "a" parts show unless the popup's name turns the "b" ones on.
		foreach (string part in new[] { "texta", "textb" })
		{
			// Only "texta" starts visible; "textb" is hidden.
			GameObject text = Control<dfPanel>(part, back, null, part == "texta").gameObject;
			Control<dfLabel>("Title", text);
			Control<dfLabel>("Text", text);
		}
		Control<dfSprite>("arrowBottel", back);
		// "arrowPlus" and the "oddsb panel" start hidden, matching the "a" parts being shown.
		Control<dfSprite>("arrowPlus", back, null, false);
		Control<dfPanel>("oddsa panel", popup);
		Control<dfPanel>("oddsb panel", popup, null, false);
		return popup;
	}
}
