using UnityEngine;

/// <summary>
/// Shows the daily login screen on the first launch of each day after the first; the start splash
/// waits while it is loaded. Its okay (through DailyLoginPopUpManager) closes it.
/// </summary>
public class DailyLoginManager : MonoBehaviour {

	public GameObject DailyLoginPrefab;
	
	GameObject dailyLoginHolder;
	
	const string LASTDAYKEY = "DailyLoginLastDay";

	void Start () {
		// Day 0 is the day of first play; the first launch of each later day shows the screen.
		int day = GameManager.instance.daysSinceFirstPlay;
		if(PlayerPrefs.GetInt(LASTDAYKEY, 0) != day){
			PlayerPrefs.SetInt(LASTDAYKEY, day);
			dailyLoginHolder = (GameObject)Instantiate(DailyLoginPrefab);
			dailyLoginHolder.name = "DailyLoginHolder_Loaded";
			GameObject uiRoot = GameObject.Find("UI Root");
			dailyLoginHolder.transform.parent = uiRoot.transform;
		}
	}
	
	public void HandleScreenOkayClick(){
		if(dailyLoginHolder){
			Destroy(dailyLoginHolder);
		}
	}
}
