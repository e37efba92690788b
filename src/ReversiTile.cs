/*
 * Drives one board tile by mapping a colour (0, 1 or -1) to one of three states. Each state
 * enables the matching model renderer and tile material, and GetCurrentColour reverses that
 * mapping. Special and lock overlays are toggled separately. A click either cancels a running move
 * animation or, in game state 2, sends a move for the tile's board cell to the gameplay
 * controller, with the potion type choosing which kind of move.
 */
using UnityEngine;

public class ReversiTile : MonoBehaviour
{
	private int i_currentState;
	private int i_possibleStates;
	
	public Material[] matA_tileMaterials;
	public Material[] matA_modelMaterials;
	
	public GameObject[] goA_tileModels;
	public GameObject go_specialModel;
	private bool b_specialState;
	public GameObject go_lockModel;
	private bool b_lockState;
	
	private ReversiGameplay rg_gameplayController;
	private ReversiAnimation ran_animationController;
	
	private void Awake()
	{
		i_currentState = 0;
		i_possibleStates = 3;
		
		b_specialState = false;
		b_lockState = false;
		
		// Both controllers are found by exact object name, so those scene objects must exist when
		// the tile awakes.
		rg_gameplayController = GameObject.Find ("GameplayController").GetComponent<ReversiGameplay>();
		ran_animationController = GameObject.Find ("AnimationController").GetComponent<ReversiAnimation>();
		SetTileSpecial(b_specialState);
		SetTileLock(b_lockState);
		
		// All state models start hidden, so nothing shows until UpdateModel is first called.
		for ( int i = 0; i < i_possibleStates; i++)
		{
			goA_tileModels[i].renderer.enabled=false;
		}
	}
	
	private void OnMouseDown()
	{
		// While a move animation runs, a click only cancels it and never starts another move.
		if(ran_animationController.MoveAnimationInProgress())
		{
			ran_animationController.CancelAnimation();
		}
		else if(rg_gameplayController.GetGameState() == 2 && !ran_animationController.MoveAnimationInProgress())
		{
			switch(rg_gameplayController.GetActivePotion())
			{
				case 0:
					// The row comes from negated z and the column from x, both truncated to int.
					// Potion values outside 0 to 3 make no move.
					rg_gameplayController.MakeNormalMove(1,(int)(-transform.position.z),(int)transform.position.x);
					break;
				case 1:
					rg_gameplayController.MakeStableMove(1,(int)(-transform.position.z),(int)transform.position.x);
					break;
				case 2:
					rg_gameplayController.MakeEnvelopMove(1,(int)(-transform.position.z),(int)transform.position.x);
					break;
				case 3:
					rg_gameplayController.MakeSplashMove(1,(int)(-transform.position.z),(int)transform.position.x);
					break;
			}
		}
	}
	
	public void UpdateModel(int newColour)
	{
		// A colour other than 0, 1 or -1 leaves the state unchanged, so the previous model is
		// simply shown again.
		goA_tileModels[i_currentState].renderer.enabled=false;
		if(newColour == 0)
		{
			i_currentState = 0;
		}
		else if (newColour == 1)
		{
			i_currentState = 1;
		}
		else if (newColour == -1)
		{
			i_currentState = 2;
		}
		goA_tileModels[i_currentState].renderer.enabled=true;
		renderer.material = matA_tileMaterials[i_currentState];
	}
	
	public void SetTileSpecial(bool state)
	{
		b_specialState = state;
		if(b_specialState)
		{
			go_specialModel.renderer.enabled = true;
		}
		else
		{
			go_specialModel.renderer.enabled = false;
		}
	}
	
	public void SetTileLock(bool state)
	{
		b_lockState = state;
		if(b_lockState)
		{
			go_lockModel.renderer.enabled = true;
		}
		else
		{
			go_lockModel.renderer.enabled = false;
		}
	}
	
	public int GetCurrentColour()
	{
		if (i_currentState == 0) 
		{
			return 0;
		}
		else if (i_currentState == 1) 
		{
			return 1;
		}
		else if (i_currentState == 2) 
		{
			return -1;
		}
		// Unreachable while the state stays within 0 to 2, because only UpdateModel sets it.
		return 0;
	}
}
