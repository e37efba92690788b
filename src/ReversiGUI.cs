/*
 * Draws the Reversi heads-up display and level windows with immediate-mode GUI and forwards
 * touches to tiles. Start measures the screen once and stores box positions and a window
 * rectangle, then finds the ReversiGameplay controller that every drawing method reads from.
 * Update casts a ray from the first touch and sends "OnMouseDown" to whatever collider it hits.
 * The window and in-game methods show the objective mode, score, turn and square counts, and drive
 * the controller through SetGameState, SetLevelProgress, ResetBoard and potion selection.
 * i_levelResult is shared between the in-game display and the end window.
 */
using UnityEngine;

public class ReversiGUI : MonoBehaviour {

	/// <summary>
	/// Applied to the scene light while a start or end window is shown; only StartWindow's Close
	/// button raises it back to f_lightOnIntensity.
	/// </summary>
	private const float f_lightOffIntensity = 0.1f;
	private const float f_lightOnIntensity = 0.75f;
	
	// Variables for the gameplay window
	private float f_screenWidth, f_screenHeight;
	private float f_boxWidth;

	private float f_box1_x;
	private float f_box2_x;
	private float f_box3_x;
	
	private float f_row1_y;
	private float f_row2_y;
	
	// REFERENCE
	private ReversiGameplay rg_gameplayController;

	// Level Result
	private int i_levelResult;

	// Test window
	private Rect r_windowRect;
	private float f_windowX, f_windowY, f_windowWidth, f_windowHeight;
	
	// Scene light
	public GameObject go_sceneLight;

	// Variables
	private int i_activePowerUp;

	// Arrays
	private string[] sA_powerupStrings = new string[]{"None", "Stable", "Envelop", "Splash"};

	// When level window is open, initialise values
	void Awake()
	{
		
	}

	// Use this for initialization
	void Start () {

		// Record up a few variables
		f_screenWidth = Screen.width;
		f_screenHeight = Screen.height;

		f_boxWidth = 100.0f;

		// Places three 100-wide boxes around the centre with 15-unit gaps; on a 1000-wide screen x
		// is 335, 450 and 565, so they span 335–435, 450–550 and 565–665.
		f_box1_x = (f_screenWidth / 2) - (f_boxWidth * 1.65f);
		f_box2_x = (f_screenWidth / 2) - (f_boxWidth / 2);
		f_box3_x = (f_screenWidth / 2) + (f_boxWidth * ( 0.65f));
		
		// Row 1 is one fifteenth of the height and row 2 sits three such steps above the bottom; a
		// 600-high screen gives 40 and 480.
		f_row1_y = (f_screenHeight / 15);
		f_row2_y = f_screenHeight - (f_row1_y * 3);

		// REFERENCE
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();

		// Window is 300 x 300
		f_windowWidth = f_windowHeight = 300.0f;
		// Centres the 300×300 window horizontally and drops it 3.5 row steps; on 1000×600 it lands
		// at x 350, y 140. The rectangle is built only here, so later resolution changes do not
		// move it.
		f_windowX = (f_screenWidth / 2) - (f_windowWidth / 2);
		f_windowY = f_row1_y * 3.5f;
		r_windowRect = new Rect(f_windowX, f_windowY, f_windowWidth, f_windowHeight);
	}

