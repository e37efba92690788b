using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Controls the cascade and end-game celebration animations
/// </summary>
public class ReversiAnimation : MonoBehaviour {
	
	/// <summary>
	/// Reference to Reversi Gameplay Controller script
	/// </summary>
	private ReversiGameplay rg_gameplayController;
	
	/// <summary>
	/// Check for background-effect animation not finished
	/// </summary>
	private bool b_animationInProgress;
	
	/// <summary>
	/// The list of tiles to animate.
	/// </summary>
	private List<ReversiBoard.FlippedTile> l_tilesToAnimate;
	
	/// <summary>
	/// The new colour of the tiles.
	/// </summary>
	private int i_newColour;
	
	/// <summary>
	/// Check for cascade animation over.
	/// </summary>
	private bool b_animationCancelled;
	
	/// <summary>
	/// Check for end-game celebration animation over.
	/// </summary>
	private bool b_endAnimationCompleted;
	
	/// <summary>
	/// Check for cascade move animation still going.
	/// </summary>
	private bool b_moveAnimationInProgress;
	
	/// <summary>
	/// Check for end-game celebration animation still going.
	/// </summary>
	private bool b_endAnimationInProgress;
	
	/// <summary>
	/// Check for player winning the game.
	/// </summary>
	private bool b_playerWon;
	
	/// <summary>
	/// Reference to the Reversi Audio Controller script
	/// </summary>
	private ReversiAudio rauc_audioController;
	
	/// <summary>
	/// Reference to the Reversi Light Controller script
	/// </summary>
	private ReversiLight rl_lightController;

	/// <summary>
	/// Reference to the Reversi DF GUI Controller script
	/// </summary>
	private ReversiDFGUI rdfgui_GUIController;

	/// <summary>
	/// Used to check if the gem animation is playing
	/// </summary>
	private bool b_gemAnimationInProgress;
	
	/// <summary>
	/// Used to line up new gems
	/// </summary>
	private int i_gemsActive;
		
	/// <summary>
	/// Magnify-tile effect - Should it grow or shrink?
	/// </summary>
	public bool GetBigger;

	/// <summary>
	/// Magnify-tile effect effect - The time waited before starting the tile jumping effect 
	/// </summary>
	public float InitialJumpDelay; 

	/// <summary>
	/// Magnify-tile effect effect - The time waited before starting the tile scaling effect
	/// </summary>
	public float InitialScaleDelay;

	/// <summary>
	/// Magnify-tile effect - How high the tiles go up the first time
	/// </summary>
	public float MaxHeight; 

	/// <summary>
	/// Magnify-tile effect - How big tiles get the first time
	/// </summary>
	public float MaxScale; 

	/// <summary>
	/// Magnify-tile effect - The length of time it takes the tiles to go up, first time around
	/// </summary>
	public float TimeUp;
	
	/// <summary>
	/// Magnify-tile effect - The length of time it takes the tiles to go down, first time around
	/// </summary>
	public float TimeDown;

    /// <summary>
    /// Label referring to the Adjust Score Dynamic Font Label  
    /// </summary>
	public dfLabel dfl_comboScoreCounter;
    /// <summary>
    /// This is what we use to move the ComboScore up, when the flags are on the attack
    /// </summary>
	public dfTweenVector3 dft_moveComboScoreToTop; 

    /// <summary>
    /// The label displaying the current score
    /// </summary>
	public dfLabel dfl_HUDScoreLabel;
	
	// Use this for initialization
	void Start () {
		//get a reference to the gameplay
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();
		rauc_audioController = GameObject.Find("AudioController").GetComponent<ReversiAudio>();
		rl_lightController = GameObject.Find("DirectionalLight").GetComponent<ReversiLight>();
		rdfgui_GUIController = GameObject.Find("GUIController").GetComponent<ReversiDFGUI>();	
	}
	
	// Update is called once per frame
	void Update () {		
	}
	
