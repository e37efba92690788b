/*
 * Builds three scenes in code: the slide analysis screen, its tutorial and an info page. Each
 * builder makes "UI Root" and one script object at the top level, then fills that script's
 * inspector fields with panels, labels, buttons and sprites made through AnalysisPanel and the
 * shared Control helper. Panels that the scripts reveal later are made hidden, while the intro
 * panels start visible. The text-answer buckets are indexed by their answer count, and the same
 * objects are also written into the script's per-count fields by reflection, so both views of a
 * bucket point at one panel.
 */
using UnityEngine;

public static partial class Scenes
{
	// The slide analysis: "AnalysisUI" with its panels under "UI Root". Buttons are reached with
	// `press AnalysisUI METHOD [ARG]`: RecordAnswer N (the answer's 1-based number), OpenHelp,
	// CloseHelp, ShowZoomedSlide, HideZoomedSlide, GoBackOneScreen, AnalyseAnother, AdvanceIntroState,
	// GoToInfoScene, GotoWorld, PlayReversi, OnOooopsError.
	static void BuildAnalysis()
	{
		GameObject root = UiRoot();
		// AnalysisUI sits on its own top-level object named "AnalysisUI", so GameObject.Find can
		// reach it for `press AnalysisUI METHOD`.
		AnalysisUI ui = Add<AnalysisUI>("AnalysisUI");
		// UiRoot has just added the one dfGUIManager on this root, so this lookup gets the manager
		// that every panel below sits under.
		ui.GUIManager = root.GetComponent<dfGUIManager>();

		ui.panelMain = AnalysisPanel("panelMain", root, null);
		ui.panelMain.Size = new Vector2(1080f, 1620f);
		ui.panelMainBg = AnalysisPanel("panelMainBg", ui.panelMain.gameObject, null);
		ui.panelSlide = AnalysisPanel("Slide", ui.panelMain.gameObject, null);
		ui.panelSlide.Size = new Vector2(640f, 640f);
		ui.txrSlide = Control<dfTextureSprite>("Slide Image", ui.panelSlide.gameObject);
		ui.panelMainQuestion = AnalysisPanel("Question Area", ui.panelMain.gameObject, null, false);
		ui.panelQuestion = AnalysisPanel("Question", ui.panelMainQuestion.gameObject, null);
		// The question panel is offset by 640, the same as the slide panel's 640 height.
		ui.panelQuestion.Position = new Vector3(0f, -640f, 0f);
		ui.panelQuestion.Size = new Vector2(640f, 120f);
		ui.lblQuestionText = Control<dfLabel>("Question Text", ui.panelQuestion.gameObject, "");
		ui.questionImage = Control<dfTextureSprite>("Question Image", ui.panelQuestion.gameObject);

		// Text-only answers: the bucket panel whose index is the answer count.
		ui.answerPanel = new AnalysisUI.AnswerPanel[9];
		// Both arrays have nine slots, so an answer count from 0 to 8 can be used directly as an
		// index.
		ui.buttonBucketPanelArray = new dfPanel[9];
		// Text-only buckets exist only for these six counts; three answers with pictures use the
		// separate strength panel below.
		foreach (int count in new[] { 2, 4, 5, 6, 7, 8 })
		{
			dfPanel panel = AnalysisPanel("Answers " + count, ui.panelMain.gameObject, null, false);
			// Each bucket is 60 high per answer, e.g. 5 answers give a 640 by 300 panel.
			panel.Size = new Vector2(640f, 60f * count);
			dfPanel content = AnalysisPanel("Content", panel.gameObject, null);
			dfButton[] buttons = AnswerButtons(content.gameObject, count);
			ui.answerPanel[count] = new AnalysisUI.AnswerPanel { answerOption = buttons };
			ui.buttonBucketPanelArray[count] = panel;
			// The field name is built from the count, e.g. count 6 sets panel6Buckets,
			// panel6BucketsContent and panel6BucketButtons. A count without such a public field
			// makes GetField return null, and the SetValue call then throws.
			typeof(AnalysisUI).GetField("panel" + count + "Buckets").SetValue(ui, panel);
			typeof(AnalysisUI).GetField("panel" + count + "BucketsContent").SetValue(ui, content);
			typeof(AnalysisUI).GetField("panel" + count + "BucketButtons").SetValue(ui, buttons);
		}
		// Counts 0, 1 and 3 get an empty AnswerPanel, so every slot is non-null and a lookup there
		// yields zero buttons.
		for (int i = 0; i < 9; i++) if (ui.answerPanel[i] == null) ui.answerPanel[i] = new AnalysisUI.AnswerPanel { answerOption = new dfButton[0] };
		// Answers with pictures: five with three pictures (staining), three with three (strength).
		ui.panelAnswersStaining = AnalysisPanel("Answers Staining", ui.panelMain.gameObject, null, false);
		ui.panelAnswersStainingContent = AnalysisPanel("Content", ui.panelAnswersStaining.gameObject, null);
		// The staining answers have five buttons, but only the first three get pictures.
		ui.panelAnswersStainingButtons = AnswerButtons(ui.panelAnswersStainingContent.gameObject, 5);
		// AnswerPictures walks the first count buttons, so count must not exceed the number of
		// buttons (here 3 of 5).
		ui.panelAnswersStainingButtonImage = AnswerPictures(ui.panelAnswersStainingButtons, 3);
		ui.panelAnswersWeakModStrong = AnalysisPanel("Answers Strength", ui.panelMain.gameObject, null, false);
		ui.panelAnswersWeakModStrongContent = AnalysisPanel("Content", ui.panelAnswersWeakModStrong.gameObject, null);
		ui.panelAnswersWeakModStrongButtons = AnswerButtons(ui.panelAnswersWeakModStrongContent.gameObject, 3);
		ui.panelAnswersWeakModStrongButtonImage = AnswerPictures(ui.panelAnswersWeakModStrongButtons, 3);

		ui.panelFooter = AnalysisPanel("Footer", ui.panelMain.gameObject, null);
		ui.panelFooter.Size = new Vector2(640f, 100f);
		ui.backButton = Control<dfButton>("Back", ui.panelFooter.gameObject, "Back");
		// Help, Zoom and Info are not kept in fields; the scene is driven through `press
		// AnalysisUI OpenHelp` and the other methods listed above.
		Control<dfButton>("Help", ui.panelFooter.gameObject, "?");
		Control<dfButton>("Zoom", ui.panelFooter.gameObject, "Zoom");
		Control<dfButton>("Info", ui.panelFooter.gameObject, "Info");
		ui.dfs_woodenBackground = Control<dfSprite>("Wooden Background", root, null, false);

		ui.panelHelp = AnalysisPanel("Help Panel", root, null, false);
		ui.panelHelpBg = AnalysisPanel("Bg", ui.panelHelp.gameObject, null);
		ui.panelHelpText = AnalysisPanel("Help Text", ui.panelHelp.gameObject, null);
		ui.helpInfoText = Control<dfLabel>("Text", ui.panelHelpText.gameObject, "");
		ui.panelHelpSlide = AnalysisPanel("Help Slide", ui.panelHelp.gameObject, null);
		ui.helpInfoImage = Control<dfTextureSprite>("Image", ui.panelHelpSlide.gameObject);
		ui.panelHelpButton = AnalysisPanel("Help Button", ui.panelHelp.gameObject, null);
		ui.helpInfoOkayButton = Control<dfButton>("Okay", ui.panelHelpButton.gameObject, "Okay");

		ui.panelZoomSlide = AnalysisPanel("Zoom Panel", root, null, false);
		ui.panelZoomBg = AnalysisPanel("Bg", ui.panelZoomSlide.gameObject, null);
		ui.zoomSlideImage = Control<dfTextureSprite>("Zoomed Slide", ui.panelZoomSlide.gameObject);

		// Passing text makes AnalysisPanel add a child "Label" holding it, so `show` prints the
		// message under "Thanks Panel/Label".
		ui.panelThanks = AnalysisPanel("Thanks Panel", root, "Thanks! Your answers help the scientists.", false);
		ui.panelThanksBg = AnalysisPanel("Bg", ui.panelThanks.gameObject, null);
		ui.lblClassificationCount = Control<dfLabel>("Slides Analysed", ui.panelThanks.gameObject, "");
		ui.lblSlideCounter = Control<dfLabel>("Slide Counter", ui.panelThanks.gameObject, "");
		ui.lblCodeWord1 = Control<dfLabel>("Code Word", ui.panelThanks.gameObject, "");
		ui.lblMorePotionsParent = Control<dfLabel>("Bonus Balloon", ui.panelThanks.gameObject, "Match the others for a bonus!");
		// The balloon's tween is pointed at the member RelativePosition; every other tween setting
		// keeps its default.
		ui.bonusBalloonBounceIn = ui.lblMorePotionsParent.gameObject.AddComponent<dfTweenVector3>();
		ui.bonusBalloonBounceIn.MemberName = "RelativePosition";
		Control<dfButton>("Analyse Another", ui.panelThanks.gameObject, "Analyse another");
		Control<dfButton>("Play", ui.panelThanks.gameObject, "Play");
		Control<dfButton>("Share", ui.panelThanks.gameObject, "Share").gameObject.AddComponent<FaceBookShareButton>();
		ui.particleThanks = Add<ParticleSystem>("Thanks Particles", ui.panelThanks.gameObject);

		ui.panelPotionThanks = AnalysisPanel("Potion Thanks Panel", root, "Thanks! You earned a potion.", false);
		ui.panelPotionThanksBg = AnalysisPanel("Bg", ui.panelPotionThanks.gameObject, null);
		ui.lblSlideCounterPotionThanks = Control<dfLabel>("Slide Counter", ui.panelPotionThanks.gameObject, "");
		ui.lblCodeWord2 = Control<dfLabel>("Code Word", ui.panelPotionThanks.gameObject, "");
		ui.potionBottles = new dfSprite[4];
		// Four potion sprites named "Potion 0" to "Potion 3", stored in that order.
		for (int i = 0; i < 4; i++) ui.potionBottles[i] = Control<dfSprite>("Potion " + i, ui.panelPotionThanks.gameObject);
		ui.panelMaxPotion = AnalysisPanel("Max Potion Panel", root, "You hold all the potions you can.", false);
		ui.panelMaxPotionBg = AnalysisPanel("Bg", ui.panelMaxPotion.gameObject, null);
		ui.panelRating = AnalysisPanel("Rating Panel", root, null, false);

		ui.panelError = AnalysisPanel("Error Panel", root, "Oops! The slide could not be loaded.", false);
		ui.panelErrorBg = AnalysisPanel("Bg", ui.panelError.gameObject, null);
		Control<dfButton>("Continue", ui.panelError.gameObject, "Continue");
		ui.panelNoConnection = AnalysisPanel("No Connection Panel", root, "No connection. Slides need the internet the first time.", false);
		ui.panelNoConnectionBg = AnalysisPanel("Bg", ui.panelNoConnection.gameObject, null);
		Control<dfButton>("World", ui.panelNoConnection.gameObject, "World");
		Control<dfButton>("Play", ui.panelNoConnection.gameObject, "Play");
		ui.panelProjectCompleted = AnalysisPanel("Project Completed Panel", root, "Every slide is analysed: the project is complete. Thank you!", false);
		ui.panelProjectCompletedBg = AnalysisPanel("Bg", ui.panelProjectCompleted.gameObject, null);
		Control<dfButton>("World", ui.panelProjectCompleted.gameObject, "World");
		Control<dfButton>("Play", ui.panelProjectCompleted.gameObject, "Play");

		// The intro: a door with the community's slide count for three seconds, then on the first
		// visit two messages.
		ui.dfp_introBlueFill = AnalysisPanel("Intro Blue Fill", root, null);
		ui.dfp_introImagePanel = AnalysisPanel("Intro Image", root, null);
		ui.dfp_introDoorParent = AnalysisPanel("Intro Door", root, "Slides analysed by everyone:");
		ui.dfp_introDoorBG = AnalysisPanel("Bg", ui.dfp_introDoorParent.gameObject, null);
		ui.dfl_loadingDoorSlideCounter = Control<dfLabel>("Slide Count", ui.dfp_introDoorParent.gameObject, "");
		// Two separate bare objects, one for each field, with no components.
		ui.loadingQuad = Obj("Loading Quad", ui.dfp_introDoorParent.gameObject);
		ui.go_loadingQuad = Obj("Loading Symbol", ui.dfp_introDoorParent.gameObject);
		ui.dfp_introPanelParent = AnalysisPanel("Intro Panel", root, null, false);
		ui.dfp_introPanelBG = AnalysisPanel("Bg", ui.dfp_introPanelParent.gameObject, null);
		ui.dfp_normalIntroMessage = AnalysisPanel("Intro Message", ui.dfp_introPanelParent.gameObject, "Look at the slide and answer the questions about it.");
		// The same panel gets two tweens, told apart only by their TweenName values "SlideIn" and
		// "SlideOut".
		AnalysisTween(ui.dfp_normalIntroMessage, "SlideIn");
		AnalysisTween(ui.dfp_normalIntroMessage, "SlideOut");
		// The psst message starts hidden and has only a "SlideIn" tween.
		ui.dfp_psstMessage = AnalysisPanel("Psst Message", ui.dfp_introPanelParent.gameObject, "Psst! Every slide is checked by many players, so just give your best answer.", false);
		AnalysisTween(ui.dfp_psstMessage, "SlideIn");
		ui.dfp_psstOdd = AnalysisPanel("Psst Odd", ui.dfp_psstMessage.gameObject, null);
		ui.dfl_tutorialWrongAnswerLabel = Control<dfLabel>("Wrong Answer", root, "Not quite: look again and pick another answer.", false);

		// The share panel is a plain object with no dfControl of its own, so it is switched off
		// with SetActive(false) rather than Hide, which also hides its labels.
		GameObject share = Obj("AnalysisSharePanel", root);
		dfPanel popup = AnalysisPanel("Panel_Popup", share, null);
		Control<dfLabel>("Label_Title", popup.gameObject, "");
		Control<dfLabel>("Label_Body", popup.gameObject, "");
		share.SetActive(false);
		ui.AnalysisSharePanel = share;
		// An empty array, not null, so code that loops over it sees no panels.
		ui.dfcA_ContentPanels = new dfControl[0];
	}

