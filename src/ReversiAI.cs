using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Controls the AI opponent in the reversi game levels.
/// </summary>
public class ReversiAI : MonoBehaviour {

	/// <summary>
	/// Reference to the Reversi Gameplay Controller
	/// </summary>
	private ReversiGameplay rg_gameplayController;
	
	/// <summary>
	/// array containing the legal available moves
	/// </summary>
	private Vector2[] v_availableMoves;
	
	/// <summary>
	/// simulates an integer's max value, used for the
	/// maximum win and lose ranks by CalculateBestMove()
	/// </summary>
	private int i_maxRank;
	
	/// <summary>
	/// stores the chosen move for MakeMove() to use
	/// </summary>
	private ComputerMove cm_chosenMove;
	
	/// <summary>
	/// stores all moves made by CalculateBestMove() at a depth of 1
	/// </summary>
	private List<ComputerMove> cmL_rankedMoves;
	
	/// <summary>
	/// weight of a forfeited turn in the move rank
	/// </summary>
	public int forfeitWeight;
	
	/// <summary>
	/// weight of the frontier tile difference in the move rank
	/// </summary>
	public int frontierWeight;
	
	/// <summary>
	/// weight of the mobility difference in the move rank
	/// </summary>
	public int mobilityWeight;
	
	/// <summary>
	/// weight of the stable tile difference in the move rank
	/// </summary>
	public int stabilityWeight;
	
	/// <summary>
	/// search depth used by CalculateBestMove()
	/// </summary>
	public int lookAheadDepth;
	
	/// <summary>
	/// percentage chance of taking the best move instead of a random ranked move
	/// </summary>
	public int i_bestMoveChance;
	
	/// <summary>
	/// i_maxRank is kept 64 below int.MaxValue so that adding a final cell difference (at most 64
	/// on an 8x8 board) to a win rank cannot overflow.
	/// </summary>
	void Start () {
		// get a reference to the Reversi Gameplay Controller
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();
		// this is 2^31 - 65, stores the maximum rank of a move
		i_maxRank = 2147483583;
	}
	
	/// <summary>
	/// Sets the parameters used by CalculateBestMove().
	/// Intended to be used by other scripts.
	/// </summary>
	public void SetAIParameters(int forfeit, int frontier, int mobility,
	int stability, int depth, int chance) {
		
		forfeitWeight = forfeit;
		frontierWeight = frontier;
		mobilityWeight = mobility;
		stabilityWeight = stability;
		lookAheadDepth = depth;
		i_bestMoveChance = chance;
	}

	/// <summary>
	/// Chooses a move for the player controlled by this AI,
	/// to be made by MakeMove().
	/// </summary>
	/// <returns>The move index to reference within the available moves
	/// array for GameplayController.</returns>
	public int ChooseMove(int colour, Vector2[] availableMoves) {
		// ChooseMove expects availableMoves to hold (row, column) pairs in x and y.
		v_availableMoves = availableMoves;	//contains list of valid tiles
		if(v_availableMoves.Length > 0) {
			// With no moves, cm_chosenMove keeps the previous choice and the method returns 0.
			cm_chosenMove = BestMove(colour);
		}
		//return move taken as valuefor move array reference
		int index = 0;
		for(int i=0; i<v_availableMoves.Length; i++) {
			if(cm_chosenMove.row == (int)v_availableMoves[i].x) {
				if(cm_chosenMove.column == (int)v_availableMoves[i].y) {
					// The returned index is row * 8 + column, e.g. row 2, column 3 gives 19; it is
					// 0 if the chosen move is not in the list.
					index = cm_chosenMove.column + cm_chosenMove.row * 8;
				}
			}
		}
		return index;
	}
	
	/// <summary>
	/// Chooses a move by random from the list of the provided
	/// available moves.
	/// </summary>
	/// <returns>The chosen move.</returns>
	private ComputerMove RandomMove() {
		//Generate random number
		System.Random randomNumber = new System.Random();
		int i_randomNum = randomNumber.Next(0,v_availableMoves.Length);
		//Build move struct
		ComputerMove randomMove = new ComputerMove((int)v_availableMoves[i_randomNum].x,(int)v_availableMoves[i_randomNum].y);
		return randomMove;
	}

	/// <summary>
	/// Chooses the best available move by calling CalculateBestMove(),
	/// used by ChooseMove().
	/// </summary>
	/// <returns>The chosen move.</returns>
	private ComputerMove BestMove(int colour) {
		// the maximum and minimum possible bounds for
		//CalculateBestMove's alpha-beta pruning
		int alpha = i_maxRank + 64;
		// alpha starts at i_maxRank + 64 and beta at its negative, so they bound every possible
		// rank, including win ranks with their cell difference added.
		int beta = -alpha;
		// create ReversiBoard instance to pass to recursive functions
		ReversiBoard board = new ReversiBoard(rg_gameplayController.GetGameplayBoard());
		// Clears the new move list containing ComputerMoves ranked by CalculateBestMove
		cmL_rankedMoves = new List<ComputerMove>();
		
		// The search starts at depth 1, which also fills cmL_rankedMoves with every legal move
		// from the current position.
		ComputerMove returnMove = CalculateBestMove(board,colour,1,alpha,beta);
		
		//if good enough, return the bestMove
		System.Random random = new System.Random();
		int i_random = random.Next(0,100);
		// The best move is taken when the roll falls in the top i_bestMoveChance values of 0 to
		// 99; for example, a chance of 70 takes it on rolls 30 to 99.
		if(i_random >= 100-i_bestMoveChance) {
			return returnMove;
		} else {
			// Otherwise a move is picked at random from all depth-1 moves, so it may be the best
			// move again or a weak one.
			return cmL_rankedMoves[random.Next(0,cmL_rankedMoves.Count)];
		}
	}

