/*
 * Posts progress to Facebook through FBManager, choosing the post kind from the loaded scene name,
 * the achievementShare flag and UseNameToID. When logged in it sends at once. Otherwise it maps
 * the same cases to a type string and hands it to ConnectToggleAndWaitAndSendPost, which sends the
 * post after login.
 */
using UnityEngine;

public class FaceBookShareButton : MonoBehaviour {
	
	private GameObject fbmGO;
	private FBManager fbm;
	private dfButton button;
	
	private int idToSend = 0;
	private string stringtoSend = string.Empty;
	
	public bool achievementShare = false;
	
	public bool UseNameToID = false;

	// Use this for initialization
	void Start () {
		
		
		fbmGO = GameObject.Find("FBManager");
		
		fbm = (FBManager)fbmGO.GetComponent("FBManager");
		
		button = (dfButton)gameObject.GetComponent("dfButton");
		
		if(fbm.isLoggedIn()){
			button.Show();
		}else{
			button.Hide();
		}
		
		// Outside the Analysis scene the button is shown even when logged out; a click then starts
		// login.
		if(Application.loadedLevelName != "Analysis"){
			button.Show();
		}
	}
	
	public void setString(string s)
	{
		stringtoSend = s;
	}
	
	public void setType(int i)
	{
		idToSend = i;
	}
	
	public void setIsAchievement(bool b)
	{
		achievementShare = b;
	}
	

	
	public void ShareToFaceBook()
	{
		button.IsInteractive = false;
		button.Opacity = 0.3f;
		fbmGO = GameObject.Find("FBManager");
		
		fbm = (FBManager)fbmGO.GetComponent("FBManager");
		
		if(fbm.isLoggedIn()){
			
			if(Application.loadedLevelName == "Reversi-NewUI")
			{
				fbm.sendLevelProgressToWall(stringtoSend, idToSend);
			}
		
			if(Application.loadedLevelName == "Analysis" || Application.loadedLevelName == "Analysis_Tutorial")
			{
				fbm.sendSlideProgressToWall(idToSend);
			}
		
			// These checks are independent, so one click can send more than one post; an
			// achievement button in the Reversi-NewUI scene sends both a level post and an
			// achievement post.
			if(achievementShare)
			{
				fbm.sendAchievementToWall(stringtoSend, idToSend);
			}		
			
			if(UseNameToID)
			{
				if(gameObject.name == "endofworld")
				{
					fbm.sendEndofWorldToWall(stringtoSend, idToSend);
				}
				if(gameObject.name == "test")
				{
					fbm.sendEndofWorldToWall(stringtoSend, idToSend);
				}
			}
		}else{
			string t = Application.loadedLevelName;
			// Later checks override earlier ones, so UseNameToID wins over achievementShare, which
			// wins over the scene; an empty type queues a post that sendPostThatIsWaiting cannot
			// send.
			string type = string.Empty;
			
			if(t == "Reversi-NewUI")
			{
				type = "Reversi";
			}
		
			if(t == "Analysis" || Application.loadedLevelName == "Analysis_Tutorial")
			{
				type = "Analysis";
			}
		
			if(achievementShare)
			{
				type = "Achievement";
			}		
			
			if(UseNameToID)
			{
				type = "GOnameID";
			}
		
			fbm.ConnectToggleAndWaitAndSendPost(type,stringtoSend, idToSend);
		
		}
	}
}
