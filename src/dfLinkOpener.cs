using UnityEngine;

/// <summary>
/// Simple script for opening URL's when a link is clicked
/// </summary>
public class dfLinkOpener : MonoBehaviour 
{
	public void OnLinkClicked( dfRichTextLabel sender, dfMarkupTagAnchor tag ) 
	{
		Debug.Log("vufbcydinomcuifv");
		string url = tag.HRef;
		// Only links whose address starts with "http:" are opened; the check ignores case and
		// "https:" links do not match.
		if( url.ToLowerInvariant().StartsWith( "http:" ) )
			Application.OpenURL( url );
	}
}
