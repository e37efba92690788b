/*
 * Animates a gem: after a one-second pause it slides from its start position to a middle target,
 * grows for about a second, then slides to a top target and destroys its own object. Start caches
 * the targets and start position the coroutine reads, so it must run first.
 */
using UnityEngine;
using System.Collections;

public class ReversiGem : MonoBehaviour
{
	private ReversiGameplay rg_gameplayController;
	private Transform targetMiddle;
	private Transform targetTop;
	private Vector3 v_startPosition;
	private float f_moveSpeed;
	
	// Use this for initialization
	void Start ()
	{
		rg_gameplayController = GameObject.Find("GameplayController").GetComponent<ReversiGameplay>();
		targetMiddle = GameObject.Find ("Gem_Target_Middle").transform;
		targetTop = GameObject.Find ("Gem_Target_Top").transform;
		v_startPosition = transform.position;
		f_moveSpeed = 0.001f;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	private IEnumerator GemMoveAnimation()
	{
		yield return new WaitForSeconds(1.0f);
		
		float increment = 0.0f;
		
		while(increment < 1.0f)
		{
			// About 34 steps of 0.03 pass 1, and Lerp clamps the final value of about 1.02, so the
			// gem lands exactly on the middle target.
			increment += 0.03f;
			
			transform.position = Vector3.Lerp(v_startPosition, targetMiddle.position, increment);
			yield return new WaitForSeconds(0.01f);
		}
		
		float startTime = Time.timeSinceLevelLoad;
		float currentTime = Time.timeSinceLevelLoad;
		float timePassed = 0;

		while(timePassed < 1.0f)
		{
			currentTime = Time.timeSinceLevelLoad;
			timePassed = currentTime - startTime;
			
			float scaleAmount = Time.deltaTime * 2.0f;
			
			Vector3 currentScale = transform.localScale;
			
			// Frame times over the one-second loop add up to about one second, so each axis grows
			// by roughly 2.
			transform.localScale = new Vector3(currentScale.x + scaleAmount, currentScale.y + scaleAmount, currentScale.z + scaleAmount);
			
			yield return new WaitForSeconds(0.01f);
		}
		
		increment = 0.0f;
		
		while(increment < 1.0f)
		{
			increment += 0.05f;
			
			transform.position = Vector3.Lerp(targetMiddle.position, targetTop.position, increment);
			yield return new WaitForSeconds(0.01f);
		}
		
		Destroy (this.gameObject);
	}
}
