/*
 * Holds tile materials assigned in the editor and answers lookups. Sound and music settings come
 * live from the GameManager singleton, and level progress from the ReversiGameplay component on
 * the object named "GameplayController".
 */
using UnityEngine;

/// <summary>
/// Holds the materials the Reversi tiles use and answers the player's sound settings and the
/// level progress.
/// </summary>
public class ReversiResourceLoader : MonoBehaviour {

	public Material m_playerMoveMaterial;
	public Material m_dormantBGMaterial;
	public Material m_activeBGMaterial;
	public Material m_glowMaterial;
	public Material m_goldMaterial;
	public Material[] mA_dormantMaterials;
	public Material[] mA_upgradeIntermediateMaterials;

	public Material GetPlayerMoveMaterial() {
		return m_playerMoveMaterial;
	}

	public Material GetDormantBGMaterial() {
		return m_dormantBGMaterial;
	}

	public Material GetActiveBGMaterial() {
		return m_activeBGMaterial;
	}

	public Material GetGlowMaterial() {
		return m_glowMaterial;
	}

	public bool GetSoundFXEnabled() {
		return GameManager.instance.soundOn;
	}

	public bool GetMusicEnabled() {
		return GameManager.instance.musicOn;
	}

	public int GetLevelProgress() {
		// The object is found by name on every call, so that object must be in the scene with a
		// ReversiGameplay component.
		return GameObject.Find("GameplayController").GetComponent<ReversiGameplay>().GetLevelProgress();
	}
}