	/// <summary>
	/// Loads a new list of tiles to animate.
	/// </summary>
	/// <param name="tiles">A list of FlippedTile objects containing information
	/// on each tile to animate.</param>
	/// <param name="colour">The new colour for new tiles.</param>
	public void NewAnimationList(List<ReversiBoard.FlippedTile> tiles, int colour) {
		// The list is kept by reference and emptied as tiles animate, so the caller's list is
		// changed as well.
		l_tilesToAnimate = tiles;
		i_newColour = colour;
	} //end NewAnimationList
	
    /// <summary>
    /// Begin the move animation coroutine.
    /// When a tile is being flipped, this is called
    /// </summary>
	public void StartMoveAnimation() {
		b_animationCancelled = false;
		b_moveAnimationInProgress = true;
		
		//dim tile if potion used on human player's move
		if(rg_gameplayController.GetCurrentPlayerTurn() == 1) {
			// Tiles are dimmed only when the human player moves with a potion (any value above 0).
			if(rg_gameplayController.GetLastUsedPotion() > 0) {
				foreach (ReversiBoard.FlippedTile tile in l_tilesToAnimate) {		
					ReversiTile2D tile2D = rg_gameplayController.GetTileObject(tile.index).GetComponent<ReversiTile2D>();
					tile2D.SpriteFade(1.0f,true);
			   }
			}
		}
		
		StartCoroutine(AnimateMove());
	} //End StartMoveAnimation
	
