/*
 * Drives the loading scene. On start it frees unused assets, runs garbage collection and spins the
 * loading quad. It then loads GameManager.nextLevelToLoad asynchronously, either at once or after
 * an interstitial ad closes. Ads are skipped whenever the Reversi scene is the previous or next
 * scene.
 */
using UnityEngine;
using System;
using System.Collections;

public class GlobalLoad : MonoBehaviour
{
	private GameManager gameManager;
	public GameObject go_loadingQuad; // set this in the editor
	/// <summary>
	/// Cleared once the timer expires; the timer is skipped at any quality other than "Low".
	/// </summary>
	private bool b_doOnce = true;

	private float timer = 1.0f;
	// Use this for initialization
	void Start() {
		gameManager = GameManager.instance;

		Resources.UnloadUnusedAssets();
		GC.Collect();

		GameObject fb = GameObject.Find("UnityFacebookSDKPlugin");
		if (fb) {
		}

		StartCoroutine(RotateLoadSymbol());
		startLoad();
	}
	
	void LateUpdate ()
	{
		timer -= Time.deltaTime;
		if (gameManager.Quality != "Low") {
			timer = -1;
		}
		if(b_doOnce && timer <= 0)
		{
			b_doOnce = false;
		}

	}

	void startLoad()
	{
		if(ShouldShowAd())
		{
			// A missing handler or a failed show counts as not shown, so the load starts here;
			// otherwise AdClosed starts it when the ad ends.
			bool showed = ChartboostHandler.instance != null && ChartboostHandler.instance.TryShowInterstitial(AdClosed);

			if(!showed)
				StartCoroutine(Load());
		}
		else
		{
			StartCoroutine(Load());
		}
	}

	bool ShouldShowAd()
	{
		string previousScene = GameManager.instance.previousSceneName;
		string nextLevel = GameManager.instance.nextLevelToLoad;

		Debug.Log("[Scene] Previous: " + previousScene + ", Next: " + nextLevel);

		return previousScene != ConfigParams.reversiSceneName && nextLevel != ConfigParams.reversiSceneName;
	}

	public void AdClosed()
	{
		Debug.Log("GlobalLoadAdClosed()");

		StartCoroutine(Load());
	}

	// Update is called once per frame
	void Update() {
	}
	
	IEnumerator Load()
	{
		AsyncOperation asyncLoadLevel = Application.LoadLevelAsync(gameManager.nextLevelToLoad);
		// Polls once per frame until the scene has finished loading.
		while (!asyncLoadLevel.isDone)
		{
			yield return null;
		}
		yield return asyncLoadLevel;
	}

	IEnumerator RotateLoadSymbol()
	{
		// Turns the quad 45 degrees every 0.05 seconds, about 900 degrees per second, until this
		// component is destroyed with the scene.
		while(true)
		{
			go_loadingQuad.transform.Rotate(Vector3.forward, -45f);
			yield return new WaitForSeconds(0.05f);
		}
	}

}
