/*
 * Breaks one rich text label's text at each "<split>" marker into child labels made from rtgo and
 * stacked vertically, then shows only pieces whose world y lies inside a narrow band. Start builds
 * the pieces and removes the original label. Update re-stacks them for ten frames, then only
 * toggles visibility.
 */
using UnityEngine;
using System;


/// <summary>
/// Splits a Long Rich Text Label into several smaller segments
/// This lets us loop vetically
/// </summary>
public class RichTextDivider : MonoBehaviour {

	public dfRichTextLabel t;
	public GameObject rtgo;
	int numberofObjects;
	int cycles = 0;
	/// <summary>
	/// These parallel arrays are indexed by segment number and hold at most 100 segments.
	/// </summary>
	GameObject[] newText = new GameObject[100];
	dfRichTextLabel[] nt = new dfRichTextLabel[100];
	float[] sectionheights = new float[100];
	
	// Use this for initialization
	void Start () {
		string search = "<split>";
		TextAsset asset = (TextAsset)Resources.Load( "Text/TermsAndConditions" );
		string fullText = asset.text;

		string[] result = t.Text.Split(new string[] { search }, System.StringSplitOptions.None);

		float ypos = 0;

		DestroyImmediate(t);

		numberofObjects = result.Length;
		for(int i = 0;i<numberofObjects; i++){
			newText[i] = (GameObject) Instantiate(rtgo);
			nt[i] = (dfRichTextLabel)newText[i].GetComponent("dfRichTextLabel");

			// Split drops the marker, so it is put back in front of every piece, including the
			// first.
			nt[i].Text = search+result[i];
			newText[i].transform.parent = gameObject.transform;
			newText[i].name = "part_"+i;
			Vector3 v=new Vector3(125,ypos,0);
			nt[i].Position = v;
			ypos -= nt[i].Height;

			nt[i].Anchor = dfAnchorStyle.Top| dfAnchorStyle.CenterHorizontal;
		}

	}
	
	// Update is called once per frame
	void Update () {

		if(cycles < 10){
			float ypos = -500;
			for(int i = 0;i<numberofObjects; i++){
				Vector2 v=new Vector2(-nt[i].Width/2f,ypos);
				nt[i].Position = v;
				Debug.Log(""+i+"nt[i].Height"+(nt[i].Height/1200));
				// This is the height of the band in which the piece is shown. A Height of 600
				// gives 1.4 + 0.5 = 1.9, so the piece shows while its y is between 98 and 101.9.
				sectionheights[i] = (1.4f + (nt[i].Height/1200));
				ypos -= nt[i].Height;
				
				nt[i].Anchor = dfAnchorStyle.Top| dfAnchorStyle.CenterHorizontal;
			}
			cycles ++;
		}else{
			for(int i = 0;i<numberofObjects; i++){
				
				if((newText[i].transform.position.y > 98) && (newText[i].transform.position.y < 100 +sectionheights[i])){
					nt[i].IsVisible = true;
				}else{
					nt[i].IsVisible = false;
				}
			}
		}
	}
}
