/*
 * Plays a startup sting once and fades music in, setting each source's mute flag every frame from
 * the GameManager sound and music flags.
 */
using UnityEngine;

public class StartAudio : MonoBehaviour
{

	public AudioSource as_music;
	bool b_fadeInMusic;
	public AudioSource as_soundFX;

	public AudioClip[] acA_buttonSounds;
	public AudioClip ac_startupSting;

	GameManager gameManager;

	void Start()
	{
		gameManager = GameManager.instance;
		CheckAudioToggles();

		// Mute state is applied before the sting, so the sting is silent when sound is off; the
		// fade flag is never cleared, and the volume check alone stops the fade.
		b_fadeInMusic = true;
		as_soundFX.PlayOneShot(ac_startupSting);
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

	public void PlayButtonSound()
	{
		as_soundFX.PlayOneShot(acA_buttonSounds[0]);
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
