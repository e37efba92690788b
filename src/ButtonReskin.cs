/*
 * At start, if the screen is not in portrait orientation, swaps the sprites of the dfButton on
 * this GameObject and moves the button to a set position.
 */
using UnityEngine;

public class ButtonReskin : MonoBehaviour {

	public string backgroundSprite;
	public string focusSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public int x;
	public int y;

	void Start () 
	{
		if(Screen.orientation != ScreenOrientation.Portrait)
		{
			ApplyAltSkin();
		}
	}

	void ApplyAltSkin()
	{
		dfButton buttonComponent = gameObject.GetComponent<dfButton>();

		// An empty name leaves that state's current sprite in place, so only the states filled in
		// on the inspector change.
		if(backgroundSprite != string.Empty)
			buttonComponent.BackgroundSprite = backgroundSprite;
	
		if(focusSprite != string.Empty)
			buttonComponent.FocusSprite = focusSprite;

		if(hoverSprite != string.Empty)
			buttonComponent.HoverSprite = hoverSprite;

		if(pressedSprite != string.Empty)
			buttonComponent.PressedSprite = pressedSprite;

		if(disabledSprite != string.Empty)
			buttonComponent.DisabledSprite = disabledSprite;

		// Only x and y are replaced; z is copied from the current position.
		Vector3 currentPosition = buttonComponent.Position;

		buttonComponent.Position = new Vector3(x, y, currentPosition.z);

	}
}
