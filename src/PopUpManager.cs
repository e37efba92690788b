using UnityEngine;

/// <summary>
/// Base of each scene's popup manager. A popup's PopUpChild reports its buttons and moments here;
/// every scene's manager overrides only the calls it handles, the rest do nothing.
/// </summary>
public class PopUpManager : MonoBehaviour {

	public virtual bool openPopUp(string id){
		return false;
	}
	
	public virtual void closePopUpWithID(string id){
	}
	
	/// <summary>
	/// TrueFalseOrNill: 0 okay, 1 yes, 2 no.
	/// </summary>
	public virtual void popUpDissmissedByUser(string name, int TrueFalseOrNill){
	}
	
	/// <summary>
	/// A numbered button of the popup.
	/// </summary>
	public virtual void popUpDissmissedByUserALT(string name, int ID){
	}
	
	public virtual void popUpEnded(string name){
	}
	
	public virtual void popUpCustomTrigger(string name){
	}
}