	static void BuildAnalysisTutorial()
	{
		GameObject root = UiRoot();
		// The tutorial script on its own object, filled the same way as AnalysisUI.
		AnalysisTutorial t = Add<AnalysisTutorial>("AnalysisTutorial");
		t.GUIManager = root.GetComponent<dfGUIManager>();
		t.panelTutorial = AnalysisPanel("Tutorial Panel", root, null);
		t.panelTutorialBg = AnalysisPanel("Bg", t.panelTutorial.gameObject, null);
		t.panelImage = AnalysisPanel("Image", t.panelTutorial.gameObject, null);
		t.tutorialImage1 = Control<dfSprite>("Picture 1", t.panelImage.gameObject);
		t.tutorialImage2 = Control<dfSprite>("Picture 2", t.panelImage.gameObject);
		t.tutorialImage3 = Control<dfSprite>("Picture 3", t.panelImage.gameObject);
		// Each of the three pictures gets its own dfTweenVector2.
		t.sprite1Bounce = t.tutorialImage1.gameObject.AddComponent<dfTweenVector2>();
		t.sprite2Bounce = t.tutorialImage2.gameObject.AddComponent<dfTweenVector2>();
		t.sprite3Bounce = t.tutorialImage3.gameObject.AddComponent<dfTweenVector2>();
		t.lblTutorialText = Control<dfLabel>("Text", t.panelTutorial.gameObject, "");
		t.panelDontWorry = AnalysisPanel("Dont Worry", t.panelTutorial.gameObject, null, false);
		t.lblDontWorryText = Control<dfLabel>("Text", t.panelDontWorry.gameObject, "");
		t.dontworrySlide = t.panelDontWorry.gameObject.AddComponent<dfTweenVector3>();
		// The loading panel starts hidden and carries its own dfTweenVector2.
		t.panelLoading = AnalysisPanel("Loading", t.panelTutorial.gameObject, null, false);
		t.lblLoadingText = Control<dfLabel>("Text", t.panelLoading.gameObject, "");
		t.loadingBounce = t.panelLoading.gameObject.AddComponent<dfTweenVector2>();
		t.btnNext = Control<dfButton>("Next", t.panelTutorial.gameObject, "Next");
	}

