/*
 * Sends analytics events to KISSmetrics as HTTP GET requests and stays alive across scene loads.
 * Each send method fills a property dictionary and passes it to Record. Record adds the identity
 * and event name, BuildUrl turns the pairs into a query string, and the SendRequest coroutine
 * fires the request and logs the result. An identity has to be set first, by setandSaveTempID or
 * the debug path in Start, otherwise Record and Set throw MissingIdentityException.
 */
using UnityEngine;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using PreviewLabs;

public class KISSmetricsClient : MonoBehaviour
{ 
	//For Temporary Tracking without user logging in :
	private const string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
	/// <summary>
	/// When true, Start assigns a random test identity, and the time and level events report random
	/// values instead of real ones.
	/// </summary>
	private bool DEBUGGING = false;

	private string identity;
	private string RandomID;
	private string apiKey = "YOUR_KISSMETRICS_API_KEY";
	private GameManager gameManager;

	void Awake ()
	{
		// Persisting the object keeps the identity and any running request coroutines alive
		// through scene changes.
		DontDestroyOnLoad(transform.gameObject);
	}

	void Start()
	{
		gameManager = GameManager.instance;
		if(DEBUGGING){
			for(int i = 0; i<80; i++){
				// IDs are 20 to 27 characters long, since the integer Random.Range excludes its
				// upper bound.
				RandomID = "TEST_Random_ID_" + RandomString(20+Random.Range(0,8));
				identity = RandomID;
			}
		}
	}
	//**********InGameEvents :
	public void sendFirstPlay()
	{
		Record("Played for first time");
	}
	public void sendOnStartOfGameinNewDay()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		int daysSinceFirstPlay = GameManager.instance.daysSinceFirstPlay;
		// Nothing is sent on the first day; on day 3 the value sent is "3".
		if (daysSinceFirstPlay > 0) {
			propSet.Add ("Retention in day's", daysSinceFirstPlay.ToString());
			Record ("Retention", propSet);
		}
	}
	public void sendOnStartOfGame()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		int playCount = GameManager.instance.CurrentPlayCountFOREVER; //only counts GamePlay hence should be inside world scene.
		propSet.Add ("Total Number ofPlays", playCount.ToString());
		Record ("Opened game", propSet);
	}
	public void sendOnEndofGame()
	{
		sendSessionTime();
	}
	public void sendinGameTime()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		// Seconds since startup, truncated: 125.9 becomes 125.
		int timeSpentInGame = (int) Time.unscaledTime;
		if(DEBUGGING){
			timeSpentInGame  = Random.Range(120 , 460);
		}
		propSet.Add ("Time spent in game",timeSpentInGame.ToString());
		Record ("Closed", propSet);
	}
	public void sendSessionTime()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		float endTime = Time.time;
		// For example, Time.time 300.7 with resumeTime 120.2 gives 180.5, which is sent as 180.
		int sessionLength = (int) (endTime - GameManager.instance.resumeTime);
		propSet.Add ("Length of this session", sessionLength.ToString());

		int timeSpentInGame = (int) Time.unscaledTime;
		propSet.Add ("Time spent in game",timeSpentInGame.ToString());
		Record ("Closed", propSet);
	}
	public void sendSlidesAnalysed()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();

		propSet.Add ("Number of slides Analysed", gameManager.slidesAnalysed.ToString());
		Record ("Slide Analysed", propSet);
	}

	public void sendReversiLevel()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		string level = "" + (gameManager.reversiLevelsWon);
		if(DEBUGGING){
			level  = "" + Random.Range(30 , 60);
		}
		propSet.Add ("Highest level achieved",level );
		Record ("Reversi level complete", propSet);
	}
	public void sendTimeSpentInAnalysis(float duration)
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		// The cast truncates, so 42.9 seconds is sent as "42".
		propSet.Add ("Time spent in Analysis" ,(int)duration+"" );
		Record ("Analysis session completed", propSet);
	}

	public void sendReversiLevelWon()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		int level = gameManager.GetReversiServedLevel();

		// A served level of zero or less sends no event.
		if(level > 0)
		{
			propSet.Add ("Level number", level.ToString());
			Record ("Reversi level won", propSet);
		}
	}
	public void sendReversiLevelLost()
	{
		Dictionary<string, string> propSet = new Dictionary<string, string> ();
		int level = gameManager.GetReversiServedLevel();
		
		if(level>0)
		{
			propSet.Add ("Level number", level.ToString());
			Record ("Reversi level lost", propSet);
		}
	}

	private string RandomString(int size)
	{
		var randomString = new char[size];
		
		for (var i = 0; i < size; i++)
		{
			randomString[i] = _chars[Random.Range(0, _chars.Length)];
		}
		return new string(randomString);
	}


	/// <summary>
	/// Reuses the RandomID stored in Prefs if there is one, else generates a new one, then saves it
	/// so later sessions keep the same identity.
	/// </summary>
	public void setandSaveTempID()
	{
		LoadPrefs();
		identity = RandomID;
		SavePrefs();
	}
	public void SetIdentity(string s)
	{
	}


	/// <summary>
	/// Sends an alias request linking the two identities, with no tracking or identity check.
	/// </summary>
	public void Alias(string identity1, string identity2) 
	{
		
		Dictionary<string,string> properties = new Dictionary<string,string>();
		
		properties.Add( "_p", identity1);
		properties.Add( "_n", identity2);
		
		string url = BuildUrl( "a", properties );
		
		StartCoroutine( SendRequest( url ) );
	}

	public void Record(string name)
	{
		Dictionary<string,string> properties = new Dictionary<string,string>();
		
		Record(name, properties);
	}
	
	//Preparing the Record call on the end. Build the URL!
	public void Record(string name, Dictionary<string, string> data ) 
	{
		if(GameManager.instance.trackingOn)
		{
			if (identity == null) {
				throw new MissingIdentityException();
			}
			
			data.Add ( "_p", identity ); // Identity will be encoded on the BuildUrl method
			data.Add ( "_n", name );
			
			try {
				string url = BuildUrl ( "e", data );
				StartCoroutine( SendRequest( url ) );
			} catch (System.Exception) {
			}
		}
	}
	
	/// <summary>
	/// Joins the escaped key=value pairs with "&amp;" in dictionary enumeration order and appends
	/// them after the action path and "_k" key parameter.
	/// </summary>
	private string BuildUrl(string action, Dictionary<string,string> data )
	{
		bool isFirst = true;		
		StringBuilder sb = new StringBuilder();
		
		foreach (string k in data.Keys)
		{
			if (!isFirst) 
			{
				sb.Append("&");
			}

			sb.Append(WWW.EscapeURL(k) + "="+ WWW.EscapeURL(data[k]) );
			isFirst = false;
		}

		//HTTP
		string url = "http://trk.kissmetrics.com/"+ action +"?_k="+ apiKey + "&" + sb.ToString();

		return url;
	}
	
	/// <summary>
	/// Unlike Record, this runs even with tracking off and wraps failures in KISSmetricsException
	/// instead of swallowing them.
	/// </summary>
	public void Set(Dictionary<string,string> data)
	{
		if ( identity == null) 
		{
			throw new MissingIdentityException();
		}
		data.Add ("_p", identity); // Identity will be encoded on the BuildUrl method
		
		try 
		{
			string url = BuildUrl( "s", data );
			StartCoroutine( SendRequest( url ) ); 
		} 
		catch (System.Exception e) 
		{
			throw new KISSmetricsException( e );
		}
	}

	IEnumerator SendRequest( string urlForAction )
	{
		WWW www = new WWW( urlForAction );
		yield return www;

		// A null or empty error counts as success; the outcome is only logged and failed requests
		// are not retried.
		if (www.error == null || www.error == string.Empty)
		{
			Debug.Log("Sending to Kiss successfully");
		}
		else
		{
			Debug.Log("Sending to Kiss UN-successfully");
		}
		www.Dispose();
	}
	private void LoadPrefs()
	{
		RandomID = Prefs.GetString("RandomID", "Random_ID_" + RandomString(20+Random.Range(0,8)) );
	}
	private void SavePrefs()
	{
		Prefs.SetString("RandomID", RandomID);
	}
}
