using UnityEngine;


/// <summary>
/// Attached to the buttons on the Finish Reversi panel,
/// loads the relevant scenes when pressed.
/// </summary>
public class FinishReversi : MonoBehaviour {
	
	private GameManager gameManager;
	/// <summary>
	/// Reference to the gameplay controller object.
	/// </summary>
	private ReversiGameplay rg_gameplayController;

	void Start() {		
		// Get a reference to the Game Manager object
		gameManager = GameManager.instance;
		// Get a reference to the Reversi Gameplay controller
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();
	}
		
	/// <summary>
	/// Clears all input from buttons and interacts with GameManager to
	/// go to the world scene.
	/// </summary>
	public void GoToWorldScene() {
		// Clears held button and axis state so the press that triggered this does not carry into
		// the next scene.
		Input.ResetInputAxes(); //clear all input
		// Restores normal time in case the game was paused (timeScale 0) when the finish panel
		// opened.
		Time.timeScale = 1;
		// tell Game Manager to go to the world scene
		gameManager.GoToWorldScene();
	}

	/// <summary>
	/// Clears all input from buttons and interacts with GameManager to
	/// activate the player switching cutscene.
	/// </summary>
	public void GoToStoryScene() {
		Input.ResetInputAxes(); //clear all input
		Time.timeScale = 1;
		
		// A level progress below 1 marks a tutorial level, so the scene reloads instead of leaving
		// the mini-game.
		if (rg_gameplayController.GetLevelProgress() < 1) {
			// for tutorial levels, the app reloads the current level instead
			// of exiting the mini-game
			gameManager.IncrementLevelProgressFromReversi();
			Application.LoadLevel(Application.loadedLevel);
		}
		else {		
			//get location of active tile
			int column = gameManager.activeTile[1];
			int row = gameManager.activeTile[0];
			// exiting Reversi on tile A5 will trigger a cutscene
			bool b_playStory = false;
			// The story check runs only when the active world tile holds 5; activeTile is stored
			// as [row, column].
			if (gameManager.world[row,column] == 5) {
				//check if all tile are clear
				bool b_noTilesLeft = true;
				// Scans a fixed 5 by 5 world grid, indexed [row, column]; a value of 6 counts as a
				// cleared tile.
				for(int x=0; x<5; x++) {
					for(int y=0; y<5; y++) {
						if(gameManager.world[y,x] != 6) {
							// The active tile is skipped, since it still holds 5 while this runs.
							if(y != row || x != column) {
								// aside from the active tile, all other
								// tiles must be clear
								b_noTilesLeft = false;
							}
						}
					}
				}
				if(b_noTilesLeft == true) {
					// all requirements meet, trigger cutscene
					b_playStory = true;
				}
			}
			
			// cutscene will also play after defeating Reversi Overlord
			int[] endOfLevel = {1,10,20,30,40,50,70};
			int levelsWon = gameManager.reversiLevelsWon;
			// A cutscene also plays when the win count equals one of these milestones exactly, so
			// passing a milestone without landing on it plays nothing.
			for(int i=0; i<endOfLevel.Length; i++) {
				if(levelsWon == endOfLevel[i]) {
					b_playStory = true;
				}
			}
			
			if(b_playStory) {
				// tell Game Manager to go to the story scene
				gameManager.GoToStory();
			} else {
				// no cutscene, go back to the world scene
				gameManager.GoToWorldScene();
			}
		} //end else
	} //end GoToStoryScene
}
