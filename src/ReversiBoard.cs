using System.Collections.Generic;

/// <summary>
/// The 8x8 Reversi board and its rules. A cell holds 1 for the player (green), -1 for the AI
/// (grey) or 0 when empty; a locked cell can no longer be changed.
/// </summary>
public class ReversiBoard {

	/// <summary>
	/// A cell changed by a move: index is row * 8 + column, depth is 0 for the placed or
	/// targeted cell and then the distance from it.
	/// </summary>
	public class FlippedTile {
		public int index;
		public int depth;

		public FlippedTile(int i, int d) {
			index = i;
			depth = d;
		}
	}

	/// <summary>
	/// cell colours by [row, column]
	/// </summary>
	private int[,] iA_cells;

	/// <summary>
	/// locked cells by [row, column]
	/// </summary>
	private bool[,] bA_locks;

	/// <summary>
	/// the eight directions as row and column steps; the first four are
	/// the opposites of the last four in reverse order
	/// </summary>
	private static readonly int[] iA_rowSteps = {-1,-1,-1,0,0,1,1,1};
	private static readonly int[] iA_columnSteps = {-1,0,1,-1,1,-1,0,1};

	/// <summary>
	/// An empty board.
	/// </summary>
	public ReversiBoard() {
		iA_cells = new int[8,8];
		bA_locks = new bool[8,8];
	}

	/// <summary>
	/// A copy of the given board, locks included.
	/// </summary>
	public ReversiBoard(ReversiBoard board) {
		iA_cells = (int[,])board.iA_cells.Clone();
		bA_locks = (bool[,])board.bA_locks.Clone();
	}

	public void SetTileColour(int colour, int row, int column) {
		iA_cells[row,column] = colour;
	}

	public int GetTileColour(int row, int column) {
		return iA_cells[row,column];
	}

	public void SetTileLock(int row, int column, bool state) {
		bA_locks[row,column] = state;
	}

	/// <summary>
	/// Number of cells holding the colour (0 counts the empty cells).
	/// </summary>
	public int GetColourCount(int colour) {
		int count = 0;
		foreach(int cell in iA_cells) {
			if(cell == colour)
				count++;
		}
		return count;
	}

	/// <summary>
	/// A normal move places on an empty cell and must flip at least one line.
	/// </summary>
	public bool IsValidMove(int colour, int row, int column) {
		if(!InRange(row,column) || iA_cells[row,column] != 0)
			return false;
		for(int d=0; d<8; d++) {
			if(CountFlips(colour,row,column,d) > 0)
				return true;
		}
		return false;
	}

	public int GetValidMoveCount(int colour) {
		int count = 0;
		for(int i=0; i<8; i++) {
			for(int j=0; j<8; j++) {
				if(IsValidMove(colour,i,j))
					count++;
			}
		}
		return count;
	}

