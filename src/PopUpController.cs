/*
 * Drives an achievement popup. On Start it copies the current achievement's text, sprite name and
 * ID from the AchievementsManager object into its Title and Icon children. Every frame it
 * stretches to the screen width and, in the Analysis scenes, resizes against the background panel.
 * shareToFaceBook posts the stored achievement through FBManager, or starts a login.
 */
using UnityEngine;

public class PopUpController : MonoBehaviour {

	GameObject AchievementsGO;
	AchievementsManager am;
	
	dfLabel MainText;
	dfSprite MainIcon;
	
	string StoredText;
	
	int CurrentID;

	void Start () 
	{
		AchievementsGO = GameObject.Find("AchievementsManager");
		if(AchievementsGO)
		{
			am = (AchievementsManager)AchievementsGO.GetComponent("AchievementsManager");
			
			setText(am.getAchievementtext());
			setImage(am.getAchievementImage());	
			CurrentID = am.getAchievementID();
		}
	}
	
	/// <summary>
	/// Looks up the panel and UI Root every frame, so the popup follows screen size changes; an
	/// object named UI Root must exist.
	/// </summary>
	void Update () 
	{
		dfPanel mainPanel = (dfPanel)gameObject.GetComponent("dfPanel");
		
		GameObject go = GameObject.Find("UI Root");
		dfGUIManager root = (dfGUIManager)go.GetComponent("dfGUIManager");
		
		mainPanel.Width = root.GetScreenSize().x;
		
		//Using the Analysis UI achievements
		if(Application.loadedLevelName == "Analysis" || Application.loadedLevelName == "Analysis_Tutorial"){
			dfPanel panelMainBg = GameObject.Find("panelMainBg").GetComponent<dfPanel>();
			
			ResizeAnalysisAchievement(mainPanel, panelMainBg);
		}
	}
	
	
	
	/// <summary>
	/// Sets the popup to the container's full width and one eighth of its height, so a 1280 x 720
	/// container gives 1280 x 90. It then squares the first child sprite by copying its height into
	/// its width.
	/// </summary>
	void ResizeAnalysisAchievement(dfPanel achievementPanel, dfPanel containerPanel){
		
		// Resize panel to the container's width and an eighth of its height
		
		Vector2 size = achievementPanel.Size;
		
		float newHeight = 0.0f;
		
		newHeight = containerPanel.Height / 8;
		
		Vector2 newSize = size;
		newSize.x = containerPanel.Width;
		newSize.y = newHeight;
		
		achievementPanel.Size = newSize;
		
		dfSprite icon = GetComponentInChildren<dfSprite>();
		icon.Width = icon.Height;
	}
	
	public void setText(string s)
	{
		StoredText = s;
		GameObject go = GameObject.Find(gameObject.name+"/Title");
		MainText = (dfLabel)go.GetComponent("dfLabel");
		MainText.Text = StoredText;
	}
	
	public void setImage(string s)
	{
		StoredText = s;
		GameObject go = GameObject.Find(gameObject.name+"/Icon");
		MainIcon = (dfSprite)go.GetComponent("dfSprite");
		MainIcon.SpriteName = s;
	}
	
	public void kill()
	{
		Destroy(gameObject);
	}
	
	void shouldShareShow()
	{
		GameObject go = GameObject.Find("FBManager");
		FBManager fbm = (FBManager)go.GetComponent("FBManager");
		
		GameObject shareButtonGO = GameObject.Find(gameObject.name+"/Share");
		if(shareButtonGO)
		{
			dfButton shareButton = (dfButton)shareButtonGO.GetComponent("dfButton");
		
		if(fbm.isLoggedIn()){
			shareButton.Show();
		}else{
			shareButton.Hide();
		}
		}
	}
	
	
	public void shareToFaceBook()
	{
		GameObject go = GameObject.Find("FBManager");
		
		FBManager fbm = (FBManager)go.GetComponent("FBManager");
		
		if(fbm.isLoggedIn()){
			// am is set only when Start found AchievementsManager. When logged out, this starts a
			// login without queuing the post, so sharing takes a second press.
			fbm.sendAchievementToWall(am.getAchievementStringtoPost(CurrentID), CurrentID);
		}else{
			fbm.ConnectToggle();
		}
		
	}
}
