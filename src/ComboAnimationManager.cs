using UnityEngine;

/// <summary>
/// Watches the world colour, the lowest tile value on the map. When a tile upgrade lifts it, a
/// power wave runs out from that tile over the map and the colour achievement is checked; when
/// every tile is complete the end of the world plays: a wave from the centre, its achievements
/// and the end UI.
/// </summary>
public class ComboAnimationManager : MonoBehaviour {

	GameManager gameManager;
	WorldManager worldManager;
	WorldAudio audioContoller;

	int worldColour;
	int comboTileID = 12;

	public void init () {
		gameManager = GameManager.instance;
		worldManager = (WorldManager)GetComponent("WorldManager");
		audioContoller = GameObject.Find("AudioController").GetComponent<WorldAudio>();
		worldColour = lowestTileValue();
	}

	int lowestTileValue () {
		int m = 1000;
		for (int r = 0; r < 5; r++) {
			for (int c = 0; c < 5; c++) {
				if (gameManager.world[c, r] < m) m = gameManager.world[c, r];
			}
		}
		return m;
	}

	/// <summary>
	/// True when every tile is at least value.
	/// </summary>
	public bool allTilesAreComplete (int value) {
		return lowestTileValue() >= value;
	}

	/// <summary>
	/// True when the upgrade of this tile lifted the world colour.
	/// </summary>
	public bool istoBeUpgradedComboWise (int tileID) {
		comboTileID = tileID;
		return lowestTileValue() > worldColour;
	}

	public void TimerCoCoCoComboAnimator (float delay) {
		Invoke("CoCoCoComboAnimator", delay);
	}

	void CoCoCoComboAnimator () {
		worldColour = lowestTileValue();
		audioContoller.PlayRankUp();
		powerWave(comboTileID);
		worldManager.checkForWorldColourUpgrade();

		if (worldManager.ShouldWeTriggerEndAnimation()) {
			powerWave(12);
			worldManager.TriggerEndofWorldAchievement();
			// The player is now asked to reset; TestForEndOfGame opens the end UI as soon as
			// touches are free, and again each time the world is entered until the reset.
			gameManager.askedToResetGame = 1;
			gameObject.AddComponent("TestForEndOfGame");
		}
	}

	/// <summary>
	/// Every tile is lifted, less the further it is from the start tile.
	/// </summary>
	void powerWave (int tileID) {
		int row0 = tileID / 5;
		int col0 = tileID - (row0 * 5);
		for (int i = 0; i < 25; i++) {
			GameObject go = GameObject.Find("pfbTile" + i);
			if (!go) continue;
			Tile tile = (Tile)go.GetComponent("Tile");
			int distance = Mathf.Abs(i / 5 - row0) + Mathf.Abs(i % 5 - col0);
			if (tile) tile.setPower(1f - distance * 0.1f);
		}
	}

	public bool CheckforEndWorldAnimation () {
		return allTilesAreComplete(gameManager.MAX_WORLDCOLOURID);
	}
}
