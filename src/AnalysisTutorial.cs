/*
 * Runs a short intro sequence before loading the "Analysis" scene. Start fills the caption texts,
 * sizes the layout from the current screen and shows the first step. Each later DoNext call, such
 * as from the next button, advances a shared step index. Steps 0 to 2 each show one bouncing image
 * with a caption, step 3 shows the sliding "don't worry" panel, and step 4 shows loading, records
 * through GameManager that the intro was shown, then loads the scene after one second.
 */
using UnityEngine;
using System.Collections;

public class AnalysisTutorial : MonoBehaviour {
	
	public dfPanel panelTutorial;
	public dfPanel panelTutorialBg;
	public dfPanel panelImage;
	
	public dfSprite tutorialImage1;
	public dfSprite tutorialImage2;
	public dfSprite tutorialImage3;
	
	public dfTweenVector2 sprite1Bounce;
	public dfTweenVector2 sprite2Bounce;
	public dfTweenVector2 sprite3Bounce;
	public dfTweenVector3 dontworrySlide;
	public dfTweenVector2 loadingBounce;
	
	public dfGUIManager GUIManager;
	
	public int screenHeight;
	public int screenWidth;
	
	public dfPanel panelDontWorry;
	public dfPanel panelLoading;
	
	public dfLabel lblTutorialText;
	public dfLabel lblDontWorryText;
	public dfLabel lblLoadingText;
	
	public dfButton btnNext;
	
	private string[] tut_text = new string[5];
	private int tut_index = -1;

	public static AnalysisTutorial instance;
	
	void Awake()
	{
		// Detaching to the scene root means resizing or moving a parent cannot shift this object,
		// and the static instance gives other scripts direct access to it.
		transform.parent = null;
		instance = this;
	}
	
	void Start () 
	{
		tut_text[0] = "Before you can upgrade an Odd you have to check what they are made up of.";
		tut_text[1] = "After you have done that you'll know which type of potion will give them a boost.";
		tut_text[2] = "We’ll compare what you have seen in your Odd with other players, " + 
				"and if you match them you earn yourself a bonus!";
		
		tut_text[3] = "Psst! By matching these patterns you are helping to beat cancer sooner. " + 
				"But don’t worry, every image is checked many times, so just give your best answer.";
		
		// The index starts at -1 because DoNext increments before choosing, so the first call
		// shows step 0.
		tut_index = -1;	
		
		lblTutorialText.Show();
		
		lblLoadingText.Text = "Loading";
		
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		
		// Fixing the GUI manager to the real pixel size makes the pixel arithmetic in ResizePanel
		// and PositionButton match the screen.
		GUIManager.FixedWidth = screenWidth;
		GUIManager.FixedHeight = screenHeight;
		
		ResizePanel(panelTutorial, panelTutorialBg);
		
		PositionButton();
		
		DoNext();
		
	}
	
	void Update () 
	{
	
	}
	
	public void DoNext()
	{
		tut_index++;
		
		// Every image and the "don't worry" panel are hidden first, so only the current step's
		// content remains visible.
		ClearPanel();
		
		if(tut_index == 0)
		{
			lblTutorialText.Text = tut_text[tut_index];
			tutorialImage1.Show();
			sprite1Bounce.Play();
		}
		
		if(tut_index == 1)
		{
			lblTutorialText.Text = tut_text[tut_index];
			tutorialImage2.Show();
			sprite2Bounce.Play();
		}
		
		if(tut_index == 2)
		{
			lblTutorialText.Text = tut_text[tut_index];
			tutorialImage3.Show();
			sprite3Bounce.Play();
		}
		
		if(tut_index == 3)
		{
			lblTutorialText.Hide();

			lblDontWorryText.Text = tut_text[tut_index];
			panelDontWorry.Show();
			dontworrySlide.Play();
		}
		
		// The final step uses no caption text; it hides the controls so that it runs only once
		// before the scene change.
		if(tut_index == 4)
		{
			panelDontWorry.Hide();
			btnNext.Hide();
			panelLoading.Show();
			loadingBounce.Play();
			
			GameManager.instance.SetAnalysisIntroShown(true);
			
			StartCoroutine(WaitAndLoad(1.0f));
		}
	}
	
	/// <summary>
	/// Keeps a 1080:1920 aspect ratio, taking full width up to 640 pixels and 85% beyond that. For
	/// example, width 1080 gives 918 by 1632, offset right by (1080 - 918) / 2 = 81, while the
	/// background fills the screen and is shifted left by the same 81.
	/// </summary>
	public void ResizePanel(dfPanel panelToResize, dfPanel bgToResize)
	{
		Vector2 outputVector = panelToResize.Size;
		Vector3 outputVectorPosition = panelToResize.Position;
		
		Vector3 defaultPositionBG = bgToResize.Position;
		Vector2 defaultSizeBG = bgToResize.Size;
		
		Vector3 outputVectorPositionBG = defaultPositionBG;
		
		float newWidth = 0;
		
		newWidth = screenWidth;
		
		if(newWidth > 640)
		{
			newWidth = screenWidth * 0.85f;
		}
		
		outputVector.x = newWidth;
		outputVector.y = outputVector.x / 1080 * 1920;
		
		defaultSizeBG.x = screenWidth;
		defaultSizeBG.y = screenHeight;
		
		panelToResize.Size = outputVector;
		bgToResize.Size = defaultSizeBG;
		
		float tempPos = (screenWidth - newWidth) / 2.0f;
		
		outputVectorPosition.x += tempPos;
		outputVectorPositionBG.x -= tempPos;
		
		panelToResize.Position = outputVectorPosition;
		bgToResize.Position = outputVectorPositionBG;	
	}
	
	/// <summary>
	/// Places the next button below the image panel using its bottom edge. For example, panel y
	/// -200, height 800, screen height 1920 and button height 100 give an edge at -1000, a
	/// difference of 820, and a button y of -1000 - 328 = -1328.
	/// </summary>
	public void PositionButton()
	{
		Vector3 btnLocalPosition = btnNext.Position;
		
		float tutImagePosY = panelImage.Position.y - panelImage.Size.y;
		
		float heightDifference = screenHeight + tutImagePosY - btnNext.Size.y;
		
		btnLocalPosition.y = tutImagePosY - heightDifference / 2.5f;
		
		btnNext.Position = btnLocalPosition;
	}
	
	public void ClearPanel()
	{
		tutorialImage1.Hide();
		tutorialImage2.Hide();
		tutorialImage3.Hide();
		
		panelDontWorry.Hide();
	}
	
	IEnumerator WaitAndLoad(float seconds)
    {
        // The one-second delay lets the loading panel and its bounce show before the scene switch.
        yield return new WaitForSeconds(seconds);
		Application.LoadLevel("Analysis");
    }
}
