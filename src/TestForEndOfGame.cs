using UnityEngine;

/// <summary>
/// Added to the WorldManager object while the player is asked to reset a completed world. It
/// waits for the end state with touches free, opens the end UI and removes itself.
/// </summary>
public class TestForEndOfGame : MonoBehaviour {

	WorldManager worldManager;

	void Start () {
		worldManager = (WorldManager)GetComponent("WorldManager");
	}

	void Update () {
		if (worldManager.ShouldWeTriggerEndAnimation()) {
			worldManager.testForendOfgame();
			if (GameObject.Find("endUI")) Destroy(this);
		}
	}
}
