/*
 * Keeps in m_LastMessage the name of the last login, logout or wall-post event, with the error
 * text appended for failures; for example, a failed login with error "timeout" gives
 * "OnLoginFailEvent timeout".
 */
using UnityEngine;

public class FacebookTest : MonoBehaviour 
{
	//-  -  -  -  -  -  -  -  -  -  -  -  -  -  -  Monobehaviours  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -

	void Start () {
	
	
	}
	
	void Update () {
	
	}

	void OnGUI () {
	
	}

	// Events

	void OnLoginSuccessEvent()
	{
		m_LastMessage = "OnLoginSuccessEvent";
	}

	void OnLoginFailEvent(string Error)
	{
		m_LastMessage = "OnLoginFailEvent " + Error;
	}

	void OnLogoutSuccessEvent()
	{
		m_LastMessage = "OnLogoutSuccessEvent";

	}
	
	void OnLogoutFailEvent(string Error)
	{
		m_LastMessage = "OnLogoutFailEvent " + Error;
	}
	
	void OnPostToWallSuccessEvent()
	{
		m_LastMessage = "OnPostToWallSuccessEvent";
	}
	
	void OnPostToWallFailEvent(string Error)
	{
		m_LastMessage = "OnPostToWallFailEvent " + Error;
	}

	string m_LastMessage;
}