    /// <summary> 
    /// Animates each flipped tile depth by depth, updates the score
    /// displays and effects, then hands the turn over.
    /// </summary> 
	private IEnumerator AnimateMove() {
		int currentDepth = 0;
		int tilesFlipped = 0;
		int maxDepth = 0;
		i_gemsActive = 0;
		List<ReversiBoard.FlippedTile> flippedTiles = new List<ReversiBoard.FlippedTile>();
		b_gemAnimationInProgress = false;
		bool newComboHighScore = false;
		// The HUD score text must parse as an integer; it is the value a combo has to beat to
		// count as a new high.
		int displayScore = Int32.Parse(dfl_HUDScoreLabel.Text);
		int flagsCaptured = 0;
		bool cornerTaken = false;
		int flagsStolenByAI = 0;
		//find the deepest tile to animate
		foreach(ReversiBoard.FlippedTile tile in l_tilesToAnimate) {
			if(tile.depth > maxDepth) {
				maxDepth = tile.depth;
			}
			tilesFlipped ++;
			flippedTiles.Add(tile);
			
			// finds row and column of flipped tile
			GameObject flippedTile = rg_gameplayController.GetTileObject(tile.index);
			// Board row and column come from world position: x gives the column and negative z
			// gives the row, so tiles must sit one unit apart starting at the origin.
			int row = (int)(-flippedTile.transform.position.z);
			int col = (int)(flippedTile.transform.position.x);		
			
			// Flipping any corner tile sets cornerTaken, whether it was placed or captured.
			if(row == 0 && col == 0) {
				cornerTaken = true;
			} else if(row == 0 && col == 7) {
				cornerTaken = true;
			} else if(row == 7 && col == 0) {
				cornerTaken = true;
			} else if(row == 7 && col == 7) {
				cornerTaken = true;
			}
		}//end foreach tile
		
		// Prep the tile combo label counter, to then BE illuminated if player triggers a batch capture 
		if(rg_gameplayController.GetCurrentPlayerTurn() == 1) {
			if(rg_gameplayController.GetObjectiveMode() == '5' && tilesFlipped > 1) {
				dfl_comboScoreCounter.Show();
				// Starting at -1 keeps the placed tile out of the combo; the first wave adds its
				// tile count to this value.
				dfl_comboScoreCounter.Text = "-1";
			}
			
			// Here we also detect the corner-grab achievement
			if(rg_gameplayController.GetLastUsedPotion() == 0 && tilesFlipped < 5 && cornerTaken) {
				// The corner combo word needs a corner with no potion and fewer than 5 flips, so
				// it never shows together with the flip-count words, which start at 5.
				StartCoroutine(rg_gameplayController.ShowComboWord(6,1.5f));
			}
		}//end if player turn
		
		//tiles that still exist to animate
		while(l_tilesToAnimate.Count > 0 && !b_animationCancelled) {
			// Tiles are collected first and removed after the loop, since a List cannot be changed
			// while foreach walks it.
			List<ReversiBoard.FlippedTile> removedTiles = new List<ReversiBoard.FlippedTile>();
			//look for tiles at the current depth level 
			foreach(ReversiBoard.FlippedTile tile in l_tilesToAnimate) {
				// Each pass of the while loop animates one depth wave; depth 0 is expected to be
				// the placed tile.
				if(tile.depth == currentDepth) {
					//get a reference to the found tile
					GameObject tileObject = rg_gameplayController.GetTileObject(tile.index);
					ReversiTile2D tile2D = tileObject.GetComponent<ReversiTile2D>();
				
					//store tile information before updating
					int oldColour = tile2D.GetCurrentColour();		
					//update tile colour
					tile2D.UpdateSpriteColour(i_newColour);
					// The upgrade magnitude grows with the wave depth, so tiles further from the
					// placed one show a larger upgrade.
					tile2D.SetUpgradeMagnitude(currentDepth);
					
					if(tile2D.GetTileSpecial()) {
						if(rg_gameplayController.GetObjectiveMode() == '3') {
							if(rg_gameplayController.GetCurrentPlayerTurn() == 1) {
								flagsCaptured++;
								dfl_comboScoreCounter.Text = "+" + flagsCaptured;
								dfl_comboScoreCounter.Show();
							} else if(oldColour == 1) {
								flagsStolenByAI++;
								dfl_comboScoreCounter.Text = "-" + flagsStolenByAI;
								dfl_comboScoreCounter.Show();
							}
						} if(rg_gameplayController.GetObjectiveMode() == '4') {
							//animate the gem being destroyed and incrememt/decrement score
							Vector3 pos = tileObject.transform.position;
							b_gemAnimationInProgress = true;
							if(rg_gameplayController.GetCurrentPlayerTurn() == 1) {
								StartCoroutine(WinGemAnimation(pos, i_gemsActive));
							} else {
								StartCoroutine(LoseGemAnimation(pos));
							}
							// Each gem is counted here; the last gem animation to end hands the
							// turn over.
							i_gemsActive ++;
						} //end if objective mode
					} // end if special
					
					
					//play effect on tile
					if(rg_gameplayController.GetCurrentPlayerTurn() == 1) {
						if(rg_gameplayController.GetLastUsedPotion() == 0) {
							//no potion
							if(currentDepth == maxDepth) {
								// last tile gets special effect
								tile2D.PlayEffect(4); 	// shrink
							} else {
								tile2D.PlayEffect(0);	// smoke
							}
						} else if(rg_gameplayController.GetLastUsedPotion() == 1) {
							if(currentDepth == 0) {
								// first tile gets special effect
								tile2D.PlayEffect(1);
							} else if(currentDepth == maxDepth) {
								tile2D.PlayEffect(4); 	// shrink
							} else {
								tile2D.PlayEffect(0);	// smoke
							}
						} else if(rg_gameplayController.GetLastUsedPotion() == 2) {
							if(currentDepth == 0) {
								// first tile gets special effect
								tile2D.PlayEffect(2);
							} else if(currentDepth == maxDepth) {
								tile2D.PlayEffect(4); 	// shrink
							} else {
								tile2D.PlayEffect(0);	// smoke
							}
						} else if(rg_gameplayController.GetLastUsedPotion() == 3) {
							tile2D.PlayEffect(3);
						}//end if/else
					}//end if
					
					//add to remove list
					removedTiles.Add(tile);
				}
			} 
			
			//remove tiles that animated this cycle
			foreach(ReversiBoard.FlippedTile tile in removedTiles) {
				l_tilesToAnimate.Remove(tile);
			}
			
			// update score displays
			if(rg_gameplayController.GetCurrentPlayerTurn() == 1) {
				// For objectives 1 and 2, every wave on the player's turn adds its tile count to
				// the display.
				if(rg_gameplayController.GetObjectiveMode() == '1' || rg_gameplayController.GetObjectiveMode() == '2') {
					// handled by DFGUI class
					rdfgui_GUIController.IncrementScoreDisplay(removedTiles.Count,true);
				}
				
				if(rg_gameplayController.GetObjectiveMode() == '5') {
					// The combo counter text must already be a number here, as set to "-1" above.
					int curScore = Int32.Parse(dfl_comboScoreCounter.Text);
					curScore += removedTiles.Count;
					dfl_comboScoreCounter.Text = curScore.ToString();
					
					if(curScore > displayScore) {
						newComboHighScore = true;
					} else {
						newComboHighScore = false;
					}
				}
			} else {
				if(rg_gameplayController.GetObjectiveMode() == '1' || rg_gameplayController.GetObjectiveMode() == '2') {
					// handled by DFGUI class
					if(currentDepth > 0)
						rdfgui_GUIController.IncrementScoreDisplay(removedTiles.Count,false);
				}
			}
			
			removedTiles.Clear();
			
			//move to next depth
			currentDepth++;
			
			//wait time, slower initially
			if(currentDepth == 1) {
				// The first wave waits 0.3 s and later waves 0.2 s; a cancel is seen only after
				// the wait ends.
				yield return new WaitForSeconds(0.3f);
			} else {
				yield return new WaitForSeconds(0.2f);
			}
		} //end while loop
		
		//force all tiles to be correct colour if paused early
		if(l_tilesToAnimate.Count > 0 && b_animationCancelled) {
			// On cancel, the remaining tiles are set straight to the new colour so the board
			// matches the game state.
			foreach(ReversiBoard.FlippedTile tile in l_tilesToAnimate) {
				ReversiTile2D tile2D = rg_gameplayController.GetTileObject(tile.index).GetComponent<ReversiTile2D>();
				tile2D.UpdateSpriteColour(i_newColour);
			}
			l_tilesToAnimate.Clear();
		}//end for loop
		
		if(rg_gameplayController.GetCurrentPlayerTurn() == 1 && rg_gameplayController.GetLastUsedPotion() == 0) {
			// display combo score effect
			if(tilesFlipped >= 20) {
				StartCoroutine(rg_gameplayController.ShowComboWord(5,1.5f));
			} else if(tilesFlipped >= 16) {
				StartCoroutine(rg_gameplayController.ShowComboWord(4,1.5f));
			} else if(tilesFlipped >= 12) {
				StartCoroutine(rg_gameplayController.ShowComboWord(3,1.5f));
			} else if(tilesFlipped >= 9) {
				StartCoroutine(rg_gameplayController.ShowComboWord(2,1.5f));
			} else if(tilesFlipped >= 7) {
				StartCoroutine(rg_gameplayController.ShowComboWord(1,1.5f));
			} else if(tilesFlipped >= 5) {
				StartCoroutine(rg_gameplayController.ShowComboWord(0,1.5f));
			}
			
			//change colour of flipped tiles to gold
			foreach(ReversiBoard.FlippedTile tile in flippedTiles) {
				ReversiTile2D tile2D = rg_gameplayController.GetTileObject(tile.index).GetComponent<ReversiTile2D>();
				tile2D.MakeColourGold();
			}
		}//end if
		
		if(!b_animationCancelled)
			yield return new WaitForSeconds(0.5f);
		
		//End animation, check for gems
		if(!b_gemAnimationInProgress) {
			b_moveAnimationInProgress = false;
			b_animationCancelled = false;
			
			// If AI snatches Flag, flags-counter bounces to top towards effect, then label shrinks
			if(flagsStolenByAI > 0) {
				dft_moveComboScoreToTop.Play();
				yield return new WaitForSeconds(0.5f);
				rdfgui_GUIController.dft_shrinkScorePanel.Play();
			}
			
			// Winning with player's turn
			if (rg_gameplayController.GetCurrentPlayerTurn() == 1) {
				//make sure lighting increases to max brightness
				rl_lightController.StartBrighten();
				
				// win flag objective - make flag counter bounce towards the label at top.
				if(rg_gameplayController.GetObjectiveMode() == '3' && flagsCaptured > 0) {
					dft_moveComboScoreToTop.Play();
					yield return new WaitForSeconds(0.5f);
					rdfgui_GUIController.dft_enlargeScorePanel.Play();
				}
				
				// Winning combo score move
				if (rg_gameplayController.GetObjectiveMode() == '5') {
					if(newComboHighScore == true) {
						dft_moveComboScoreToTop.Play();
						yield return new WaitForSeconds(0.5f);
						rdfgui_GUIController.dft_enlargeScorePanel.Play();
					} else {
						dfl_comboScoreCounter.Hide();
					}
				}
				
				//get number of moves taken
				if(rg_gameplayController.GetLevelProgress() == -1) {
					int movesMade = rg_gameplayController.i_tutorialMovesTaken;
					if(movesMade < 3) {
						//show message
						rdfgui_GUIController.ShowFirstplayTutorial(movesMade);
					}
				}
			}// end if player turn
			
			//update display
			rdfgui_GUIController.ResetScoreDisplay();
		
			//swap turns, check for valid moves
			rg_gameplayController.SwapTurn();	
			// SwapTurn must come before CheckForMoves so that moves are checked for the player
			// about to move.
			rg_gameplayController.CheckForMoves();
			
		}//end if not gem animation
	}//End AnimateMove
	
