/*
 * Runs the app's background traffic with the Zooniverse project API and a separate dataset host.
 * It signs the device in, keeps a 50-slot buffer of downloaded slide images filled, replays
 * classifications queued while offline, and grades past answers against community answer counts to
 * set reward status. Update drives this work from timers. It starts signup, reward checks and
 * buffer refills only while one shared in-progress flag is clear, so each coroutine chain must
 * clear that flag when it ends. Buffer contents, the chosen dataset and the per-tile recent-slide
 * entries are kept in GameManager preferences, loaded in Init and written back by SaveBufferState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

public class ZooManager : MonoBehaviour
{
    // SET TO FALSE to get VERSION BUILDS

    // Generic Web Request diagnostics
    public const bool CORE_WEB_REQUEST_LOGGING = true;

    // Web Request diagnostics including for individual failures
    public const bool VERBOSE_WEB_REQUEST_LOGGING = false;

    // Control Slide diagnostics
    public const bool VERBOSE_CONTROL_SLIDE_LOGGING = true;
    private const bool ALLOW_FORCE_FAIL_REQUESTS_FOR_TESTING = false;
    public static AnalysisUI.FailurePanel forceShowAnalysisUiPanel = AnalysisUI.FailurePanel.None;
    /// <summary>
    /// Whenever shouldForceFailRequest is true, requests are pointed at this host. They then fail
    /// through their normal error branch instead of being skipped.
    /// </summary>
    public const string FORCE_FAIL_REQUEST_URL = "http://FORCE----FAIL----REQUEST.com";
    private const bool FAIL = true;
    private const bool PASS = false;

    /// <summary>
    /// Selects which dataset list GetSubjects downloads: Dev, Production and Simple map to AWS_DEV,
    /// AWS_PROD and AWS_SIMPLE.
    /// </summary>
    public enum AwsDatasetVersion
    {
        Simple,
        Dev,
        Production
    }
    
    /// <summary>
    /// Toggled by Left Shift + C in Update. While true, HasInternetConnectivity reports offline and
    /// every request is redirected to FORCE_FAIL_REQUEST_URL.
    /// </summary>
    private bool connectionOverride = false;
    private Dictionary<string, bool> requestsToForceFail;
    
    public const bool VERBOSE_REWARDS_LOGGING = true;
    public const bool VERBOSE_GROUPS_LOGGING = false;
    public const bool VERBOSE_HIST_AND_REWARDS_LOGGING = true;

    /// <summary>
    /// Singleton set in Awake. NotifySceneChanged checks it before touching instance state.
    /// </summary>
    public static ZooManager instance;

    /// <summary>
    /// Holds one entry per control slide, indexed by control number minus one. Each entry is a
    /// string of single digits, the community's most popular answer for each question in order, for
    /// example "21030".
    /// </summary>
    public static string[] controlSlideAnswers = new string[5];

    /// <summary>
    /// Chosen from the three dataset lists by awsDatasetVersion each time GetSubjects runs.
    /// </summary>
    private string AWS_URL = string.Empty;
    private string STARTUP_JSON_URL =   "http://assets.example/data/startup.json";
    private string AWS_PROD =           "http://assets.example/data/datasets.json";
    private string AWS_DEV =            "http://assets.example/data/datasets-dev.json";
    private string AWS_SIMPLE =         "http://assets.example/data/datasets-simple.json";

    /// <summary>
    /// API base set in Init from ConfigParams.useZooniverseLiveApi. Every project request path is
    /// appended to it, so Init must run before any request coroutine.
    /// </summary>
    private string str_domain;
    private AwsDatasetVersion _awsDatasetVersion;
    
    /// <summary>
    /// When false, Update does nothing at all: no connectivity polling, signup, reward or buffer
    /// work.
    /// </summary>
    private bool runBackgroundRoutines = true;

    /// <summary>
    /// Length of the four parallel slot arrays; slot i also owns the image file i.jpg in
    /// persistentDataPath. SaveBufferState puts a comma after every entry but the last using a
    /// literal 49, so that literal must follow this size.
    /// </summary>
    private const int SLIDE_BUFFER_SIZE = 50;
    /// <summary>
    /// Only sizes scratch arrays that String.Split then replaces, so it does not limit how many
    /// recent entries are read.
    /// </summary>
    private const int MAX_RECENT_SLIDES_TO_REMEMBER = 1000;

    private float connectivity_check_timer = 0;
    private float connectivity_check_interval = 2f;
    /// <summary>
    /// Last polled connectivity. CheckInternetConnectivity only logs when a poll differs from this
    /// value.
    /// </summary>
    public bool connectedAtLastConnectivityCheck;

    /// <summary>
    /// The signup timer starts at its interval, so the first signup attempt can fire on the first
    /// frame that adds any time. The buffer timer starts at 3 of 4 seconds, so the first buffer
    /// check comes after about one second, while reward checks wait a full 3 seconds.
    /// </summary>
    private float signup_main_timer = 2;
    private float signup_main_interval = 2f;

    private float buffer_main_timer = 3;
    private float buffer_main_interval = 4;
    
    private float reward_main_timer = 0;
    private float reward_main_interval = 3;

    /// <summary>
    /// Counts DownloadSlide coroutines that are awaiting a response. It is raised before the
    /// request and lowered on both outcomes, and the property logs every change.
    /// </summary>
    private int _slideDownloadsInProgress = 0;

    private string username = string.Empty;
    private string password = "CHANGE_ME";
    private string api_key = string.Empty;

    /// <summary>
    /// Set only by a successful PostLogin. While false, Update retries PostSignUp every signup
    /// interval.
    /// </summary>
    private bool logged_in;

    /// <summary>
    /// Loaded from preferences and saved back unchanged; nothing here assigns it.
    /// </summary>
    private string lastDataSetID = string.Empty;

    /// <summary>
    /// The four arrays share one index per buffer slot. They hold the server subject id, the
    /// workflow id used when posting, the Zooniverse id used for reward lookups, and the status:
    /// "0" for empty or "1" for ready.
    /// </summary>
    private string[] slideID = new string[SLIDE_BUFFER_SIZE];
    private string[] slideWorkflowID = new string[SLIDE_BUFFER_SIZE];
    private string[] slideZooniverseID = new string[SLIDE_BUFFER_SIZE];
    private string[] slideStatus = new string[SLIDE_BUFFER_SIZE];

    /// <summary>
    /// Id of the dataset whose slides fill the buffer. When a different dataset wins in
    /// GetSubjects, the buffer and the recent-slide tiles are wiped.
    /// </summary>
    private string currentGroupID = string.Empty;

    /// <summary>
    /// Raw question config for the current dataset; its top-level element count is taken as the
    /// number of questions when grading. It stays empty until the config and every image it names
    /// have downloaded.
    /// </summary>
    private string awsJSON = string.Empty;
    /// <summary>
    /// True while GetSubjects downloads the dataset config and images. Update refuses to start
    /// buffer checks while it is set.
    /// </summary>
    bool awsSupportContentDownloadInProgress = false;
    
    /// <summary>
    /// Counts subjects fetched since the last NotifySceneChanged. Outside the Analysis scene,
    /// buffer checks stop once it reaches ConfigParams.maxSlidesCachedPerScene.
    /// </summary>
    private int slidesCachedThisScene = 0;

    /// <summary>
    /// Outcome of the latest GetSubjects/DownloadSlide chain, read through GetSlideRetrievalStatus.
    /// HadNoConnection is chosen only when the groups request fails while the device reports no
    /// connectivity.
    /// </summary>
    public enum SlideRetrievalStatus { InProgress, Okay, HadNoConnection, Failure, NeverAttempted }
    SlideRetrievalStatus _mostRecentSlideRetrievalStatus = SlideRetrievalStatus.NeverAttempted;

    /// <summary>
    /// Active slot for analysis, 0 to 49. It is persisted by SaveBufferState and restored in Init.
    /// </summary>
    private int _currentSlideIndex = 0;
    SimpleJSON.JSONNode controlSlidesJson;
    private string lastSelectedDatasetName;

    /// <summary>
    /// Round-tripped through preferences here. RunRewardChecks writes its tile position straight to
    /// GameManager instead.
    /// </summary>
    private int recentPointerForAdding = 0;
    private int classificationCount = 0;
    /// <summary>
    /// Set true whenever GetSubjects adopts a new dataset; only SetfirstTimeSeenDataSet clears it.
    /// </summary>
    private bool firstTimeSeenDataSet = false;

    /// <summary>
    /// Set from the startup JSON; it stays false until that loads, and also when the key is absent.
    /// </summary>
    public bool projectCompleted { get; set; }

    private int slideDownloadsInProgress
    {
        get { return _slideDownloadsInProgress; }
        set
        {
            Log("SlideDownloadsInProgress: " + value, ZooManagerLogType.Generic);
            _slideDownloadsInProgress = value;
        }
    }

    private int currentSlideIndex
    {
        get { return _currentSlideIndex; }
        set { _currentSlideIndex = value; }
    }

    /// <summary>
    /// These are the first character of each recent-slide entry "S-ddddd-id". U awaits a histogram
    /// check, N matched the community and is ready to pay out, C had fewer than five community
    /// classifications, and R did not match and is purged. B is collected for payout alongside N.
    /// </summary>
    public const string REWARDSTATUS_READY = "N";
    public const string REWARDSTATUS_AWAITING_CHECK = "U";
    public const string REWARDSTATUS_BLACK_BALLOON = "B";
    public const string REWARDSTATUS_INSUFFICIENT_CLASSIFICATIONS = "C";
    public const string REWARDSTATUS_TO_BE_REMOVED = "R";

    /// <summary>
    /// Slot status values. IsSlideClean treats anything other than "0" as clean, while
    /// IsCurrentSlideClean and IsSlideCleanLog require exactly "1".
    /// </summary>
    private const string SLIDE_BUFFER_ITEM_STATE_EMPTY = "0";
    private const string SLIDE_BUFFER_ITEM_STATE_READY = "1";

    public AwsDatasetVersion awsDatasetVersion
    {
        get { return _awsDatasetVersion; }
        set { _awsDatasetVersion = value; Log("AwsDatasetVersion changed to: " + value, ZooManagerLogType.Generic); }
    }

    private enum ZooManagerLogType
    {
        Success,
        Failure,
        Error,
        Warning,
        Generic,
        Request,
        Special
    }

    private SlideRetrievalStatus mostRecentSlideRetrievalStatus
    {
        get { return _mostRecentSlideRetrievalStatus; }
        set { _mostRecentSlideRetrievalStatus = value; }
    }

    void Awake()
    {
        // Unparented first because Unity keeps only root objects alive across scene loads with
        // DontDestroyOnLoad. The first instance becomes the singleton, and later copies destroy
        // themselves.
        transform.parent = null;

        if (instance == null) { instance = this; DontDestroyOnLoad (this.gameObject); }
        else if (instance != this) { Destroy(gameObject); }
    }

    bool _callingWWW;
    /// <summary>
    /// Marks the single shared request slot busy. Update checks webRequestInProgress before
    /// starting signup, reward checks or buffer checks, so whichever chain sets it must reach
    /// SetWebRequestFinished on every exit path.
    /// </summary>
    void SetWebRequestInProgress(string description)
    {
        webRequestInProgress = true;
    }
    void SetWebRequestFinished(string description)
    {
        webRequestInProgress = false;
    }

    bool webRequestInProgress
    {
        get { return _callingWWW; }
        set { _callingWWW = value; }
    }

    void Start()
    {
        Init ();
    }

    //Retrieve data when called
    public void Init()
    {
        if (ConfigParams.useZooniverseLiveApi)
        {
            str_domain = "https://api.zooniverse.org/";
        }
        else
        {
            str_domain = "https://dev.zooniverse.org/";
        }

        requestsToForceFail = new Dictionary<string, bool>();
        requestsToForceFail.Add("GetStartupJson", true);
        requestsToForceFail.Add("GetHistogram", true);
        requestsToForceFail.Add("PostSignUp", true);
        requestsToForceFail.Add("PostLogin", true);
        requestsToForceFail.Add("PostLogOut", true);
        requestsToForceFail.Add("PostClassification", true);
        requestsToForceFail.Add("GetProject", true);
        requestsToForceFail.Add("DownloadSlide", true);
        requestsToForceFail.Add("GetSubjects_GetGroups", true);
        requestsToForceFail.Add("GetSubjects_GetAwsDataSets", true);
        requestsToForceFail.Add("GetSubjects_GetAwsConfig", true);
        requestsToForceFail.Add("GetSubjects_GetSubject", true);

        // Seeds the change detector so the first poll does not log a change that did not happen.
        connectedAtLastConnectivityCheck = HasInternetConnectivity ();

        // Derived from the device identifier, so the same device signs up or logs in as the same
        // account on every run.
        username = "QUABEBEX-" + SystemInfo.deviceUniqueIdentifier;
        Log ("Username: " + username, ZooManagerLogType.Generic);

        currentGroupID = GameManager.instance.GetZooniverseLastGroupID ();

        currentSlideIndex = GameManager.instance.GetZooniverseCurrentSlideIndex ();
        lastDataSetID = GameManager.instance.GetZooniverseDataSetID ();

        string idsString = GameManager.instance.GetZooniverseSlideIDs ();
        string wfIdsString = GameManager.instance.GetZooniverseSlideWorkflowIDs ();
        string zIdsString = GameManager.instance.GetZooniverseSlideZooniverseIDs ();
        string statusString = GameManager.instance.GetZooniverseSlideStatus ();
        api_key = GameManager.instance.GetZooniverseAPIKey ();
        awsJSON = GameManager.instance.GetAWSJSON ();

        recentPointerForAdding = GameManager.instance.GetRecentBufferPointer ();
        firstTimeSeenDataSet = GameManager.instance.GetfirstTimeSeenDataSet ();
        
        // GetSubjects picks its dataset list from this value, so it follows GameManager's setting
        // as of Init unless the property is set again later.
        awsDatasetVersion = GameManager.instance.awsDatasetVersion;

        // Populate buffer - IDs of slides
        int i = 0;
        string[] arrayOfIDs = new string[SLIDE_BUFFER_SIZE];
        arrayOfIDs = idsString.Split (',');
        // Each stored list is comma-separated. Slots beyond the stored entry count become empty,
        // and entries past the 50th are ignored. For example, "a,b" fills slots 0 and 1 and clears
        // slots 2 to 49.
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            if (arrayOfIDs.Length > i)
            {
                slideID [i] = arrayOfIDs [i];
            }
            else
            {
                slideID [i] = string.Empty;
            }
        }

        // Populate buffer - workflow IDs of slides
        string[] arrayOfWFIDs = new string[SLIDE_BUFFER_SIZE];
        arrayOfWFIDs = wfIdsString.Split (',');
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            if (arrayOfWFIDs.Length > i)
            {
                slideWorkflowID [i] = arrayOfWFIDs [i];
            }
            else
            {
                slideWorkflowID [i] = string.Empty;
            }
        }

        // Populate buffer - Z IDs of slides
        string[] arrayOfZIDs = new string[SLIDE_BUFFER_SIZE];
        arrayOfZIDs = zIdsString.Split (',');
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            if (arrayOfZIDs.Length > i)
            {
                slideZooniverseID [i] = arrayOfZIDs [i];
            }
            else
            {
                slideZooniverseID [i] = string.Empty;
            }
        }

        // Populate buffer - status of slides
        arrayOfIDs = statusString.Split (',');
        // Missing or blank status entries default to "0". A buffer whose status cannot be read
        // therefore comes back empty and gets refilled rather than shown.
        string buff = SLIDE_BUFFER_ITEM_STATE_EMPTY;
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            if (arrayOfIDs.Length > i)
            {
                buff = arrayOfIDs [i];
                if (buff.Length < 1) {
                    buff = SLIDE_BUFFER_ITEM_STATE_EMPTY;
                }
                slideStatus [i] = buff;
            }
            else
            {
                slideStatus [i] = SLIDE_BUFFER_ITEM_STATE_EMPTY;
            }
        }

		// Both requests start without taking the shared flag, so they can overlap with the first
		// signup attempt.
		StartCoroutine (LoadStartupJson ());
        StartCoroutine (GetProject ());

        // Quality caps how many slides a non-Analysis scene may fetch: Low 8, Medium 20, High 40.
        // Any other value keeps the existing ConfigParams setting.
        switch (GameManager.instance.Quality)
        {
            case "Low":
                ConfigParams.maxSlidesCachedPerScene = 8;
                break;
            case "Medium":
                ConfigParams.maxSlidesCachedPerScene = 20;
                break;
            case "High":
                ConfigParams.maxSlidesCachedPerScene = 40;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Resets the per-scene fetch counter. It does nothing if no instance exists yet.
    /// </summary>
    public static void NotifySceneChanged(string newSceneName)
    {
        if (instance)
        {
            instance.slidesCachedThisScene = 0;
        }
    }

    /// <summary>
    /// Empties all five control answer entries. GetSubjects triggers this through
    /// FullyClearCachesForNewDataSet when it adopts a new dataset.
    /// </summary>
    public void ClearControlSlideAnswers()
    {
        for (int i = 0; i < 5; i++)
        {
            controlSlideAnswers[i] = string.Empty;
        }
    }

	void DoGetProjectAfterDelay()
	{
		Log ("DoGetProjectAfterDelay", ZooManagerLogType.Special);
        StartCoroutine (GetProject());
	}

    /// <summary>
    /// Downloads the startup settings once per Init and passes the body to ParseStartupJson. On
    /// failure the settings keep their existing values.
    /// </summary>
    IEnumerator LoadStartupJson()
    {
        string url = STARTUP_JSON_URL;
        Log("GetStartupJson, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("GetStartupJson"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWW webRequest = new WWW(url);

        yield return webRequest;

        if (string.IsNullOrEmpty(webRequest.error))
        {
            Log("GetStartupJson successful. Text: " + webRequest.text, ZooManagerLogType.Success);
            ParseStartupJson(webRequest.text);
            SetWebRequestFinished ("StartupJson successful");
        }
        else
        {
            SetWebRequestFinished ("StartupJson error");
            Log("GetStartupJson error: " + webRequest.error, ZooManagerLogType.Failure);
        }
    }

	/// <summary>
	/// projectCompleted and the two first-ad timing values are always read, falling back to false
	/// and 0 when absent. The shared link and the two rate-popup settings replace existing values
	/// only when their keys are present. Configure on the handler singleton runs last with whatever
	/// timing values were parsed.
	/// </summary>
	void ParseStartupJson(string text)
	{
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse (text);
        projectCompleted = node["projectCompleted"].AsBool;

        int firstAdCacheTimeSeconds = node["firstAdCacheTimeSeconds"].AsInt;
        int firstAdDisplayTimeSeconds = node["firstAdDisplayTimeSeconds"].AsInt;
        Debug.Log("From StartupJson - firstAdCacheTimeSeconds=" + firstAdCacheTimeSeconds + "=firstAdDisplayTimeSeconds: " + firstAdDisplayTimeSeconds);

        if (node["sharedAppPageLink"] != null)
        {
            GameManager.instance.sharedAppPageLink = (string)node["sharedAppPageLink"];
            Debug.Log("From StartupJson - sharedAppPageLink: " + GameManager.instance.sharedAppPageLink);
        }
        else
        {
            Debug.Log("No 'sharedAppPageLink' found in StartupJson");
        }

        if (node["ratePopupLevelCompletionsRequired"] != null)
        {
            ConfigParams.ratePopupLevelCompletionsRequired = node["ratePopupLevelCompletionsRequired"].AsInt;                        
            Debug.Log("Setting ratePopupLevelCompletionsRequired from startup JSON: " + ConfigParams.ratePopupLevelCompletionsRequired);
        }
        if (node["ratePopupRemindTimeMinutes"] != null)
        {
            ConfigParams.ratePopupRemindTimeMinutes = node["ratePopupRemindTimeMinutes"].AsInt;
            Debug.Log("Setting ratePopupRemindTimeMinutes from startup JSON: " + ConfigParams.ratePopupRemindTimeMinutes);
        }

        ChartboostHandler.instance.Configure(firstAdCacheTimeSeconds, firstAdDisplayTimeSeconds);
    }

    /// <summary>
    /// Reports the device's reachability, except that connectionOverride forces false so the
    /// offline paths can be exercised. A reachable network does not mean the servers will answer.
    /// </summary>
    public bool HasInternetConnectivity ()
    {
        if (connectionOverride)
        {
            return false;
        }

        return (Application.internetReachability != NetworkReachability.NotReachable);
    }

    public SlideRetrievalStatus GetSlideRetrievalStatus ()
    {
        return mostRecentSlideRetrievalStatus;
    }

    /// <summary>
    /// Points currentSlideIndex at a usable slot. Returns false when the current slot can stay, and
    /// true when one of the scans picked a clean slot. While fewer than three control slides are
    /// completed, a clean control slide is preferred; otherwise the first clean slot wins. If no
    /// slot is clean, the final scan returns false and leaves currentSlideIndex at 49.
    /// </summary>
    public bool GetAndSetFirstCleanBufferSlotForAnalysis ()
    {        
        // Three is the control-slide quota; GetSubjects uses the same number when deciding whether
        // to queue another control slide.
        bool firstControlSlidesNotCompleted = GameManager.instance.numControlSlidesCompleted < 3;

        // If we have a clean current slide, we're done. Unless it's a non-control AND we're waiting
        // for control slides, in which case, scroll around to find a control.
        if (IsSlideClean (currentSlideIndex))
        {
            string currentSlideID = GetSlideIDAtIndex(currentSlideIndex);
            if (!firstControlSlidesNotCompleted || SlideIsAControlSlide(currentSlideID))
            {
                UnityEngine.Debug.Log ("[Control] We don't need GetAndSetFirstCleanBufferSlotForAnalysis - currentSlideIndex " + currentSlideIndex + " already clean.");
                return false;
            }
            else
            {
                UnityEngine.Debug.Log("[Control] We have a clean slide but it's not a control slide (" + currentSlideID + "), and we need one.");
            }
        }

        // Example: one control slide completed, current slot 4 clean but not a control, slot 7
        // holding a control slide. This scan sets currentSlideIndex to 7 and returns true.
        if (firstControlSlidesNotCompleted)
        {
            for (int i = 0; i < SLIDE_BUFFER_SIZE; i++)
            {
                if (IsSlideClean(i))
                {
                    string slideId = GetSlideIDAtIndex(i);
                    if (SlideIsAControlSlide(slideId))
                    {
                        currentSlideIndex = i;
                        UnityEngine.Debug.Log("[Control] Slide is a control slide: " + slideId + 
                            ", so setting this as currentSlideIndex (" + currentSlideIndex + ").");
                        UnityEngine.Debug.Log("[Control] Full cache: " + GetAllSlideIDs());
                        return true;
                    }
                }
            }
        }

        // Fallback scan. It assigns each index as it goes, so the index lands on the first clean
        // slot, or on the last slot when none is clean.
        for (int i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            currentSlideIndex = i;
            if (IsSlideClean (i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reports whether a ready slot (status exactly "1") exists, without moving currentSlideIndex.
    /// While control slides are still needed, any ready slot counts. Once three are completed, only
    /// a ready non-control slot counts, so a buffer holding only leftover control slides reports
    /// false.
    /// </summary>
    public bool HasCleanBufferSlotForAnalysis ()
    {
        bool firstControlSlidesNotCompleted = GameManager.instance.numControlSlidesCompleted < 3;

        for (int i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            if (IsSlideCleanLog(i))
            {
                if (firstControlSlidesNotCompleted)
                {
                    return true;
                }
                else
                {
                    string slideId = GetSlideIDAtIndex(i);
                    if (!SlideIsAControlSlide(slideId))
                    {
                        // We found any old slide, but not a control...
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first empty slot for the next download. When every slot holds a slide it returns
    /// -1, and RunBufferChecks replays offline classifications instead.
    /// </summary>
    public int GetFirstDirtyBufferSlotForNewImage ()
    {
        for (int i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            if (!IsSlideClean (i))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Writes every buffer field and related pointer to GameManager and flushes prefs. Init reads
    /// the same comma-separated layout back, so the joins here and the splits there must stay in
    /// step.
    /// </summary>
    public void SaveBufferState ()
    {
        int i = 0;
        string buffString = string.Empty;

        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            buffString += slideID [i];
            // 49 is the last index, giving 50 entries separated by 49 commas with no trailing
            // comma.
            if (i < 49)
            {
                buffString += ",";
            }
        }
        GameManager.instance.SetZooniverseSlideIDs (buffString);

        buffString = string.Empty;
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            buffString += slideStatus [i];
            if (i < 49)
            {
                buffString += ",";
            }
        }
        GameManager.instance.SetZooniverseSlideStatus (buffString);

        buffString = string.Empty;
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            buffString += slideWorkflowID [i];
            if (i < 49)
            {
                buffString += ",";
            }
        }
        GameManager.instance.SetZooniverseSlideWorkflowIDs (buffString);

        buffString = string.Empty;
        for (i = 0; i < SLIDE_BUFFER_SIZE; i++)
        {
            buffString += slideZooniverseID [i];
            if (i < 49)
            {
                buffString += ",";
            }
        }
        GameManager.instance.SetZooniverseSlideZooniverseIDs (buffString);

        GameManager.instance.SetZooniverseDataSetID (lastDataSetID);
        GameManager.instance.SetZooniverseCurrentSlideIndex (currentSlideIndex);
        GameManager.instance.SetZooniverseLastGroupID (currentGroupID);

        GameManager.instance.SetAWSJSON (awsJSON);

        GameManager.instance.SetRecentBufferPointer (recentPointerForAdding);

        GameManager.instance.SetfirstTimeSeenDataSet (firstTimeSeenDataSet);

        GameManager.instance.SavePrefs ();
    }

    void NotifyInternetConnectivityObtained()
    {
        Log("Internet connectivity obtained.", ZooManagerLogType.Success);
    }

    void NotifyInternetConnectivityLost()
    {
        Log("Internet connectivity lost.", ZooManagerLogType.Warning);
    }

	/// <summary>
	/// Polls once every connectivity_check_interval seconds and acts only on transitions, giving
	/// one log line per change rather than one per poll.
	/// </summary>
	void CheckInternetConnectivity()
	{
		connectivity_check_timer += Time.deltaTime;
		if (connectivity_check_timer > connectivity_check_interval)
		{
			connectivity_check_timer = 0;

			if (HasInternetConnectivity() && !connectedAtLastConnectivityCheck)
			{
			    connectedAtLastConnectivityCheck = true;
				NotifyInternetConnectivityObtained();
			}
            else if (!HasInternetConnectivity() && connectedAtLastConnectivityCheck)
            {
                connectedAtLastConnectivityCheck = false;
                NotifyInternetConnectivityLost();
            }
		}
	}

    /// <summary>
    /// Matches group names case-insensitively and returns the first match, or null when nothing
    /// matches.
    /// </summary>
    ZooniverseGroupDef GetZooniverseGroupByName(string name, ArrayList groups)
    {
        foreach (ZooniverseGroupDef group in groups)
        {
            if (group.name.ToLower() == name.ToLower())
            {
                return group;
            }
        }
        return null;
    }

    void Update()
    {
        if (!runBackgroundRoutines)
        {
            return;
        }

        // Toggle it.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C))
        {
            connectionOverride = !connectionOverride;
            Log("connectionOverride: " + connectionOverride, ZooManagerLogType.Generic);
        }

        CheckInternetConnectivity ();

        // Timers...
        signup_main_timer += Time.deltaTime;
        buffer_main_timer += Time.deltaTime;
        reward_main_timer += Time.deltaTime;
        
        // Signup starts only when not logged in, the shared flag is clear and the device is
        // online. The flag is set before the coroutine starts, so the reward and buffer checks
        // later in this same frame see it busy.
        if ((signup_main_timer > signup_main_interval) && (!logged_in) && !webRequestInProgress && HasInternetConnectivity())
        {
            SetWebRequestInProgress ("PostSignUp");
            signup_main_timer = 0;
            StartCoroutine (PostSignUp (username, username + "@appusers.example", password));
        }

        // RunRewardChecks sets the flag itself only when it starts a histogram request; otherwise
        // it leaves the flag clear.
        if ((reward_main_timer > reward_main_interval) && !webRequestInProgress && HasInternetConnectivity())
        {
            reward_main_timer = 0;
            RunRewardChecks ();
        }

        // The timer resets even when the checks below bail out, so a blocked refill waits another
        // full interval.
        if (buffer_main_timer > buffer_main_interval)
        {
            buffer_main_timer = 0;

            // Don't do more downloads until we have at least finished downloading support content....
            if (awsSupportContentDownloadInProgress)
            {
                Log("Support content download in progress - can't obtain slides at the moment.", ZooManagerLogType.Generic);
                return;
            }

            // The per-scene cap applies only outside the Analysis scene; inside it, refills
            // continue without limit.
            if ((Application.loadedLevelName != "Analysis") && (slidesCachedThisScene >= ConfigParams.maxSlidesCachedPerScene))
            {
                Log("Maximum number of slides cached this scene (" + slidesCachedThisScene + ").", ZooManagerLogType.Generic);
                return;
            }

			// No buffer work happens in the scene named by ConfigParams.reversiSceneName.
			if (Application.loadedLevelName != ConfigParams.reversiSceneName)
			{
                if (HasInternetConnectivity())
                {
                    if (webRequestInProgress)
                    {
                        Log("Can't run buffer checks, WWWrequest already in progress.", ZooManagerLogType.Generic);
                    }
                    else
                    {
                        // The flag is set before RunBufferChecks. GetSubjects, DownloadSlide or
                        // the offline replay must each clear it when they finish.
                        SetWebRequestInProgress("RunBufferChecks");
                        RunBufferChecks();
                    }
                }
			}
        }
    }

    /// <summary>
    /// Expects Update to have set the shared flag already. An empty slot leads to a subject fetch
    /// into that slot; a full buffer leads to an attempt to submit one queued offline
    /// classification.
    /// </summary>
    public void RunBufferChecks ()
    {
        // Is it time to check for a new slide?
        int bufferSlot = GetFirstDirtyBufferSlotForNewImage();
        if (bufferSlot >= 0)
        {
            // Grab a slide
            StartCoroutine (GetSubjects (ConfigParams.analysisSlidesToRetrievePerCheck, bufferSlot));
        }
        else
        {
            // Buffers are full - check for offline B/W submissions.
            RunOfflineSubmissionChecks ();
        }
    }

    /// <summary>
    /// The offline queue is a comma-separated list of entries "image-workflow-a1-a2-a3-a4-a5". Only
    /// the head entry is posted per call, and PostClassification removes it on success.
    /// </summary>
    private void RunOfflineSubmissionChecks ()
    {
        string OfflineBuffer = GameManager.instance.GetZooOffLineBuffer ();
        // A queue shorter than 20 characters is treated as empty and reset to a single space. The
        // flag is cleared because no request starts.
        if (OfflineBuffer.Length < 20) {
            GameManager.instance.SetZooOffLineBuffer (" ");
            SetWebRequestFinished("RunOfflineSubmissionChecks");
            return;
        }

        string[] arrayOfItems = new string[SLIDE_BUFFER_SIZE];
        arrayOfItems = OfflineBuffer.Split(',');

        if (arrayOfItems.Length == 0)
        {
            SetWebRequestFinished("RunOfflineSubmissionChecks");
            return;
        }

        Log("RunOfflineSubmissionChecks - Submissions required...", ZooManagerLogType.Generic);

        string[] strList = new string[10];
        // The head entry is split on dashes in the order PostClassification's archive string
        // writes them. For example, "123-9-1-2-0-3-1" gives image 123, workflow 9 and answers 1,
        // 2, 0, 3, 1.
        strList = arrayOfItems[0].Split('-');

        string img = strList[0];
        string wfid = strList[1];
        string a1 = strList[2];
        string a2 = strList[3];
        string a3 = strList[4];
        string a4 = strList[5];
        string a5 = strList[6];

        // The shared flag stays set; PostClassification clears it once the response arrives.
        DoPostClassification(img, wfid, a1, a2, a3, a4, a5, true);

        return;
    }
    
    /// <summary>
    /// Builds the answer digits for a control slide from its own JSON. Totals come from the first
    /// element, each question's most popular answer wins with ties going to the lower answer index,
    /// and the digits are stored at the given zero-based control index. The question count comes
    /// from awsJSON, so the dataset config must already be loaded.
    /// </summary>
    private void ObtainControlSlideBestAnswers(SimpleJSON.JSONNode jsonData, int zeroBasedControlSlideNumber)
    {
        int numAnswersToIterate = 10;

        SimpleJSON.JSONNode localJSON = SimpleJSON.JSON.Parse(instance.GetJSON());
        int numQuestions = localJSON.Count;        
        int[,] histogramValues = new int[numQuestions, numAnswersToIterate];

        ParseCommunityAnswerTotals(
            numQuestions,
            numAnswersToIterate,
            histogramValues,
            jsonData[0]
            );

        string prefsValue = string.Empty;
        for (int qNum = 0; qNum < numQuestions; qNum++)
        {            
            int bestAnswer = GetMostPopularAnswerIndexForQuestion(qNum, numAnswersToIterate, histogramValues);
            prefsValue += bestAnswer.ToString();
        }

        Log("Most popular answers for control slide (zeroBasedControlSlideNumber: " + zeroBasedControlSlideNumber + "): " + prefsValue, ZooManagerLogType.Special);
        SetControlSlideAnswersForZeroBasedControlSlideIndex(zeroBasedControlSlideNumber, prefsValue);
    }

    /// <summary>
    /// Resets everything tied to the previous dataset: control slide counters and answers, all 50
    /// slot statuses and all 25 recent-slide tiles, then persists. Slide ids stay in their arrays
    /// but count as empty, because status alone drives every cleanliness check.
    /// </summary>
    private void FullyClearCachesForNewDataSet (string[] aws_group_id, int highest_valid_priority_index_found)
    {
        Log("FullyClearCachesForNewDataSet", ZooManagerLogType.Warning);

        GameManager.instance.numControlSlidesQueued = 0;
        GameManager.instance.numControlSlidesCompleted = 0;
        ClearControlSlideAnswers();

        currentGroupID = aws_group_id [highest_valid_priority_index_found];

        for (int s = 0; s < SLIDE_BUFFER_SIZE; s++)
        {
            slideStatus[s] = SLIDE_BUFFER_ITEM_STATE_EMPTY;
        }

        for (int iter = 0; iter < 25; iter++)
        {
            GameManager.instance.ResetZooniverseRecentSlides( iter);
        }

        SaveBufferState();
    }
    
    /// <summary>
    /// The buffer refill chain, run with the shared flag set. It fetches the project's groups, then
    /// the dataset list, and picks the active dataset with the lowest priority number that matches
    /// an active group. A new dataset is adopted: caches are cleared, its config and images
    /// downloaded, and the pass ends without a slide. Otherwise one subject is fetched and handed
    /// to DownloadSlide for bufferIndex. Every exit except that hand-off clears the flag;
    /// DownloadSlide clears it afterwards.
    /// </summary>
    IEnumerator GetSubjects (int count, int bufferIndex)
    {
        string url = string.Empty;

        int i = 0;
        int z = 0;

        mostRecentSlideRetrievalStatus = SlideRetrievalStatus.InProgress;

        // Fixed 10000-entry scratch arrays cap how many groups and datasets one pass can hold; the
        // parsing loops stop at 10000 as well.
        string[] group_id = new string[10000];
        string[] group_name = new string[10000];
        string[] group_state = new string[10000];
        int[] group_active_count = new int[10000];
        int group_array_count = 0;
        string[] aws_group_name = new string[10000];
        string[] aws_group_id = new string[10000];
        string[] aws_config_url = new string[10000];
        int[] aws_priority = new int[10000];
        int aws_array_count = 0;

        url = str_domain + "projects/hard_cell/groups";
        Log("GetSubjects_GetGroups, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("GetSubjects_GetGroups"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        ArrayList zooniverseGroupDefs = new ArrayList();

        WWW wwwGetGroups = new WWW (url);
        yield return wwwGetGroups;

        if (wwwGetGroups.error == null || wwwGetGroups.error == string.Empty)
        {
            Log("GetSubjects_GetGroups successful.", ZooManagerLogType.Success);
            // Retrieve fields from JSON structure.
            JSONNode N = JSON.Parse (wwwGetGroups.text);
            // The list ends at the first entry with an empty id. Every listed group is kept in
            // zooniverseGroupDefs for name lookup. Only groups not marked inactive and with at
            // least one active subject enter the id arrays used to validate datasets.
            for (i = 0; i < 10000; i++)
            {
                string grp_id = N [i]["id"].Value;
                if (grp_id.Length < 1)
                {
                    break;
                }
                string grp_name = N [i]["name"].Value;
                string grp_state = N [i]["state"].Value;
                string grp_active_count_tmp = N [i]["stats"]["active"].Value;
                int grp_active_count = System.Convert.ToInt32 (grp_active_count_tmp);

                ZooniverseGroupDef groupDef = ZooniverseGroupDef.FromJson(N[i]);
                zooniverseGroupDefs.Add(groupDef);

                if ((grp_state == "inactive") || (grp_active_count < 1))
                {
                    continue;
                }

                if ((grp_id.Length > 0) && (grp_active_count > 0))
                {
                    group_id [group_array_count] = grp_id;
                    group_name [group_array_count] = grp_name;
                    group_state [group_array_count] = grp_state;
                    group_active_count [group_array_count] = grp_active_count;
                    group_array_count++;
                } else {
                    break;
                }
            }

            // Chosen here rather than in Init, so a change to awsDatasetVersion takes effect on
            // the next refill.
            switch (awsDatasetVersion)
            {
                case AwsDatasetVersion.Dev:
                    AWS_URL = AWS_DEV;
                    break;
                case AwsDatasetVersion.Production:
                    AWS_URL = AWS_PROD;
                    break;
                case AwsDatasetVersion.Simple:
                    AWS_URL = AWS_SIMPLE;
                    break;
            }

            url = AWS_URL;
            Log("GetSubjects_GetAwsDataSets, URL: " + url, ZooManagerLogType.Request);

            if (shouldForceFailRequest("GetSubjects_GetAwsDataSets"))
            {
                url = FORCE_FAIL_REQUEST_URL;
            }

            ArrayList chunkGroupDefs = new ArrayList();

            WWW wwwGetAWSDataSets = new WWW (url);
            yield return wwwGetAWSDataSets;

            if (wwwGetAWSDataSets.error == null || wwwGetAWSDataSets.error == string.Empty)
            {
                Log("GetSubjects_GetAwsDataSets successful.", ZooManagerLogType.Success);
                // Retrieve fields from JSON structure.
                JSONNode M = JSON.Parse (wwwGetAWSDataSets.text);
                // Datasets whose active field is "false" are skipped before anything is recorded.
                // This keeps chunkGroupDefs and the aws_* arrays index-aligned, which the lookup
                // by winning index relies on.
                for (i = 0; i < 10000; i++)
                {
                    string awsName = M [i]["name"].Value;

                    if (awsName.Length < 1)
                    {
                        break;
                    }

                    string awsGrpId = M [i]["id"].Value;
                    string awsGrpUrl = M [i]["config_url"].Value;
                    string awsActive = M [i]["active"].Value;
                    if (awsActive == "false")
                    {
                        continue;
                    }
                    ChunkGroupDef groupDef = ChunkGroupDef.FromJson(M[i]);
                    chunkGroupDefs.Add(groupDef);
                    string awsPriorityTmp = M [i]["priority"].Value;
                    int awsPriority = System.Convert.ToInt32 (awsPriorityTmp);
                    aws_group_name [aws_array_count] = awsName;
                    aws_group_id [aws_array_count] = awsGrpId;
                    aws_config_url [aws_array_count] = awsGrpUrl;
                    aws_priority [aws_array_count] = awsPriority;
                    aws_array_count++;
                }

                if (aws_array_count > 0)
                {
                    // Lower priority numbers win. Example: active datasets with priorities 3, 1
                    // and 2, where only the first and third match an active group id, select
                    // priority 2 at index 2. Ties keep the earlier entry because the comparison is
                    // strict.
                    int highest_valid_priority_value_found = 99999;
                    int highest_valid_priority_index_found = -1;

                    for (i = 0; i < aws_array_count; i++)
                    {
                        if (aws_priority [i] < highest_valid_priority_value_found)
                        {
                            bool does_exit = false;
                            for (int x = 0; x < group_array_count; x++)
                            {
                                if (aws_group_id [i] == group_id [x])
                                {
                                    does_exit = true;
                                }
                            }
                            if (does_exit)
                            {
                                highest_valid_priority_value_found = aws_priority [i];
                                highest_valid_priority_index_found = i;
                            }
                        }
                    }

                    if (highest_valid_priority_index_found < 0)
                    {
                        Log("No datasets found.", ZooManagerLogType.Warning);
                        SetWebRequestFinished ("No datasets found.");
                        yield break;
                    }

                    ChunkGroupDef priorityGroupChunkDef = chunkGroupDefs[highest_valid_priority_index_found] as ChunkGroupDef;
                    ZooniverseGroupDef priorityGroupZooniverseDef = GetZooniverseGroupByName(priorityGroupChunkDef.name, zooniverseGroupDefs);

                    // A dataset is reused only when it is both current and fully downloaded. A
                    // matching id whose support content is incomplete is cleared and downloaded
                    // again.
                    if (aws_group_id [highest_valid_priority_index_found] == currentGroupID && GameManager.instance.awsSupportContentDownloadedForCurrentDataset)
                    {
                        Log("Using same dataset: " + aws_group_name [highest_valid_priority_index_found], ZooManagerLogType.Generic);
                        lastSelectedDatasetName = aws_group_name[highest_valid_priority_index_found];
                    }
                    else
                    {
                        Log("Using new dataset: " + aws_group_name [highest_valid_priority_index_found], ZooManagerLogType.Generic);
                        lastSelectedDatasetName = aws_group_name[highest_valid_priority_index_found];

                        currentGroupID = aws_group_id [highest_valid_priority_index_found];
                        GameManager.instance.awsSupportContentDownloadedForCurrentDataset = false;

                        awsSupportContentDownloadInProgress = true;

                        bufferIndex = 0;
                        FullyClearCachesForNewDataSet(aws_group_id, highest_valid_priority_index_found);

                        // awsJSON stays empty until every image below is saved, so IsJSONGood
                        // reports false during a download and after a failed one.
                        awsJSON = string.Empty;
                        firstTimeSeenDataSet = true;

                        // The config file is the dataset name plus .json under the dataset's
                        // config URL; the images it names live in that URL's images/ subfolder.
                        url = aws_config_url [highest_valid_priority_index_found] + aws_group_name [highest_valid_priority_index_found] + ".json";
                        Log("GetAwsConfig, URL: " + url, ZooManagerLogType.Request);

                        if (shouldForceFailRequest("GetSubjects_GetAwsConfig"))
                        {
                            url = FORCE_FAIL_REQUEST_URL;
                        }

                        WWW wwwAWSConfig = new WWW(url);

                        yield return wwwAWSConfig;

                        if (wwwAWSConfig.error == null || wwwAWSConfig.error == string.Empty)
                        {
                            Log("GetSubjects_GetAwsConfig successful.", ZooManagerLogType.Success);
                            // Retrieve fields from JSON structure.
                            N = JSON.Parse (wwwAWSConfig.text);

                            // For each question, the question image, the help image and every
                            // answer button image are fetched one at a time and saved under their
                            // own file names. A name of two characters or fewer means there is no
                            // image. The first failed image aborts the whole download and leaves
                            // the support content flagged as not downloaded, so the next refill
                            // starts over.
                            for (i = 0; i < N.Count; i++)
                            {
                                string q_img = N [i]["q_image_url"].Value;
                                if (q_img.Length > 2)
                                {
                                    WWW wwwQ_Image = new WWW (aws_config_url [highest_valid_priority_index_found] + "images/" + q_img);
                                    yield return wwwQ_Image;

                                    if (wwwQ_Image.error == null || wwwQ_Image.error == string.Empty)
                                    {
                                        // Re-encoded as PNG whatever format was served, under the
                                        // same file name.
                                        byte[] bytes = wwwQ_Image.texture.EncodeToPNG ();
                                        string filePath = Application.persistentDataPath + @"/" + q_img;
                                        File.WriteAllBytes (filePath, bytes);
                                        Log("AWS image saved.", ZooManagerLogType.Generic);
                                    } else {
                                        Log("AWS question image [" + i + "] error: " + wwwQ_Image.error, ZooManagerLogType.Error);
                                        SetWebRequestFinished ("AWS question image error");
                                        awsSupportContentDownloadInProgress = false;
                                        yield break;
                                    }
                                }

                                string help_img = N [i]["help"]["help_image_url"].Value;
                                if (help_img.Length > 2)
                                {
                                    WWW wwwH_Image = new WWW (aws_config_url [highest_valid_priority_index_found] + "images/" + help_img);
                                    yield return wwwH_Image;

                                    if (wwwH_Image.error == null || wwwH_Image.error == string.Empty)
                                    {
                                        byte[] bytes = wwwH_Image.texture.EncodeToPNG ();
                                        string filePath = Application.persistentDataPath + @"/" + help_img;
                                        File.WriteAllBytes (filePath, bytes);
                                        Log("AWS help image saved.", ZooManagerLogType.Generic);
                                    } else {
                                        Log("AWS help image [" + i + "] error: " + wwwH_Image.error, ZooManagerLogType.Error);
                                        SetWebRequestFinished ("AWS help image error");
                                        awsSupportContentDownloadInProgress = false;
                                        yield break;
                                    }
                                }

                                for (z = 0; z < N[i]["answers"].Count; z++)
                                {
                                    string ans_button_img = N [i]["answers"] [z]["ans_image_url"].Value;
                                    if (ans_button_img.Length > 2)
                                    {
                                        WWW wwwA_Image = new WWW (aws_config_url [highest_valid_priority_index_found] + "images/" + ans_button_img);
                                        yield return wwwA_Image;

                                        if (wwwA_Image.error == null || wwwA_Image.error == string.Empty)
                                        {
                                            byte[] bytes = wwwA_Image.texture.EncodeToPNG ();
                                            string filePath = Application.persistentDataPath + @"/" + ans_button_img;
                                            File.WriteAllBytes (filePath, bytes);
                                            Log("AWS button image saved.", ZooManagerLogType.Generic);
                                        } else {
                                            Log("AWS answer image [" + z + "] for Q" + i + " error: " + wwwA_Image.error, ZooManagerLogType.Error);
                                            SetWebRequestFinished ("AWS answer image error");

                                            awsSupportContentDownloadInProgress = false;
                                            yield break;
                                        }
                                    }
                                }
                            }
                            awsJSON = wwwAWSConfig.text;
                            Log("Set awsJSON: " + awsJSON, ZooManagerLogType.Generic);
                        }
                        else
                        {
                            // A config failure leaves currentGroupID already switched and the
                            // buffer cleared while the support-content flag stays false. The next
                            // refill therefore takes this same branch and downloads the config
                            // again.
                            mostRecentSlideRetrievalStatus = SlideRetrievalStatus.Failure;
                            Log("Get AWS config error: " + wwwAWSConfig.error, ZooManagerLogType.Error);
                            awsSupportContentDownloadInProgress = false;
                            SetWebRequestFinished ("AWS config error");
                            yield break;
                        }

                        // Reached only after the config and all its images succeeded. This pass
                        // ends without fetching a slide; the next buffer check finds the dataset
                        // current and goes on to subjects.
                        GameManager.instance.awsSupportContentDownloadedForCurrentDataset = true;
                        awsSupportContentDownloadInProgress = false;

                        Log("AWS data download finished", ZooManagerLogType.Success);
                        SetWebRequestFinished ("AWS data TX finished");
                        yield break;
                    }
                }
                else
                {
                    Log("No datasets found.", ZooManagerLogType.Warning);
                    awsSupportContentDownloadInProgress = false;
                    SetWebRequestFinished ("No datasets found.");
                    yield break;
                }
            }
            else
            {
                mostRecentSlideRetrievalStatus = SlideRetrievalStatus.Failure;
                awsSupportContentDownloadInProgress = false;
                Log("GetSubjects_GetAwsDataSets error: " + wwwGetAWSDataSets.error, ZooManagerLogType.Failure);
                Log ("Headers: " + wwwGetAWSDataSets.responseHeaders, ZooManagerLogType.Generic);
                SetWebRequestFinished ("GetAwsDataSets error");
                yield break;
            }
        }
        else
        {
            // Only a groups failure tells an offline device apart from a server failure.
            if (HasInternetConnectivity ())
            {
                mostRecentSlideRetrievalStatus = SlideRetrievalStatus.Failure;
            } else {
                mostRecentSlideRetrievalStatus = SlideRetrievalStatus.HadNoConnection;
            }
            Log("GetSubjects_GetGroups error: " + wwwGetGroups.error, ZooManagerLogType.Failure);
            Log ("Headers: " + wwwGetGroups.responseHeaders, ZooManagerLogType.Generic);
            SetWebRequestFinished ("GetGroups error");
            yield break;
        }

        bool usingControlSlide = false;
        // When control slides are enabled, the first three subject fetches after a dataset reset
        // are control slides from that dataset's folder. The counter is raised before the request,
        // so the first control slide, control1.json, is stored at answer index 0.
        if (ConfigParams.useControlSlides && (GameManager.instance.numControlSlidesQueued < 3))
        {
            usingControlSlide = true;
            GameManager.instance.numControlSlidesQueued++;
            url = ConstructControlSlideUrl(GameManager.instance.numControlSlidesQueued, lastSelectedDatasetName);
            Log("[Control] numControlSlidesQueued=" + GameManager.instance.numControlSlidesQueued + ". Retreiving a control slide, URL: " + url, ZooManagerLogType.Special);
        }
        if (!usingControlSlide)
        {
            url = str_domain + "projects/hard_cell/groups/" + currentGroupID + "/subjects?limit=" + count;
        }
        
        Log("GetSubjects_GetSubject, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("GetSubjects_GetSubject"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWW wwwSubject = new WWW (url);
        yield return wwwSubject;

        if (wwwSubject.error == null || wwwSubject.error == string.Empty)
        {
            Log("GetSubjects_GetSubject successful: " + wwwSubject.text, ZooManagerLogType.Success);

            // Retrieve fields from JSON structure.
            SimpleJSON.JSONNode N = JSON.Parse (wwwSubject.text);

            if (usingControlSlide)
            {
                UnityEngine.Debug.Log("[Control] GetSubject (usingControlSlide),GameManager.instance.numControlSlidesQueued: " + GameManager.instance.numControlSlidesQueued);
                ObtainControlSlideBestAnswers(N, GameManager.instance.numControlSlidesQueued - 1);
            }

            // A body under 20 characters counts as no subject. For a control slide, its answers
            // have already been stored by this point.
            if (wwwSubject.text.Length < 20)
            {
                Log("GetSubject had empty JSON.", ZooManagerLogType.Warning);
                SetWebRequestFinished ("GetSubject had empty JSON");
                yield break;
            }

            // Only the first subject in the response is used, even when count asked for more. Its
            // first workflow id and its first location URL are taken.
            string workflowID = N [0]["workflow_ids"][0].Value;
            string zooniverseID = N [0] ["zooniverse_id"].Value;

            // The per-scene counter rises as soon as a subject is chosen, before its image
            // download succeeds.
            slidesCachedThisScene++;
            StartCoroutine (DownloadSlide (N [0]["id"].Value, workflowID, zooniverseID, N [0]["location"] [0].Value, bufferIndex));
        }
        else
        {
            mostRecentSlideRetrievalStatus = SlideRetrievalStatus.Failure;
            Log("GetSubjects_GetSubject error: " + wwwSubject.error, ZooManagerLogType.Error);
            Log ("Headers: " + wwwSubject.responseHeaders, ZooManagerLogType.Generic);
            SetWebRequestFinished ("GetSubject error");
        }
    }

    /// <summary>
    /// Builds the control slide JSON path from the dataset name and a one-based number; for
    /// example, number 2 gives control2.json in that dataset's control folder.
    /// </summary>
    private string ConstructControlSlideUrl(int oneBasedIndex, string slideType)
    {
        // e.g. control1.json
        string jsonFilename = "control" + oneBasedIndex + ".json";

        return "http://assets.example/data/" + slideType + "/control/" + jsonFilename;
    }

    /// <summary>
    /// Recovers the control number from an id by reading the single character after "control",
    /// searched case-sensitively; only one digit is read.
    /// </summary>
    private string ConstructControlSlideUrlFromSlideId(string slideId)
    {
        int indexControl = slideId.IndexOf("control") + 7;
        string subsetIndex = slideId.Substring(indexControl, 1);
        int controlNumber = int.Parse(subsetIndex);
        return ConstructControlSlideUrl(controlNumber, lastSelectedDatasetName);
    }

    /// <summary>
    /// Saves the image as a JPG named after the slot, then records the ids and marks the slot ready
    /// before persisting, so a slot becomes ready only after its file is written. The shared flag
    /// is cleared on both outcomes.
    /// </summary>
    IEnumerator DownloadSlide (string id, string workflowID, string zooniverseID, string url, int bufferIndex)
    {
        if (shouldForceFailRequest("DownloadSlide"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        Log("DownloadSlide, URL: " + url, ZooManagerLogType.Request);

        slideDownloadsInProgress++;

        WWW wwwSlide = new WWW(url);

        yield return wwwSlide;

        if ((wwwSlide.error == null) || (wwwSlide.error == string.Empty))
        {
            slideDownloadsInProgress--;
            Log("DownloadSlide successful. (buffer index " + bufferIndex + ")", ZooManagerLogType.Success);
            mostRecentSlideRetrievalStatus = SlideRetrievalStatus.Okay;

            byte[] bytes = wwwSlide.texture.EncodeToJPG ();

            string filePath = Application.persistentDataPath + @"/" + bufferIndex + ".jpg";
            File.WriteAllBytes (filePath, bytes);

            // Optional memory cleanup after each save, controlled by ConfigParams.
            if (ConfigParams.garbageCollectAfterSlideSave)
            {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }

            // Slot fields change only after the write returns; if the write throws, the slot keeps
            // its previous status.
            slideID [bufferIndex] = id;
            slideWorkflowID [bufferIndex] = workflowID;
            slideZooniverseID [bufferIndex] = zooniverseID;
            slideStatus [bufferIndex] = SLIDE_BUFFER_ITEM_STATE_READY;

            SaveBufferState ();

            SetWebRequestFinished ("DownloadSlide successful");
        } else {
            slideDownloadsInProgress--;
            SetWebRequestFinished ("DownloadSlide error");

            mostRecentSlideRetrievalStatus = SlideRetrievalStatus.Failure;

            Log("DownloadSlide error: " + wwwSlide.error, ZooManagerLogType.Error);
        }
    }

    /// <summary>
    /// Registers the device account. A response without an api_key is taken to mean the account
    /// exists, and PostLogin is chained with the shared flag still set. A key received here is
    /// saved, but logged_in is set only by PostLogin.
    /// </summary>
    IEnumerator PostSignUp (string username, string email, string password)
    {
        string url = str_domain + "projects/hard_cell/signup";
        Log("PostSignUp, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("PostSignUp"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWWForm form = new WWWForm ();
        form.AddField ("username", username);
        form.AddField ("password", password);
        form.AddField ("email", email);
        form.AddField ("real_name", "Analysis App User");

        WWW www = new WWW (url, form);

        yield return www;

        if (www.error == null || www.error == string.Empty)
        {
            Log("PostSignUp response received.", ZooManagerLogType.Success);
            SimpleJSON.JSONNode N = JSON.Parse (www.text);

            api_key = N ["api_key"].Value;

            if (api_key.Length < 1)
            {
                Log("User already exists.", ZooManagerLogType.Generic);
                StartCoroutine (PostLogin (username, email, password));
            }
            else
            {
                Log("PostSignUp completed with API key.", ZooManagerLogType.Success);
                GameManager.instance.SetZooniverseAPIKey (api_key);
                GameManager.instance.SavePrefs ();
                SetWebRequestFinished ("PostSignUp completed");
            }
        } else {
            SetWebRequestFinished ("PostSignUp error");
            Log("PostSignUp error: " + www.error, ZooManagerLogType.Error);
        }
    }

    /// <summary>
    /// Sends the credentials as query parameters; the logged URL leaves out the password. Success
    /// stores the key and sets logged_in, which stops further signup attempts from Update.
    /// </summary>
    IEnumerator PostLogin (string username, string email, string password)
    {
        string url = str_domain + "projects/hard_cell/login?username=" + username + "&password=" + password;
        Log("PostLogin, URL: " + str_domain + "projects/hard_cell/login?username=" + username, ZooManagerLogType.Request);

        if (shouldForceFailRequest("PostLogin"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWW www = new WWW (url);

        yield return www;

        if (www.error == null || www.error == string.Empty)
        {
            SimpleJSON.JSONNode N = JSON.Parse (www.text);
            api_key = N ["api_key"].Value;

            if (api_key.Length < 1)
            {
                Log("PostLogin error", ZooManagerLogType.Error);
                SetWebRequestFinished ("PostLogin error");
            }
            else
            {
                GameManager.instance.SetZooniverseAPIKey (api_key);
                Log("PostLogin successful.", ZooManagerLogType.Success);
                logged_in = true;
                SetWebRequestFinished ("PostLogin successful");
            }
        } else {
            SetWebRequestFinished ("PostLogin error");
            Log("PostLogin error: " + www.error, ZooManagerLogType.Error);
        }
    }

    /// <summary>
    /// Leaves the shared flag and logged_in untouched, and logs nothing on failure.
    /// </summary>
    IEnumerator PostLogOut (string username, string email, string password)
    {
        string url = str_domain + "projects/hard_cell/logout";
        Log("PostLogOut, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("PostLogOut"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWWForm form = new WWWForm ();
        form.AddField ("username", username);
        form.AddField ("email", email);
        form.AddField ("password", password);

        WWW www = new WWW (url, form);

        yield return www;

        if (www.error == null || www.error == string.Empty)
        {
            Log("Log Out OK", ZooManagerLogType.Success);
        }
    }

    /// <summary>
    /// Reads the project's classification_count into classificationCount and GameManager's slide
    /// count; an absent count leaves both unchanged.
    /// </summary>
    public IEnumerator GetProject ()
    {
        string url = str_domain + "projects/hard_cell";
        Log("GetProject, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("GetProject"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }
       
        WWW www = new WWW (url);

        yield return www;

        if (www.error == null || www.error == string.Empty)
        {
            Log("GetProject successful.", ZooManagerLogType.Success);

            JSONNode N = JSON.Parse (www.text);
            string count = N ["classification_count"].Value;

            if (count.Length > 0)
            {
                classificationCount = System.Convert.ToInt32(count);

                GameManager.instance.SetSlideCount (classificationCount);
            }

            SetWebRequestFinished ("GetProject successful");
        }
        else
        {
            Log("GetProject error: " + www.error, ZooManagerLogType.Error);
        }
    }

    /// <summary>
    /// Used both for live classifications (offline false) and for replays from the offline queue
    /// (offline true).
    /// </summary>
    public void DoPostClassification (string image_id, string workflow_id, string a1, string a2, string a3, string a4, string a5, bool offline)
    {
        StartCoroutine (PostClassification (image_id, workflow_id, a1, a2, a3, a4, a5, offline));
    }

    /// <summary>
    /// Posts five annotations for one subject. The shared flag is cleared as soon as the response
    /// arrives, before the queue is touched. A failed live post is added to the offline queue; a
    /// successful replay removes the queue head.
    /// </summary>
    IEnumerator PostClassification (string image_id, string workflow_id, string a1, string a2, string a3, string a4, string a5, bool offline)
    {
        string url = str_domain + "projects/hard_cell/workflows/" + workflow_id + "/classifications";
        Log("PostClassification, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("PostClassification"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWWForm form = new WWWForm ();
        form.AddField ("classification[subject_ids][]", image_id);
        form.AddField ("classification[annotations][0][a-1]", a1);
        form.AddField ("classification[annotations][1][a-2]", a2);
        form.AddField ("classification[annotations][2][a-3]", a3);
        form.AddField ("classification[annotations][3][a-4]", a4);
        form.AddField ("classification[annotations][4][a-5]", a5);

        WWW www = new WWW (url, form);

        yield return www;

        SetWebRequestFinished ("PostClassification beginning");

        if (www.error == null || www.error == string.Empty)
        {
            Log("PostClassification successful.", ZooManagerLogType.Success);
            if (offline) {

                Log("PostClassification successful, so item is being removed from buffer.", ZooManagerLogType.Generic);
                
                string OfflineBuffer = GameManager.instance.GetZooOffLineBuffer ();
                string[] arrayOfItems = new string[SLIDE_BUFFER_SIZE];
                // Drops the first queue entry and rejoins the rest with a comma after each.
                arrayOfItems = OfflineBuffer.Split(',');
                List<string> tmpstrList = new List<string>(arrayOfItems);
                tmpstrList.RemoveAt(0);
                arrayOfItems = tmpstrList.ToArray();

                string push = string.Empty;
                for (int i = 0; i < arrayOfItems.Length; i++) {
                    push = push + arrayOfItems [i] + ",";
                }

                GameManager.instance.SetZooOffLineBuffer (push);
            }
        } else {
            Log("PostClassification error: " + www.error, ZooManagerLogType.Error);
            // The entry uses dashes so it can sit inside the comma-separated queue;
            // RunOfflineSubmissionChecks splits it back the same way.
            string archive = image_id + "-" + workflow_id + "-" + a1 + "-" + a2 + "-" + a3 + "-" + a4 + "-" + a5;
            // A queued entry that fails again stays at the head of the queue.
            if (!offline || !GameManager.instance.GetZooOffLineBuffer().StartsWith(archive + ","))
            {
                GameManager.instance.AddToZooOffLineBuffer (archive);
            }
        }
    }

    /// <summary>
    /// Appends an entry to the recent list of the tile GameManager reports through GetSlideRefID.
    /// Tiles run from 0 to 24, and any value outside that range falls back to tile 0.
    /// </summary>
    private void AddToRecents (string str)
    {
        int tPoint = GameManager.instance.GetSlideRefID ();
        if ((tPoint < 0) || (tPoint > 24))
        {
            tPoint = 0;    
        }         
        
        Log("[Rewards] Adding slide to recents: " + str + ", tile: " + tPoint, ZooManagerLogType.Generic);            
        GameManager.instance.AddZooniverseRecentSlides (str, tPoint); 
    }

    /// <summary>
    /// Creates a U entry from the five answers and the active slot's Zooniverse id; for example,
    /// answers 1, 2, 0, 3, 1 for id XYZ give "U-12031-XYZ". The later Substring parsing expects
    /// each answer to be one character.
    /// </summary>
    public void ConstructAndAddRecentSlideEntry(string[] answers)
    {
        string answersString = answers[0] + answers[1] + answers[2] + answers[3] + answers[4];
        string cs = REWARDSTATUS_AWAITING_CHECK + "-" + answersString + "-" + GetActiveSlideZooniverseID();
        AddToRecents(cs);
    }

    /// <summary>
    /// An entry with status N or B and more than five characters is ready for payout.
    /// </summary>
    private bool ShouldRecentSlideEntryBeCheckedForReward(string slide)
    {
        return (slide.Length > 5) && (((slide [0].ToString() == REWARDSTATUS_READY) || (slide [0].ToString() == REWARDSTATUS_BLACK_BALLOON)));
	}

    /// <summary>
    /// U entries always qualify. C entries qualify only when ConfigParams allows retrying after too
    /// few classifications.
    /// </summary>
    private bool ShouldRecentSlideEntryReceiveHistogramCheck(string slide)
    {
        if (ConfigParams.retryRewardCheckAfterInsufficientClassificationCount && slide.StartsWith(REWARDSTATUS_INSUFFICIENT_CLASSIFICATIONS))
        {
            return true;
        }

        return (slide.StartsWith(REWARDSTATUS_AWAITING_CHECK));
    }

    // Rewards...
    public string GetRewardForTile (int tile_number)
    {
        string str = string.Empty;
        int count = 0;
        string slidesString = GameManager.instance.GetzooniverseRecentSlides (tile_number);
        string[] arrayOfSlides = new string[MAX_RECENT_SLIDES_TO_REMEMBER];
        arrayOfSlides = slidesString.Split (',');

        GameManager.instance.ResetZooniverseRecentSlides (tile_number);

        for (int l = 0; l < arrayOfSlides.Length; l++)
        {
            if (ShouldRecentSlideEntryBeCheckedForReward(arrayOfSlides[l]))
            {
                str = str + arrayOfSlides [l] + ",";
            }
            else
            {
                count++;
                // count < 10 puts back at most nine non-ready entries, blank split fragments
                // included; any beyond that are dropped.
                if (count < 10)
                {
                    GameManager.instance.AddZooniverseRecentSlides (arrayOfSlides [l], tile_number);
                }
            }
        }

        GameManager.instance.SavePrefs ();

        if (str.Length < 5)
        {
            str = "FeckAll";
        }

        return str;
    }

    /// <summary>
    /// Walks tiles 0 to 24 in order, recording each as the recent buffer pointer, and stops within
    /// a tile at its first blank entry. The first entry that needs a histogram starts GetHistogram
    /// and ends the walk, so at most one request starts per call. The pointer is left at that tile,
    /// or at 24 when nothing started.
    /// </summary>
    private void RunRewardChecks ()
    {
        string[] arrayOfSlides = new string[MAX_RECENT_SLIDES_TO_REMEMBER];
        // The countdown and the tile limit both allow 25 passes, one per tile.
        int tryCountDown = 25;
        bool foundOneWorthChecking = false;
        string slideEntry;
        
        int tPoint = 0;

        string allRecentsString = GetAllRecentSlidesStored();

        if (allRecentsString.Length < 1)
        {
            // Nothing to do
            return;
        }

        Log("[Rewards][RunRewardChecks] All recent slides: " + GetAllRecentSlidesStored(), ZooManagerLogType.Generic);
        do
        {
            GameManager.instance.SetRecentBufferPointer(tPoint);

            string slidesString = GameManager.instance.GetzooniverseRecentSlides (tPoint);
            if (!String.IsNullOrEmpty(slidesString))
            {
                Log("[RunRewardChecks] slidesString for tileIndex=" + tPoint + ": " + slidesString, ZooManagerLogType.Generic);
            }
            

            if (!String.IsNullOrEmpty(slidesString))
            {
                arrayOfSlides = slidesString.Split(',');

                for (int iteratorIndex = 0, length = arrayOfSlides.Length; iteratorIndex < length;  iteratorIndex++)
                {
                    slideEntry = arrayOfSlides[iteratorIndex];
                    if (String.IsNullOrEmpty(slideEntry))
                    {
                        break; // No more slides available in this slot.
                    }

                    bool shouldRetryReward = CheckRecentsSlotForRewardRequirement(iteratorIndex, tPoint, slideEntry);
                    if (shouldRetryReward)
                    {
                        foundOneWorthChecking = true;
                        break; // Only need to check a single slide at a time, to avoid going over the web request limits.
                    }
                }    
            }
            
            tPoint++;
            tryCountDown--;
        } while ((tryCountDown > 0) && (tPoint < 25) && !foundOneWorthChecking);

        // GetHistogram has already started. Setting the flag afterwards still holds, because that
        // coroutine runs only up to its request before returning here and clears the flag only
        // after the response.
        if (foundOneWorthChecking)
        {
            SetWebRequestInProgress("Reward checks");
        }
        else
        {
            SetWebRequestFinished("No reward checks to be done");
        }
    }

    /// <summary>
    /// Parses an entry "S-ddddd-id": characters 2 to 6 are the five answer digits, and everything
    /// from index 8 on is the Zooniverse id. For example, "U-12030-XYZ" yields answers "12030" and
    /// id "XYZ". Parsing happens before the status check.
    /// </summary>
    private bool CheckRecentsSlotForRewardRequirement(int iteratorIndex, int tileIndex, string slideEntry)
    {        
        string zId = slideEntry.Substring(8);
        string ans = slideEntry.Substring(2, 5);

        if (ShouldRecentSlideEntryReceiveHistogramCheck(slideEntry))
        {
            UnityEngine.Debug.Log("[Rewards][RunRewardChecks] Slide (" + tileIndex + ", " + iteratorIndex + ") should receive histogram check: " + slideEntry);
            StartCoroutine(GetHistogram(ans, zId, tileIndex));
            return true;            
        }
        return false;
    }

    /// <summary>
    /// Concatenates every non-empty tile list with a space after each; RunRewardChecks uses it as
    /// an emptiness test and for logging.
    /// </summary>
    private string GetAllRecentSlidesStored ()
    {
        string result = String.Empty;
        for (int iter = 0; iter < 25; iter++)
        {
            string slidesString = GameManager.instance.GetzooniverseRecentSlides(iter);
            if (!String.IsNullOrEmpty(slidesString))
            {
                result = result + slidesString + " ";
            }
        }

        return result;
    }

    /// <summary>
    /// Looks up the stored best answer for one question of a named control slide. The digit after
    /// "control" selects entry number minus one, and the question index selects a character. For
    /// example, an id containing control2 with question 3 reads the fourth character of
    /// controlSlideAnswers[1]. Returns 0 for a question index outside 0 to 4 and -100 for a null
    /// entry; a missing-answers warning is only logged.
    /// </summary>
    public int GetAnswerForControlSlide(int questionIndex, string controlSlideFullId)
    {
        if ((questionIndex < 0) || (questionIndex >= 5))
        {
            Log("[Control] Requesting control slide answer for an out-of-range question index of " + questionIndex + ".", ZooManagerLogType.Error);
            return 0;
        }

        if (!DoControlSlideAnswersExist())
        {
            Log("[Control] GetAnswerForControlSlide, no slide answers exist.", ZooManagerLogType.Error);
            Log("[Control] QuestionIndex: " + questionIndex + ", specified controlSlideFullId: " + controlSlideFullId, ZooManagerLogType.Error);
            Log("[Control] GetControlSlideAnswersPrefsString(): " + GetControlSlideAnswersPrefsString(), ZooManagerLogType.Error);
        }

        int oneBasedControlSlideNumber = GetControlSlideNumber(controlSlideFullId);
        Log("[Control] GetAnswerForControlSlide. oneBasedControlSlideNumber: control" + oneBasedControlSlideNumber + ", questionIndex: " + questionIndex, ZooManagerLogType.Special);
        string answersString = controlSlideAnswers[oneBasedControlSlideNumber - 1];
        if (answersString == null)
        {
            Log("[Control] GetAnswerForControlSlide, answersString is null for one-based slide number " + oneBasedControlSlideNumber + ", Q" + questionIndex + ".", ZooManagerLogType.Failure);
            Log("[Control] Full answers string: " + GetControlSlideAnswersPrefsString(), ZooManagerLogType.Generic);
            return -100;
        }
        int answerIndex = int.Parse(answersString[questionIndex].ToString());
        Log("[Control] Answer: " + answerIndex, ZooManagerLogType.Generic);
        return answerIndex;
    }

    /// <summary>
    /// Same lookup as GetAnswerForControlSlide, but for the active slot. Callers should check
    /// CurrentSlideIsAControlSlide first, because an ordinary slide gives control number -1.
    /// </summary>
    public int GetCurrentControlSlideAnswer(int questionIndex)
    {
        if ((questionIndex < 0) || (questionIndex >= 5))
        {
            Log("[Control] Requesting current control slide answer for an out-of-range question index of " + questionIndex + ".", ZooManagerLogType.Error);
            return 0;
        }

        if (!DoControlSlideAnswersExist())
        {
            Log("[Control] GetCurrentControlSlideAnswer, no slide answers exist.", ZooManagerLogType.Error);
            Log("[Control] QuestionIndex: " + questionIndex + ", currentControlSlideNumber: " + GetCurrentControlSlideNumber(), ZooManagerLogType.Error);
            Log("[Control] GetControlSlideAnswersPrefsString(): " + GetControlSlideAnswersPrefsString(), ZooManagerLogType.Error);
        }

        int currentControlSlideNumber = GetCurrentControlSlideNumber();
        Log("[Control] GetCurrentControlSlideAnswer. currentControlSlideNumber: control" + currentControlSlideNumber + ", questionIndex: " + questionIndex, ZooManagerLogType.Special);
        string answersString = controlSlideAnswers[currentControlSlideNumber - 1];
        if (answersString == null)
        {
            Log("[Control] GetCurrentControlSlideAnswer, answersString is null for one-based slide number " + currentControlSlideNumber + ", Q" + questionIndex + ".", ZooManagerLogType.Failure);
            Log("[Control] Full answers string: " + GetControlSlideAnswersPrefsString(), ZooManagerLogType.Generic);
            return -100;
        }
		int answerIndex = int.Parse(answersString[questionIndex].ToString());
		Log("[Control] Answer: " + answerIndex, ZooManagerLogType.Generic);
        return answerIndex;
    }

    /// <summary>
    /// A slide counts as a control slide when its id contains "control" in any letter case.
    /// </summary>
    public bool CurrentSlideIsAControlSlide()
    {
        return GetActiveSlideID().ToLower().Contains("control");
    }

    /// <summary>
    /// Returns the single digit after "control" in the lowercased active slide id, or -1 for an
    /// ordinary slide.
    /// </summary>
    public int GetCurrentControlSlideNumber()
    {
        Log("[GetCurrentControlSlideNumber] GetActiveSlideID(): " + GetActiveSlideID() + ", currentSlideIndex: " + currentSlideIndex, ZooManagerLogType.Generic);
        if (CurrentSlideIsAControlSlide())
        {
            string slideId = GetActiveSlideID().ToLower();
            int indexControl = slideId.IndexOf("control") + 7;
            string subsetIndex = slideId[indexControl].ToString();            
            return int.Parse(subsetIndex);
        }
        return -1;
    }

    /// <summary>
    /// Unlike the current-slide variant, this searches the id as given, so "control" must be
    /// lowercase.
    /// </summary>
    public int GetControlSlideNumber(string slideId)
    {
        int indexControl = slideId.IndexOf("control") + 7;
        string subsetIndex = slideId[indexControl].ToString();
        return int.Parse(subsetIndex); 
    }

    public bool SlideIsAControlSlide(string slideId)
    {
        return slideId.ToLower().Contains("control");
    }
        
    /// <summary>
    /// Joins the five entries with commas; SetControlSlideAnswersFromPrefsString parses this format
    /// back.
    /// </summary>
    public string GetControlSlideAnswersPrefsString()
    {
        return string.Join(",", controlSlideAnswers);
    }

    /// <summary>
    /// True when at least one entry holds more than one character.
    /// </summary>
    public bool DoControlSlideAnswersExist()
    {
        if (controlSlideAnswers == null)
        {
            UnityEngine.Debug.Log("[Control] controlSlideAnswers is null.");
            return false;
        }

        for (int i = 0, n = 5; i < n; i++)
        {
            if (controlSlideAnswers[i] != null)
            {
                if (controlSlideAnswers[i].ToString().Length > 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The index is zero-based, 0 to 4.
    /// </summary>
    public void SetControlSlideAnswersForZeroBasedControlSlideIndex(int index, string answersString)
    {        
        controlSlideAnswers[index] = answersString;
        Log("[Control] Answer set added for control slide zero-based index: " + index, ZooManagerLogType.Special);
        Log("[Control] SetControlSlideAnswersForZeroBasedControlSlideIndex(), output: " + GetControlSlideAnswersPrefsString(), ZooManagerLogType.Special);
    }

    /// <summary>
    /// Restores entries from a comma-separated string. Empty or missing positions leave the current
    /// entries untouched rather than clearing them.
    /// </summary>
    public static void SetControlSlideAnswersFromPrefsString(string prefsString)
    {
        string[] entries = prefsString.Split(',');

        bool foundSomething = false;
        for (int i = 0; i < 5; i++)
        {
            if ((entries.Length > i) && 
                (entries[i] != null) &&
                (entries[i].ToString().Length >= 1))
            {
                controlSlideAnswers[i] = entries[i];
                foundSomething = true;
                UnityEngine.Debug.Log("[Control] ControlSlideAnswer " + i + " from prefs string: " + entries[i]);
            }
        }

        if (!foundSomething)
        {
            UnityEngine.Debug.Log("[Control] SetControlSlideAnswersFromPrefsString - no values obtained.");
        }
    }

    /// <summary>
    /// Grades one recent entry against the subject's community answer counts; for a control slide,
    /// these come from the first element of its control JSON. With at least five classifications,
    /// matching every question sets N, and any mismatch sets R and purges R entries from the tile.
    /// Fewer than five sets C. A failed request changes nothing, so the entry stays U and is
    /// retried. The shared flag is cleared at the end in every case.
    /// </summary>
    public IEnumerator GetHistogram(string answersString, string zooId, int tile)
    {
        string url = str_domain + "projects/hard_cell/subjects/" + zooId;

        bool slideIsAControlSlide = SlideIsAControlSlide(zooId);        
        if (slideIsAControlSlide)
        {
            url = ConstructControlSlideUrlFromSlideId(zooId);
            Log("[Control] Constructing control slide URL for Histogram: " + url, ZooManagerLogType.Special);
        }

        Log("GetHistogram, URL: " + url, ZooManagerLogType.Request);

        if (shouldForceFailRequest("GetHistogram"))
        {
            url = FORCE_FAIL_REQUEST_URL;
        }

        WWW webRequest = new WWW(url);
        yield return webRequest;

        if (string.IsNullOrEmpty(webRequest.error))
        {
            Log("GetHistogram successful." + url, ZooManagerLogType.Success);

            JSONNode histogramJsonData = JSON.Parse(webRequest.text);

            if (slideIsAControlSlide)
            {
                // Grab the first control...
                histogramJsonData = histogramJsonData[0];
            }
            
            int classificationCount = histogramJsonData["classification_count"].AsInt;
			Log("[Hist] New slide (" + zooId + "), Classifications: " + classificationCount, ZooManagerLogType.Special);

            // Five classifications is the threshold. For example, a count of 4 stores C, which is
            // retried only when ConfigParams allows it.
            bool enoughCommunityClassificationsExist = (classificationCount >= 5);
            if (enoughCommunityClassificationsExist)
            {
                SimpleJSON.JSONNode localJSON = SimpleJSON.JSON.Parse(instance.GetJSON());
                int numQuestions = localJSON.Count;
                int numAnswersToIterate = 10;

                int[,] histogramValues = new int[numQuestions, numAnswersToIterate];

                ParseCommunityAnswerTotals(
                    numQuestions,
                    numAnswersToIterate,
                    histogramValues,
                    histogramJsonData
                    );

                int numAnswersWhereUserMatchesCommunity = CheckAnswersForCommunityMatches(answersString, numAnswersToIterate, numQuestions, histogramValues);

                // numQuestions comes from awsJSON, so the stored answer string must have at least
                // that many digits.
                if (numAnswersWhereUserMatchesCommunity >= numQuestions)
                {
                    Log("[Hist][Rewards] You matched the community on all the questions - a reward will be given.", ZooManagerLogType.Special);
                    ChangeStatusOfRecentSlide(REWARDSTATUS_READY, answersString, zooId, tile);
                }
                else
                {
                    Log("[Hist][Rewards] You didn't match the community on all the questions - no reward!", ZooManagerLogType.Request);
                    bool didChangeStatus = false;
                    if (!didChangeStatus)
                    {
                        ChangeStatusOfRecentSlide(REWARDSTATUS_TO_BE_REMOVED, answersString, zooId, tile);
                        // The entry is first rewritten as R so that the purge can find it by
                        // status.
                        GameManager.instance.RemoveRecentSlidesForTileWithRewardStatus(tile, REWARDSTATUS_TO_BE_REMOVED);
                    }
                }
            }
            else
            {
                Log("[Hist] There aren't enough community classifications for this slide (only " + classificationCount + ") to allow rewards.", ZooManagerLogType.Generic);
                ChangeStatusOfRecentSlide(REWARDSTATUS_INSUFFICIENT_CLASSIFICATIONS, answersString, zooId, tile);
            }           
        } else {
            Log("[Hist] GetHistogram Error: " + webRequest.error, ZooManagerLogType.Error);
        }

        SetWebRequestFinished("GetHistogram");
    }

    private void ChangeStatusOfRecentSlide(string newCode, string answersString, string zooId, int tile)
    {
        // Rebuilds the entry in the same status-answers-id layout and passes it to GameManager for
        // that tile.
        string cs = newCode + "-" + answersString + "-" + zooId;
        Debug.Log("[Rewards] ChangeStatusOfRecentSlide: " + newCode + ", " + answersString + ", " + zooId + ", " + tile);
        GameManager.instance.UpdateZooniverseRecentSlide(cs, tile);
    }

    /// <summary>
    /// Counts questions where the user's digit equals the community's most popular answer; 0 means
    /// not answered. Each question's pick depends on whether the previous one matched, so questions
    /// are checked in order.
    /// </summary>
    private int CheckAnswersForCommunityMatches(string answers, int numAnswersToIterate, int questionCount, int[,] histogramValues)
    {
        int numQuestionsWhereUserMatchesCommunity = 0;
        bool lastCheckedQuestionMatchedCommunity = false;
        for (int i = 0; i < questionCount; i++)
        {
            int qn = i + 1;
            string userAnswerValueString = answers[i].ToString();
            int userAnswerValue = System.Convert.ToInt32(userAnswerValueString);
            Log("[Hist] QUESTION " + qn + ":", ZooManagerLogType.Warning);

            if (userAnswerValue == 0)
            {
                Log("[Hist] You did not answer.", ZooManagerLogType.Generic);
            }
            else
            {
                Log("[Hist] You answered: " + userAnswerValue, ZooManagerLogType.Generic);
            }

            int mostCommonPlayerAnswerCount = -1;
            // The user's answer is passed as the priority index, so it wins ties. For example,
            // totals A0=4, A1=4, A2=2 with the user on 1 give 1; a user on 2 gets 0 and no match.
            int communityMostPopularAnswerIndex = GetMostPopularAnswerIndexForQuestion(i, userAnswerValue, numAnswersToIterate, histogramValues, userAnswerValue, lastCheckedQuestionMatchedCommunity, out mostCommonPlayerAnswerCount);

            if (communityMostPopularAnswerIndex == -1)
            {
                Log("[Hist] No-one answered the question.", ZooManagerLogType.Generic);
            }
            else
            {
                if (communityMostPopularAnswerIndex == 0)
                {
                    Log("[Hist] Most of community did not answer (total of " + mostCommonPlayerAnswerCount + " players)", ZooManagerLogType.Generic);
                }
                else
                {
                    Log("[Hist] Most popular answer: " + communityMostPopularAnswerIndex + " (" + mostCommonPlayerAnswerCount + " players chose this)", ZooManagerLogType.Generic);
                }
            }

            if (userAnswerValue == communityMostPopularAnswerIndex)
            {
                lastCheckedQuestionMatchedCommunity = true;
                numQuestionsWhereUserMatchesCommunity++;
                Log("[Hist] You matched the community's answer.", ZooManagerLogType.Generic);
            }
            else
            {
                lastCheckedQuestionMatchedCommunity = false;
                Log("[Hist] You did NOT match the community's answer.", ZooManagerLogType.Generic);
            }
        }
        return numQuestionsWhereUserMatchesCommunity;
    }

    /// <summary>
    /// Returns the answer index with the highest total and reports that total through
    /// countForAnswerIndex. priorityIndex is accepted on a total equal to the running best; other
    /// answers need a strictly higher total. So a question where every total is zero returns the
    /// priority answer, and -1 appears only when priorityIndex lies outside the checked range. When
    /// the previous question matched and the user answered, A0 is left out.
    /// </summary>
    private int GetMostPopularAnswerIndexForQuestion(int questionIndex, int userAnswerIndex, int numAnswersToIterate, int[,] histogramValues, int priorityIndex, bool lastCheckedQuestionMatchedCommunity, out int countForAnswerIndex)
    {
        int mostPopularAnswerIndex = -1;
        int highestAnswerTotalFound = 0;
        int firstAnswerToCheck = 0;

        if (lastCheckedQuestionMatchedCommunity && userAnswerIndex != 0)
        {
            Log("[Hist] Previous question matched community and you're onto next question, so we'll ignore A0 (did-not-answer) in most-popular-answer selection.", ZooManagerLogType.Generic);
            firstAnswerToCheck = 1;
        }

        for (int answerIndex = firstAnswerToCheck; answerIndex < numAnswersToIterate; answerIndex++)
        {
            int currentTotal = histogramValues[questionIndex, answerIndex];
            if (answerIndex == priorityIndex)
            {
                if (currentTotal >= highestAnswerTotalFound)
                {
                    mostPopularAnswerIndex = answerIndex;
                    highestAnswerTotalFound = currentTotal;
                }
            }
            else if (currentTotal > highestAnswerTotalFound)
            {
                mostPopularAnswerIndex = answerIndex;
                highestAnswerTotalFound = currentTotal;
            }
        }
        countForAnswerIndex = highestAnswerTotalFound;
        return mostPopularAnswerIndex;
    }

    /// <summary>
    /// Uses a strict comparison: ties keep the lower answer index, and -1 comes back when every
    /// total is zero.
    /// </summary>
    private int GetMostPopularAnswerIndexForQuestion(int questionIndex, int numAnswersToIterate, int[,] histogramValues)
    {
        int mostPopularAnswerIndex = -1;
        int highestAnswerTotalFound = 0;
        int firstAnswerToCheck = 0;
        
        for (int answerIndex = firstAnswerToCheck; answerIndex < numAnswersToIterate; answerIndex++)
        {
            int currentTotal = histogramValues[questionIndex, answerIndex];            
            if (currentTotal > highestAnswerTotalFound)
            {
                mostPopularAnswerIndex = answerIndex;
                highestAnswerTotalFound = currentTotal;
            }            
        }
        return mostPopularAnswerIndex;
    }

    /// <summary>
    /// Fills histogramValues[question, answer] from metadata.answer_counts keys of the form a-Q_A,
    /// with Q one-based and A zero-based; for example, question index 0 with answer 2 reads
    /// "a-1_2". Missing keys leave a zero, and answers above numAnswersToIterate - 1 are never
    /// read.
    /// </summary>
    private void ParseCommunityAnswerTotals(int numQuestions, int numAnswersToIterate, int[,] histogramValues, JSONNode jsonData)
    {
        int answerTotal = -1;
        Log("Parsing community answer totals. Question count: " + numQuestions, ZooManagerLogType.Generic);
        
        for (int i = 0; i < numQuestions; i++)
        {
            for (int i2 = 0; i2 < numAnswersToIterate; i2++)
            {
                histogramValues[i, i2] = 0;
                string jsonKeyName = "a-" + (i + 1) + "_" + (i2);
                
                string answerCountAsString = jsonData["metadata"]["answer_counts"][jsonKeyName].Value;
                if (answerCountAsString.Length > 0)
                {
                    answerTotal = System.Convert.ToInt32(answerCountAsString);
                    histogramValues[i, i2] = answerTotal;
                    string questionString = "Q" + (i + 1);
                    if (i2 == 0)
                    {
                        Log("[Hist] Community answer count for not answering " + questionString + ": " + answerTotal, ZooManagerLogType.Generic);
                    }
                    else
                    {
                        Log("[Hist] Community answer count for " + questionString + " A" + i2 + " : " + answerTotal, ZooManagerLogType.Generic);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the entry B when any answer to any question has at least five community votes,
    /// rewriting the status once per qualifying answer, and returns whether that happened.
    /// </summary>
    private bool CheckForBlackBalloonPossibilities(int questionCount, int numAnswersToIterate, int[,] histogramValues, string answers, string zooId, int tile)
    {
        bool wasBlackBalloonPossibility = false;
        for (int q = 0; q < questionCount; q++)
        {
            for (int answerIndex = 0; answerIndex < numAnswersToIterate; answerIndex++)
            {                    
                if (histogramValues[q, answerIndex] >= 5)
                {
                    ChangeStatusOfRecentSlide(REWARDSTATUS_BLACK_BALLOON, answers, zooId, tile);
                    wasBlackBalloonPossibility = true;
                }
            }
        }
        return wasBlackBalloonPossibility;
    }

    private bool ShouldAnswerBeExcludedFromRewardGiving()
    {
        return false;
    }

    /// <summary>
    /// Treats a config longer than ten characters as loaded; awsJSON is empty during a support
    /// download and after a failed one.
    /// </summary>
    public bool IsJSONGood()
    {
        if (awsJSON.Length > 10)
        {
            return true;
        }
        return false;
    }

    public string GetJSON()
    {
        return awsJSON;
    }

    public bool GetfirstTimeSeenDataSet()
    {
        return firstTimeSeenDataSet;
    }

    public void SetfirstTimeSeenDataSet(bool b)
    {
        firstTimeSeenDataSet = b;
    }

    public string GetSlideIDAtIndex (int n)
    {
        return slideID [n];
    }

    public string GetActiveSlideID ()
    {
        return slideID [currentSlideIndex];
    }

    public string GetAllSlideIDs()
    {
        return String.Join(",", slideID);
    }

    public string GetActiveSlideWorkflowID ()
    {
        return slideWorkflowID [currentSlideIndex];
    }

    public string GetActiveSlideZooniverseID ()
    {
        return slideZooniverseID [currentSlideIndex];
    }

    public string GetSlideStatusAtIndex (int n)
    {
        return slideStatus [n];
    }

    public void SetSlideStatusAtIndex (string s, int n)
    {
        slideStatus [n] = s;
    }

    public int GetActiveSlideIndex ()
    {
        return currentSlideIndex;
    }

    public void SetActiveSlideIndex (int n)
    {
        currentSlideIndex = n;
    }

    /// <summary>
    /// Advances the active slot with wraparound from 49 to 0, without checking whether the next
    /// slot is ready; GetAndSetFirstCleanBufferSlotForAnalysis does that search.
    /// </summary>
    public void MoveToNextSlide ()
    {
        Log("[Control] Moving to next slide. Current control slide: " + GetCurrentControlSlideNumber(), ZooManagerLogType.Special);
        currentSlideIndex++;
        if (currentSlideIndex >= SLIDE_BUFFER_SIZE)
        {
            currentSlideIndex = 0;
        }
    }

    /// <summary>
    /// Marks the active slot empty so GetFirstDirtyBufferSlotForNewImage can refill it. The change
    /// is persisted only by the next SaveBufferState.
    /// </summary>
    public void SetCurrentSlideDirty ()
    {
        Debug.Log ("[Analysis:r] SetCurrentSlideDirty()");
        slideStatus [currentSlideIndex] = SLIDE_BUFFER_ITEM_STATE_EMPTY;
    }

    public bool IsCurrentSlideClean ()
    {
        if (slideStatus [currentSlideIndex] == SLIDE_BUFFER_ITEM_STATE_READY)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any status other than the empty marker counts as clean, including values that are not "1";
    /// IsSlideCleanLog is the strict variant.
    /// </summary>
    public bool IsSlideClean (int index)
    {
        if (slideStatus [index] == SLIDE_BUFFER_ITEM_STATE_EMPTY)
        {
            return false;
        }
        return true;
    }

    public bool IsSlideCleanLog (int index)
    {
        if (slideStatus [index] == SLIDE_BUFFER_ITEM_STATE_READY)
        {
            return true;
        }
        return false;
    }

    public int GetBufferSize ()
    {
        return SLIDE_BUFFER_SIZE;
    }

    public string GetEmptyIndicator ()
    {
        return SLIDE_BUFFER_ITEM_STATE_EMPTY;
    }

    public string GetReadyIndicator ()
    {
        return SLIDE_BUFFER_ITEM_STATE_READY;
    }

    public int GetClassificationCount ()
    {
        return classificationCount;
    }

    private string GetSavedDataSetID ()
    {
        return lastDataSetID;
    }

    /// <summary>
    /// Returns the connectionOverride flag, whatever name is passed.
    /// </summary>
    public bool shouldForceFailRequest(string name)
    {
        if (connectionOverride)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Prefixes each message with a tag whose suffix marks a colour: none, y, g, r, o or b. Failure
    /// and Error share the red tag.
    /// </summary>
    private void Log (object message, ZooManagerLogType logType)
    {
        switch (logType)
        {
            case ZooManagerLogType.Generic:
                Debug.Log("[Analysis] " + message);       // No colour
                break;
            case ZooManagerLogType.Warning:
                Debug.Log("[Analysis:y] " + message);    // Yellow
                break;
            case ZooManagerLogType.Success:
                Debug.Log("[Analysis:g] " + message);    // Green
                break;
            case ZooManagerLogType.Failure:
                Debug.Log("[Analysis:r] " + message);    // Red
                break;
            case ZooManagerLogType.Error:
                Debug.Log("[Analysis:r] " + message);    // Red
                break;
            case ZooManagerLogType.Request:
                Debug.Log("[Analysis:o] " + message);
                break;
            case ZooManagerLogType.Special:
                Debug.Log("[Analysis:b] " + message);    // Blue
                break;
            default:
                break;
        }
    }
}
