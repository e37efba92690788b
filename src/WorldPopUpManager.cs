/*
 * Creates and tracks the world screen's popups from prefabs, keyed by the string id passed to
 * openPopUp: alerts, potion award panels, tutorial panels and end-of-game screens. Each kind keeps
 * its live instance in one field and creates a new one only while that field is empty, so a repeat
 * request is refused while one is showing. Text comes from the paired title/text arrays here and
 * is written into the spawned hierarchy through name-path lookups. Dismissals, endings and custom
 * triggers are passed on to WorldManager, and ending the match-three alert queues the upgrade-tile
 * alert through the Update timer.
 */
using UnityEngine;

public class WorldPopUpManager : PopUpManager {

			public WorldManager worldManager;
			
		//store text in one spot
			private TextStore textstore;
		
		public GameObject AlertPopupPrefabMatchThree;
		public GameObject AlertPopupPrefab;
		private GameObject AlertPopUp;
		/// <summary>
		/// AlertTitle and AlertText are indexed together by openPopUpAlert's n, from 0 to 3, and
		/// the entry order must match the indices openPopUp passes.
		/// </summary>
		private string[] AlertTitle = {"oh no!","WOW","3 in a row","Keep Upgrading!"};
		private string[] AlertText = {"Your analysis wasn't good, so now you lose a potion", "You've reached the maximum amount of this potion.","You got three matching colours. \nHave an extra upgrade!","Restore the Odd's world by upgrading all the squares to red."};
		
		public GameObject AwardPopupPrefab;
		public GameObject noPotionPopup;
		private GameObject AwardPopUp;
		/// <summary>
		/// Index 0 is the gift text and 4 the analysed text; ids ending in a digit select an entry
		/// directly by that digit.
		/// </summary>
		private string[] PotionAwardTitle = {"Here You Go!","p1","p2","p3","Well Analysed!"};
		private string[] PotionAwardText = {"Here's a gift from the odds to help you today.","Use Freeze on an Odd to ensure they cannot be changed again.","Use Recover on any Odd that has already been turned to stone.","Use Splash on an Odd to energize every surrounding Odd.","Great Work! Your analysis has matched others around the world. Every time this happens you'll get more potions to use."};
		
		
		private float worldTutorialStage;
		
		/// <summary>
		/// Delayed-show queue: while WaitToshow is set, Update counts timetowait down and then
		/// opens nameofpopuptoshow once.
		/// </summary>
		private bool WaitToshow = false;
		
		private float timetowait = 2;
		
		public GameObject[] TutorialPopUps;
		private GameObject MainTutorialPopUP;
		private PopUpChild MainTutorialPopUPscript;
		
		/// <summary>
		/// openPopUpTutorial indexes these by popup name, not by its n, which only picks the
		/// prefab.
		/// </summary>
		private string[] TutorialTitle = {"","You're out of potions!","Potion Bonus Available!","You're off the Grid","Waiting for Match Results..."};
		private string[] TutorialText = {"Tap on the square below to use a potion and upgrade the land.","Tap to get more by analysing another slide, or wait a few minutes for a refill.","Tap to collect.","Connect to a WiFi or data network for a chance to get potions.","Bonus potions appear here if you match."};
		
		private string nameofpopuptoshow = "";
		
		//End game things
		private GameObject GameResetPopUP;
		public GameObject GameResetPopUPprefab;
		private GameObject GameResetPopUPSure;
		public GameObject GameResetPopUPSureprefab;
		
		private GameObject BlackOutPopUP;
		public GameObject BlackOutPopUPprefab;
		
		private GameObject RestartAwardPopUP;
		public GameObject RestartAwardPopUPprefab;
		
	void Update(){
		if(WaitToshow){
			timetowait-=Time.deltaTime;
				if(timetowait<0){
						
					// Only one queued name is held, so a later request made before this fires
					// replaces the earlier one.
					openPopUp(nameofpopuptoshow);
					nameofpopuptoshow = "";
					WaitToshow = false;
					}
			
			}
		}

