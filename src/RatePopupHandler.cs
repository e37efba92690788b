using UnityEngine;
using System;

/// <summary>
/// Decides when the rate prompt is due: once enough levels are completed, and from then on every
/// few minutes.
/// </summary>
public class RatePopupHandler {

	const string LASTSHOWNKEY = "RatePopupLastShown";
	public const string NEVERKEY = "RatePopupNever";

	/// <summary>
	/// True when the prompt is due and the player has not chosen never; the time it is shown is saved, so the next comes
	/// ConfigParams.ratePopupRemindTimeMinutes later.
	/// </summary>
	public static bool ShouldShowRatePopup(){
		if(GameManager.instance.reversiLevelsWon < ConfigParams.ratePopupLevelCompletionsRequired || PlayerPrefs.GetInt(NEVERKEY, 0) == 1){
			return false;
		}
		DateTime now = DateTime.Now;
		string lastShown = PlayerPrefs.GetString(LASTSHOWNKEY, "");
		if(lastShown != "" && now < DateTime.FromBinary(long.Parse(lastShown)).AddMinutes(ConfigParams.ratePopupRemindTimeMinutes)){
			return false;
		}
		PlayerPrefs.SetString(LASTSHOWNKEY, now.ToBinary().ToString());
		return true;
	}
}
