/*
 * Sets this object's dfLabel disabled colour to black once, when Start runs.
 */
using UnityEngine;

public class LabelDisabledColour : MonoBehaviour {
	
	private dfLabel dfl_thisLabel;
	
	void Start () {
		dfl_thisLabel = GetComponent<dfLabel>();
		dfl_thisLabel.DisabledColor = Color.black;
	}
	
	void Update () {
	}
}
