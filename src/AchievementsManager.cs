using UnityEngine;

/// <summary>
/// Lives across scenes as "AchievementsManager". Unlocks each named achievement once, saves it,
/// reports it to the platform achievements service and shows the achievement popup, which reads
/// the current achievement's text, icon and id from here.
/// </summary>
public class AchievementsManager : MonoBehaviour {

	public GameObject AchievementPopupPrefab;
	
	string[] achievementNames = {"Cheers", "Thanks", "Many Thanks", "So Grateful", "That's Amazing", "Hard Work Acknowledged", "Heroic!", "Incredible!",
		"The Odds Are With You", "What Are The Odds?", "Community Match!", "Harmony", "The First Step", "Champion Of The Odds", "Extraoddinary"};
	
	string achievementText = string.Empty;
	string achievementImage = string.Empty;
	int achievementID = 0;

	void Awake () {
		DontDestroyOnLoad(transform.gameObject);
	}
	
	void Start () {
		Social.localUser.Authenticate(success => Debug.Log("Achievements sign in: " + success));
	}
	
	/// <summary>
	/// Unlocks the named achievement the first time only.
	/// </summary>
	public void ActivateAchievement(string name){
		int id = System.Array.IndexOf(achievementNames, name);
		if(PlayerPrefs.GetInt("Achievement_" + name, 0) == 1){
			return;
		}
		PlayerPrefs.SetInt("Achievement_" + name, 1);
		PlayerPrefs.Save();
		if(checkifLoggedIntoAchievements()){
			Social.ReportProgress(name, 100.0, success => Debug.Log("Achievement reported: " + name + " " + success));
		}
		showPopup(name, "achievement_" + id, id);
	}
	
	/// <summary>
	/// A short message in the achievement popup, with no icon.
	/// </summary>
	public void ShowAlert(string s){
		showPopup(s, string.Empty, achievementID);
	}
	
	void showPopup(string text, string image, int id){
		achievementText = text;
		achievementImage = image;
		achievementID = id;
		GameObject popup = (GameObject)Instantiate(AchievementPopupPrefab);
		popup.name = "AchievementPopup";
		popup.transform.parent = GameObject.Find("UI Root").transform;
	}
	
	public string getAchievementtext(){
		return achievementText;
	}
	
	public string getAchievementImage(){
		return achievementImage;
	}
	
	public int getAchievementID(){
		return achievementID;
	}
	
	public string getAchievementStringtoPost(int id){
		return achievementNames[id];
	}
	
	public bool checkifLoggedIntoAchievements(){
		return Social.localUser.authenticated;
	}
	
	public void ShowAchievements(){
		Social.ShowAchievementsUI();
	}
	
	/// <summary>
	/// Fills the text of the "Achievements Popup" panel with the achievements unlocked so far.
	/// </summary>
	public void setPopupText(){
		string text = string.Empty;
		int count = 0;
		foreach(string name in achievementNames){
			if(PlayerPrefs.GetInt("Achievement_" + name, 0) == 1){
				text += "\n" + name;
				count++;
			}
		}
		GameObject go = GameObject.Find("Achievements Popup/Text");
		dfLabel label = (dfLabel)go.GetComponent("dfLabel");
		label.Text = count + " of " + achievementNames.Length + " achievements unlocked" + text;
	}
}
