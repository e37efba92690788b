using UnityEngine;
using System.Collections;

/// <summary>
/// The script on a popup: its buttons call these methods (event bindings), and it hands them on to
/// the scene's PopUpManager with the popup's name. Okay, yes and no close the popup: it plays its
/// "SlideOut" tween when it has one, and at the end of it the popup has ended and is removed. A
/// numbered button only reports its ID and leaves the popup open. In a scene with no popup manager
/// the popup only closes.
/// </summary>
public class PopUpChild : MonoBehaviour {

	//the manager to report to; when none is set the scene's popup manager is found
	public PopUpManager popUpManager;
	
	//seconds from opening to the custom moment (the BlackOut popup at full black), below 0 for none;
	//the popup closes after it
	public float customTriggerTime = -1;
	
	bool closing = false;
	
	void Start () {
		if(customTriggerTime >= 0){
			StartCoroutine(CustomTrigger());
		}
	}
	
	PopUpManager manager(){
		if(!popUpManager){
			popUpManager = (PopUpManager)FindObjectOfType(typeof(PopUpManager));
		}
		return popUpManager;
	}
	
	public void popUpDissmissedByUserOKAY(){
		dismiss(0);
	}
	
	public void popUpDissmissedByUserYES(){
		dismiss(1);
	}
	
	public void popUpDissmissedByUserNO(){
		dismiss(2);
	}
	
	public void popUpDissmissedByUserALT(int ID){
		if(manager()){
			popUpManager.popUpDissmissedByUserALT(gameObject.name, ID);
		}
	}
	
	void dismiss(int TrueFalseOrNill){
		if(closing){
			return;
		}
		if(manager()){
			popUpManager.popUpDissmissedByUser(gameObject.name, TrueFalseOrNill);
		}
		playTweenWithName("SlideOut");
	}
	
	IEnumerator CustomTrigger(){
		yield return new WaitForSeconds(customTriggerTime);
		if(manager()){
			popUpManager.popUpCustomTrigger(gameObject.name);
		}
		playTweenWithName("SlideOut");
	}
	
	/// <summary>
	/// Plays every tween of the popup with that name. "SlideOut" closes the popup: it ends when the
	/// longest of them is done, at once when there is none.
	/// </summary>
	public void playTweenWithName(string tweenName){
		float length = 0;
		foreach(dfTweenBase tween in GetComponentsInChildren<dfTweenBase>()){
			if(tween.TweenName == tweenName){
				tween.Play();
				length = Mathf.Max(length, tween.StartDelay + tween.Length);
			}
		}
		if(tweenName == "SlideOut" && !closing){
			closing = true;
			StartCoroutine(EndAfter(length));
		}
	}
	
	IEnumerator EndAfter(float seconds){
		if(seconds > 0){
			yield return new WaitForSeconds(seconds);
		}
		if(manager()){
			popUpManager.popUpEnded(gameObject.name);
		}
		Destroy(gameObject);
	}
}
