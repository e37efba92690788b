/*
 * Reads graphics and system memory from SystemInfo and logs them with a tier name at start. When
 * ShowInfo is set, it also places a copy of textOutput under "UI Root" and rewrites that label
 * with the same figures every frame.
 */
using UnityEngine;

/// <summary>
/// Reports a quality tier worked out from the device's graphics memory.
/// </summary>
public class RunTimeProfiler : MonoBehaviour {
	
	GameObject textgo;
	dfLabel tp;
	public GameObject textOutput;
	public bool ShowInfo	=	false;

	// Use this for initialization
	void Start () {
		int graphicsMemory = SystemInfo.graphicsMemorySize;
		int systemMemory = SystemInfo.systemMemorySize;
		Debug.Log("Setting are set to "+Quality()+"\ngraphicsMemorySize = "+graphicsMemory+",   systemMemorySize = "+systemMemory);
		
		if(ShowInfo){
			textgo = (GameObject) Instantiate(textOutput);
			setRoot(textgo);
			tp = (dfLabel) textgo.GetComponent("dfLabel");
		}
	}
	
	// Update is called once per frame
	void Update () {
		int graphicsMemory = SystemInfo.graphicsMemorySize;
		int systemMemory = SystemInfo.systemMemorySize;
		if(ShowInfo){
			tp.Text = ("Setting are set to "+Quality()+"\ngraphicsMemorySize = "+graphicsMemory+",   \nsystemMemorySize = "+systemMemory);
		}
	}
	
	/// <summary>
	/// Reparents go under "UI Root" and returns that root's screen size. A null go returns (0,0).
	/// </summary>
	Vector2 setRoot(GameObject go){
		if(go){		
			GameObject uiRoot = GameObject.Find("UI Root");
			dfGUIManager dguimRoot = (dfGUIManager) uiRoot.GetComponent("dfGUIManager");
			go.transform.parent = uiRoot.transform;
			return( dguimRoot.GetScreenSize());
		}
		return(new Vector2(0,0));
	}
	
	public int QualityValue(){
		return(SystemInfo.graphicsMemorySize);
	}
	
	/// <summary>
	/// Tiers by graphics memory in MB: 200 or less is Low, 201–256 Medium, 257–512 High, and
	/// anything above that Very High.
	/// </summary>
	public string Quality(){
		int graphicsMemory = SystemInfo.graphicsMemorySize;
		if(graphicsMemory<=200) return ("Low");
		if(graphicsMemory<=256) return ("Medium");
		if(graphicsMemory<=512) return ("High");
		if(graphicsMemory<=1024) return ("Very High");
		return("Very High");
	}
}