	/// <summary>
	/// Win gem animation - plays when tile with special is hit,
	/// and is that special uses gem objective mode.
	/// </summary>
	/// <returns>The gem animation.</returns>
	/// <param name="tilePosition">Tile position.</param>
	/// <param name="index">Index.</param>
	private IEnumerator WinGemAnimation(Vector3 tilePosition, int index) {
		//create gem on top of tile
		GameObject theGem = (GameObject)(Instantiate(rg_gameplayController.go_gemPrefab, new Vector3(tilePosition.x - 0.25f,tilePosition.y + 2.0f,tilePosition.z + 0.25f),Quaternion.identity));
		Vector3 startPosition = theGem.transform.position;
		
		//gem target positions
		Transform targetMiddle = GameObject.Find("Gem_Target_Middle").transform;
		Transform targetTop = GameObject.Find("Gem_Target_Top").transform;

		//pause and show gem
		yield return new WaitForSeconds(0.2f);
		
		//gem moved from tile to in middle
		float time = 0.5f;
		float rate = 1.0f/time;
		float progress = 0.0f;
		while(progress < 1.0f) {
			// Progress moves by frame time, so the lerp takes about `time` seconds and ends at
			// exactly 1 or a little past it.
			progress += rate * Time.deltaTime;
			theGem.transform.position = Vector3.Lerp(startPosition,targetMiddle.position,progress);
			yield return null;
		} //end while
		
		//gem scaled up
		time = 0.5f;
		rate = 1.0f/time;
		progress = 0.0f;
		Vector3 startScale = theGem.transform.localScale;
		// The gem grows to six times its size before sliding to the top.
		Vector3 targetScale = new Vector3(startScale.x * 6.0f, startScale.y * 6.0f, startScale.z * 6.0f);
		while(progress < 1.0f) {
			progress += rate * Time.deltaTime;
			theGem.transform.localScale = Vector3.Lerp(startScale,targetScale,progress);
			yield return null;
		} //end while
		
		// pause in middle
		yield return new WaitForSeconds(0.25f);
		
		//gem slides to top
		time = 0.25f;
		rate = 1.0f/time;
		progress = 0.0f;
		while(progress < 1.0f) {
			progress += rate * Time.deltaTime;
			theGem.transform.position = Vector3.Lerp(targetMiddle.position,targetTop.position,progress);
			yield return null;
		} //end while
		
		// Each gem adds one point to the player's score display on arrival.
		rdfgui_GUIController.IncrementScoreDisplay(1,true);

		
		//destroy the object
		Destroy(theGem.gameObject);
		
		//reset values if last gem
		if(--i_gemsActive == 0) {
			b_moveAnimationInProgress = false;
			b_animationCancelled = false;
			
			//make sure lighting increases to max brightness
			rl_lightController.StartBrighten();
		
			//update display
			rdfgui_GUIController.ResetScoreDisplay();
			
			//swap turns, check for valid moves
			rg_gameplayController.SwapTurn();
			rg_gameplayController.CheckForMoves();
		}
	}// end WinGemAnimation
	
