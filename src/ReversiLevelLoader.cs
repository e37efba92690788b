using UnityEngine;
using System.IO;

/// <summary>
/// Reads a level text file: an objective line, then 8 board rows of 8 characters, then an optional
/// six-line block of AI settings.
/// </summary>
public class ReversiLevelLoader : MonoBehaviour 
{
	// 8 lines read from level file to be used to initialise the 8x8 board grid.
	private string[] s_loadedLevelString;

	// Board parameters for the currently loaded level.
	private ReversiBoard rb_loadedLevelBoard;

	// Objective parameters for the currently loaded level.
	private char c_objectiveMode;
	private int i_objectiveTarget;

	// Positions of the gem keys in the currently loaded level.
	private System.Collections.Generic.List<Vector2> vL_keyPositions; 

    // AI Values for current level
    ReversiAI rai_AIController;
	
	//==================== Class Methods ====================//
	
	//---------- Unity Engine Overrided Methods ----------//

	void Awake()
    {
		s_loadedLevelString = new string[8];
        rai_AIController = GameObject.Find("AIController").GetComponent<ReversiAI>();
	}

    //---------- Supply Access ----------//
    
    /// <summary>
    /// Attempts to load a level file and parse the data within.
    /// This method will return true if the level is loaded and parsed sucessfully, false otherwise.
    /// </summary>
    /// <param name="levelID">The numeric ID of the level to be read from file.</param>
    /// <returns></returns>
    public bool LoadLevel(int levelID)
    {
		// Inside try block for catching syntax exception when reading from file.
		try
		{
			// Create new board object storing the parsed level.
			rb_loadedLevelBoard = new ReversiBoard();
			
			// Temporary level data string.
			string levelString;

			// Create a TextAsset to read from levelIDRequested.
			TextAsset levelData = new TextAsset();
			// Path is the folder name plus the numeric ID, e.g. ID 3 gives "Levels Linear
			// 1/reversilevel3".
			levelData = (TextAsset) Resources.Load("Levels Linear 1/reversilevel" + levelID, typeof(TextAsset));
			if(levelData == null)
				return false;
			
			// Open file.
			StringReader levelFile = new StringReader(levelData.text);
			
			// Automatically close file.
			using(levelFile)
			{
				// Parse level data:
				
				// Read first line - objective type and value.
				levelString = levelFile.ReadLine();

				// Parse objective type.
				c_objectiveMode = levelString[0];

				// Parse objective value.
				i_objectiveTarget = System.Int32.Parse(levelString.Remove(0, 2));

				// Check for key collect mode, if so create key position vector List.
				vL_keyPositions = null;
				if(c_objectiveMode == '3' || c_objectiveMode == '4')
				{
					// The key list is only created for modes '3' and '4'; in any other mode a key
					// character 'x' on the board reaches Add on a null list.
					vL_keyPositions = new System.Collections.Generic.List<Vector2>();
				}

				// Temporary character read from each row level string.
				char c;

				// Read each available line in file. 
				for(int i = 0; i < 8; i++)
				{
					// Read next available line in file.
					levelString = levelFile.ReadLine();

					// Assign board character read to loaded string; a missing row fails the load.
					if(levelString != null)
					{
						s_loadedLevelString[i] = levelString;
                    }
					else
					{
						return false;
					}

					// Convert string to character array for parsing.
					char[] rowCharacters = levelString.ToCharArray();
					c = '\0';

					// Check for available characters in line.
					for(int j = 0; j < 8; j++)
					{
						// Each row must hold at least 8 characters; characters past the eighth are
						// ignored.
						c = rowCharacters[j];
						rb_loadedLevelBoard.SetTileColour(ConvertCharacter(rowCharacters[j]), i, j);

						// Check for key and store in keyposition list.
						if(c == 'x')
						{
							// Keys are stored as (row, column), matching the SetTileColour
							// argument order.
							vL_keyPositions.Add(new Vector2(i, j));
						}
					}
				}

				// AI Parameters
				int forfeitWeight = 1, frontierWeight = 1;
				// These defaults apply when the AI block is absent.
				int mobilityWeight = 1, stabilityWeight = 1;
				int lookAheadDepth = 2, bestMoveChance = 50;

				levelString = levelFile.ReadLine();

				// Once the first AI line is present, all six must be present and numeric, or Parse
				// throws.
				if (!string.IsNullOrEmpty(levelString))
				{
					// Forfeit Weight
					forfeitWeight = System.Int32.Parse(levelString);
					
					levelString = levelFile.ReadLine();
					
					// Frontier Weight
					frontierWeight = System.Int32.Parse(levelString);
					
					levelString = levelFile.ReadLine();
					
					// Mobility Weight
					mobilityWeight = System.Int32.Parse(levelString);
					
					levelString = levelFile.ReadLine();
					
					// Stability Weight
					stabilityWeight = System.Int32.Parse(levelString);
					
					levelString = levelFile.ReadLine();
					
					// Look Ahead Depth
					lookAheadDepth = System.Int32.Parse(levelString);
					
					levelString = levelFile.ReadLine();
					
					// Best Move Chance
					bestMoveChance = System.Int32.Parse(levelString);
				}

                rai_AIController.SetAIParameters(forfeitWeight, frontierWeight, mobilityWeight, stabilityWeight, lookAheadDepth, bestMoveChance);
			}

            // File reading  sucessful, levels loaded and parsed; return true.
            return true;
		}
		
		// Catch file read error, information in console window.
		catch (IOException IOEx)
		{
			// Only IOException is caught; format, null and index errors raised while parsing pass
			// out of this method.
			Debug.Log(IOEx.Message);
            // File read error, levels not loaded, return false.
            return false;
		}
    }
    
    /// <summary>
    /// Returns loaded board.
    /// </summary>
    /// <returns>The loaded board as a ReversiBoard object.</returns>
    public ReversiBoard GetLevel()
    {
		return rb_loadedLevelBoard;
	}

	/// <summary>
	/// Returns null for levels with no key objective.
	/// </summary>
	public System.Collections.Generic.List<Vector2> GetKeyPositions()
	{
		return vL_keyPositions;
	}
	
	//==================== Private Methods ====================//
	
    /// <summary>
    /// Converts the character read from the level file to a numerical value based on the ReversiBoard class static character to value mapping.
    /// </summary>
    /// <param name="c">The character to convert.</param>
    /// <returns>Integer value of character shead.</returns>
    private int ConvertCharacter(char c)
    {
		// Character to convert to integer.
        int convertedNumber = 0;

		// Convert characters using character mapping.
        if (c == 'n' || c == 'x') 
		{
			// A key square 'x' is an empty tile; its position is recorded separately. Any other
			// unknown character also maps to 0.
			convertedNumber = 0;
		}
		
        else if (c == 'a') 
		{
			convertedNumber = 1;
		}
		
        else if (c == 'b') 
		{
			convertedNumber = -1;
		}

		// Return result.
        return convertedNumber;
    }
    
    /// <summary>
    /// Returns the objective mode of the currently loaded level.
    /// </summary>
    /// <returns></returns>
    public char GetObjectiveMode()
    {
        return c_objectiveMode;
    }

	/// <summary>
	/// Returns the objective target of the currently laoded level.
	/// </summary>
	/// <returns>The goal target.</returns>
	public int GetObjectiveTarget()
	{
		return i_objectiveTarget;
	}
}
