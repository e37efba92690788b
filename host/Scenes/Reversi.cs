/*
 * Builds the Reversi scene: the persistent managers, a camera, a light, two gem target points, and
 * under "UI Root" the HUD, the pause and finish panels and the popups. Each controller object
 * (GUI, popups, animation, audio, resources, AI, gameplay) gets its inspector fields filled with
 * those controls, blank clips and named Diffuse materials. The gem and tile prefabs are assembled
 * last and handed to ReversiGameplay, which copies the tiles in. BoardView then redraws the tiles
 * as text on the "Board" label every LateUpdate, once the last tile exists.
 */
using UnityEngine;

public static partial class Scenes
{
	// The Reversi scene: the controllers the scripts find by name, the HUD and popups under "UI Root",
	// and the tile and gem prefabs. ReversiGameplay lays out the 64 tiles from the prefab, named
	// "Tile<row><column>" (click Tile34 taps row 3, column 4).
	static void BuildReversi()
	{
		// Persistent returns early when GameManager.instance is already set, so entering Reversi
		// after Start keeps the one existing manager.
		Persistent();
		Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
		Add<Light>("DirectionalLight").gameObject.AddComponent<ReversiLight>();
		Obj("Gem_Target_Middle").transform.position = new Vector3(3.5f, 4f, -3.5f);
		Obj("Gem_Target_Top").transform.position = new Vector3(3.5f, 4f, 1f);
		GameObject root = UiRoot();
		// The "Board" label carries BoardView, so `show` prints the board as text.
		Control<dfLabel>("Board", root, "").gameObject.AddComponent<BoardView>();

		// HUD
		dfPanel scorePanel = Control<dfPanel>("Score Panel", root);
		scorePanel.Size = new Vector2(120, 60);
		dfLabel score = Control<dfLabel>("Score Label", scorePanel.gameObject, "0");
		// The combo label starts hidden, and its tween moves it to (260, -20, 0) in 0.5 seconds.
		dfLabel combo = Control<dfLabel>("Combo Score Label", root, "0", false);
		dfTweenVector3 comboToTop = combo.gameObject.AddComponent<dfTweenVector3>();
		comboToTop.EndValue = new Vector3(260, -20, 0);
		comboToTop.Length = 0.5f;

		ReversiDFGUI gui = Add<ReversiDFGUI>("GUIController");
		gui.dfl_scoreLabel = score;
		// The score panel grows from 120 by 60 to 150 by 75 (a factor of 1.25) and shrinks back,
		// each in 0.25 seconds through Tween.
		gui.dft_enlargeScorePanel = Tween(scorePanel, new Vector2(120, 60), new Vector2(150, 75));
		gui.dft_shrinkScorePanel = Tween(scorePanel, new Vector2(150, 75), new Vector2(120, 60));
		gui.dfl_levelLabel = Control<dfLabel>("Level Label", root, "");
		gui.dfl_targetLabel = Control<dfLabel>("Target Label", root, "");
		// The array holds the potion buttons in the order Freeze, Recover, Splash, which is the
		// index order the GUI script sees.
		gui.dfbA_potionButtons = new[] { Control<dfButton>("Freeze Button", root, ""), Control<dfButton>("Recover Button", root, ""), Control<dfButton>("Splash Button", root, "") };
		gui.dfl_tutorialHint = Control<dfLabel>("Tutorial Hint", root, "", false);
		Control<dfButton>("Pause Button", root, "Pause");
		gui.dfp_objectivePanel = Control<dfPanel>("Objective Panel", root);
		gui.dfl_objectiveTitle = Control<dfLabel>("Objective Title", gui.dfp_objectivePanel.gameObject, "");
		gui.dfl_objectiveText = Control<dfLabel>("Objective Text", gui.dfp_objectivePanel.gameObject, "");
		Control<dfButton>("Objective Close Button", gui.dfp_objectivePanel.gameObject, "Close");
		gui.dfp_pausePanel = Control<dfPanel>("Pause Popup", root, null, false);
		Control<dfButton>("Resume Button", gui.dfp_pausePanel.gameObject, "Resume");
		// Quit, Continue and Back to the world each carry their own FinishReversi.
		Control<dfButton>("Quit Button", gui.dfp_pausePanel.gameObject, "Quit").gameObject.AddComponent<FinishReversi>();
		gui.dfp_finishPanel = Control<dfPanel>("Finish Panel", root, null, false);
		gui.dfl_finishText = Control<dfLabel>("Finish Text", gui.dfp_finishPanel.gameObject, "");
		gui.dfb_finishContinue = Control<dfButton>("Finish Continue Button", gui.dfp_finishPanel.gameObject, "Continue");
		gui.dfb_finishContinue.gameObject.AddComponent<FinishReversi>();
		gui.dfb_finishWorld = Control<dfButton>("Finish World Button", gui.dfp_finishPanel.gameObject, "Back to the world");
		gui.dfb_finishWorld.gameObject.AddComponent<FinishReversi>();
		gui.dfb_finishShare = Control<dfButton>("Finish Share Button", gui.dfp_finishPanel.gameObject, "Share");
		gui.dfb_finishShare.gameObject.AddComponent<FaceBookShareButton>();

		ReversiPopupManager popups = Add<ReversiPopupManager>("PopupController");
		popups.dfp_specialPotPopup = Control<dfPanel>("Special Potion Popup", root, null, false);
		popups.dfl_specialPotText = Control<dfLabel>("Special Potion Text", popups.dfp_specialPotPopup.gameObject, "");
		Control<dfButton>("Special Potion Close Button", popups.dfp_specialPotPopup.gameObject, "OK");
		popups.dfp_generalPopup = Control<dfPanel>("General Popup", root, null, false);
		popups.dfl_generalText = Control<dfLabel>("General Popup Text", popups.dfp_generalPopup.gameObject, "");
		Control<dfButton>("General Popup Close Button", popups.dfp_generalPopup.gameObject, "OK");

		ReversiAnimation anim = Add<ReversiAnimation>("AnimationController");
		anim.dfl_comboScoreCounter = combo;
		anim.dft_moveComboScoreToTop = comboToTop;
		anim.dfl_HUDScoreLabel = score;
		// Bounce settings for the animation controller: height 0.5, scale 0.2, 0.15 seconds up and
		// 0.15 down.
		anim.MaxHeight = 0.5f;
		anim.MaxScale = 0.2f;
		anim.TimeUp = 0.15f;
		anim.TimeDown = 0.15f;

		ReversiAudio audio = Add<ReversiAudio>("AudioController");
		// Five separate sources sit on one object, each with its own blank clip.
		audio.as_music = Audio(audio.gameObject);
		audio.as_soundFX = Audio(audio.gameObject);
		audio.as_loopingSoundFX = Audio(audio.gameObject);
		audio.as_endMusic = Audio(audio.gameObject);
		audio.as_musicStingSource = Audio(audio.gameObject);
		// Clips only sizes the arrays with blank clips, e.g. five player upgrade sounds and four
		// for each potion array.
		audio.acA_buttonSounds = Clips(1);
		audio.acA_panelSlideSounds = Clips(2);
		audio.acA_playerOddUpgrades = Clips(5);
		audio.acA_playerOddCheers = Clips(1);
		audio.acA_enemyOddUpgrades = Clips(1);
		audio.acA_enemyOddGrunts = Clips(1);
		audio.acA_potSelectSounds = Clips(4);
		audio.acA_potUseSounds = Clips(4);
		audio.acA_potLoopSounds = Clips(4);

		ReversiResourceLoader resources = Add<ReversiResourceLoader>("ResourceController");
		resources.m_playerMoveMaterial = Mat("PlayerMove");
		resources.m_dormantBGMaterial = Mat("DormantBG");
		resources.m_activeBGMaterial = Mat("ActiveBG");
		resources.m_glowMaterial = Mat("Glow");
		resources.m_goldMaterial = Mat("Gold");
		resources.mA_dormantMaterials = new[] { Mat("Dormant") };
		resources.mA_upgradeIntermediateMaterials = new[] { Mat("Upgrade1"), Mat("Upgrade2"), Mat("Upgrade3") };

		// The six AI numbers are passed as they stand.
		Add<ReversiAI>("AIController").SetAIParameters(10, 5, 5, 20, 2, 80);

		GameObject gameplay = Obj("GameplayController");
		gameplay.AddComponent<ReversiLevelLoader>();
		ReversiGameplay rg = gameplay.AddComponent<ReversiGameplay>();
		rg.dfl_comboWord = Control<dfLabel>("Combo Word Label", root, "", false);
		// The gem prefab stays outside the scene, and the renderer and rotator added here belong
		// to the prefab itself.
		rg.go_gemPrefab = Prefab("Gem");
		rg.go_gemPrefab.AddComponent<MeshRenderer>();
		rg.go_gemPrefab.AddComponent<ReversiGemRotate>();

		// a tile: its background renderer and collider, the character sprite, the move highlight and the emitters
		GameObject tile = Prefab("Tile");
		tile.AddComponent<MeshRenderer>();
		tile.AddComponent<BoxCollider>();
		ReversiTile2D t = tile.AddComponent<ReversiTile2D>();
		// Tile materials are indexed 0 dormant, 1 player, 2 enemy.
		t.mA_tileMaterials = new[] { Mat("Dormant"), Mat("Player"), Mat("Enemy") };
		t.m_enemyPulseMat = Mat("EnemyMove");
		t.go_characterSprite = Obj("Character", tile);
		t.go_characterSprite.AddComponent<Animator>();
		t.go_characterSprite.AddComponent<SpriteRenderer>();
		t.go_moveHighlight = Obj("Highlight", tile);
		t.go_moveHighlight.AddComponent<MeshRenderer>();
		t.go_moveHighlight.AddComponent<ReversiColourPulse>();
		// Each tile has three upgrade emitters plus one each for freeze, revert and splash, all as
		// named children of the prefab.
		t.goA_upgradeEmitters = new[] { Emitter("Upgrade 1", tile), Emitter("Upgrade 2", tile), Emitter("Upgrade 3", tile) };
		t.go_freezeEmitter = Emitter("Freeze", tile);
		t.go_revertEmitter = Emitter("Revert", tile);
		t.go_splashEmitter = Emitter("Splash", tile);
		// The tile prefab is handed over only after all its parts are added.
		rg.go_tilePrefab = tile;
	}

