using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Reversi game controller: loads the level GameManager serves, keeps the board, the turn
/// and the objective, makes the moves of both sides and records the result for the world.
/// </summary>
public class ReversiGameplay : MonoBehaviour {

	/// <summary>
	/// The tile prefab; a tile stands at x = column, z = -row
	/// </summary>
	public GameObject go_tilePrefab;

	/// <summary>
	/// The gem shown when a gem square is grabbed (objective mode '4')
	/// </summary>
	public GameObject go_gemPrefab;

	/// <summary>
	/// Label showing the combo words
	/// </summary>
	public dfLabel dfl_comboWord;

	/// <summary>
	/// Player moves made in a tutorial level
	/// </summary>
	public int i_tutorialMovesTaken;

	/// <summary>
	/// The only cell the player may take in a tutorial level
	/// </summary>
	public int i_forcedMoveRow;
	public int i_forcedMoveColumn;

	// combo words for 5, 7, 9, 12, 16 and 20 flipped tiles, then a corner
	private string[] sA_comboWords = new string[]{"Good!", "Great!", "Super!", "Amazing!", "Incredible!", "Unstoppable!", "Corner!"};

	// REFERENCES
	private GameManager gameManager;
	private ReversiLevelLoader rll_levelLoader;
	private ReversiAI rai_AIController;
	private ReversiAnimation ran_animationController;
	private ReversiDFGUI rdfgui_GUIController;
	private ReversiPopupManager rpm_popupController;
	private ReversiAudio rauc_audioController;

	private ReversiBoard rb_gameplayBoard;
	private GameObject[] goA_tiles;

	private int i_levelProgress;
	private char c_objectiveMode;
	private int i_objectiveTarget;

	// flag or gem cells as (row, column); gems leave the list once taken
	private List<Vector2> vL_keyPositions;
	private List<Vector2> vL_takenGems;
	private int i_gemsGrabbed;

	// most tiles flipped by one player move
	private int i_bestMove;

	private int i_currentPlayerTurn;
	private int i_lastMoveColour;
	private int i_gameState;
	private int i_activePotion;
	private int i_lastUsedPotion;

	void Awake() {
		i_currentPlayerTurn = 1;
		i_gameState = 1;
		rll_levelLoader = GetComponent<ReversiLevelLoader>();
		rai_AIController = GameObject.Find("AIController").GetComponent<ReversiAI>();
		ran_animationController = GameObject.Find("AnimationController").GetComponent<ReversiAnimation>();
		rdfgui_GUIController = GameObject.Find("GUIController").GetComponent<ReversiDFGUI>();
		rpm_popupController = GameObject.Find("PopupController").GetComponent<ReversiPopupManager>();
		rauc_audioController = GameObject.Find("AudioController").GetComponent<ReversiAudio>();
	}

	void Start() {
		gameManager = GameManager.instance;
		i_levelProgress = gameManager.GetReversiServedLevel();

		// lay out the 64 tiles, named by row and column ("Tile34" is row 3, column 4)
		goA_tiles = new GameObject[64];
		for(int i=0; i<8; i++) {
			for(int j=0; j<8; j++) {
				GameObject tile = (GameObject)Instantiate(go_tilePrefab, new Vector3(j, 0, -i), Quaternion.identity);
				tile.name = "Tile" + i + j;
				goA_tiles[i * 8 + j] = tile;
			}
		}

		ResetBoard();
	}

	/// <summary>
	/// Loads the level of the current progress and shows its objective.
	/// </summary>
	public void ResetBoard() {
		rll_levelLoader.LoadLevel(i_levelProgress);
		rb_gameplayBoard = new ReversiBoard(rll_levelLoader.GetLevel());
		c_objectiveMode = rll_levelLoader.GetObjectiveMode();
		i_objectiveTarget = rll_levelLoader.GetObjectiveTarget();
		vL_keyPositions = new List<Vector2>();
		if(c_objectiveMode == '3' || c_objectiveMode == '4')
			vL_keyPositions.AddRange(rll_levelLoader.GetKeyPositions());
		vL_takenGems = new List<Vector2>();
		i_gemsGrabbed = 0;
		i_bestMove = 0;
		i_tutorialMovesTaken = 0;
		i_currentPlayerTurn = 1;
		i_lastMoveColour = -1;
		i_activePotion = 0;
		i_lastUsedPotion = 0;
		i_gameState = 1;

		for(int i=0; i<64; i++) {
			ReversiTile2D tile2D = goA_tiles[i].GetComponent<ReversiTile2D>();
			tile2D.SetTileSpecial(false);
			tile2D.UpdateSpriteColour(rb_gameplayBoard.GetTileColour(i / 8, i % 8));
			tile2D.SetTileSelectable(false);
		}
		foreach(Vector2 key in vL_keyPositions)
			GetTileObject((int)key.x * 8 + (int)key.y).GetComponent<ReversiTile2D>().SetTileSpecial(true);

		SetForcedMove();
		rdfgui_GUIController.ShowObjective();
		rdfgui_GUIController.ResetScoreDisplay();
	}

