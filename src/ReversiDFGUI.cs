using UnityEngine;

/// <summary>
/// The DFGUI interface of the Reversi scene: the objective popup, the score and potion HUD,
/// the first-play hints, the pause popup and the finish panel. Buttons reach it through their
/// event bindings.
/// </summary>
public class ReversiDFGUI : MonoBehaviour {

	// OBJECTIVE POPUP
	public dfPanel dfp_objectivePanel;
	public dfLabel dfl_objectiveTitle;
	public dfLabel dfl_objectiveText;
	public bool b_objectivePopupShowing;

	// HUD
	public dfLabel dfl_levelLabel;
	public dfLabel dfl_targetLabel;
	public dfLabel dfl_scoreLabel;
	public dfTweenVector2 dft_shrinkScorePanel;
	public dfTweenVector2 dft_enlargeScorePanel;
	public dfButton[] dfbA_potionButtons;
	public dfLabel dfl_tutorialHint;

	// PAUSE POPUP
	public dfPanel dfp_pausePanel;

	// FINISH PANEL
	public dfPanel dfp_finishPanel;
	public dfLabel dfl_finishText;
	public dfButton dfb_finishContinue;
	public dfButton dfb_finishWorld;
	public dfButton dfb_finishShare;

	// Mode names and rules, by objective mode '1' to '5'
	private string[] sA_modeNames = new string[]{"Revival Full", "Revival Target", "Control Points", "Grab", "Big Upgrade"};
	private string[] sA_modeTexts = new string[]{
		"Play a game of Revival to the end, and control the target number of squares when there are no moves remaining.",
		"To win this game mode, simply control the target number of squares at any time.",
		"Control all of the marked, special squares at the same time.",
		"Grab the target number of marked squares. Once you grab them they cannot be lost.",
		"Upgrade the target number of squares with one move."};
	private string[] sA_targetTexts = new string[]{"Hold {0} at game end.", "Hold {0} at any time.", "Hold all {0} at one time.", "Upgrade {0} specials.", "Upgrade {0} at once."};
	private string[] sA_winTexts = new string[]{
		"You upgraded the required number of minions.",
		"You upgraded the required number of minions, well done!",
		"You upgraded and held all of the special minions.",
		"You upgraded the target number of special minions.",
		"You upgraded the required number of minions in one move."};
	private string[] sA_lossTexts = new string[]{
		"You failed to upgrade the target number of minions.",
		"You failed to upgrade the target number of minions.",
		"You failed to hold all of the special minions.",
		"You failed to upgrade the target number of special minions.",
		"You failed to upgrade the target number of minions in one move."};
	private string[] sA_potionNames = new string[]{"Freeze", "Recover", "Splash"};

	// First-play hints, by moves made
	private string[] sA_tutorialHints = new string[]{
		"Tap the glowing square to upgrade an Odd.",
		"Odds caught in a line between yours are upgraded too.",
		"The stone Odds fight back. Upgrade more squares than they do!"};

	// REFERENCES
	private ReversiGameplay rg_gameplayController;
	private ReversiAudio rauc_audioController;
	private ReversiPopupManager rpm_popupController;

	void Awake() {
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();
		rauc_audioController = GameObject.Find("AudioController").GetComponent<ReversiAudio>();
		rpm_popupController = GameObject.Find("PopupController").GetComponent<ReversiPopupManager>();
	}

