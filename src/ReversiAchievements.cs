using UnityEngine;

/// <summary>
/// Bridges messages sent with SendMessage by other scripts
/// to the Achievements Manager.
/// </summary>
public class ReversiAchievements : MonoBehaviour {
	
	private AchievementsManager achievementManager;	//reference to achievements manager
	
	void Start () {
		GameObject go_achievementManager = GameObject.Find("AchievementsManager");
		// The manager object may be missing from the scene; then the reference stays unset.
		if(go_achievementManager) {
			achievementManager = (AchievementsManager)go_achievementManager.GetComponent("AchievementsManager");
		}
	}
	
	void Update () {
		
	}
	
	/// <summary>
	/// Messages the Achievements Manager to activate a certain achievement
	/// </summary>
	/// <param name="achievementName">The name of the achievement</param>
	public void ActivateAchievement(string achievementName) {
		// Nothing is recorded when Start found no manager.
		if(achievementManager)
			achievementManager.ActivateAchievement(achievementName);
	}
}
