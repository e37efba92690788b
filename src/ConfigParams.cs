/// <summary>
/// Game-wide settings. Static fields rather than constants: ZooManager overrides some of them at run time
/// (from the startup JSON and the device quality).
/// </summary>
public static class ConfigParams {

	public static bool useZooniverseLiveApi = true;
	public static int maxSlidesCachedPerScene = 20;
	public static int ratePopupLevelCompletionsRequired = 5;
	public static int ratePopupRemindTimeMinutes = 60 * 24;
	public static int analysisSlidesToRetrievePerCheck = 1;
	public static bool garbageCollectAfterSlideSave = true;
	public static bool retryRewardCheckAfterInsufficientClassificationCount = true;
	public static string reversiSceneName = "Reversi-NewUI";
	public static bool useControlSlides = true;
	public static bool immediatelyTestRatePopup = false;
	public static bool giveRewardsForRepeatAnalyses = false;
}