	public override bool openPopUp(string id){
		bool found = false;
	
		string fullname = id;
		// gateName1 drops the last two characters and gateName2 keeps the first eight, e.g.
		// "GiftPopUP_3" gives "GiftPopUP" and "GiftPopU".
		string gateName1 =fullname.Substring(0, fullname.Length-2);
		string gateName2 =fullname.Substring(0, 8);
		string[] gatecheckID =fullname.Split("_"[0]);
		
		Debug.Log("TRY a popup with ID gatecheckName"+gateName2);
		// The last character is parsed as the award index, e.g. "balloontapped_2" gives 2; each
		// prefix branch tests both full names, so either prefix can reach either award type.
		if(gateName2=="GiftPopU" ){
			int ID =  int.Parse(fullname.Substring(fullname.Length-1));
			if(gateName1=="balloontapped"){
				found =  openPopUp_ReversiPotion(ID,fullname,"balloon");
				}
			if(gateName1=="GiftPopUP"){
				found =  openPopUp_ReversiPotion(ID,fullname,"TextGift");
				}
			}
			if(gateName2=="balloont"){
				int ID =  int.Parse(fullname.Substring(fullname.Length-1));
				if(gateName1=="balloontapped"){
					found =  openPopUp_ReversiPotion(ID,fullname,"balloon");
					}
				if(gateName1=="GiftPopUP"){
					found =  openPopUp_ReversiPotion(ID,fullname,"TextGift");
					}
			
			}
				
		if(gatecheckID.Length>0){
			// Ids of the form "AlertPopUp_<kind>" are matched on the part after the first
			// underscore.
			if(gatecheckID[0]=="AlertPopUp"){
				if(gatecheckID[1]=="blackBalloon") found =  openPopUpAlert(0,"AlertPopUp_blackBalloon",AlertPopupPrefab);
				if(gatecheckID[1]=="MaxPotionsReached")found =  openPopUpAlert(1,"AlertPopUp_MaxPotionsReached",AlertPopupPrefab);
				// The gift and well-analysed alerts reuse the award panel rather than the alert
				// prefab, with text indices 0 and 4.
				if(gatecheckID[1]=="5GiftyPotions")found =  openPopUp_ReversiPotion(0,"AlertPopUp_5GiftyPotions","TextGift");
				if(gatecheckID[1]=="WellAnalysed")found =  openPopUp_ReversiPotion(4,"AlertPopUp_WellAnalysed","TextAnalysed");
				
				// matchThree and UpGradeTile share the match-three prefab; openPopUpAlert swaps
				// its inner panels for UpGradeTile.
				if(gatecheckID[1]=="matchThree")found =  openPopUpAlert(2,"AlertPopUp_matchThree",AlertPopupPrefabMatchThree);
				if(gatecheckID[1]=="UpGradeTile")found =  openPopUpAlert(3,"AlertPopUp_UpGradeTile",AlertPopupPrefabMatchThree);
				
				}
			}
			
		// Tutorial ids report false even when a panel was created; noPotionsLeftPopUp and
		// TutorialA use prefab 0 and the other three use prefab 1.
		if(id=="noPotionsLeftPopUp"){
			found =  openPopUpTutorial(0,fullname);
			found = false;
			}
	
		if(id=="TutorialA"){
			found = openPopUpTutorial(0,fullname);
			found = false;
			}
		if(id=="TutorialPotionAwards"){
			found = openPopUpTutorial(1,fullname);
			found = false;
			}
		if(id=="OfflineExplanation"){
			found = openPopUpTutorial(1,fullname);
			found = false;
			}
		if(id=="SlideComparisonExplanation"){
			found = openPopUpTutorial(1,fullname);
			found = false;
			}
		
		//popups related to end of game.
		
		if(id=="ResetPopUp"){
			found = openEndofGamePopUp(fullname);
			}
		if(id=="ResetPopUpSure"){
			found = openEndofGamePopUp(fullname);
			}
		if(id=="BlackOut"){
			found = blackoutPopUp(fullname);
			}
			
		if(id=="RestartAward"){
			found = restartawardpopUp(fullname);
			}

		// Runs after every request and re-parents every live popup to "UI Root" each time; alerts
		// and awards also get their panel widened to the GUI screen width.
		setRootAndScale(AlertPopUp);
		setRootAndScale(AwardPopUp);
		
		setRoot(GameResetPopUP);
		setRoot(GameResetPopUPSure);
		
		setRoot(BlackOutPopUP);
		
		setRoot(RestartAwardPopUP);
			

		return found;
		
		
		}
	
	/// <summary>
	/// Null or destroyed objects are skipped through Unity's bool conversion.
	/// </summary>
	void setRoot(GameObject go){
		if(go){
			GameObject UIRoot = GameObject.Find("UI Root");
			go.transform.parent = UIRoot.transform;
			}
		}
	void setRootAndScale(GameObject go){
		if(go){
			GameObject UIRoot = GameObject.Find("UI Root");
			dfGUIManager manager = (dfGUIManager)UIRoot.GetComponent("dfGUIManager");
			dfPanel panel = (dfPanel)go.GetComponent("dfPanel");

			go.transform.parent = UIRoot.transform;
			panel.Width = manager.GetScreenSize().x;
			}
		
		}
	
	public override void closePopUpWithID(string id){
		// Only these two tutorials slide out when closed; any other id is ignored.
		if(id=="TutorialA" || id == "TutorialPotionAwards"){
			GameObject go = GameObject.Find(id);
			if(go){
				((PopUpChild)go.GetComponent("PopUpChild")).playTweenWithName("SlideOut");
				}
			}
	}
	