	public ReversiBoard GetGameplayBoard() {
		return rb_gameplayBoard;
	}

	public GameObject GetTileObject(int index) {
		return goA_tiles[index];
	}

	public int GetColourCount(int colour) {
		return rb_gameplayBoard.GetColourCount(colour);
	}

	/// <summary>
	/// Highlights the cells the colour may take with the active potion; only the forced cell
	/// in a tutorial level.
	/// </summary>
	public void UpdateHighlights(int colour) {
		for(int i=0; i<8; i++) {
			for(int j=0; j<8; j++) {
				bool selectable = false;
				if(colour == 1 && i_gameState == 2) {
					switch(i_activePotion) {
						case 0:
							selectable = rb_gameplayBoard.IsValidMove(colour,i,j);
							if(i_levelProgress < 1)
								selectable = i == i_forcedMoveRow && j == i_forcedMoveColumn;
							break;
						case 1:
							selectable = rb_gameplayBoard.IsValidMove(colour,i,j);
							break;
						case 2:
							selectable = rb_gameplayBoard.IsValidEnvelopMove(colour,i,j);
							break;
						case 3:
							selectable = rb_gameplayBoard.IsValidSplashMove(colour,i,j);
							break;
					}
				}
				goA_tiles[i * 8 + j].GetComponent<ReversiTile2D>().SetTileSelectable(selectable);
			}
		}
	}

	public void MakeNormalMove(int colour, int row, int column) {
		if(colour != i_currentPlayerTurn || !rb_gameplayBoard.IsValidMove(colour,row,column))
			return;
		if(colour == 1 && i_levelProgress < 1)
			i_tutorialMovesTaken++;
		StartMove(colour, rb_gameplayBoard.MakeNormalMove(colour,row,column));
	}

	/// <summary>
	/// Freeze: a normal move whose placed tile can never be changed again.
	/// </summary>
	public void MakeStableMove(int colour, int row, int column) {
		if(colour != i_currentPlayerTurn || !HoldsPotion(1) || !rb_gameplayBoard.IsValidMove(colour,row,column))
			return;
		List<ReversiBoard.FlippedTile> tiles = rb_gameplayBoard.MakeNormalMove(colour,row,column);
		rb_gameplayBoard.SetTileLock(row,column,true);
		GetTileObject(row * 8 + column).GetComponent<ReversiTile2D>().SetTileLock(true);
		SpendPotion(1);
		StartMove(colour, tiles);
	}

	/// <summary>
	/// Recover: an opponent tile turns back to the colour and flips the lines it brackets.
	/// </summary>
	public void MakeEnvelopMove(int colour, int row, int column) {
		if(colour != i_currentPlayerTurn || !HoldsPotion(2) || !rb_gameplayBoard.IsValidEnvelopMove(colour,row,column))
			return;
		List<ReversiBoard.FlippedTile> tiles = rb_gameplayBoard.MakeEnvelopMove(colour,row,column);
		SpendPotion(2);
		StartMove(colour, tiles);
	}

	/// <summary>
	/// Splash: every opponent tile around an own tile turns to the colour.
	/// </summary>
	public void MakeSplashMove(int colour, int row, int column) {
		if(colour != i_currentPlayerTurn || !HoldsPotion(3) || !rb_gameplayBoard.IsValidSplashMove(colour,row,column))
			return;
		List<ReversiBoard.FlippedTile> tiles = rb_gameplayBoard.MakeSplashMove(colour,row,column);
		SpendPotion(3);
		StartMove(colour, tiles);
	}

	private bool HoldsPotion(int type) {
		return gameManager.reversiSpecialPotions[type-1] > 0;
	}

	/// <summary>
	/// One use spends one potion's worth of droplets.
	/// </summary>
	private void SpendPotion(int type) {
		gameManager.potions[type] = Mathf.Max(0, gameManager.potions[type] - gameManager.Number_of_Droplets_That_Make_up_a_SpecialPotion);
		gameManager.reversiSpecialPotions[type-1]--;
		i_activePotion = 0;
		rauc_audioController.PlayPotUseSound(type);
		rdfgui_GUIController.UpdatePotionButtons();
	}

