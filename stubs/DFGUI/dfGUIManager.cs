// Stand-in for Daikon Forge GUI (DFGUI): the manager on the "UI Root" object. It keeps the fixed
// design size and gives the screen size in UI units (the fixed height, the width following the
// screen's aspect ratio).
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
	public int FixedWidth = 640;
	public int FixedHeight = 960;

	public Vector2 GetScreenSize()
	{
		float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : (float)FixedWidth / FixedHeight;
		return new Vector2(FixedHeight * aspect, FixedHeight);
	}
}