	public override void popUpDissmissedByUser(string name, int TrueFalseOrNill){
		Debug.Log("WORLD popUp Dissmissed By User");
		//kind of a scrappy way to do it
		if(TrueFalseOrNill==0){
			// Code 0 is a plain dismissal, and codes 1 and 2 report a choice to WorldManager as
			// true and false.
			worldManager.popupDissmissed(name);
			}
		if(TrueFalseOrNill==1){
			worldManager.popupDissmissedOptions(name,true);
			}
		if(TrueFalseOrNill==2){
			worldManager.popupDissmissedOptions(name,false);
			}
	}
	
	public override void popUpEnded(string name){
		Debug.Log("popUpEnded");
		worldManager.popUpEnded(name);
		// Chains the upgrade hint one second after the match-three alert finishes, through the
		// Update countdown.
		if(name == "AlertPopUp_matchThree"){
			WaitToshow = true;
			nameofpopuptoshow = "AlertPopUp_UpGradeTile";
			timetowait = 1;
			}
	}
	
	public override void popUpCustomTrigger(string name){
		
		worldManager.popUpCustomTrigger(name);
	}
	
	private bool openPopUpAlert(int n,string name,GameObject gop){
	// While an alert instance still exists, a new request returns false and nothing is shown.
	if(!AlertPopUp){
		AlertPopUp = (GameObject)Instantiate(gop);
		AlertPopUp.name = name;
		
		// The child paths start with the instance name, so the rename must come first; these
		// lookups run before openPopUp re-parents the alert under "UI Root".
		SetTextOfObject(name+"/Body_Text",AlertText[n]);
		SetTextOfObject(name+"/Title_Text",AlertTitle[n]);
		
		
		dfPanel panel = (dfPanel)AlertPopUp.GetComponent("dfPanel");
		// A z-index of 100 sorts this panel in front of controls with lower indices.
		panel.zindex = 100;
		
		if(name == "AlertPopUp_UpGradeTile"){
			ToggelObjectVisability(name+"/PanelHolder3inarow",false);
			ToggelObjectVisability(name+"/PanelHolderupgrade",true);
			}	
		
		return true;
		}	
	return false;
	}

	private bool openPopUp_ReversiPotion(int d,string name,string type){
	// Only one award panel can exist at a time, and type picks which child panels and labels are
	// used.
	if(!AwardPopUp){
		AwardPopUp = (GameObject)Instantiate(AwardPopupPrefab);
		AwardPopUp.name = name;
		
		// The balloon type leaves the prefab's panels and text as they are.
		if(type=="balloon"){
			}
		
		if(type=="TextGift"){
			
			// Switches the panels off first and then the gift ones back on; the label paths use
			// type, so the text is written under TextGift.
			ToggelObjectVisability(AwardPopUp.name +"/oddsAnalysed",false);
			ToggelObjectVisability(AwardPopUp.name +"/oddsGift",false);
			ToggelObjectVisability(AwardPopUp.name +"/TextAnalysed",false);
			
			
			ToggelObjectVisability(AwardPopUp.name +"/oddsGift",true);
			ToggelObjectVisability(AwardPopUp.name +"/TextGift",true);
			
			SetTextOfObject(AwardPopUp.name +"/"+type+"/Label_Title",PotionAwardTitle[d]);
			SetTextOfObject(AwardPopUp.name +"/"+type+"/Label_Body",PotionAwardText[d]);
			
			}
		Debug.Log("=============================UI Root/"+AwardPopUp.name +"/oddsAnalysed");
		// Mirrors the gift branch: oddsGift is set on and then off, so it ends hidden while both
		// analysed panels stay visible.
		if(type=="TextAnalysed"){
			ToggelObjectVisability(AwardPopUp.name +"/oddsAnalysed",true);
			ToggelObjectVisability(AwardPopUp.name +"/oddsGift",true);
			ToggelObjectVisability(AwardPopUp.name +"/TextAnalysed",true);
			
			ToggelObjectVisability(AwardPopUp.name +"/oddsGift",false);
			ToggelObjectVisability(AwardPopUp.name +"/TextGift",false);
			
			SetTextOfObject(AwardPopUp.name +"/"+type+"/Label_Title",PotionAwardTitle[d]);
			SetTextOfObject(AwardPopUp.name +"/"+type+"/Label_Body",PotionAwardText[d]);
			
			}
		return true;
		}
	return false;
	}
	
	/// <summary>
	/// These helpers resolve objects by full path, and each expects the object and its component to
	/// exist.
	/// </summary>
	void ToggeldfSpriteVisability(string name,bool b){
		GameObject go =  GameObject.Find(name);
		dfSprite sp = (dfSprite)go.GetComponent("dfSprite");
		sp.IsVisible = b;
		}
		