	/// <summary>
	/// Animation played when AI captures a gem tile
	/// </summary>
	/// <returns>The gem animation.</returns>
	/// <param name="tilePosition">Tile position.</param>
	private IEnumerator LoseGemAnimation(Vector3 tilePosition) {
		//create gem on top of tile
		GameObject theGem = (GameObject)(Instantiate(rg_gameplayController.go_gemPrefab, new Vector3(tilePosition.x - 0.25f,tilePosition.y + 2.0f,tilePosition.z + 0.25f),Quaternion.identity));
		Vector3 startPosition = theGem.transform.position;
		
		//pause and show gem
		yield return new WaitForSeconds(0.2f);
		
		//gem drops back to tile position
		float time = 0.5f;
		float rate = 1.0f/time;
		float progress = 0.0f;
		while(progress < 1.0f) {
			progress += rate * Time.deltaTime;
			theGem.transform.position = Vector3.Lerp(startPosition,tilePosition,progress);
			yield return null;
		} //end while
		
		//gem scaled up
		time = 0.5f;
		rate = 1.0f/time;
		progress = 0.0f;
		Vector3 startScale = theGem.transform.localScale;
		Vector3 targetScale = new Vector3(startScale.x * 6.0f, startScale.y * 6.0f, startScale.z * 6.0f);
		while(progress < 1.0f) {
			progress += rate * Time.deltaTime;
			theGem.transform.localScale = Vector3.Lerp(startScale,targetScale,progress);
			yield return null;
		} //end while
		
		//pause when visible for 0.5 seconds
		yield return new WaitForSeconds(0.5f);
		
		//gem scaled down
		time = 0.5f;
		rate = 1.0f/time;
		progress = 0.0f;
		startScale = theGem.transform.localScale;
		targetScale = new Vector3(0.0f,0.0f,0.0f);
		while(progress < 1.0f) {
			progress += rate * Time.deltaTime;
			theGem.transform.localScale = Vector3.Lerp(startScale,targetScale,progress);
			yield return null;
		} //end while
		
		yield return new WaitForSeconds(0.5f);
		
		//destroy gem when gone
		Destroy(theGem.gameObject);
		
		//only the last gem to end hands the turn over
		if(--i_gemsActive > 0)
			yield break;
		
		//reset variables
		b_moveAnimationInProgress = false;
		b_animationCancelled = false;
			
		//update display
		rdfgui_GUIController.ResetScoreDisplay();
		
		//swap turns, check for valid moves
		rg_gameplayController.SwapTurn();
		rg_gameplayController.CheckForMoves();
	}//end LoseGemAnimation
	