	void Update() {
		// the back key opens and closes the pause popup
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(dfp_pausePanel.IsVisible)
				ResumeGame();
			else
				PauseGame();
		}
	}

	/// <summary>
	/// Shows the level's objective; play starts when it is closed.
	/// </summary>
	public void ShowObjective() {
		int mode = rg_gameplayController.GetObjectiveMode() - '1';
		dfl_objectiveTitle.Text = "Game Mode: " + sA_modeNames[mode];
		dfl_objectiveText.Text = sA_modeTexts[mode];
		dfl_levelLabel.Text = "Level " + rg_gameplayController.GetLevelProgress();
		dfl_targetLabel.Text = string.Format(sA_targetTexts[mode], rg_gameplayController.GetObjectiveTarget());
		dfp_objectivePanel.Show();
		b_objectivePopupShowing = true;
		dfl_tutorialHint.Hide();
		dfp_finishPanel.Hide();
		UpdatePotionButtons();
		StartCoroutine(rauc_audioController.PlayConditionalExplanationSlideIn());
	}

	/// <summary>
	/// The objective's close button: the player may play.
	/// </summary>
	public void CloseObjective() {
		if(!b_objectivePopupShowing)
			return;
		dfp_objectivePanel.Hide();
		b_objectivePopupShowing = false;
		rauc_audioController.PlayButtonSound();
		rauc_audioController.PlayMusic();
		rg_gameplayController.SetGameState(2);
		rg_gameplayController.UpdateHighlights(rg_gameplayController.GetCurrentPlayerTurn());
		if(rg_gameplayController.GetLevelProgress() == -1)
			ShowFirstplayTutorial(0);
	}

	/// <summary>
	/// A potion button (1 Freeze, 2 Recover, 3 Splash; 0 none): selects the potion when the
	/// player holds one, or deselects it when it is already active.
	/// </summary>
	public void SelectPotion(int type) {
		if(rg_gameplayController.GetGameState() != 2)
			return;
		if(type == rg_gameplayController.GetActivePotion())
			type = 0;
		if(type > 0 && GameManager.instance.reversiSpecialPotions[type-1] <= 0) {
			rpm_popupController.ShowGeneralPopup("You're out of " + sA_potionNames[type-1] + " potions! Analyse slides to earn more.");
			return;
		}
		rg_gameplayController.SetActivePotion(type);
		if(type > 0) {
			rauc_audioController.PlayPotSelectSound(type);
			rpm_popupController.ShowSpecialPotPopup(type);
		}
		rg_gameplayController.UpdateHighlights(rg_gameplayController.GetCurrentPlayerTurn());
		UpdatePotionButtons();
	}

	/// <summary>
	/// The potion buttons show how many of each potion the player holds and which is active.
	/// </summary>
	public void UpdatePotionButtons() {
		for(int i=0; i<dfbA_potionButtons.Length; i++) {
			string active = rg_gameplayController.GetActivePotion() == i + 1 ? " (active)" : "";
			dfbA_potionButtons[i].Text = sA_potionNames[i] + " " + GameManager.instance.reversiSpecialPotions[i] + active;
		}
	}

	public void IncrementScoreDisplay(int amount, bool add) {
		int score = System.Int32.Parse(dfl_scoreLabel.Text);
		dfl_scoreLabel.Text = (add ? score + amount : score - amount).ToString();
	}

	/// <summary>
	/// Puts the real objective score back on the display.
	/// </summary>
	public void ResetScoreDisplay() {
		dfl_scoreLabel.Text = rg_gameplayController.GetObjectiveScore().ToString();
	}

	public void ShowFirstplayTutorial(int movesMade) {
		dfl_tutorialHint.Text = sA_tutorialHints[movesMade];
		dfl_tutorialHint.Show();
	}

	public void PauseGame() {
		if(rg_gameplayController.GetGameState() == 4)
			return;
		dfp_pausePanel.Show();
		Time.timeScale = 0;
	}

	public void ResumeGame() {
		dfp_pausePanel.Hide();
		Time.timeScale = 1;
	}

	/// <summary>
	/// The finish panel: a win or a tutorial level continues through FinishReversi.GoToStoryScene,
	/// a loss goes back to the world.
	/// </summary>
	public void ShowFinishPanel(bool won) {
		int mode = rg_gameplayController.GetObjectiveMode() - '1';
		dfl_finishText.Text = (won ? "Result: Win \n\n" + sA_winTexts[mode] : "Result: Loss \n\n" + sA_lossTexts[mode]);
		dfl_tutorialHint.Hide();
		if(won || rg_gameplayController.GetLevelProgress() < 1) {
			dfb_finishContinue.Show();
			dfb_finishWorld.Hide();
		} else {
			dfb_finishContinue.Hide();
			dfb_finishWorld.Show();
		}
		// a win can be shared: the post names the level
		dfb_finishShare.GetComponent<FaceBookShareButton>().setString(rg_gameplayController.GetLevelProgress().ToString());
		dfb_finishShare.IsVisible = won;
		dfp_finishPanel.Show();
		StartCoroutine(rauc_audioController.PlayPanelSlideIn0p5());
	}
}
