/*
 * Shows one floating word from a prefab under "UI Root" and animates it from Update. The word
 * fades in by 0.1 per frame and wobbles vertically with a decaying sine. After two seconds it
 * fades out and is destroyed. With overide set, a new request replaces any word still showing;
 * without it, the request is dropped.
 */
using UnityEngine;

public class popupWordsManager : MonoBehaviour {
	
	public GameObject wordsPopupPrefab;
	private GameObject wordsPopup;
	private GameObject dflableGO;
	private dfLabel dfl;
	private bool runningWord;
	private float timer;
	private float Rot;
	private float alphaCont;
	private float scale=1;
	/// <summary>
	/// newWordPopUpbyID indexes this array, so valid ids are 0 to 6.
	/// </summary>
	private string[] words = {"LAND IMPROVED","NICE MATCH!","DOUBLE MATCH","SUPER MATCH","POTION EARNED","FULLY UPGRADED","POTION FULL"}; 
	
	// Use this for initialization
	void Start () {
		

	}
	
	// Update is called once per frame
	void Update () {
		
		if(runningWord){
			
			if(timer>0){
				alphaCont+=0.1f;
			}
				if(alphaCont>=1){
					alphaCont = 1;
				}
		
				
				timer-=Time.deltaTime;
				animatetext();
		
				if(timer<0){
					fadeAway();
				}
			}
			
	}
	
	void fadeAway(){
		alphaCont-=0.1f;
		
		// Starting from full opacity, the fade takes about ten frames before the popup is
		// destroyed.
		if(alphaCont<0.05){
			runningWord = false;			
			Destroy(wordsPopup);
		}		
	}
	
	void animatetext(){
			
		if(dflableGO){
			Rot += Time.deltaTime*10;
			// scale shrinks by 0.9 each frame, so the stretch decays: 1, 0.9, 0.81, and about 0.35
			// after ten frames.
			dflableGO.transform.localScale = new Vector3(1,1+Mathf.Sin(Rot)*scale,1);
			scale*=0.9f;
			dfl.Opacity = alphaCont;
			}
	}	
	
	Vector2 setRoot(GameObject go){
		if(go){
			GameObject UIRoot = GameObject.Find("UI Root");
			dfGUIManager manager = (dfGUIManager)UIRoot.GetComponent("dfGUIManager");

			go.transform.parent = UIRoot.transform;
			return manager.GetScreenSize();
		}
		return new Vector2(0,0);
	}

	public void newWordPopUpbyID(int n,bool overide){
		newWordPopUp(words[n],overide);
		}
	public void newWordPopUp(string s,bool overide){
		if(wordsPopup){
			if(overide){
				// DestroyImmediate is needed so the check below already sees the object gone and a
				// replacement is created in the same call.
				Object.DestroyImmediate(wordsPopup);
			}
		}
		
		if(!wordsPopup){
			wordsPopup = (GameObject)Instantiate(wordsPopupPrefab);
			wordsPopup.name = "wordPopup_"+s;
			setRoot(wordsPopup);
			dflableGO = GameObject.Find(wordsPopup.name+"/dfLabel");
			dfl = (dfLabel)dflableGO.GetComponent("dfLabel");
			dfl.Text = s;
			dfl.Opacity = 0;
			
			// All animation state is reset for the new word, and it shows for 2 seconds before
			// fading.
			timer = 2;
			alphaCont = 0;
			scale =1;
			Rot =0;
			runningWord = true;
		
					}
		
	}
}
