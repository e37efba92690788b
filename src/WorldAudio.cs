/*
 * Plays map audio: music and a water loop that fade in together, plus one-shot effects for
 * buttons, panels, tiles and scenery. Every frame it re-reads the GameManager sound and music
 * flags and applies them as mute flags. The panel slide-in is a coroutine that waits half a second
 * before its sound.
 */
using UnityEngine;
using System.Collections;

public class WorldAudio : MonoBehaviour {

	public AudioSource as_music;
	public AudioSource as_waterLoop;
	public AudioSource as_soundFX;

	public AudioClip[] acA_buttonSounds;
	public AudioClip[] acA_panelSlideSounds; //0 in; 1 out

	public AudioClip ac_worldTileSelect;
	public AudioClip ac_worldTileZoom;
	public AudioClip ac_worldTileUpgrade;
	public AudioClip ac_treePop;
	public AudioClip ac_balloonSelect;
	public AudioClip ac_rankUp;
	public AudioClip ac_birdCall;

	GameManager gameManager;

	bool b_fadeInMusic;
	
	void Start () 
	{
		gameManager = GameManager.instance;
		CheckAudioToggles();

		b_fadeInMusic = true;
	}

	void Update()
	{
		CheckAudioToggles();

		if(b_fadeInMusic)
		{
			// Only the music volume gates this shared step, and both sources rise 0.1 per second.
			if(as_music.volume < 1)
			{
				as_music.volume += Time.deltaTime * 0.1f;
				as_waterLoop.volume += Time.deltaTime * 0.1f;
			}
		}

		// Caps the water loop at half volume each frame, so it holds at 0.5 after about 5 seconds
		// while the music keeps rising to 1.
		if(as_waterLoop.volume > 0.5f)
		{
			as_waterLoop.volume = 0.5f;
		}
	}
	
	public void PlayButtonSound()
	{
		as_soundFX.PlayOneShot(acA_buttonSounds[0]);
	}

	public IEnumerator PlayPanelSlideIn()
	{
		yield return new WaitForSeconds(.5f);
		as_soundFX.PlayOneShot(acA_panelSlideSounds[0]);
	}

	public void PlayPanelSlideOut()
	{
		as_soundFX.PlayOneShot(acA_panelSlideSounds[1]);
	}

	//World Specific Panel Sounds

	public void PlayTileSelected()
	{
		as_soundFX.PlayOneShot(ac_worldTileSelect);
	}

	public void PlayTileZoom()
	{
		as_soundFX.PlayOneShot(ac_worldTileZoom);
	}

	public void PlayTileUpgraded()
	{
		as_soundFX.PlayOneShot(ac_worldTileUpgrade);
	}

	public void PlayBubbleSelected()
	{
		as_soundFX.PlayOneShot(ac_balloonSelect);
	}
	
	public void PlayRankUp()
	{
		as_soundFX.PlayOneShot(ac_rankUp);
	}

	public void PlayTreePop()
	{
		as_soundFX.PlayOneShot(ac_treePop);
	}

	public void PlayBirdCall()
	{
		as_soundFX.PlayOneShot(ac_birdCall);
	}

	/// <summary>
	/// The sound setting mutes the effects and the water loop together; the music setting mutes
	/// only the music.
	/// </summary>
	public void CheckAudioToggles()
	{
		if(!gameManager.soundOn)
		{
			as_soundFX.mute = true;
			as_waterLoop.mute = true;
		}
		else{
			as_soundFX.mute = false;
			as_waterLoop.mute = false;
		}

		if(!gameManager.musicOn)
		{
			as_music.mute = true;
		}
		else
		{
			as_music.mute = false;
		}
	}
}
