using UnityEngine;

/// <summary>
/// Plays the story before the world: one screen at a time, the okay of each moves to the next, and
/// after the last the player goes to the world.
/// </summary>
public class StoryManager : MonoBehaviour {

	public dfPanel[] storyScreens;
	
	int currentScreen = 0;

	void Start () {
		for(int i = 0;i<storyScreens.Length; i++){
			storyScreens[i].IsVisible = (i == currentScreen);
		}
	}
	
	public void HandleScreenOkayClick(){
		// Clicks after the last screen are ignored while the world loads.
		if(currentScreen >= storyScreens.Length){
			return;
		}
		storyScreens[currentScreen].Hide();
		currentScreen++;
		if(currentScreen < storyScreens.Length){
			storyScreens[currentScreen].Show();
		}else{
			GameManager.instance.GoToWorldScene();
		}
	}
}