	/// <summary>
	/// Records the move's score and gems, then animates it; the animation hands the turn over.
	/// </summary>
	private void StartMove(int colour, List<ReversiBoard.FlippedTile> tiles) {
		i_lastMoveColour = colour;
		UpdateHighlights(0);
		if(colour == 1) {
			if(tiles.Count - 1 > i_bestMove)
				i_bestMove = tiles.Count - 1;
			rauc_audioController.PlayPlayerOddUpgrade(tiles.Count);
		} else {
			rauc_audioController.PlayEnemyOddSelect();
		}
		if(c_objectiveMode == '4') {
			foreach(ReversiBoard.FlippedTile tile in tiles) {
				Vector2 cell = new Vector2(tile.index / 8, tile.index % 8);
				if(vL_keyPositions.Contains(cell) && !vL_takenGems.Contains(cell)) {
					vL_takenGems.Add(cell);
					if(colour == 1)
						i_gemsGrabbed++;
				}
			}
		}
		ran_animationController.NewAnimationList(tiles, colour);
		ran_animationController.StartMoveAnimation();
	}

	public int GetActivePotion() {
		return i_activePotion;
	}

	public void SetActivePotion(int potion) {
		i_activePotion = potion;
	}

	public int GetLastUsedPotion() {
		return i_lastUsedPotion;
	}

	public void SetLastUsedPotion(int potion) {
		i_lastUsedPotion = potion;
	}

	public int GetCurrentPlayerTurn() {
		return i_currentPlayerTurn;
	}

	/// <summary>
	/// Called when a move's animation ends: the turn passes to the other side of the last
	/// move, and taken gems leave the board.
	/// </summary>
	public void SwapTurn() {
		i_currentPlayerTurn = -i_lastMoveColour;
		foreach(Vector2 gem in vL_takenGems) {
			vL_keyPositions.Remove(gem);
			GetTileObject((int)gem.x * 8 + (int)gem.y).GetComponent<ReversiTile2D>().SetTileSpecial(false);
		}
		vL_takenGems.Clear();
	}

	/// <summary>
	/// Called after SwapTurn: ends the level, passes a side with no move, then lets the AI
	/// move or gives the player the highlights.
	/// </summary>
	public void CheckForMoves() {
		if(i_gameState == 4)
			return;
		int result = CheckForEnd();
		if(result != 0) {
			EndLevel(result);
			return;
		}
		if(!rb_gameplayBoard.HasValidMove(i_currentPlayerTurn)) {
			rpm_popupController.ShowGeneralPopup(i_currentPlayerTurn == 1 ? "You have no moves, so your turn passes." : "The stone Odds have no moves, so it is your turn again.");
			i_currentPlayerTurn = -i_currentPlayerTurn;
		}
		if(i_currentPlayerTurn == -1) {
			i_gameState = 3;
			List<Vector2> moves = new List<Vector2>();
			for(int i=0; i<8; i++) {
				for(int j=0; j<8; j++) {
					if(rb_gameplayBoard.IsValidMove(-1,i,j))
						moves.Add(new Vector2(i,j));
				}
			}
			rai_AIController.ChooseMove(-1, moves.ToArray());
			rai_AIController.MakeMove(-1);
		} else {
			i_gameState = 2;
			SetForcedMove();
			UpdateHighlights(1);
		}
	}

	/// <summary>
	/// In a tutorial level the forced cell is the player's move that flips the most tiles.
	/// </summary>
	private void SetForcedMove() {
		if(i_levelProgress > 0)
			return;
		int most = 0;
		for(int i=0; i<8; i++) {
			for(int j=0; j<8; j++) {
				if(rb_gameplayBoard.IsValidMove(1,i,j)) {
					int flips = new ReversiBoard(rb_gameplayBoard).MakeNormalMove(1,i,j).Count;
					if(flips > most) {
						most = flips;
						i_forcedMoveRow = i;
						i_forcedMoveColumn = j;
					}
				}
			}
		}
	}

	public bool GetAILock() {
		return i_gameState == 3;
	}

	public int GetGameState() {
		return i_gameState;
	}

	public void SetGameState(int state) {
		i_gameState = state;
	}

