using UnityEngine;

/// <summary>
/// Shows the reward bird once it is earned and plays its call at random intervals.
/// </summary>
public class FaceBookBirdManager : MonoBehaviour {

	GameManager gameManager;
	WorldAudio audioContoller;
	SkinnedMeshRenderer skinnedMeshRenderer;


	float DelayTime = 4.0f;


	// Use this for initialization
	void Start () {
		gameManager = GameManager.instance;
		
		//get the controller and enable at the start of the scene
		audioContoller = GameObject.Find("AudioController").GetComponent<WorldAudio>();
		
		skinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {

		if(gameManager.GotTheBird){
			skinnedMeshRenderer.enabled = true;
			DelayTime -= Time.deltaTime;
			if(DelayTime < 0)
			{
				audioContoller.PlayBirdCall();
				// After the first call at four seconds, later calls come every three to six
				// seconds.
				DelayTime = Random.Range(3.0f, 6.0f);
			}
		}else{
			skinnedMeshRenderer.enabled = false;
		}
	}
	

	
}
