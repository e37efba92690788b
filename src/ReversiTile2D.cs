using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ReversiTile2D : MonoBehaviour 
{
	// Variables
	private int i_currentState;
	private int i_possibleStates;

	// SKIN ARRAY
	public Material[] mA_tileMaterials;
	
	private bool b_specialState;
	private bool b_lockState;

	// REFERENCES
	private ReversiGameplay rg_gameplayController;
	private ReversiAnimation ran_animationController;
	private dfPanel dfp_pausePanel;

	public GameObject go_characterSprite;
	private Animator an_characterSprite;

	private float f_initialTime;
	private float f_currentTime;
	private float f_targetTime;
	private float f_timeElapsed;

	// Tile Selectable state, used upon gameplay revert
	private bool b_selectableState;

	public GameObject go_moveHighlight;
	public Material m_playerPulseMat;
	public Material m_enemyPulseMat;

	private int i_upgradeMagnitude;

	// PARTICLE SYSTEM 
	public GameObject[] goA_upgradeEmitters;
	private ParticleSystem ps_upgradeEffect;
	public GameObject go_freezeEmitter;
	private ParticleSystem ps_freezeEffect;
	public GameObject go_revertEmitter;
	private ParticleSystem ps_revertEffect;
	public GameObject go_splashEmitter;
	private ParticleSystem ps_splashEffect;

	// REFERENCES

	private ReversiResourceLoader rrl_resourceController;
	private ReversiAudio rauc_audioController;
	private ReversiDFGUI rdfgui_GUIController;

	// COLOUR HOLDING VARIABLE
	private Color col_currentBrightColour;
	private bool b_glowActive;

	private Material m_glowMaterial;

	private ReversiPopupManager rpm_popupController;

	// When the game first loads
	void Awake()
	{
		// Set default tile state - empty
		i_currentState = 0;
		
		// Set possible states, currently 3 = empty | player | enemy
		i_possibleStates = 3;

		b_specialState = false;
		b_lockState = false;

		// REFERENCE
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();
		ran_animationController = GameObject.Find("AnimationController").GetComponent<ReversiAnimation>();

		// Initialise tile special state
		SetTileSpecial(b_specialState);

		// Initialise tile lock state
		SetTileLock(b_lockState);

		// REFERENCE
		dfp_pausePanel = GameObject.Find("Pause Popup").GetComponent<dfPanel>();

		// Reference to the animator component
		an_characterSprite = go_characterSprite.GetComponent<Animator>();

		// REFERENCE
		rrl_resourceController = GameObject.Find("ResourceController").GetComponent<ReversiResourceLoader>();
		rpm_popupController = GameObject.Find("PopupController").GetComponent<ReversiPopupManager>();
		rdfgui_GUIController = GameObject.Find("GUIController").GetComponent<ReversiDFGUI>();
	
		// Initialise idle animation timer
		ResetIdleTimer();

		b_selectableState = false;
		// This reads the gameplay controller's turn, so that reference must already be set above.
		SetTileSelectable(b_selectableState);

		// Reference the particle systems
		ps_freezeEffect = go_freezeEmitter.GetComponent<ParticleSystem>();
		ps_revertEffect = go_revertEmitter.GetComponent<ParticleSystem>();
		ps_splashEffect = go_splashEmitter.GetComponent<ParticleSystem>();

		// Get the pulse material references
		m_playerPulseMat = rrl_resourceController.GetPlayerMoveMaterial();
		
		// Set all tiles to default depending on state count
		mA_tileMaterials[0] = rrl_resourceController.GetDormantBGMaterial();
		// Only slots 0 and 1 are filled here; slot 2, used for enemy tiles, keeps whatever the
		// inspector assigned, so the array needs at least three entries.
		mA_tileMaterials[1] = rrl_resourceController.GetActiveBGMaterial();
		m_glowMaterial = rrl_resourceController.GetGlowMaterial();

		// State 0 is empty, so a freshly loaded tile shows the dormant material set just above.
		renderer.material = mA_tileMaterials[i_currentState];

		// REFERENCE
		rauc_audioController = GameObject.Find("AudioController").GetComponent<ReversiAudio>();
	}
	
	// On each frame
	void Update () 
	{
		UpdateIdleTimer();
		UpdateSpecialStates();
	}

	/* TIMING METHODS */

	// Count the seconds elapsed since the animation timer was last reset
	private void UpdateIdleTimer()
	{
		// Update the current timestamp
		f_currentTime = Time.timeSinceLevelLoad;

		// Count up the elapsed game time
		f_timeElapsed = f_currentTime - f_initialTime;

		// Check if the time elapsed is > the target
		if (f_timeElapsed > f_targetTime)
		{

			// Check if this tile is active or not - only animate active ones
			if (go_characterSprite.activeInHierarchy)
			{
				// Trigger an idle animation
				System.Random random = new System.Random();
				// Next's upper bound is exclusive, so this draws 1 to 5; the result is then
				// overwritten with 1.
				int idleAnimIndex = random.Next(1, 6);

				// Only the first idle animation is used
				idleAnimIndex = 1;

				// Builds the trigger name from the index, so index 1 fires "playIdle1"; the
				// animator needs a trigger of that exact name.
				an_characterSprite.SetTrigger("playIdle" + idleAnimIndex.ToString());
				
				// Reset the timer
				ResetIdleTimer();
			}
			else // reset the timer
			{
				// Inactive sprites still restart the countdown, so a tile that becomes active does
				// not fire an idle at once.
				ResetIdleTimer();
			}
		}
	}

	// Reset the idle animation timer
	private void ResetIdleTimer()
	{
		// Set the start time
		f_initialTime = Time.timeSinceLevelLoad;

		// Set the current time
		f_currentTime = 0.0f;

		f_timeElapsed = 0.0f;

		// Randomise the next animation time
		f_targetTime = UnityEngine.Random.Range(2f, 17f);
	}

	/* OBJECT-SPECIFIC COLLIDERS */

	// Sprite/Tile mouse down methods
	void OnMouseDown()
	{
		// Make sure the gameplay mode is active before allowing clicks
		if(rg_gameplayController.GetGameState() == 2)
		{
			// Make sure the animation has finished
			if(!ran_animationController.MoveAnimationInProgress())
			{

				// Make sure the mouse is not over the pause menu
				if(!dfp_pausePanel.IsVisible)
				{
					// Make sure the mouse is not over a GUI popup message
					if(!rpm_popupController.b_specialPotPopupVisible && !rdfgui_GUIController.b_objectivePopupShowing && !rpm_popupController.b_generalPopupVisible)
					{
						// Determine which potion is active
						switch(rg_gameplayController.GetActivePotion())
						{
							case 0:

								// If the level is after the tutorial
								if(rg_gameplayController.GetLevelProgress() > 0)
								{
									rg_gameplayController.SetLastUsedPotion(0);
									// The board row is the negated world z and the column is world
									// x, both cut to int, so a tile at x 3, z -5 is row 5, column
									// 3.
									rg_gameplayController.MakeNormalMove(1, (int)-transform.position.z, (int)transform.position.x);
								}
								else if((int)(-transform.position.z) == rg_gameplayController.i_forcedMoveRow)
								{
									if((int)(transform.position.x) == rg_gameplayController.i_forcedMoveColumn)
									{
										rg_gameplayController.SetLastUsedPotion(0);
										rg_gameplayController.MakeNormalMove(1, (int)-transform.position.z, (int)transform.position.x);
									}
								}

								// With the normal potion before the tutorial ends, a tap on any
								// other tile does nothing to the board but still plays the click
								// animation and sound below.
								break;

							case 1:

								rg_gameplayController.SetLastUsedPotion(1);
								rg_gameplayController.MakeStableMove(1, (int)-transform.position.z, (int)transform.position.x);

								break;

							case 2:

								rg_gameplayController.SetLastUsedPotion(2);
								rg_gameplayController.MakeEnvelopMove(1, (int)-transform.position.z, (int)transform.position.x);

								break;

							case 3:

								rg_gameplayController.SetLastUsedPotion(3);
								rg_gameplayController.MakeSplashMove(1, (int)-transform.position.z, (int)transform.position.x);

								break;
						}

						// Set the animation trigger
						an_characterSprite.SetTrigger("t_minionClicked");

						// Sound
						rauc_audioController.PlayPlayerOddSelect();
					}
				}
			}
		}
	}

	// Update the sprite to reflect the colour change
	public void UpdateSpriteColour(int newColour)
	{
		// Empty/default sprite
		if(newColour == 0)
		{
			i_currentState = 0;

			an_characterSprite.SetBool("b_isPlayer", false);
			an_characterSprite.SetBool("b_isEnemy", false);
			an_characterSprite.SetBool("b_isBlank", true);
			
			an_characterSprite.SetTrigger("makeDefault");

			renderer.material = mA_tileMaterials[i_currentState];
		}
		// Player character
		else if (newColour == 1)
		{
			i_currentState = 1;

			an_characterSprite.SetBool("b_isPlayer", true);
			an_characterSprite.SetBool("b_isEnemy", false);
			an_characterSprite.SetBool("b_isBlank", false);

			an_characterSprite.SetTrigger("makeDefault");

			if(rg_gameplayController.GetGameState() == 2)
				rauc_audioController.PlayPlayerOddCheer();

			// A player tile in play state 2 runs the rainbow coroutine, which ends on gold rather
			// than the player material; outside play it takes the material at once.
			if(rg_gameplayController.GetGameState() == 2)
				StartCoroutine(RainbowUpgrade());
			else
				renderer.material = mA_tileMaterials[i_currentState];
		}
		// Enemy character
		else if (newColour == -1)
		{
			i_currentState = 2;

			an_characterSprite.SetBool("b_isPlayer", false);
			an_characterSprite.SetBool("b_isEnemy", true);
			an_characterSprite.SetBool("b_isBlank", false);
		
			an_characterSprite.SetTrigger("makeDefault");

			// Enemy sounds play only in game state 3, while player sounds need state 2.
			if(rg_gameplayController.GetGameState() == 3)
			{
				rauc_audioController.PlayEnemyOddUpgrade();
				rauc_audioController.PlayEnemyOddGrunt();
			}

			renderer.material = mA_tileMaterials[i_currentState];

		}

		// Storing bright version of material
		col_currentBrightColour = mA_tileMaterials[i_currentState].color;
	}

	// Called when player has locked down the grid, turning dormant tiles into enemies
	public void MakeDormantLose()
	{
		an_characterSprite.SetBool("b_isPlayer", false);
		an_characterSprite.SetBool("b_isEnemy", false);
		an_characterSprite.SetBool("b_isBlank", false);

		an_characterSprite.SetTrigger("makeDefault");
		an_characterSprite.SetBool("b_enemyWonGame", true);

		renderer.material = rrl_resourceController.mA_dormantMaterials[0];
	}

	// Start the particle effects
	public void PlayEffect(int effectType)
	{
		// 0 == upgrades (boosts)
		// 1 == freeze
		// 2 == revert
		// 3 == splash
		// 4 == all upgrade emitters
		switch (effectType)
		{
			case 0:


				// Effect 0 plays only the first upgrade emitter, while effect 4 plays them all.
				ps_upgradeEffect = goA_upgradeEmitters[0].GetComponent<ParticleSystem>();

				ps_upgradeEffect.Play();

				break;

			case 1:

				ps_freezeEffect.Play();

				break;

			case 2:

				ps_revertEffect.Play();

				break;

			case 3:

				ps_splashEffect.Play();

				break;

			case 4:

				int boostCounter = 0;

				// Play the upgrade effect
				foreach (GameObject goEmitter in goA_upgradeEmitters)
				{
					boostCounter++;

					ps_upgradeEffect = goEmitter.GetComponent<ParticleSystem>();

					if(boostCounter == 3)
					{
						// Only the third emitter is resized; magnitude 0 to 3 gives 10 to 25
						// particles.
						ps_upgradeEffect.maxParticles = 10 + (i_upgradeMagnitude * 5);
					}

					ps_upgradeEffect.Play();
				}

				break;

		}
	}
		
	// Return the current colour of this tile
	public int GetCurrentColour()
	{
		if(i_currentState == 0)
			return 0;

		if(i_currentState == 1)
			return 1;

		if(i_currentState == 2)
			return -1;

		// Any state outside 0 to 2 reports as empty.
		return 0;
	}

	// Method to update tile state
	public void UpdateSpecialStates()
	{
		// Special tiles : flag, gem, etc.
		if(b_specialState)
		{
			// Flag
			if(rg_gameplayController.GetObjectiveMode() == '3')
			{
				an_characterSprite.SetBool("b_blankHasGem", false);
				an_characterSprite.SetBool("b_blankHasFlag", true);
			}
			// Gem
			else if(rg_gameplayController.GetObjectiveMode() == '4')
			{
				an_characterSprite.SetBool("b_blankHasGem", true);
				an_characterSprite.SetBool("b_blankHasFlag", false);
			}
		}
		// Non-special
		else
		{
			an_characterSprite.SetBool("b_blankHasGem", false);
			an_characterSprite.SetBool("b_blankHasFlag", false);
		}

		// Tile Selectable State, used upon gameplay revert
		an_characterSprite.SetBool("b_blankIsSelectable", b_selectableState);
	}

	// Method to set tile selectability
	public void SetTileSelectable(bool state)
	{
		go_moveHighlight.SetActive(state);
		
		// On any turn but the player's the highlight may show with the enemy material, yet the
		// tile is never stored as selectable.
		if(rg_gameplayController.GetCurrentPlayerTurn() == 1)
		{
			b_selectableState = state;
			go_moveHighlight.renderer.material = m_playerPulseMat;
			go_moveHighlight.GetComponent<ReversiColourPulse>().Reset();
		}
		else
		{
			b_selectableState = false;
			go_moveHighlight.renderer.material = m_enemyPulseMat;
			go_moveHighlight.GetComponent<ReversiColourPulse>().Reset();
		}
	}

	// Method to retrieve tile state
	public bool GetTileSpecial()
	{
		return b_specialState;
	}

	// Method to set tile state
	public void SetTileSpecial(bool state)
	{
		b_specialState = state;
	}

	public void SetTileLock(bool state)
	{
		b_lockState = state;

		// Unlocking does not clear the frozen animator flag; only locking sets it.
		if(b_lockState)
		{
			an_characterSprite.SetBool("b_isFrozen", true);
		}
	}

	// Method to set character animator boolean
	public void SetAnimatorBool(string identifier, bool state)
	{
		an_characterSprite.SetBool(identifier, state);
	}

	// Method to reset a trigger in the character animator
	public void ResetAnimatorTrigger(string trigger)
	{
		an_characterSprite.ResetTrigger(trigger);
	}

	// METHODS FOR UPGRADE ANIMATION

	// Method to set the small, medium or large animations
	public void SetUpgradeMagnitude(int value)
	{
		// Counts map to bands: 0-1 gives 0, 2-3 gives 1, 4-5 gives 2, and anything else, including
		// negatives, gives 3.
		if(value >= 0 && value < 2)
		{
			i_upgradeMagnitude = 0;
		}
		else if (value >= 2 && value < 4)
		{
			i_upgradeMagnitude = 1;
		}
		else if (value >= 4 && value < 6)
		{
			i_upgradeMagnitude = 2;
		}
		else
		{
			i_upgradeMagnitude = 3;
		}

		// Upgrade effect is only for player for now
		if(rg_gameplayController.GetCurrentPlayerTurn() == 1)
		{
			float fHeight = ran_animationController.MaxHeight;
			float fScale = ran_animationController.MaxScale;

			// Speed boosts player up more
			if(!ran_animationController.GetBigger)
			{
				StartSpriteBounce(fHeight, fScale);
			}
			else
			{
				// With GetBigger set, magnitude 2 triples both the height and the scale.
				StartSpriteBounce(fHeight * (i_upgradeMagnitude + 1), fScale * (i_upgradeMagnitude + 1));
			}

		}
	}

	// Start sprite bounce and scale
	private void StartSpriteBounce(float bounceHeight, float scaleSize)
	{
		StartCoroutine(SpriteBounce(bounceHeight));
		StartCoroutine(SpriteScale(scaleSize));
	}

	// COROUTINE - Sprite Bounce
	private IEnumerator SpriteBounce(float height)
	{
		// Get the start position
		Vector3 startPosition = go_characterSprite.transform.position;
		// The bounce moves along world z, so height raises the sprite toward the camera rather
		// than up the board.
		Vector3 targetPosition = new Vector3(startPosition.x, startPosition.y, startPosition.z + height);

		// Set the initial delay
		float initialDelay = ran_animationController.InitialJumpDelay;
		
		// Set the progress variable
		float progress = 0.0f;
		
		// Set the amount of time for the coroutine on each loop finish
		float time = ran_animationController.TimeUp;
		// A TimeUp of 0.25 gives a rate of 4, so the rise takes a quarter second; a zero time
		// would make the rate infinite.
		float rate = 1.0f / time;
		
		// Wait for a few seconds initially
		yield return new WaitForSeconds(initialDelay);
		
		// Move up
		while (progress < 1.0f)
		{
			// Move the progress along by using multiplying it by the constant delta time		
			progress += Time.deltaTime * rate;
			
			// Lerp the position with the current progress
			go_characterSprite.transform.position = Vector3.Lerp(startPosition, targetPosition, progress);
			yield return null;
		}
		
		// Reset the progress variable
		progress = 0.0f;
		
		// Set the time for the second part
		time = ran_animationController.TimeDown;
		rate = 1.0f / time;
		
		// Move down
		while (progress < 1.0f)
		{
			// Move the progress along by using multiplying it by the constant delta time	
			progress += Time.deltaTime * rate;

			// Lerp the position with the current progress			
			go_characterSprite.transform.position = Vector3.Lerp(targetPosition, startPosition, progress);
			yield return null;
		}
		
		// Reset the position
		go_characterSprite.transform.position = startPosition;
		yield return null;
	}
	
	// COROUTINE - Sprite Scale
	private IEnumerator SpriteScale(float maxSize)
	{
		// Get the start scale
		Vector3 startScale = go_characterSprite.transform.localScale;
		// Adds maxSize to each axis instead of multiplying, so a start scale of 1 and maxSize 0.5
		// reaches 1.5.
		Vector3 targetScale = new Vector3(startScale.x + maxSize, startScale.y + maxSize, startScale.z + maxSize);

		// Set the initial delay
		float initialDelay = ran_animationController.InitialScaleDelay;
		
		// Set the progress variable
		float progress = 0.0f;
		
		// Set the amount of time for the coroutine on each loop finish
		float time = ran_animationController.TimeUp;
		float rate = 1.0f / time;
		
		// Wait for a few seconds initially
		yield return new WaitForSeconds(initialDelay);
		
		// SCALE UP
		while (progress < 1.0f)
		{
			// Move the progress along by using multiplying it by the constant delta time		
			progress += Time.deltaTime * rate;
			
			// Lerp the scale with the current progress
			go_characterSprite.transform.localScale = Vector3.Lerp(startScale, targetScale, progress);
			yield return null;
		}
		
		// Reset the progress variable
		progress = 0.0f;
		
		// Set the time for the second part
		time = ran_animationController.TimeDown;
		rate = 1.0f / time;
		
		// SCALE DOWN
		while (progress < 1.0f)
		{
			// Move the progress along by using multiplying it by the constant delta time	
			progress += Time.deltaTime * rate;

			// Lerp the scale with the current progress			
			go_characterSprite.transform.localScale = Vector3.Lerp(targetScale, startScale, progress);
			yield return null;
		}
		
		// Reset the scale
		go_characterSprite.transform.localScale = startScale;
		yield return null;
	}

	// Fade the sprite in brightness
	public void SpriteFade(float intensity, bool moveInProgress)
	{
		SpriteRenderer sr_sprite = go_characterSprite.GetComponent<SpriteRenderer>();

		sr_sprite.color = new Color(intensity, intensity, intensity);

		// At full intensity, restore the bright background colour
		if(intensity == 1.0f)
		{

			renderer.material.color = col_currentBrightColour;

			return;
		}

		// Fade the background from its bright colour
		Color originalColour = col_currentBrightColour;

		renderer.material.color = new Color(originalColour.r * intensity, originalColour.g * intensity, originalColour.b * intensity);
	}

	// Make the tile material grey
	public void MakeUpgradeColourOne()
	{
		renderer.material = rrl_resourceController.mA_upgradeIntermediateMaterials[0];
	}

	// Make the tile material glow white
	public void MakeUpgradeColourTwo()
	{
		renderer.material = m_glowMaterial;
	}	

	// Make the tile material gold
	public void MakeColourGold()
	{
		renderer.material = rrl_resourceController.m_goldMaterial;
	}

	// Make the tile material green, blue or grey - depending
	public void MakeCorrectColour()
	{
		StartCoroutine(LateUpdateMaterial());
	}

	// COROUTINE
	private IEnumerator LateUpdateMaterial()
	{
		// The short delay lets this material overwrite any colour set in the same frame.
		yield return new WaitForSeconds(0.1f);

		renderer.material = mA_tileMaterials[i_currentState];

		yield return null;
	}

	// COROUTINE
	private IEnumerator RainbowUpgrade()
	{
		int colourIndex = 0;

		Material[] materials = rrl_resourceController.mA_upgradeIntermediateMaterials;

		// Set the amount of time for the exercise
		float time = 0.5f / materials.Length;
		float rate = 1.0f / time;

		float progress = 0.0f;

		foreach(Material mat in materials)
		{
			renderer.material = materials[colourIndex];

			progress = 0.0f;

			// Count up
			while (progress < 1.0f)
			{
				// Move the progress along by using multiplying it by the constant delta time	
				progress += rate * Time.deltaTime;

				// Wait for the next frame
				yield return null;
			}

			++colourIndex;
		}

		// Gold is the final look of an upgraded player tile and stays until another material is
		// set.
		MakeColourGold();

		yield return null;
	}
}
