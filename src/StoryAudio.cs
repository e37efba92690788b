/*
 * Fades music in at 0.1 volume per second and plays a button click, setting each source's mute
 * flag every frame from the GameManager sound and music flags.
 */
using UnityEngine;

public class StoryAudio : MonoBehaviour {

	public AudioSource as_music;
	public AudioSource as_soundFX;

	public AudioClip ac_buttonClick;

	GameManager gameManager;

	bool b_fadeInMusic;

	void Start () 
	{
		// GameManager.instance must be set before this runs, because CheckAudioToggles reads it
		// right away.
		gameManager = GameManager.instance;
		CheckAudioToggles();

		b_fadeInMusic = true;
	}

	void Update()
	{
		CheckAudioToggles();

		if(b_fadeInMusic)
		{
			if(as_music.volume < 1)
			{
				as_music.volume += Time.deltaTime * 0.1f;
			}
		}
		
	}

	public void PlayButtonClick()
	{
		as_soundFX.PlayOneShot(ac_buttonClick);
	}

	public void CheckAudioToggles()
	{
		if(!gameManager.soundOn)
		{
			as_soundFX.mute = true;
		}
		else{
			as_soundFX.mute = false;
		}

		if(!gameManager.musicOn)
		{
			as_music.mute = true;
		}
		else{
			as_music.mute = false;
		}
	}
}