	/// <summary>
	/// Loads new parameters for the end-game game animation
	/// </summary>
	public void StartEndUpgradeAnimation() {
		b_animationCancelled = false;
		b_endAnimationInProgress = true;
		b_endAnimationCompleted = false;
		
		//reset spotlight intensity and start fade to scene
		rl_lightController.ResetLight();
		rl_lightController.StartFade();
		
		//determine if player won, false = AI win
		if(rg_gameplayController.CheckForEnd() == 2) {
			// The player counts as the winner only when CheckForEnd returns 2; any other result
			// plays the losing animation.
			b_playerWon = true;
		} else {
			b_playerWon = false;
		}
		
		StartCoroutine(AnimateEndUpgrade());
	} //End StartEndUpgrateAnimation
	
	/// <summary>
	/// The animation played at the end of the game, orders the change in
	/// tile colours from the losing player to the winner
	/// </summary>
	private IEnumerator AnimateEndUpgrade() {
		// A one-second pause lets the light reset and fade begin before tiles change colour.
		yield return new WaitForSeconds(1.0f);
		//tiles that still need to be animated
		while(l_tilesToAnimate.Count > 0 && !b_animationCancelled) {
			// One tile changes each frame, in list order.
			ReversiTile2D tile2D = rg_gameplayController.GetTileObject(l_tilesToAnimate[0].index).GetComponent<ReversiTile2D>();
			
			//update tile colour
			tile2D.UpdateSpriteColour(i_newColour);
			
			//remove from list
			l_tilesToAnimate.Remove(l_tilesToAnimate[0]);
			
			//wait a frame before next one
			yield return null;
		} //end while
		
		//force all tiles to be correct colour if paused early
		if(l_tilesToAnimate.Count > 0 && b_animationCancelled) {
			foreach(ReversiBoard.FlippedTile tile in l_tilesToAnimate) {
				ReversiTile2D tile2D = rg_gameplayController.GetTileObject(tile.index).GetComponent<ReversiTile2D>();
				tile2D.UpdateSpriteColour(i_newColour);
			}
			l_tilesToAnimate.Clear();
		}//end for loop
		
		//set variables
		b_endAnimationInProgress = false;
		// The completed flag is set before the celebration starts, so callers can see the upgrade
		// has finished.
		b_endAnimationCompleted = true;
		
		//start end-game celebration animation
		rg_gameplayController.StartEndCelebration();
	} //end AnimateEndUpgrade
	