	/// <summary>
	/// The level result: 0 playing, 1 lost, 2 won. A level is lost when no side can move and
	/// its objective is not met.
	/// </summary>
	public int CheckForEnd() {
		bool noMoves = !rb_gameplayBoard.HasValidMove(1) && !rb_gameplayBoard.HasValidMove(-1);
		bool won = false;
		switch(c_objectiveMode) {
			case '1':
				won = noMoves && GetColourCount(1) >= i_objectiveTarget;
				break;
			case '2':
				won = GetColourCount(1) >= i_objectiveTarget;
				break;
			case '3':
				won = GetObjectiveScore() == vL_keyPositions.Count;
				break;
			case '4':
				won = i_gemsGrabbed >= i_objectiveTarget;
				break;
			case '5':
				won = i_bestMove >= i_objectiveTarget;
				break;
		}
		if(won)
			return 2;
		if(noMoves)
			return 1;
		return 0;
	}

	/// <summary>
	/// Records the result for the world, then plays the end animation.
	/// </summary>
	private void EndLevel(int result) {
		i_gameState = 4;
		if(!rb_gameplayBoard.HasValidMove(1) && !rb_gameplayBoard.HasValidMove(-1))
			i_currentPlayerTurn = 0;
		UpdateHighlights(0);

		bool won = result == 2;
		KISSmetricsClient kc = (KISSmetricsClient)gameManager.GetComponent("KISSmetricsClient");
		gameManager.ReversiReturnSuccessfully = won ? 1 : 0;
		if(won) {
			if(i_levelProgress > 0)
				gameManager.reversiLevelsWon++;
			kc.sendReversiLevelWon();
			rauc_audioController.PlayGameWinSting();
		} else {
			kc.sendReversiLevelLost();
			rauc_audioController.PlayGameLoseSting();
		}
		gameManager.SavePrefs();
		rauc_audioController.StartEndMusic();

		// the loser's tiles turn to the winner's colour
		int winner = won ? 1 : -1;
		List<ReversiBoard.FlippedTile> tiles = new List<ReversiBoard.FlippedTile>();
		for(int i=0; i<64; i++) {
			if(rb_gameplayBoard.GetTileColour(i / 8, i % 8) == -winner)
				tiles.Add(new ReversiBoard.FlippedTile(i, 0));
		}
		ran_animationController.NewAnimationList(tiles, winner);
		ran_animationController.StartEndUpgradeAnimation();
	}

	/// <summary>
	/// Celebrates on the winner's tiles (on the empty ones after a loss), then shows the
	/// finish panel.
	/// </summary>
	public void StartEndCelebration() {
		bool won = CheckForEnd() == 2;
		List<GameObject> tiles = new List<GameObject>();
		for(int i=0; i<64; i++) {
			int colour = rb_gameplayBoard.GetTileColour(i / 8, i % 8);
			if((won && colour != 0) || (!won && colour == 0))
				tiles.Add(goA_tiles[i]);
		}
		ran_animationController.StartEndCelebrateAnimation(tiles);
		StartCoroutine(ShowFinish(won, tiles.Count * 0.05f + 1.0f));
	}

	private IEnumerator ShowFinish(bool won, float delay) {
		yield return new WaitForSeconds(delay);
		rdfgui_GUIController.ShowFinishPanel(won);
	}

	public char GetObjectiveMode() {
		return c_objectiveMode;
	}

	public int GetObjectiveTarget() {
		return i_objectiveTarget;
	}

	/// <summary>
	/// Tiles held in modes '1' and '2', flags held in '3', gems grabbed in '4', the best
	/// single move in '5'.
	/// </summary>
	public int GetObjectiveScore() {
		switch(c_objectiveMode) {
			case '3':
				int flags = 0;
				foreach(Vector2 key in vL_keyPositions) {
					if(rb_gameplayBoard.GetTileColour((int)key.x,(int)key.y) == 1)
						flags++;
				}
				return flags;
			case '4':
				return i_gemsGrabbed;
			case '5':
				return i_bestMove;
		}
		return GetColourCount(1);
	}

	/// <summary>
	/// Shows a combo word: 0-5 for 5, 7, 9, 12, 16 and 20 flipped tiles, 6 for a corner.
	/// </summary>
	public IEnumerator ShowComboWord(int id, float seconds) {
		dfl_comboWord.Text = sA_comboWords[id];
		dfl_comboWord.Show();
		yield return new WaitForSeconds(seconds);
		if(dfl_comboWord.Text == sA_comboWords[id])
			dfl_comboWord.Hide();
	}

	public int GetLevelProgress() {
		return i_levelProgress;
	}

	public void SetLevelProgress(int progress) {
		i_levelProgress = progress;
	}
}