	void ToggelObjectVisability(string name,bool b){
		GameObject go =  GameObject.Find(name);
		dfPanel sp = (dfPanel)go.GetComponent("dfPanel");
		sp.IsVisible = b;
		}
		
	void SetTextOfObject(string name,string text){
		GameObject go =  GameObject.Find(name);
		dfLabel sp = (dfLabel)go.GetComponent("dfLabel");
		sp.Text = text;
		}
	
	/// <summary>
	/// n chooses the prefab from TutorialPopUps, while name chooses which children are shown and
	/// which text entries fill them.
	/// </summary>
	private bool openPopUpTutorial(int n, string name){
	if(!MainTutorialPopUP){
		MainTutorialPopUP = (GameObject)Instantiate(TutorialPopUps[n]);
		MainTutorialPopUP.name = name;
		
		MainTutorialPopUPscript = (PopUpChild)MainTutorialPopUP.GetComponent("PopUpChild");
		setRoot(MainTutorialPopUP);		
		Debug.Log("+++++++++++++"+name);
		if(name == "TutorialA"){
			ToggelObjectVisability(MainTutorialPopUP.name+"/BackPannel/texta", true);
			ToggelObjectVisability(MainTutorialPopUP.name+"/BackPannel/textb", false);
			ToggeldfSpriteVisability(MainTutorialPopUP.name+"/BackPannel/arrowBottel", true);
			ToggeldfSpriteVisability(MainTutorialPopUP.name+"/BackPannel/arrowPlus", false);
			ToggelObjectVisability(MainTutorialPopUP.name+"/oddsa panel", true);
			ToggelObjectVisability(MainTutorialPopUP.name+"/oddsb panel", false);
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Text",TutorialText[0]);
			}
		if(name == "noPotionsLeftPopUp"){
			ToggelObjectVisability(MainTutorialPopUP.name+"/BackPannel/texta", false);
			ToggelObjectVisability(MainTutorialPopUP.name+"/BackPannel/textb", true);
			ToggeldfSpriteVisability(MainTutorialPopUP.name+"/BackPannel/arrowBottel", false);
			ToggeldfSpriteVisability(MainTutorialPopUP.name+"/BackPannel/arrowPlus", true);
			ToggelObjectVisability(MainTutorialPopUP.name+"/oddsa panel", false);
			ToggelObjectVisability(MainTutorialPopUP.name+"/oddsb panel", true);
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/textb/Title",TutorialTitle[1]);
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/textb/Text",TutorialText[1]);
			// The coroutine is started on this component, so it runs only while this object stays
			// active.
			StartCoroutine(worldManager.HideNoPotsPopup());
			}
		if(name == "TutorialPotionAwards"){
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Title",TutorialTitle[2]);
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Text",TutorialText[2]);
			}
		if(name == "OfflineExplanation"){
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Title",TutorialTitle[3]);
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Text",TutorialText[3]);
			}
		if(name == "SlideComparisonExplanation"){
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Title",TutorialTitle[4]);
			SetTextOfObject(MainTutorialPopUP.name+"/BackPannel/texta/Text",TutorialText[4]);
			}

		return true;
		}
	return false;
	}

	private bool openEndofGamePopUp(string name){
		
		// Any other name, including "ResetPopUp", gets the first reset prefab.
		if(name == "ResetPopUpSure"){
			if(!GameResetPopUPSure){
				GameResetPopUPSure = (GameObject)Instantiate(GameResetPopUPSureprefab);
				GameResetPopUPSure.name = name;
				return true;
				}
			}else{
				if(!GameResetPopUP){
				GameResetPopUP = (GameObject)Instantiate(GameResetPopUPprefab);
				GameResetPopUP.name = name;
				return true;
				}
				
			}
		
		return false;
		
		}
	
	
		private bool blackoutPopUp(string name){
		
			if(!BlackOutPopUP){
				
				BlackOutPopUP = (GameObject)Instantiate(BlackOutPopUPprefab);
				BlackOutPopUP.name = name;
				// MainTutorialPopUPscript is pointed at this popup's PopUpChild, replacing the
				// tutorial's reference.
				MainTutorialPopUPscript = (PopUpChild)BlackOutPopUP.GetComponent("PopUpChild");
				return true;
				}

		return false;
		
		}
	
		
		private bool restartawardpopUp(string name){
		
			if(!RestartAwardPopUP){
				
				RestartAwardPopUP = (GameObject)Instantiate(RestartAwardPopUPprefab);
				RestartAwardPopUP.name = name;
				// Like the blackout popup, this also overwrites MainTutorialPopUPscript.
				MainTutorialPopUPscript = (PopUpChild)RestartAwardPopUP.GetComponent("PopUpChild");
				return true;
				}

		return false;
		
		}
	
}