	public bool HasValidMove(int colour) {
		for(int i=0; i<8; i++) {
			for(int j=0; j<8; j++) {
				if(IsValidMove(colour,i,j))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Places a tile and flips every bracketed line.
	/// </summary>
	/// <returns>The changed cells, the placed one first.</returns>
	public List<FlippedTile> MakeNormalMove(int colour, int row, int column) {
		iA_cells[row,column] = colour;
		List<FlippedTile> tiles = new List<FlippedTile>();
		tiles.Add(new FlippedTile(row * 8 + column, 0));
		FlipLines(colour,row,column,tiles);
		return tiles;
	}

	/// <summary>
	/// Envelop (Recover) is used on an opponent tile that is not locked.
	/// </summary>
	public bool IsValidEnvelopMove(int colour, int row, int column) {
		return InRange(row,column) && iA_cells[row,column] == -colour && !bA_locks[row,column];
	}

	/// <summary>
	/// Turns an opponent tile to the colour and flips every line it brackets.
	/// </summary>
	public List<FlippedTile> MakeEnvelopMove(int colour, int row, int column) {
		return MakeNormalMove(colour,row,column);
	}

	/// <summary>
	/// Splash is used on an own tile with an unlocked opponent tile around it.
	/// </summary>
	public bool IsValidSplashMove(int colour, int row, int column) {
		if(!InRange(row,column) || iA_cells[row,column] != colour)
			return false;
		for(int d=0; d<8; d++) {
			if(IsSplashed(colour,row + iA_rowSteps[d],column + iA_columnSteps[d]))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Turns every unlocked opponent tile around the target to the colour.
	/// </summary>
	/// <returns>The target (depth 0) and the changed cells around it (depth 1).</returns>
	public List<FlippedTile> MakeSplashMove(int colour, int row, int column) {
		List<FlippedTile> tiles = new List<FlippedTile>();
		tiles.Add(new FlippedTile(row * 8 + column, 0));
		for(int d=0; d<8; d++) {
			int r = row + iA_rowSteps[d];
			int c = column + iA_columnSteps[d];
			if(IsSplashed(colour,r,c)) {
				iA_cells[r,c] = colour;
				tiles.Add(new FlippedTile(r * 8 + c, 1));
			}
		}
		return tiles;
	}

	public int GetGreenFrontierCount() {
		return GetFrontierCount(1);
	}

	public int GetGreyFrontierCount() {
		return GetFrontierCount(-1);
	}

	public int GetGreenSafeCount() {
		return GetSafeCount(1);
	}

	public int GetGreySafeCount() {
		return GetSafeCount(-1);
	}

	private bool InRange(int row, int column) {
		return row >= 0 && row < 8 && column >= 0 && column < 8;
	}

	private bool IsSplashed(int colour, int row, int column) {
		return InRange(row,column) && iA_cells[row,column] == -colour && !bA_locks[row,column];
	}

	/// <summary>
	/// Number of opponent tiles a tile of the colour at the cell brackets in one direction;
	/// a locked tile breaks the line.
	/// </summary>
	private int CountFlips(int colour, int row, int column, int direction) {
		int count = 0;
		int r = row + iA_rowSteps[direction];
		int c = column + iA_columnSteps[direction];
		while(InRange(r,c) && iA_cells[r,c] == -colour && !bA_locks[r,c]) {
			count++;
			r += iA_rowSteps[direction];
			c += iA_columnSteps[direction];
		}
		if(InRange(r,c) && iA_cells[r,c] == colour)
			return count;
		return 0;
	}

	private void FlipLines(int colour, int row, int column, List<FlippedTile> tiles) {
		for(int d=0; d<8; d++) {
			int count = CountFlips(colour,row,column,d);
			for(int k=1; k<=count; k++) {
				int r = row + iA_rowSteps[d] * k;
				int c = column + iA_columnSteps[d] * k;
				iA_cells[r,c] = colour;
				tiles.Add(new FlippedTile(r * 8 + c, k));
			}
		}
	}

	/// <summary>
	/// Tiles of the colour touching an empty cell.
	/// </summary>
	private int GetFrontierCount(int colour) {
		int count = 0;
		for(int i=0; i<8; i++) {
			for(int j=0; j<8; j++) {
				if(iA_cells[i,j] != colour)
					continue;
				for(int d=0; d<8; d++) {
					int r = i + iA_rowSteps[d];
					int c = j + iA_columnSteps[d];
					if(InRange(r,c) && iA_cells[r,c] == 0) {
						count++;
						break;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Tiles of the colour that can no longer be flipped: locked tiles, and tiles whose four
	/// lines are each full or end on one side at the edge or at a safe tile of the same colour.
	/// </summary>
	private int GetSafeCount(int colour) {
		bool[,] safe = new bool[8,8];
		int count = 0;
		bool changed = true;
		while(changed) {
			changed = false;
			for(int i=0; i<8; i++) {
				for(int j=0; j<8; j++) {
					if(iA_cells[i,j] == colour && !safe[i,j] && IsSafe(i,j,safe)) {
						safe[i,j] = true;
						count++;
						changed = true;
					}
				}
			}
		}
		return count;
	}

	private bool IsSafe(int row, int column, bool[,] safe) {
		if(bA_locks[row,column])
			return true;
		for(int d=0; d<4; d++) {
			if(!IsAnchored(row,column,d,safe) && !IsAnchored(row,column,7-d,safe) && !IsLineFull(row,column,d))
				return false;
		}
		return true;
	}

	private bool IsAnchored(int row, int column, int direction, bool[,] safe) {
		int r = row + iA_rowSteps[direction];
		int c = column + iA_columnSteps[direction];
		return !InRange(r,c) || (iA_cells[r,c] == iA_cells[row,column] && safe[r,c]);
	}

	private bool IsLineFull(int row, int column, int direction) {
		for(int s=-1; s<=1; s+=2) {
			int r = row + iA_rowSteps[direction] * s;
			int c = column + iA_columnSteps[direction] * s;
			while(InRange(r,c)) {
				if(iA_cells[r,c] == 0)
					return false;
				r += iA_rowSteps[direction] * s;
				c += iA_columnSteps[direction] * s;
			}
		}
		return true;
	}
}
