using UnityEngine;

/// <summary>
/// The screenshot fade between scenes: it loads the scene it is given.
/// </summary>
public class ScreenShotLoader : MonoBehaviour {

	public void setSceneID(int id){
		Application.LoadLevel(id);
	}
}