	static dfTweenVector2 Tween(dfPanel panel, Vector2 from, Vector2 to)
	{
		dfTweenVector2 tween = panel.gameObject.AddComponent<dfTweenVector2>();
		// The tween drives the panel's Size member from one value to the other in 0.25 seconds.
		tween.MemberName = "Size";
		tween.StartValue = from;
		tween.EndValue = to;
		tween.Length = 0.25f;
		return tween;
	}

	static AudioClip[] Clips(int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = new AudioClip();
		return clips;
	}

	/// <summary>
	/// Each call makes a new Diffuse material, so two calls with the same name give two distinct
	/// materials.
	/// </summary>
	static Material Mat(string name) { return new Material(Shader.Find("Diffuse")) { name = name }; }

	static GameObject Emitter(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<ParticleSystem>();
		return go;
	}
}

/// <summary>
/// Draws the tiles as text on the "Board" label, as the renderer would show them: P the player's, A the AI's,
/// . empty, x a flag or gem, * a highlighted empty cell (a highlighted tile in lower case), # a frozen tile.
/// </summary>
public class BoardView : MonoBehaviour
{
	/// <summary>
	/// The tiles in row-major order, looked up once and cached.
	/// </summary>
	ReversiTile2D[] tiles;

	void LateUpdate()
	{
		if (tiles == null)
		{
			// Until "Tile77", the last of the 64, exists, nothing is cached and the label is left
			// unchanged.
			if (GameObject.Find("Tile77") == null) return;
			tiles = new ReversiTile2D[64];
			// Index i maps to row i / 8 and column i % 8, e.g. i = 27 finds "Tile33".
			for (int i = 0; i < 64; i++) tiles[i] = GameObject.Find("Tile" + i / 8 + i % 8).GetComponent<ReversiTile2D>();
		}
		// The first line lists the column digits 0 to 7.
		string text = "  01234567";
		for (int i = 0; i < 64; i++)
		{
			ReversiTile2D t = tiles[i];
			int colour = t.GetCurrentColour();
			bool lit = t.go_moveHighlight.activeSelf;
			// Colour 1 gives P and -1 gives A. An empty cell shows x for a special tile (X when
			// lit), * when lit, and . otherwise.
			char ch = colour == 1 ? 'P' : colour == -1 ? 'A' : t.GetTileSpecial() ? (lit ? 'X' : 'x') : lit ? '*' : '.';
			// A frozen owned tile shows # whatever its owner.
			if (colour != 0 && t.go_characterSprite.GetComponent<Animator>().GetBool("b_isFrozen")) ch = '#';
			// Each row starts on a new line with its digit. A lit owned tile is lowercased, e.g.
			// p, but # stays as it is.
			text += (i % 8 == 0 ? "\n" + i / 8 + " " : "") + (lit && colour != 0 ? char.ToLower(ch) : ch);
		}
		// The whole text is rebuilt and written every frame.
		GetComponent<dfLabel>().Text = text;
	}
}