	/// <summary>
	/// Loads the list of tiles to animate for the
	/// end-game celebration animation
	/// </summary>
	/// <param name="tilesToAnimate"></param>
	public void StartEndCelebrateAnimation(List<GameObject> tilesToAnimate) {
		StartCoroutine(AnimateEndCelebration(tilesToAnimate));
	}//end StartEndCel
	
	/// <summary>
	/// The end-game celebration animation for the Reversi minigame.
	/// Plays the win or lose animation on each tile in turn.
	/// </summary>
	/// <param name="tilesToAnimate">List of Gameobjects of tiles to animate</param>
	private IEnumerator AnimateEndCelebration(List<GameObject> tilesToAnimate) {
		yield return new WaitForSeconds(0.1f);
		if(b_playerWon) {
			//play audio
			rauc_audioController.PlayWinCheering();
			//increment through each tile and activate its win animation
			foreach(GameObject obj in tilesToAnimate) {
				ReversiTile2D tile2D = obj.GetComponent<ReversiTile2D>();
				tile2D.SetAnimatorBool("b_playerWonGame",true);
				tile2D.MakeUpgradeColourTwo();
				// Tiles start their celebration 0.05 s apart, giving a wave across the board.
				yield return new WaitForSeconds(0.05f);
			}
		} else {
			//play audio
			rauc_audioController.PlayRubbleLoop();
			//increment through each tile and activate its lose animation
			foreach(GameObject obj in tilesToAnimate) {
				ReversiTile2D tile2D = obj.GetComponent<ReversiTile2D>();
				tile2D.MakeDormantLose();
				yield return new WaitForSeconds(0.05f);
			}
			//stop audio
			rauc_audioController.StopLoopingFX();
		}
	}//END AnimateEndCelebation
	
	/// <summary>
	/// Method param. used to quit the coroutine with the right timing
	/// Message recieved from GameplayController when a new Special
	/// effect is triggered.
	/// </summary>
	public void CancelAnimation() {
		// This only sets a flag; the running animation sees it at its next loop check after the
		// current wait.
		b_animationCancelled = true;
	}
	
	/// <summary>
	/// Main check for an animation still playing - used by ReversiGameplay
	/// </summary>
	/// <returns><c>true</c>, if animation is playing, <c>false</c> otherwise.</returns>
	public bool MoveAnimationInProgress() {
		return b_moveAnimationInProgress;
	}//end MoveAnimationInProgress
	
	/// <summary>
	/// End Animation in Progress check - Used by Reversi Animations
	/// </summary>
	/// <returns><c>true</c>, if animation is playing, <c>false</c> otherwise.</returns>
	public bool EndAnimationInProgress() {
		return b_endAnimationInProgress;
	}//end EndAnimationInProgress
	
	/// <summary>
	/// Flag for the End Animation that actually tells me it has ended
	/// </summary>
	/// <returns><c>true</c>, if animation is completed, <c>false</c> otherwise.</returns>
	public bool EndAnimationCompleted() {
		return b_endAnimationCompleted;
	}//end EndAnimationCompleted
	
}//end class ReversiAnimation
