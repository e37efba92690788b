/*
 * Runs the slide-analysis screen. At start it sizes its panels to the screen, then Update polls
 * every 0.1 s and calls ShowNewSlide, which loads the active slide image from persistent storage
 * and shows its first question. The questions come from JSON, and the answer panel is chosen by
 * answer count and by how many answers carry images. RecordAnswer stores each tapped answer in
 * userResponses by question index and either moves to the next question or calls
 * FinishSlideQuestions. FinishSlideQuestions posts the answers, shows the thanks panel, advances
 * the slide buffer and sets userNeedsAnotherImage so the polling loads the next slide. Failure
 * panels (Oops, no connection, project completed) come from
 * DetermineAndShowRelevantSlideFailurePanels and from the polling in Update.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Reached by other code through the static instance, which Awake sets; a later instance replaces
/// an earlier one.
/// </summary>
public class AnalysisUI : MonoBehaviour
{
	/// <summary>
	/// Read from ZooManager.forceShowAnalysisUiPanel when failure panels are chosen. None lets the
	/// normal connectivity and buffer checks run; each other value shows its panel and stops slide
	/// loading.
	/// </summary>
	public enum FailurePanel
	{
		Oops,
		NoConnection,
		ProjectCompleted,
		None
	}

	private Vector3 vecPosOrig = new Vector3(0f, 0f, 0f);
	private Vector2 vecSizeOrig = new Vector2(0f, 0f);
	private int targetScienceTest = 160;
	private int potionLimit;
	private int potionLimitMax = 5;
	public Vector2 vecMainSize = new Vector2(0f, 0f);
	public Vector3 vecMainPos = new Vector3(0f, 0f, 0f);

	public dfLabel lblSlideCounter;
	public dfGUIManager GUIManager;
	public dfPanel panelMain;
	public dfPanel panelMainBg;
	public dfLabel lblClassificationCount;
	public int screenHeight;
	public int screenWidth;
	public dfPanel panelSlide;
	public dfTextureSprite txrSlide;
	public dfPanel panelFooter;

	bool origSlideRecorded = false;

	public dfPanel panelMainQuestion;
	public dfPanel panelQuestion;
	public dfLabel lblQuestionText;
	public dfTextureSprite questionImage;

	[System.Serializable]
	public class AnswerPanel
	{
		/// <summary>
		/// Buttons for one text-only layout. ShowQuestion indexes answerPanel by the question's
		/// answer count, so entry 4 holds the buttons for a question with four text answers.
		/// </summary>
		public dfButton[] answerOption;
	}

	public AnswerPanel[] answerPanel;

	/// <summary>
	/// Applied to the help panel's okay button each time OpenHelp runs.
	/// </summary>
	private string oKayText = "Okay";
	private string currentSlideIdInUse;
	private bool currentSlideIsControlSlide = false;

	/// <summary>
	/// Set per question by ShowQuestion; -1 only before the first question is shown.
	/// </summary>
	private int answerCount = -1;
	private int answerImageCount = -1;

	public dfPanel panelAnswersStaining;
	public dfPanel panelAnswersStainingContent;
	public dfButton[] panelAnswersStainingButtons;
	public dfTextureSprite[] panelAnswersStainingButtonImage;

	public dfPanel panelAnswersWeakModStrong;
	public dfPanel panelAnswersWeakModStrongContent;
	public dfButton[] panelAnswersWeakModStrongButtons;
	public dfTextureSprite[] panelAnswersWeakModStrongButtonImage;

	public dfPanel panel2Buckets;
	public dfPanel panel2BucketsContent;
	public dfButton[] panel2BucketButtons;

	public dfPanel panel4Buckets;
	public dfPanel panel4BucketsContent;
	public dfButton[] panel4BucketButtons;

	public dfPanel panel5Buckets;
	public dfPanel panel5BucketsContent;
	public dfButton[] panel5BucketButtons;

	public dfPanel panel6Buckets;
	public dfPanel panel6BucketsContent;
	public dfButton[] panel6BucketButtons;

	public dfPanel panel7Buckets;
	public dfPanel panel7BucketsContent;
	public dfButton[] panel7BucketButtons;

	public dfPanel panel8Buckets;
	public dfPanel panel8BucketsContent;
	public dfButton[] panel8BucketButtons;

	public GameObject loadingQuad;

	public dfPanel panelHelp;
	public dfPanel panelHelpBg;
	public dfButton helpInfoOkayButton;
	public dfPanel panelHelpButton;
	public dfPanel panelHelpText;
	public dfPanel panelHelpSlide;
	public dfLabel helpInfoText;
	public dfTextureSprite helpInfoImage;

	public dfLabel lblMorePotionsParent;

	public dfPanel panelThanks;
	public dfPanel panelThanksBg;
	public dfTweenVector3 bonusBalloonBounceIn;

	public dfLabel lblCodeWord1;

	public dfPanel panelPotionThanks;
	public dfPanel panelPotionThanksBg;
	public dfLabel lblSlideCounterPotionThanks;
	public dfLabel lblCodeWord2;

	public dfButton backButton;
	public dfSprite[] potionBottles;

	public dfPanel panelMaxPotion;
	public dfPanel panelMaxPotionBg;

	public dfPanel panelError;
	public dfPanel panelErrorBg;

	public dfPanel panelProjectCompleted;
	public dfPanel panelProjectCompletedBg;

	public dfPanel panelNoConnection;
	public dfPanel panelNoConnectionBg;

	public dfPanel panelRating;

	public dfPanel panelZoomSlide;
	public dfTextureSprite zoomSlideImage;
	public dfPanel panelZoomBg;

	/// <summary>
	/// Indexed by answer count, like answerPanel: element k is the panel positioned and shown for a
	/// question with k text-only answers.
	/// </summary>
	public dfPanel[] buttonBucketPanelArray;

	/*Resize-GUI variables*/
	public float mainW;
	public float mainH;

	bool readyToUpdateLayout = false;

	/// <summary>
	/// Index both into the slide's question list and into userResponses. FinishSlideQuestions
	/// resets it to 0, and GoBackOneScreen clamps it at 0.
	/// </summary>
	int currentQuestionIndex = 0;
	const int MAX_QUESTION_COUNT = 20;

	/// <summary>
	/// Number of top-level entries in the slide JSON, refreshed by every ShowQuestion; RecordAnswer
	/// uses it to detect the last question.
	/// </summary>
	int questionCount = 0;

	/// <summary>
	/// Static textures, each created once at 1x1 and then refilled by LoadImage. tex0 is the slide,
	/// tex1 the question image, tex2 the help image, tex3 to tex5 the staining answer images and
	/// tex6 to tex8 the weak/moderate/strong answer images.
	/// </summary>
	static Texture2D tex0;
	static Texture2D tex1;
	static Texture2D tex2;
	static Texture2D tex3;
	static Texture2D tex4;
	static Texture2D tex5;
	static Texture2D tex6;
	static Texture2D tex7;
	static Texture2D tex8;

	/// <summary>
	/// Update adds frame time here and runs its slide checks once the total passes the interval, so
	/// roughly every 0.1 s.
	/// </summary>
	private float showimage_main_timer = 0f;
	private float showimage_main_interval = 0.1f;

	/// <summary>
	/// Set just before Update calls ShowNewSlide and cleared on each of ShowNewSlide's return
	/// paths, so only one load attempt is in progress at a time.
	/// </summary>
	private bool running_showimage_checks = false;

	/// <summary>
	/// True while the screen is waiting for a slide. ShowNewSlide clears it once an image is shown,
	/// the Oops path in Update clears it, and FinishSlideQuestions sets it again.
	/// </summary>
	private bool userNeedsAnotherImage = true;
	/// <summary>
	/// Lets the first finished slide on this screen always add a recent-slide entry; later slides
	/// add one only when ConfigParams.giveRewardsForRepeatAnalyses is set.
	/// </summary>
	private bool first_slide_submitted = false;
	public ParticleSystem particleThanks;

	public dfPanel dfp_introDoorParent;
	public dfPanel dfp_introDoorBG;
	public GameObject go_loadingQuad;

	/// <summary>
	/// Index of the text answer flagged skip "true" in the current question, or -1. RecordAnswer
	/// compares it with answer_id - 1, so the button for answer j must report j + 1 to trigger the
	/// skip.
	/// </summary>
	int skip_index = -1;

	/// <summary>
	/// Time since Start; once it passes 3 s, Update hides the loading door and shows the intro if
	/// it is due.
	/// </summary>
	private float f_loadSecondsPassed = 0f;

	/// <summary>
	/// Answers as strings, indexed by question. ShowNewSlide resets the first MAX_QUESTION_COUNT
	/// slots to "0", and FinishSlideQuestions posts the first five.
	/// </summary>
	private string[] userResponses = new string[100];

	public dfLabel dfl_loadingDoorSlideCounter;

	public dfPanel dfp_introPanelParent;
	public dfPanel dfp_introPanelBG;

	public dfPanel dfp_normalIntroMessage;
	public dfPanel dfp_psstMessage;
	public dfPanel dfp_psstOdd;
	public dfLabel dfl_tutorialWrongAnswerLabel;

	public dfSprite dfs_woodenBackground;

	public dfPanel dfp_introBlueFill;
	public dfPanel dfp_introImagePanel;

	public GameObject AnalysisSharePanel;
	public dfControl[] dfcA_ContentPanels;

	/// <summary>
	/// 0 while the normal intro message is up; AdvanceIntroState moves it to 1 after swapping in
	/// the second message.
	/// </summary>
	private int i_introState = 0;

	public static AnalysisUI instance;

	void Awake()
	{
		// Detaching makes this a root object before the instance reference is published.
		transform.parent = null;
		instance = this;
	}

	void Start()
	{
		oKayText = "Okay";
		// Both spinners loop forever and stop only when this object stops running coroutines.
		StartCoroutine(RotateLoadSymbolGameobject());
		StartCoroutine(RotateLoadSymbolDF());

		// The main panel's size is recorded before ResizePanel changes it below.
		vecMainSize = panelMain.Size;
		mainH = vecMainSize.y;
		mainW = vecMainSize.x;

		screenWidth = Screen.width;
		screenHeight = Screen.height;
		// The GUI manager's fixed resolution is set to the screen's pixel size, which is what
		// ResizePanel's pixel arithmetic is measured against.
		GUIManager.FixedWidth = screenWidth;
		GUIManager.FixedHeight = screenHeight;

		// Each ResizePanel call adds a horizontal offset to the panel's current position, so each
		// pair is resized exactly once here.
		ResizePanel(panelThanks, panelThanksBg);
		ResizePanel(panelPotionThanks, panelPotionThanksBg);
		ResizePanel(panelMaxPotion, panelMaxPotionBg);
		ResizePanel(panelError, panelErrorBg);
		ResizePanel(panelNoConnection, panelNoConnectionBg);
		ResizePanel(panelProjectCompleted, panelProjectCompletedBg);
		ResizePanel(panelZoomSlide, panelZoomBg);

		ResizePanel(panelHelp, panelHelpBg);
		ResizePanel(panelMain, panelMainBg);

		ResizePanel(dfp_introDoorParent, dfp_introDoorBG);
		ResizePanel(dfp_introPanelParent, dfp_introPanelBG);

		ResizeIntroPanel(dfp_introImagePanel, 1024, 3f / 4f);

		backButton.IsVisible = false;

		// True means no failure panel was shown, so the first clean buffer slot is selected for
		// the polling to load. False clears the field so Update does not try to load a slide
		// behind the failure panel.
		bool userNeedsAnotherImage = DetermineAndShowRelevantSlideFailurePanels();
		if (userNeedsAnotherImage) {
			Debug.Log("[AnalysisUI] Start(), no errors");
			ZooManager.instance.GetAndSetFirstCleanBufferSlotForAnalysis();
		} else {
			Debug.Log("[AnalysisUI] Start(), userNeedsAnotherImage = false");
			this.userNeedsAnotherImage = false;
		}

		int slideCount = GameManager.instance.GetSlideCount();
		// The "#,#" format turns 0 into an empty string, so zero gets its own text; for example,
		// 12345 shows as "12,345".
		if (slideCount == 0) {
			dfl_loadingDoorSlideCounter.Text = "…";
		} else {
			dfl_loadingDoorSlideCounter.Text = slideCount.ToString("#,#");
		}
		// The balloon tween slides in from 1500 units left of the label's resting position and
		// ends at that position.
		Vector3 startPos = new Vector2(lblMorePotionsParent.RelativePosition.x, lblMorePotionsParent.RelativePosition.y);
		startPos.x -= 1500f;
		bonusBalloonBounceIn.StartValue = startPos;
		bonusBalloonBounceIn.EndValue = new Vector2(lblMorePotionsParent.RelativePosition.x, lblMorePotionsParent.RelativePosition.y);

		i_introState = 0;
	}

	/// <summary>
	/// Reports the time since the scene loaded to the analytics component, if GameManager has one,
	/// before changing scene.
	/// </summary>
	public void GoToInfoScene()
	{

		float timeSpentInAnalysis = Time.timeSinceLevelLoad;
		KISSmetricsClient kissmetricsClient = (KISSmetricsClient)GameManager.instance.GetComponent("KISSmetricsClient");
		if (kissmetricsClient) {
			kissmetricsClient.sendTimeSpentInAnalysis(timeSpentInAnalysis);
		}

		Application.LoadLevel("AnalysisInfoPage");
	}

	/// <summary>
	/// Shows the wrong-answer label for three seconds of accumulated frame time. RecordAnswer
	/// starts it by name, which lets StopCoroutine by name restart the window on repeated wrong
	/// answers.
	/// </summary>
	IEnumerator ShowWrongAnswerMessage()
	{
		float secondsPassed = 0f;
		dfl_tutorialWrongAnswerLabel.Show();
		while (secondsPassed < 3f) {
			secondsPassed += Time.deltaTime;
			yield return null;
		}
		dfl_tutorialWrongAnswerLabel.Hide();
		yield return null;
	}

	/// <summary>
	/// Spins the door's loading quad 45 degrees every 0.05 s for as long as the coroutine runs.
	/// </summary>
	IEnumerator RotateLoadSymbolDF()
	{
		while (true) {
			go_loadingQuad.transform.Rotate(Vector3.forward, -45f);
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// The first call swaps the normal intro message for the second message. The second and any
	/// later call hide the intro panels, because the state stays at 1.
	/// </summary>
	public void AdvanceIntroState()
	{
		if (i_introState == 0) {
			PlayTween(dfp_normalIntroMessage, "SlideOut");
			dfp_psstMessage.Show();
			PlayTween(dfp_psstMessage, "SlideIn");
			i_introState = 1;
		}
		else if (i_introState == 1) {
			dfp_introPanelParent.Hide();
			dfp_introImagePanel.Hide();
			dfp_introBlueFill.Hide();
		}
	}

	/// <summary>
	/// Plays every dfTweenVector3 on the panel whose TweenName matches; if none matches, nothing
	/// happens.
	/// </summary>
	void PlayTween(dfPanel panel, string tweenName)
	{
		dfTweenVector3[] tweenArray = panel.GetComponents<dfTweenVector3>();
		foreach (dfTweenVector3 thisTween in tweenArray) {
			if (thisTween.TweenName == tweenName) {
				thisTween.Play();
			}
		}
	}

	void Update()
	{
		showimage_main_timer += Time.deltaTime;
		// The timer resets only when it fires, so the checks run at most once per interval however
		// high the frame rate is.
		if (showimage_main_timer > showimage_main_interval) {
			showimage_main_timer = 0f;
			ZooManager.SlideRetrievalStatus status = ZooManager.instance.GetSlideRetrievalStatus();
			// A failed or offline retrieval only matters if the user is waiting and no clean
			// cached slot exists; the Oops panel is then shown once, because userNeedsAnotherImage
			// is cleared.
			if ((status == ZooManager.SlideRetrievalStatus.Failure) || (status == ZooManager.SlideRetrievalStatus.HadNoConnection)) {
				if (userNeedsAnotherImage && !ZooManager.instance.HasCleanBufferSlotForAnalysis()) {
					Debug.Log("[Analysis:r] Oops error on Update() because SlideRetrievalStatus was '" + status + "' and no cached slides were available.");
					userNeedsAnotherImage = false;
					SetErrorPanelVisible(true);
				}
			}
			// The guard keeps a new ShowNewSlide call from starting before the previous one has
			// returned.
			if (!running_showimage_checks) {
				if (userNeedsAnotherImage) {
					running_showimage_checks = true;
					ShowNewSlide();
				}
			}
		}
		f_loadSecondsPassed += Time.deltaTime;
		if (f_loadSecondsPassed > 3f) {
			// Hiding the door makes IsVisible false, so this block runs only once per scene load.
			// The intro is shown only the first time, because the GameManager flag is set here.
			if (dfp_introDoorParent.IsVisible) {
				dfp_introDoorParent.Hide();
				if (GameManager.instance.GetAnalysisIntroShown()) {
					dfp_introImagePanel.Hide();
					dfp_introBlueFill.Hide();
				}
				if (!GameManager.instance.GetAnalysisIntroShown()) {
					dfp_introImagePanel.BackgroundSprite = "bg-intro-microscope";
					dfp_introPanelParent.Show();
					PlayTween(dfp_normalIntroMessage, "SlideIn");
					GameManager.instance.SetAnalysisIntroShown(true);
				}
			}
		}
		// Escape leaves for the world scene only while the thanks panel is showing.
		if (Input.GetKey(KeyCode.Escape)) {
			if (panelThanks.IsVisible) {
				GameManager.instance.GoToWorldScene();
			}
		}
	}

	void LateUpdate()
	{
		if (!readyToUpdateLayout) {
			return;
		}
		readyToUpdateLayout = false;
	}

	/// <summary>
	/// Fits the panel into a 1080:1620 portrait box centred horizontally and stretches its
	/// background to the whole screen. On a 1920x1080 screen, panel ratio 0.667 is below 1.778, so
	/// width = 1080*1080/1620 = 720 and height = 1080. The offset is (1920-720)/2 = 600: the panel
	/// moves 600 right and the background 600 left. On a 750x1334 screen, width = 750 and height =
	/// 1125.
	/// </summary>
	public void ResizePanel(dfPanel panelToResize, dfPanel bgToResize)
	{
		Vector2 originalSize = panelToResize.Size;
		Vector3 originalPosition = panelToResize.Position;
		Vector2 newSize = originalSize;
		Vector3 newPosition = originalPosition;
		Vector3 originalPositionBG = bgToResize.Position;
		Vector2 newSizeBG = bgToResize.Size;
		Vector3 newPositionBG = originalPositionBG;

		float newWidth = 0;

		float currentScreenRatio = (float)screenWidth / (float)screenHeight;
		float currentPanelRatio = panelToResize.Size.x / panelToResize.Size.y;

		// A screen wider than the panel's current aspect gets its width from the height. That
		// expression is integer arithmetic, so a height of 1000 gives 666, not 666.67.
		if (currentPanelRatio < currentScreenRatio) {
			newWidth = (1080 * screenHeight) / 1620;
		} else {
			newWidth = screenWidth;
		}


		// The cap keeps the panel from growing beyond its 1080-unit design width on large screens.
		if (newWidth > 1080) {
			newWidth = 1080;
		}

		newSize.x = newWidth;
		newSize.y = (newSize.x / 1080) * 1620;

		newSizeBG.x = screenWidth;
		newSizeBG.y = screenHeight;

		panelToResize.Size = newSize;
		bgToResize.Size = newSizeBG;

		// The background moves opposite to the panel by the same amount, which cancels the panel's
		// centring offset for the background.
		var delta = (screenWidth - newWidth) / 2;

		newPosition.x += delta;
		newPositionBG.x -= delta;

		panelToResize.Position = newPosition;
		bgToResize.Position = newPositionBG;
	}

	/// <summary>
	/// Height is the smaller of screen height and maxHeight, and width = height * ratio, capped at
	/// screen width; height is then recomputed from the width. With 1920x1080, 1024 and 3/4: height
	/// 1024, width 768, final height 960, then x moves +576 and y moves -60, centring the panel.
	/// </summary>
	public void ResizeIntroPanel(dfPanel panelToResize, float maxHeight, float ratio) {

		Vector2 originalSize = panelToResize.Size;
		Vector3 originalPosition = panelToResize.Position;
		Vector2 newSize = originalSize;
		Vector3 newPosition = originalPosition;

		float newWidth = 0;
		float newHeight = 0;

		newWidth = screenWidth;
		newHeight = screenHeight;

		if (newHeight > maxHeight) {
			newHeight = maxHeight;
		}
		newWidth = newHeight * ratio;

		if (newWidth > screenWidth) {
			newWidth = screenWidth;
		}
		newHeight = newWidth * 1.25f; //hack to hide background image bottom

		newSize.x = newWidth;
		newSize.y = newHeight;

		panelToResize.Size = newSize;

		float xDelta = (screenWidth - newWidth) / 2;
		newPosition.x += xDelta;

		float yDelta = (screenHeight - newHeight) / 2;
		// Y is subtracted because positions here grow more negative downward, as
		// PositionAnswerPanel's negative offsets also show.
		newPosition.y -= yDelta;

		panelToResize.Position = newPosition;

	}

	/// <summary>
	/// availableSpace is the height between the question panel's bottom and the footer, minus the
	/// answer panel. If it is non-negative, the answer panel is centred in that gap. Example:
	/// screen 1620, question at -900 tall 300, footer 100 and answer 200 give space 120, so the
	/// answer sits at -1260, with 60 above and 60 below.
	/// </summary>
	public void PositionAnswerPanel(dfPanel answerPanel)
	{
		Vector3 newPosition = answerPanel.Position;

		float availableSpace = (screenHeight + panelQuestion.Position.y - panelQuestion.Size.y) - panelFooter.Size.y - answerPanel.Size.y;
		// The panel does not fit, so it is pinned directly above the footer. With an answer panel
		// of 400 in the example: space -80 and y = -(1620-400-100) = -1120.
		if (availableSpace < 0) {
			newPosition.y = -((screenHeight - answerPanel.Size.y) - panelFooter.Size.y);
		} else {
			newPosition.y = (panelQuestion.Position.y - panelQuestion.Size.y) - availableSpace / 2;
		}
		answerPanel.Position = newPosition;

		// In the overflow case the question panel is moved to sit directly on the answer panel
		// (-820 in the example). The slide becomes a square whose side equals that distance from
		// the top (820x820).
		if (availableSpace < 0) {
			Vector2 newPosQuestion = panelQuestion.Position;

			newPosQuestion.y = newPosition.y + panelQuestion.Size.y;

			panelQuestion.Position = newPosQuestion;

			Vector2 newSizeSlide = panelSlide.Size;
			newSizeSlide.x = newSizeSlide.y = -(newPosQuestion.y);

			panelSlide.Size = newSizeSlide;
		}
	}

	public void AdjustSlideAndPanel()
	{
	}

	/// <summary>
	/// Hides the question view and wooden backdrop while help is up; CloseHelp restores both, and
	/// GoBackOneScreen checks help visibility to pick between them.
	/// </summary>
	public void OpenHelp()
	{
		panelMain.Hide();
		panelHelp.Show();
		helpInfoOkayButton.Text = oKayText;
		dfs_woodenBackground.Hide();
	}

	public void CloseHelp()
	{
		panelMain.Show();
		panelHelp.Hide();
		dfs_woodenBackground.Show();
	}

	/// <summary>
	/// Reruns the failure checks after the thanks panel is dismissed. Its result is ignored here,
	/// because FinishSlideQuestions has already set userNeedsAnotherImage, so the next poll loads a
	/// slide unless a failure panel made loading stop.
	/// </summary>
	public void AnalyseAnother()
	{
		if (!panelMain.IsVisible) {
			dfs_woodenBackground.Hide();
		}
		panelThanks.Hide();
		DetermineAndShowRelevantSlideFailurePanels();
	}

	public void PlayReversi()
	{
		GameManager.instance.GoToReversiScene();
	}

	/// <summary>
	/// Reports the time spent, then leaves for the world scene if analysis was entered directly
	/// from the world, otherwise for the Reversi scene.
	/// </summary>
	public void OnOooopsError()
	{

		float timeSpentInAnalysis = Time.timeSinceLevelLoad;
		KISSmetricsClient kissmetricsClient = (KISSmetricsClient)GameManager.instance.GetComponent("KISSmetricsClient");
		if (kissmetricsClient) {
			kissmetricsClient.sendTimeSpentInAnalysis(timeSpentInAnalysis);
		}

		// distinguish between the case where analysis is going into via tutorial and going back to gameflow (Reversi) or via the world.

		if (GameManager.instance.DirectlyGoneIntoSlideAnalysisFromWorld) {
			GameManager.instance.GoToWorldScene();
			return;
		}
		GameManager.instance.GoToReversiScene();
	}

	/// <summary>
	/// Ends the current slide. It marks the slide dirty, records rewards and achievements, shows
	/// the thanks panel, posts the answers for non-control slides, then advances the buffer and
	/// flags that a new slide is needed.
	/// </summary>
	private void FinishSlideQuestions()
	{
		ZooManager.instance.SetCurrentSlideDirty();

		if (!first_slide_submitted || ConfigParams.giveRewardsForRepeatAnalyses) {
			ZooManager.instance.ConstructAndAddRecentSlideEntry(userResponses);
			first_slide_submitted = true;
		}

		GameObject achievementsManagerGO = GameObject.Find("AchievementsManager");
		if (achievementsManagerGO) {
			AchievementsManager achievementsManager = (AchievementsManager)achievementsManagerGO.GetComponent("AchievementsManager");
			// slidesAnalysed is read before the increment further down, so these achievements fire
			// on the 5th, 10th, 15th, 35th, 50th, 80th, 125th and 175th finished slide.
			int slidesAnalysed = GameManager.instance.slidesAnalysed;
			if (slidesAnalysed == 4) {
				achievementsManager.ActivateAchievement("Cheers");
			}
			if (slidesAnalysed == 9) {
				achievementsManager.ActivateAchievement("Thanks");
			}
			if (slidesAnalysed == 14) {
				achievementsManager.ActivateAchievement("Many Thanks");
			}
			if (slidesAnalysed == 34) {
				achievementsManager.ActivateAchievement("So Grateful");
			}
			if (slidesAnalysed == 49) {
				achievementsManager.ActivateAchievement("That's Amazing");
			}
			if (slidesAnalysed == 79) {
				achievementsManager.ActivateAchievement("Hard Work Acknowledged");
			}
			if (slidesAnalysed == 124) {
				achievementsManager.ActivateAchievement("Heroic!");
			}
			if (slidesAnalysed == 174) {
				achievementsManager.ActivateAchievement("Incredible!");
			}
		}

		// Adds one because the counter has not yet been incremented for this slide.
		lblClassificationCount.Text = (GameManager.instance.slidesAnalysed + 1).ToString("n0");

		if (currentSlideIsControlSlide)
		{
			GameManager.instance.numControlSlidesCompleted++;
		}

		panelThanks.Show();
		bonusBalloonBounceIn.StartDelay = 1f; // one second
		bonusBalloonBounceIn.Play();

		panelMain.Hide();
		dfs_woodenBackground.Hide();
		particleThanks.Play();

		int temp = GameManager.instance.GetTempSlideCounter();
		// Shows the temporary counter's value from before IncTempSlideCounter.
		lblSlideCounter.Text = temp.ToString();
		GameManager.instance.IncTempSlideCounter();

		GameManager.instance.slidesAnalysed++;

		KISSmetricsClient kissmetricsClient = (KISSmetricsClient)GameManager.instance.GetComponent("KISSmetricsClient");
		if (kissmetricsClient) {
			kissmetricsClient.sendSlidesAnalysed();
		}

		// Control slides are counted and thanked like any other slide but are not posted.
		if (currentSlideIsControlSlide)
		{
			Debug.Log("[Analysis:o] Not submitting this slide to Zooniverse - it's a control slide.");
		}
		else
		{
			string slideID = ZooManager.instance.GetActiveSlideID();
			Debug.Log("[Analysis:b] Submitting classification for slide: " + slideID);
			
			// save the classification to Zooniverse
			bool offlineFixInvalidated = !ZooManager.instance.HasInternetConnectivity();
			ZooManager.instance.DoPostClassification(ZooManager.instance.GetActiveSlideID(), ZooManager.instance.GetActiveSlideWorkflowID(),
				userResponses[0], userResponses[1], userResponses[2], userResponses[3], userResponses[4], offlineFixInvalidated);
		}


		// Resetting the index here keeps the back button hidden and makes the next slide start at
		// question 0.
		currentQuestionIndex = 0;

		// drop the slide and move the next one into place				
		ZooManager.instance.MoveToNextSlide();
		userNeedsAnotherImage = true;
	}

	public void AnalyseAgain()
	{
		panelThanks.Hide();
		panelPotionThanks.Hide();
	}

	public void AnalyseAgain2()
	{
		panelMaxPotion.Hide();
	}

	public void GotoWorld()
	{
		GameManager.instance.GoToWorldScene();
	}

	/// <summary>
	/// Hides the question panel and every answer layout, so ShowQuestion can then show just the one
	/// matching the next question.
	/// </summary>
	private void HideQandA()
	{
		panelMainQuestion.Hide();

		panel2Buckets.Hide();
		panel4Buckets.Hide();
		panel5Buckets.Hide();
		panel6Buckets.Hide();
		panel7Buckets.Hide();
		panel8Buckets.Hide();

		panelAnswersStaining.Hide();
		panelAnswersWeakModStrong.Hide();
	}

	public void RecordAnswer(int answer_id)
	{
		// if this is a control slide, check the tapped answer against the expected one. if it's correct, let the user
		// continue, otherwise make them redo the question.
		if (currentSlideIsControlSlide) {
			int correctAnswerForCurrentQuestion = ZooManager.instance.GetAnswerForControlSlide(currentQuestionIndex, currentSlideIdInUse);
			if (answer_id != correctAnswerForCurrentQuestion) {

				StopCoroutine("ShowWrongAnswerMessage");
				StartCoroutine("ShowWrongAnswerMessage");

				return;
			}
		}

		// Reached for any non-control slide or a correct control answer; it also cancels a
		// wrong-answer message still running.
		StopCoroutine("ShowWrongAnswerMessage");
		dfl_tutorialWrongAnswerLabel.Hide();

		HideQandA();

		userResponses[currentQuestionIndex] = answer_id.ToString();

		// Three cases end the slide: the answer is the skip answer, this is the last question, or
		// the first question was answered with 2. With no skip answer, skip_index is -1, so an
		// answer_id of 0 also ends the slide. Only the last-question case clears the first-time
		// flag and saves the buffer state.
		if ((skip_index + 1 == answer_id) || (currentQuestionIndex == (questionCount - 1)) || (currentQuestionIndex == 0 && answer_id == 2)) {
			if (currentQuestionIndex == (questionCount - 1)) {
				ZooManager.instance.SetfirstTimeSeenDataSet(false);
				ZooManager.instance.SaveBufferState();
			}
			FinishSlideQuestions();
		}
		else {
			currentQuestionIndex++;
			ShowQuestion(currentQuestionIndex);
		}
	}

	/// <summary>
	/// Steps back one question, clamped at 0; the earlier response stays in userResponses until
	/// that question is answered again.
	/// </summary>
	public void GoBackOneScreen()
	{
		Debug.Log("[Analysis] Go back one screen.");
		if (panelHelp.IsVisible) {
			CloseHelp();
		} else {
			currentQuestionIndex = Mathf.Max(0, currentQuestionIndex - 1);
			ShowQuestion(currentQuestionIndex);
		}
	}

	/// <summary>
	/// The error panel goes through SetErrorPanelVisible so the back button is restored; the other
	/// two panels are hidden only if their references are set.
	/// </summary>
	private void HideFailurePanels()
	{
		SetErrorPanelVisible(false);
		if (panelProjectCompleted) {
			panelProjectCompleted.Hide();
		}
		if (panelNoConnection) {
			panelNoConnection.Hide();
		}
	}

	/// <summary>
	/// Returns true when slide loading may proceed, and false after it shows a failure panel or
	/// while a thanks panel is up. Checks run in this order: a forced panel, connectivity, then
	/// project completion. Both buffer branches at the end return true; the else branch only logs
	/// the retrieval status.
	/// </summary>
	private bool DetermineAndShowRelevantSlideFailurePanels()
	{
		HideFailurePanels();

		// only go into this logic if the thanks panel isn't up yet providing immediate feedback to the user
		// for their classification submission.
		if (panelThanks.IsVisible || panelPotionThanks.IsVisible) {
			return false;
		}

		switch (ZooManager.forceShowAnalysisUiPanel) {
		case FailurePanel.None:
			// it's normal, proceed as usual
			break;
		case FailurePanel.NoConnection:
			Debug.Log ("[AnalysisUI:r] forceShowAnalysisUiPanel: No connection");
			panelNoConnection.Show();
			return false;
		case FailurePanel.Oops:
			Debug.Log ("[AnalysisUI] forceShowAnalysisUiPanel: Showing Oops panel on AnalysisUI startup");
			SetErrorPanelVisible(true);
			return false;
		case FailurePanel.ProjectCompleted:
			Debug.Log ("[AnalysisUI] forceShowAnalysisUiPanel: Project completed");
			panelProjectCompleted.Show();
			return false;
		}

		// If we've not downloaded all AWS content yet, and have no connection to load it, show the No Connection panel
		if (!ZooManager.instance.HasInternetConnectivity()) {
			if (!GameManager.instance.awsSupportContentDownloadedForCurrentDataset) {
				Debug.Log("[AnalysisUI][NoConnection] No internet connectivity, and AWS content not fully downloaded - showing NoConnection screen.");
				panelNoConnection.Show();
				return false;
			}
			// it doesn't matter if it's downloaded, if we're not in gameplay flow we also require a clean buffer slot
			// so we can show the slide images... so if not in the game flow, also check the buffer state
			if (GameManager.instance.analysisEnteredViaGameFlow) {
				if (!ZooManager.instance.HasCleanBufferSlotForAnalysis()) {
					Debug.Log("[AnalysisUI][NoConnection] In gameplay flow, but no slides to analyse - showing NoConnection screen.");
					panelNoConnection.Show();
					return false;
				}
			} else {
				Debug.Log("[AnalysisUI][NoConnection] Not in gameplay flow - showing NoConnection screen.");
				panelNoConnection.Show();
				return false;
			}
		}

		if (ZooManager.instance.projectCompleted) {
			Debug.Log("[AnalysisUI] Project completed");
			panelProjectCompleted.Show();
			return false;
		}

		// if we have a clean buffer slot ready for analysis, show that...
		if (ZooManager.instance.HasCleanBufferSlotForAnalysis()) {
			Debug.Log("[AnalysisUI] There are clean buffer slots.");
			return true;
		} else {
			ZooManager.SlideRetrievalStatus retrievalStatus = ZooManager.instance.GetSlideRetrievalStatus();
			Debug.Log("[AnalysisUI] Slide retrieval status: " + retrievalStatus);
			return true;
		}
	}

	private void ShowNewSlide()
	{
		// Responses are reset before any early return, so a stale answer cannot carry over to the
		// next slide.
		for (int i = 0; i < MAX_QUESTION_COUNT; i++) {
			userResponses[i] = "0";
		}

		int slideIndex = ZooManager.instance.GetActiveSlideIndex();

		// end it gracefully
		if (!userNeedsAnotherImage) {
			running_showimage_checks = false;
			Debug.Log("[AnalysisUI] ShowNewSlide, return at userNeedsAnotherImage==false");
			return;
		}

		// end it gracefully
		if (slideIndex < 0) {
			running_showimage_checks = false;
			Debug.Log ("[AnalysisUI], ShowNewSlide return at slideIndex<0");
			return;
		}

		// A dirty current slide reruns the failure checks; if they pass, the next clean slot is
		// selected and the following poll tries again.
		if (!ZooManager.instance.IsCurrentSlideClean()) {
			bool ok = DetermineAndShowRelevantSlideFailurePanels();
			if (ok) {
				ZooManager.instance.GetAndSetFirstCleanBufferSlotForAnalysis();
			}
			running_showimage_checks = false;
			return;
		}

		// looks ok, continue
		string finalpath = Application.persistentDataPath + "/" + slideIndex.ToString() + ".jpg";
		if (!System.IO.File.Exists(finalpath)) {
			ZooManager.instance.SetCurrentSlideDirty();
			ZooManager.instance.MoveToNextSlide();
			running_showimage_checks = false;

			Debug.Log("[Analysis:o] return at File.Exists() == false");
			return;
		}

		// Returning with userNeedsAnotherImage still true makes Update retry about every 0.1 s
		// until the JSON is usable.
		if (!ZooManager.instance.IsJSONGood()) {
			running_showimage_checks = false;

			Debug.Log("[Analysis:o] return at IsJSONGood() == false");
			return;
		}

		// Cleared before the image loads, so the polling stops asking for slides until
		// FinishSlideQuestions sets it again.
		userNeedsAnotherImage = false;
		running_showimage_checks = false;

		if (!tex0) {
			tex0 = new Texture2D(1, 1);
		}

		byte[] fileData = System.IO.File.ReadAllBytes(finalpath);
		tex0.LoadImage(fileData); //..this will auto-resize the texture dimensions.

		// The main slide and the zoom view share the same texture, so reloading tex0 updates both.
		txrSlide.Texture = tex0;
		zoomSlideImage.Texture = tex0;

		Debug.Log("Showing Buffer No. " + slideIndex);
		ShowQuestion(0);

		if (!panelHelp.IsVisible) {
			dfs_woodenBackground.Show();
		}

		if (currentSlideIsControlSlide)
		{
			Debug.Log("<color=green>[AnalysisUI - Alex] This is a control slide.</color>");
		}

		// The coroutine runs on this component, so it stops if this object is destroyed.
		StartCoroutine(ZooManager.instance.GetProject());

	}

	/// <summary>
	/// Builds question n from the slide JSON, which is parsed again on every call. Zero answers
	/// with images uses the text-bucket layout indexed by answerCount. Five answers with three
	/// images uses the staining layout, and three with three uses weak/moderate/strong. Any other
	/// mix shows no answer panel.
	/// </summary>
	private void ShowQuestion(int n)
	{
		Debug.Log("[Control] ShowQuestion(" + n + ")");
		int i = 0;
		currentSlideIdInUse = ZooManager.instance.GetActiveSlideID();
		// Recomputed on every question; RecordAnswer and FinishSlideQuestions read this flag.
		currentSlideIsControlSlide = ZooManager.instance.SlideIsAControlSlide(currentSlideIdInUse);

		if (currentSlideIsControlSlide) {
			int correctAnswerForCurrentQuestion = ZooManager.instance.GetAnswerForControlSlide(n, currentSlideIdInUse);
			Debug.Log("<color=red>[AnalysisUI - Alex] Question number = </color>" + n.ToString());
			Debug.Log("<color=red>[AnalysisUI - Alex] Correct answer = </color>" + correctAnswerForCurrentQuestion.ToString());
		} else {
			Debug.Log("[Control] Not a control slide. Slide ID: " + ZooManager.instance.GetActiveSlideID());
			Debug.Log("[Control] All slide IDs: " + ZooManager.instance.GetAllSlideIDs());
			Debug.Log("[Control] NumControlSlidesCompleted: " + GameManager.instance.numControlSlidesCompleted);
		}

		HideQandA();

		skip_index = -1;

		var sJSON = ZooManager.instance.GetJSON();
		var jsonGoodCurrent = SimpleJSON.JSON.Parse(sJSON);

		questionCount = jsonGoodCurrent.Count;

		answerCount = jsonGoodCurrent[n]["answers"].Count;
		answerImageCount = 0;

		i = 0;
		// Counts answers whose image URL is longer than one character; this count selects the
		// layout below.
		for (; i < answerCount; i++) {
			string imgUrl = jsonGoodCurrent[n]["answers"][i]["ans_image_url"].Value;
			if (imgUrl.Length > 1)
				answerImageCount++;
		}

		lblQuestionText.Text = jsonGoodCurrent[n]["text"].Value;

		string questionImageUrl = jsonGoodCurrent[n]["q_image_url"].Value;

		RectOffset areaOffset = new RectOffset(20, 20, 20, 20);
		// The question image is replaced only when its file exists; otherwise the sprite keeps its
		// previous texture.
		if (questionImageUrl.Length > 2) {
			string questionImageFinalpath = Application.persistentDataPath + "/" + questionImageUrl; 

			if (System.IO.File.Exists(questionImageFinalpath)) {
				byte[] questionImageData = System.IO.File.ReadAllBytes(questionImageFinalpath);
				if (!tex1) {
					tex1 = new Texture2D(1, 1);
				}
				tex1.LoadImage(questionImageData);
				questionImage.Texture = tex1;
			}

		}
		lblQuestionText.Padding = areaOffset;

		helpInfoText.Text = jsonGoodCurrent[n]["help"]["text"].Value;

		string helpImageUrl = jsonGoodCurrent[n]["help"]["help_image_url"].Value;

		if (helpImageUrl.Length > 2) {
			string helpImageFinalpath = Application.persistentDataPath + "/" + helpImageUrl;

			if (System.IO.File.Exists(helpImageFinalpath)) {
				byte[] helpImageData = System.IO.File.ReadAllBytes(helpImageFinalpath);
				if (!tex2) {
					tex2 = new Texture2D(1, 1);
				}
				tex2.LoadImage(helpImageData);

				helpInfoImage.Texture = tex2;
			}
		}

		if (answerImageCount == 0) {
			for (int j = 0; j < answerCount; j++) {
				// Example: a question with four text answers fills answerPanel[4] buttons 0 to 3
				// and shows buttonBucketPanelArray[4].
				answerPanel[answerCount].answerOption[j].Text = jsonGoodCurrent[n]["answers"][j]["text"].Value;

				if (jsonGoodCurrent[n]["answers"][j]["skip"].Value == "true") {
					skip_index = j;
				}
			}
			PositionAnswerPanel(buttonBucketPanelArray[answerCount]);
			buttonBucketPanelArray[answerCount].Show();
		}

		if (answerCount == 5 && answerImageCount == 3) {
			panelAnswersStainingButtons[0].Text = jsonGoodCurrent[n]["answers"][0]["text"].Value;
			panelAnswersStainingButtons[1].Text = jsonGoodCurrent[n]["answers"][1]["text"].Value;
			panelAnswersStainingButtons[2].Text = jsonGoodCurrent[n]["answers"][2]["text"].Value;
			panelAnswersStainingButtons[3].Text = jsonGoodCurrent[n]["answers"][3]["text"].Value;
			panelAnswersStainingButtons[4].Text = jsonGoodCurrent[n]["answers"][4]["text"].Value;

			var answerImageUrl1 = jsonGoodCurrent[n]["answers"][0]["ans_image_url"].Value;

			if (answerImageUrl1.Length > 2) {
				string ansUrl1FinalPath = Application.persistentDataPath + "/" + answerImageUrl1;

				if (System.IO.File.Exists(ansUrl1FinalPath)) {
					byte[] ansImageData = System.IO.File.ReadAllBytes(ansUrl1FinalPath);

					if (!tex3) {
						tex3 = new Texture2D(1, 1);
					}

					tex3.LoadImage(ansImageData);

					panelAnswersStainingButtonImage[0].Texture = tex3;
				}
			}

			var answerImageUrl2 = jsonGoodCurrent[n]["answers"][1]["ans_image_url"].Value;

			if (answerImageUrl2.Length > 2) {
				string ansUrl2FinalPath = Application.persistentDataPath + "/" + answerImageUrl2;

				if (System.IO.File.Exists(ansUrl2FinalPath)) {
					byte[] ansImageData = System.IO.File.ReadAllBytes(ansUrl2FinalPath);

					if (!tex4) {
						tex4 = new Texture2D(1, 1);
					}

					tex4.LoadImage(ansImageData);

					panelAnswersStainingButtonImage[1].Texture = tex4;
				}
			}

			var answerImageUrl3 = jsonGoodCurrent[n]["answers"][2]["ans_image_url"].Value;

			if (answerImageUrl3.Length > 2) {
				string ansUrl3FinalPath = Application.persistentDataPath + "/" + answerImageUrl3;

				if (System.IO.File.Exists(ansUrl3FinalPath)) {
					byte[] ansImageData = System.IO.File.ReadAllBytes(ansUrl3FinalPath);

					if (!tex5) {
						tex5 = new Texture2D(1, 1);
					}

					tex5.LoadImage(ansImageData);

					panelAnswersStainingButtonImage[2].Texture = tex5;
				}
			}

			PositionAnswerPanel(panelAnswersStaining);
			panelAnswersStaining.Show();
		}

		if (answerCount == 3 && answerImageCount == 3) {
			panelAnswersWeakModStrongButtons[0].Text = jsonGoodCurrent[n]["answers"][0]["text"].Value;
			panelAnswersWeakModStrongButtons[1].Text = jsonGoodCurrent[n]["answers"][1]["text"].Value;
			panelAnswersWeakModStrongButtons[2].Text = jsonGoodCurrent[n]["answers"][2]["text"].Value;

			var answerImageUrl1 = jsonGoodCurrent[n]["answers"][0]["ans_image_url"].Value;

			if (answerImageUrl1.Length > 2) {
				string ansUrl1FinalPath = Application.persistentDataPath + "/" + answerImageUrl1;

				if (System.IO.File.Exists(ansUrl1FinalPath)) {
					byte[] ansImageData = System.IO.File.ReadAllBytes(ansUrl1FinalPath);

					if (!tex6) {
						tex6 = new Texture2D(1, 1);
					}

					tex6.LoadImage(ansImageData);

					panelAnswersWeakModStrongButtonImage[0].Texture = tex6;
				}
			}

			var answerImageUrl2 = jsonGoodCurrent[n]["answers"][1]["ans_image_url"].Value;

			if (answerImageUrl2.Length > 2) {
				string ansUrl2FinalPath = Application.persistentDataPath + "/" + answerImageUrl2;

				if (System.IO.File.Exists(ansUrl2FinalPath)) {
					byte[] ansImageData = System.IO.File.ReadAllBytes(ansUrl2FinalPath);

					if (!tex7) {
						tex7 = new Texture2D(1, 1);
					}

					tex7.LoadImage(ansImageData);

					panelAnswersWeakModStrongButtonImage[1].Texture = tex7;
				}
			}

			var answerImageUrl3 = jsonGoodCurrent[n]["answers"][2]["ans_image_url"].Value;

			if (answerImageUrl3.Length > 2) {
				string ansUrl3FinalPath = Application.persistentDataPath + "/" + answerImageUrl3;

				if (System.IO.File.Exists(ansUrl3FinalPath)) {
					byte[] ansImageData = System.IO.File.ReadAllBytes(ansUrl3FinalPath);

					if (!tex8) {
						tex8 = new Texture2D(1, 1);
					}

					tex8.LoadImage(ansImageData);

					panelAnswersWeakModStrongButtonImage[2].Texture = tex8;
				}
			}

			PositionAnswerPanel(panelAnswersWeakModStrong);
			panelAnswersWeakModStrong.Show();
		}

		SetErrorPanelVisible(false);

		panelMain.Show();
		panelMainQuestion.Show();

		// When analysis was entered directly from the world, the potion panels are left as they
		// are.
		if (!GameManager.instance.DirectlyGoneIntoSlideAnalysisFromWorld) {
			panelPotionThanks.Hide();
			panelMaxPotion.Hide();
		}

		readyToUpdateLayout = true;
		// For a first-time dataset, help covers the question; RecordAnswer clears the flag when a
		// slide's last question is answered.
		if (ZooManager.instance.GetfirstTimeSeenDataSet()) {
			panelHelp.Show();
			panelMain.Hide();
			dfs_woodenBackground.Hide();
		}

		backButton.IsVisible = (currentQuestionIndex > 0);
	}

	/// <summary>
	/// Showing the error hides the back button; hiding the error shows the button again only past
	/// the first question.
	/// </summary>
	private void SetErrorPanelVisible(bool toggle)
	{
		if (toggle) {
			panelError.Show();
			backButton.IsVisible = false;
		}
		else {
			panelError.Hide();
			backButton.IsVisible = (currentQuestionIndex > 0);
		}
	}

	/// <summary>
	/// Spins the main loading quad 45 degrees every 0.08 s for as long as the coroutine runs.
	/// </summary>
	private IEnumerator RotateLoadSymbolGameobject()
	{
		while (true) {
			loadingQuad.transform.Rotate(Vector3.forward, -45f);
			yield return new WaitForSeconds(0.08f);
		}
	}

	/// <summary>
	/// Uses the same tex0 texture as the main slide, so no image is loaded here.
	/// </summary>
	public void ShowZoomedSlide()
	{
		panelZoomSlide.Show();
		panelMain.Hide();
	}

	public void HideZoomedSlide()
	{
		panelZoomSlide.Hide();
		panelMain.Show();
	}
}