	/// <summary>
	/// Heuristically calculates the best move from the set of
	/// valid moves in the given board state.
	/// </summary>
	/// <returns>The best move.</returns>
	/// <param name="board">The board state.</param>
	/// <param name="colour">The colour to calculate as (for recursion).</param>
	/// <param name="depth">The search depth (for recursion).</param>
	/// <param name="alpha">Alpha value (for recursion).</param>
	/// <param name="beta">Beta value (for recursion).</param>
	private ComputerMove CalculateBestMove(ReversiBoard board,
	int colour, int depth, int alpha, int beta) {
		// best chosen move
		ComputerMove bestMove = new ComputerMove(-1,-1);
		//Set initial bestMove rank to negative infinity
		bestMove.rank = -colour * i_maxRank;
		// The mover's move count before the move is used for the mobility term at the search
		// limit.
		int i_validMoves = board.GetValidMoveCount(colour);
		
		//for each valid move
		for(int i=0; i<8; i++)  {
			for(int j=0; j<8; j++) {
				if(board.IsValidMove(colour,i,j)) {
					ComputerMove newMove = new ComputerMove(i,j);
					//create new boardstate for this move and evaluate it
					ReversiBoard newBoard = new ReversiBoard(board);
					newBoard.MakeNormalMove(colour,newMove.row,newMove.column);
					// Colour 1 counts positively and colour -1 negatively, so positive ranks
					// favour colour 1 and negative ranks favour colour -1.
					int staticCellValue = newBoard.GetColourCount(1) - newBoard.GetColourCount(-1);
					int nextColour = -colour;
					int forfeit = 0;
					bool endGame = false;
					int i_newValidMoves = newBoard.GetValidMoveCount(nextColour);
					//no valid moves, player forfeits their turn
					if(i_newValidMoves == 0) {
						// When the opponent must pass, forfeit takes the mover's sign, so the
						// bonus counts for whoever keeps the turn.
						forfeit = colour;
						nextColour = -nextColour;
						//opponent has no valid moves, game ends
						if(!newBoard.HasValidMove(nextColour))
							endGame = true;
					}
					//we have reached the search limit or the game ends in this branch
					if(endGame || depth == lookAheadDepth) {
						if(endGame) {
							// Finished games rank at plus or minus i_maxRank plus the cell
							// difference, so any win beats any heuristic score and larger wins
							// beat smaller ones.
							if(staticCellValue < 0)
								newMove.rank = -i_maxRank + staticCellValue;
							else if(staticCellValue > 0)
								newMove.rank = i_maxRank + staticCellValue;
							else
								newMove.rank = 0;
						} else
							// rank = winForfeit + frontier + mobility + stability + cellValue
							newMove.rank = forfeitWeight * forfeit
							+ frontierWeight * (newBoard.GetGreyFrontierCount() - newBoard.GetGreenFrontierCount())
							+ mobilityWeight * colour * (i_validMoves - i_newValidMoves)
							+ stabilityWeight * (newBoard.GetGreenSafeCount() - newBoard.GetGreySafeCount())
							+ staticCellValue;
					} else {
						//recursively search for best move at this point
						newMove.rank = CalculateBestMove(newBoard,nextColour,depth+1,alpha,beta).rank;
						//add forfeit bonus to parent if winning
						if(forfeit != 0 && Mathf.Abs(newMove.rank) < i_maxRank)
							newMove.rank += forfeitWeight * forfeit;
						// keeps track of ranks
						if(colour == 1 && newMove.rank > beta)
							beta = newMove.rank;
						// alpha and beta are narrowed with the ranks returned from deeper levels;
						// they are only read by the prune checks below.
						if(colour == -1 && newMove.rank < alpha)
							alpha = newMove.rank;
					}// if/else
					// perfect prune, max value is already the minimum possible value (alpha = beta)
					if(colour == 1 && newMove.rank > alpha) {
						// The move returned is cut to the bound, so its rank is capped when passed
						// up to the caller.
						newMove.rank = alpha;
						return newMove;
					}
					// perfect prune
					if(colour == -1 && newMove.rank < beta) {
						newMove.rank = beta;
						return newMove;
					}
					
					// A row below 0 means no move has been stored yet, so the first legal move is
					// always taken.
					if(bestMove.row < 0)
						bestMove = newMove;
					//if computer, use min rank, if player use max rank
					else if(colour * newMove.rank > colour * bestMove.rank) {
						// Multiplying by colour makes colour 1 keep the highest rank and colour -1
						// keep the lowest.
						bestMove = newMove;
					}
					// if this is the depth 1 call, adds every checked move to the list.
					if(depth == 1)
						cmL_rankedMoves.Add(newMove);
				}//if
			}//for
		}//for

		return bestMove;
	}

	private void WeightedMove() {
		
	}
	
    /// <summary>
    /// Makes the move chosen by ChooseMove.
    /// </summary>
	public void MakeMove(int colour) {
		// This uses the move stored by the last ChooseMove call, which may differ from the best
		// move because of the random pick.
		rg_gameplayController.MakeNormalMove(colour,cm_chosenMove.row,cm_chosenMove.column);
	}
	
	/// <summary>
	/// Stores the row, column and rank of a potential
	/// or already-taken move. Rank is used in CalculateBestMove
	/// and its recursive calls.
	/// </summary>
	private struct ComputerMove {
		public int row;
		public int column;
		public int rank;
		
		public ComputerMove(int r, int c) {
			row = r;
			column = c;
			rank = 0;
		}
	}
}
