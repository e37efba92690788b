using UnityEngine;
using System;

/// <summary>
/// Shows the daily login screen on the first launch of each day; the start splash waits while it
/// is loaded. Its okay (through DailyLoginPopUpManager) closes it.
/// </summary>
public class DailyLoginManager : MonoBehaviour {

	public GameObject DailyLoginPrefab;
	
	GameObject dailyLoginHolder;
	
	const string LASTDAYKEY = "DailyLoginLastDay";

	void Start () {
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if(PlayerPrefs.GetString(LASTDAYKEY, "") != today){
			PlayerPrefs.SetString(LASTDAYKEY, today);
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