	// `press ExitAnalysisInfoScene ExitScene` leaves the info page.
	static void BuildAnalysisInfoPage()
	{
		GameObject root = UiRoot();
		// The exit script gets a top-level object named after it, so the press command can find
		// it.
		Add<ExitAnalysisInfoScene>("ExitAnalysisInfoScene");
		dfPanel page = AnalysisPanel("Info Page", root, "Each slide you analyse shows researchers how a tumour sample is stained, helping them match treatments to patients.");
		Control<dfButton>("Exit", page.gameObject, "Back");
	}

	/// <summary>A panel, with a label holding text when one is given.</summary>
	static dfPanel AnalysisPanel(string name, GameObject parent, string text, bool visible = true)
	{
		// The panel is made without text, because a dfPanel's text goes to a child label instead.
		dfPanel panel = Control<dfPanel>(name, parent, null, visible);
		if (text != null) Control<dfLabel>("Label", panel.gameObject, text);
		return panel;
	}

	static dfButton[] AnswerButtons(GameObject parent, int count)
	{
		dfButton[] buttons = new dfButton[count];
		// Buttons are named "Answer 1" to "Answer count", with empty text until the script fills
		// them.
		for (int i = 0; i < count; i++) buttons[i] = Control<dfButton>("Answer " + (i + 1), parent, "");
		return buttons;
	}

	static dfTextureSprite[] AnswerPictures(dfButton[] buttons, int count)
	{
		dfTextureSprite[] pictures = new dfTextureSprite[count];
		// Each picture is a child named "Picture" of button i, so every answer button holds at
		// most one.
		for (int i = 0; i < count; i++) pictures[i] = Control<dfTextureSprite>("Picture", buttons[i].gameObject);
		return pictures;
	}

	static void AnalysisTween(dfPanel panel, string name)
	{
		// Only the name is set; the other tween settings stay at their defaults.
		panel.gameObject.AddComponent<dfTweenVector3>().TweenName = name;
	}
}
