/*
 * Keeps a level popup over a world point each frame, animates a wobbling grow-in, and after close
 * or a 5-second timer shrinks and destroys its object; setTargetAndStuff fills in the target,
 * level number, backing and objective icon.
 */
using UnityEngine;
using System.IO;

public class TilePanelDFforge : MonoBehaviour
{
	GameManager gameManager;
	float yoffset = 0;
	float ScaleRot = 0;
	//panels
	public dfSprite topArrow;
	public dfSprite bottomArrow;
	public dfSprite freshBacking;
	public dfSprite soiledBacking;
	public dfLabel title;
	public dfLabel levelNumber;
	//need for 5
	public dfSprite[] icons = new dfSprite[5];
	
	dfPanel _panel;
	int i_objectiveMode = 0;
	string TitleText = "LEVEL";
	Vector3 Target = new Vector3(0.0f,60.0f,0.0f);
	bool shouldscaleUp = true;
	float speed = 9.01f;
	float degradation = 1;
	float timer = 5;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		placeInWorld();
		scaleUP();
		timer -= Time.deltaTime;
		if(timer< 0) {
			close();
			timer = 5;
		}
	}
	
	void scaleUP()
	{
		if(shouldscaleUp){
			ScaleRot += Time.deltaTime*speed;
			// Width grows as 1 - degradation while height swings around it with amplitude
			// degradation, which decays 6% per frame so the wobble settles at scale 1.
			transform.localScale = new Vector3(1-degradation, Mathf.Abs(1-degradation  + Mathf.Sin(ScaleRot) * degradation),1);
			degradation *= 0.94f;
		}
		else
		{
			transform.localScale = new Vector3(degradation, degradation,1);
			// After close, degradation restarts at 1 and drops 40% per frame, falling below 0.01
			// on the tenth frame, when the object is destroyed.
			degradation *= 0.6f;
			if(degradation<0.01)
			{
				Destroy(gameObject);
			}
		}
	}
	
	void placeInWorld()
	{
		Vector3 awpos = Camera.main.WorldToScreenPoint(Target);
		// Screen pixels map to x in -0.5..0.5 and y in -1..1; a target above 0.4 moves the panel
		// below it and shows the top arrow.
		float Xpos = awpos.x/Screen.width - 0.5f;
		float Ypos = awpos.y/Screen.height * 2.0f - 1.0f;
		yoffset = 0.07f;
		topArrow.IsVisible = false;
		bottomArrow.IsVisible = true;
		if(Ypos>0.4f)
		{
			yoffset = -0.602083f;
			topArrow.IsVisible = true;
			bottomArrow.IsVisible = false;
		}
		transform.position = new Vector3(Xpos,Ypos + yoffset , 0.0f);
	}
	
	public void setTargetAndStuff(Vector3 t , int col, int row)
	{
		title.Text = TitleText;
		Target = t;
		gameManager = GameManager.instance;
		int[] levelinfo = gameManager.getNextReversiLevelIDForTile(col, row);
		
		string ln = string.Empty;
		// Zero-pads to three digits: 7 becomes 007, 42 becomes 042.
		if(levelinfo[0] < 100) ln = "0";
		if(levelinfo[0] < 10) ln = "00";
		
		string lnId = ln + levelinfo[0].ToString();
		levelNumber.Text = lnId;
		
		if(levelinfo[1] == 0) {
			freshBacking.IsVisible = true;
			soiledBacking.IsVisible = false;
		}
		if(levelinfo[1] == 1) {
			freshBacking.IsVisible = false;
			soiledBacking.IsVisible = true;
		}
		
		// Objective mode 1 to 5 selects icons 0 to 4; mode 0 hides every icon.
		int iconNumber = LoadLevel(levelinfo[0]) -1;
		
		for(int i = 0 ; i < 5 ; i++)
		{
			if(i == iconNumber) {
				icons[i].IsVisible = true;
			}
			else{
				icons[i].IsVisible = false;
			}
		}

	}
	
	public int LoadLevel(int levelProgress)
	{	
		try
		{
			TextAsset t = new TextAsset();             														
			t = (TextAsset)Resources.Load("Levels Linear 1/reversilevel"+levelProgress.ToString(),typeof(TextAsset));
			
			string s;
			using (var reader = new StringReader(t.text))
			{
				 s = reader.ReadLine();
				 // Only the first character of the first line is parsed as the mode.
				 i_objectiveMode = int.Parse(s.Remove(1));
				 reader.Close();
			}
			
			if(i_objectiveMode>0)
			{
				return i_objectiveMode;
			}		
			else return 0;
		}
		catch (IOException e)
		{
			Debug.Log(e.Message);
			return 0;
		}	
	}

	public void close()
	{
		degradation = 1;
		shouldscaleUp = false;
	}
}