	// Update is called once per frame
	void Update () {
		// Managing touch presses
		if(Input.touchCount > 0)
		{
			// If touch is pressed down
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				// Only touch 0 in its Began phase is handled, so each tap fires once and extra
				// fingers are ignored.
				RaycastHit hit = new RaycastHit();

            	Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

               	// The ray hits only objects with colliders; the hit object receives the same
               	// OnMouseDown a mouse click would trigger, so tiles need no separate touch code.
               	if (Physics.Raycast(ray, out hit))
				{
					// Send method to tile script
					hit.transform.gameObject.SendMessage("OnMouseDown");
				}
			}
		}
	}

	// Create the GUI
	void OnGUI () {
		
	}

	// Reset the gameplay mode when button is clicked
	private void ResetGameplay()
	{
		// Set gameplay mode to starting
		rg_gameplayController.SetGameState(1);

		// State 1 is set before ResetBoard, so any tile recoloured during the reset sees a state
		// other than 2 and, in ReversiTile2D.UpdateSpriteColour, gets its material directly
		// without the cheer sound or rainbow coroutine.
		rg_gameplayController.ResetBoard();
	}

	// Start window
	private void StartWindow(int windowID)
	{
		// Turn off the scene light
		go_sceneLight.light.intensity = f_lightOffIntensity;

		// Reset the level result
		i_levelResult = 0;
		
		// Explain the current game mode
		switch(rg_gameplayController.GetObjectiveMode())
		{
			// Modes are compared as the characters '1' to '5'; any other value draws no
			// description, leaving only the Close button.
			case '1':
				
				GUI.Label(new Rect(10, 20, 280, 230), "Game Mode: <i>Revival Full</i> \n\nPlay a game of Revival to the end, and control the target number of squares when there are no moves remaining.");

				break;

			case '2':
				
				GUI.Label(new Rect(10, 20, 280, 230), "Game Mode: <i>Revival Target</i> \n\nTo win this game mode, simply control the target number of squares at any time.");

				break;

			case '3':
				
				GUI.Label(new Rect(10, 20, 280, 230), "Game Mode: <i>Control Points</i> \n\nControl all of the marked, special squares at the same time.");

				break;

			case '4':
				
				GUI.Label(new Rect(10, 20, 280, 230), "Game Mode: <i>Grab</i> \n\nGrab the target number of marked squares. Once you grab them they cannot be lost.");

				break;

			case '5':
				
				GUI.Label(new Rect(10, 20, 280, 230), "Game Mode: <i>Big Upgrade</i> \n\nUpgrade the target number of squares <i>with one move.</i>");

				break;

		}

		// Add a close button
		if(GUI.Button(new Rect(100, f_windowHeight - 75, 100, 50), "Close"))
		{
			// Set gameplay mode to in play
			rg_gameplayController.SetGameState(2);

			// Turn on the scene light
			go_sceneLight.light.intensity = f_lightOnIntensity;
		}
				
	}

	// Defining the in-game GUI 
	private void InGameUI()
	{
		// Toggle between POTIONS
		i_activePowerUp = GUI.Toolbar(new Rect(f_screenWidth / 2 - 150, f_row2_y - 40, 300, 30), i_activePowerUp, sA_powerupStrings);

		// GUI.changed is set when any control changed during this pass. The toolbar index (0 None,
		// 1 Stable, 2 Envelop, 3 Splash) matches the potion cases in ReversiTile2D.OnMouseDown,
		// and highlights are refreshed for whoever's turn it is.
		if (GUI.changed)
		{
			rg_gameplayController.SetActivePotion(i_activePowerUp);

			// Update highlights
			rg_gameplayController.UpdateHighlights(rg_gameplayController.GetCurrentPlayerTurn());
		}

		// Gameplay title
		GUI.Label(new Rect(f_box2_x, f_row2_y, 100, 75), "Game Mode:");

		// Read back the level mode
		int i_levelProgress = rg_gameplayController.GetLevelProgress();

		// Each mode fills the top-left box with the level number and target wording, and puts the
		// mode name under the "Game Mode:" title.
		switch(rg_gameplayController.GetObjectiveMode())
		{
			case '1':

				GUI.Label(new Rect(f_box1_x, f_row1_y, f_boxWidth, 75), "Level " + i_levelProgress + " \n\n<i>Hold " + rg_gameplayController.GetObjectiveTarget() + "\nat game end.</i>" , "box");
				
				GUI.Label(new Rect(f_box2_x, f_row2_y + 20, 100, 75), "Revival Full");

				break;

			case '2':

				GUI.Label(new Rect(f_box1_x, f_row1_y, f_boxWidth, 75), "Level " + i_levelProgress + " \n\n<i>Hold " + rg_gameplayController.GetObjectiveTarget() + "\nat any time.</i>" , "box");
				
				GUI.Label(new Rect(f_box2_x, f_row2_y + 20, 100, 75), "Revival Target");

				break;

			case '3':
				GUI.Label(new Rect(f_box1_x, f_row1_y, f_boxWidth, 75), "Level " + i_levelProgress + " \n\n<i>Hold all " + rg_gameplayController.GetObjectiveTarget() + "\nat one time.</i>" , "box");
				
				GUI.Label(new Rect(f_box2_x, f_row2_y + 20, 100, 75), "Control Points");

				break;

			case '4':

				GUI.Label(new Rect(f_box1_x, f_row1_y, f_boxWidth, 75), "Level " + i_levelProgress + " \n\n<i>Upgrade " + rg_gameplayController.GetObjectiveTarget() + "\nspecials.</i>" , "box");
				
				GUI.Label(new Rect(f_box2_x, f_row2_y + 20, 100, 75), "Grab");

				break;

			case '5':

				GUI.Label(new Rect(f_box1_x, f_row1_y, f_boxWidth, 75), "Level " + i_levelProgress + " \n\n<i>Upgrade " + rg_gameplayController.GetObjectiveTarget() + "\nat once.</i>" , "box");
				
				GUI.Label(new Rect(f_box2_x, f_row2_y + 20, 100, 75), "Big Upgrade");

				break;

		}

		// Display the player's current score
		GUI.Label(new Rect(f_box2_x, f_row1_y, f_boxWidth, 75), "Score \n\n " + rg_gameplayController.GetObjectiveScore(), "box");

		// Reset button
		if(GUI.Button(new Rect(f_box3_x, f_row1_y, f_boxWidth, 75), "Restart"))
		{
			// Find what the AI lock state is
			bool isLocked = rg_gameplayController.GetAILock();
				
			// Restart, Next Lvl and Prev. Lvl each do nothing while the AI lock is set, so a click
			// during the AI's turn is dropped, not queued.
			Debug.Log ("AI lock is <color=purple>" + isLocked + "</color>");

			// Only reset the gameplay if the AI is not in control
			if(!isLocked)
				ResetGameplay();
		}
			
		// Check for valid moves GUI message
		if(rg_gameplayController.GetCurrentPlayerTurn() == 0)
		{
			// Turn value 0 means no valid moves, 1 is green and -1 is grey; the same codes are
			// passed to GetColourCount below.
			GUI.Label(new Rect(f_box1_x, f_row2_y, 100, 75), "No valid moves.");
		}

		// Check whose turn it is
		if(rg_gameplayController.GetCurrentPlayerTurn() == 1)
		{
			GUI.Label(new Rect(f_box1_x, f_row2_y, 100, 75), "Green turn.");

		}

		if(rg_gameplayController.GetCurrentPlayerTurn() == -1)
		{
			GUI.Label(new Rect(f_box1_x, f_row2_y, 100, 75), "Grey turn.");
			
		}

		// Count the amount of squares held by each player
		GUI.Label(new Rect(f_box1_x, f_row2_y + 30, 100, 75), "Green: " + rg_gameplayController.GetColourCount(1));
		GUI.Label(new Rect(f_box1_x, f_row2_y + 50, 100, 75), "Grey: " + rg_gameplayController.GetColourCount(-1));
		// Colour 0 counts the blue squares, which ReversiTile2D.GetCurrentColour reports for an
		// empty tile.
		GUI.Label(new Rect(f_box1_x, f_row2_y + 70, 100, 75), "Blue: " + rg_gameplayController.GetColourCount(0));

		// Game finish
		i_levelResult = rg_gameplayController.CheckForEnd();
		
		// Check the state of the level
		// 1 == lose
		if(i_levelResult > 0)
		{
			// CheckForEnd runs on every draw. Any positive result counts as finished, but only 2
			// and 1 add a result line.
			GUI.Label(new Rect(f_box2_x, f_row2_y + 50, 100, 75), "Level Finished");

			// 2 == win
			if(i_levelResult == 2)
			{
				GUI.Label(new Rect(f_box2_x, f_row2_y + 70, 100, 75), "Result: Win");
			}
			if(i_levelResult == 1)
			{
				GUI.Label(new Rect(f_box2_x, f_row2_y + 70, 100, 75), "Result: Loss");
			}
		}
		else
		{
			GUI.Label(new Rect(f_box2_x, f_row2_y + 50, 100, 75), "Level in Progress");
		}

		// Next level
		if(GUI.Button(new Rect(f_box3_x, f_row2_y, f_boxWidth, 50), "Next Lvl"))
		{
			bool isLocked = rg_gameplayController.GetAILock();
			
			if(!isLocked)
			{
				// Get the progress
				int progress = rg_gameplayController.GetLevelProgress();

				// Progress is stored before the reset, so ResetGameplay runs with the new level
				// number already set; level 3 becomes 4.
				rg_gameplayController.SetLevelProgress(progress + 1);
				ResetGameplay();
			}
		}

		// Previous Level
		if(GUI.Button(new Rect(f_box3_x, f_row2_y + 60, f_boxWidth, 50), "Prev. Lvl"))
		{
			bool isLocked = rg_gameplayController.GetAILock();
			
			if(!isLocked)
			{
				// Get the progress
				int progress = rg_gameplayController.GetLevelProgress();

				// Mirrors Next Lvl: level 3 becomes 2 before the reset.
				rg_gameplayController.SetLevelProgress(progress - 1);
				ResetGameplay();
			}
		}

	}

	// End of level window
	private void EndWindow(int windowID)
	{
		// The light stays dimmed after this window; neither button here raises it, and it returns
		// to f_lightOnIntensity only through StartWindow's Close button.
		go_sceneLight.light.intensity = f_lightOffIntensity;
		
		// Reads i_levelResult as last written by InGameUI's CheckForEnd call or zeroed by
		// StartWindow; a value of 0 draws no text for any mode.
		switch(rg_gameplayController.GetObjectiveMode())
		{

			case '1':
				
				if(i_levelResult == 2)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Win \n\nYou upgraded the required number of minions.");
				}

				if(i_levelResult == 1)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Loss \n\nYou failed to upgrade the target number of minions.");
				}

				break;

			case '2':
				
				if(i_levelResult == 2)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Win \n\nYou upgraded the required number of minions, well done!");
				}

				if(i_levelResult == 1)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Loss \n\nYou failed to upgrade the target number of minions.");
				}

				break;

			case '3':
				
				if(i_levelResult == 2)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Win \n\nYou upgraded and held all of the special minions.");
				}

				if(i_levelResult == 1)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Loss \n\nYou failed to hold all of the special minions.");
				}

				break;

			case '4':
				
				if(i_levelResult == 2)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Win \n\nYou upgraded the target number of special minions.");
				}

				if(i_levelResult == 1)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Loss \n\nYou failed to upgrade the target number of special minions.");
				}

				break;

			case '5':
				
				if(i_levelResult == 2)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Win \n\nYou upgraded the required number of minions in one move.");
				}

				if(i_levelResult == 1)
				{
					GUI.Label(new Rect(10, 20, 280, 230), "Result: Loss \n\nYou failed to upgrade the target number of minions in one move.");
				}

				break;
		}

		// Add a restart button
		if(GUI.Button(new Rect(40, f_windowHeight - 75, 100, 50), "Restart\nLevel"))
		{
			// Unlike the in-game Restart button, this one does not check the AI lock.
			ResetGameplay();
		}

		// Add a next level button
		if(GUI.Button(new Rect(160, f_windowHeight - 75, 100, 50), "Next\nLevel"))
		{
			// Get the progress
			int progress = rg_gameplayController.GetLevelProgress();

			// Same step as Next Lvl in InGameUI, but without the AI lock check.
			rg_gameplayController.SetLevelProgress(progress + 1);
			ResetGameplay();
		}
				
	}
	
}
