/*
 * Runs this scene's audio through five sources: music that fades in and later fades out into an
 * end track, one-shot effects, one looping effect at a time, end music, and win or lose stings.
 * Update re-reads the sound and music settings from the resource loader every frame, applies them
 * as mute flags, then advances the fades. Callers trigger sounds through the public methods; the
 * IEnumerator ones only delay their sound when run with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class ReversiAudio : MonoBehaviour
{
	public bool b_muteMusic;
	public bool b_muteMinionFX;

	/// <summary>
	/// Volume scale for minion one-shots, 0 or 1, set once in Start; changing b_muteMinionFX later
	/// has no effect.
	/// </summary>
	float f_minionVolume;

	public AudioSource as_music;
	bool b_fadeInMusic;
	public AudioSource as_soundFX;
	public AudioSource as_loopingSoundFX;
	public AudioSource as_endMusic;
	public AudioSource as_musicStingSource;
	
	public AudioClip[] acA_buttonSounds;
	public AudioClip[] acA_panelSlideSounds; //0 in; 1 out

	public AudioClip ac_playerOddSelect;
	public AudioClip[] acA_playerOddUpgrades;
	public AudioClip[] acA_playerOddCheers;
	
	public AudioClip ac_enemyTileSelect;
	public AudioClip[] acA_enemyOddUpgrades;
	public AudioClip[] acA_enemyOddGrunts;
	
	public AudioClip[] acA_potSelectSounds;
	public AudioClip[] acA_potUseSounds;
	public AudioClip[] acA_potLoopSounds;
	
	public AudioClip ac_splashCelebrate;
	
	public AudioClip ac_gameWinSting;
	public AudioClip ac_gameLoseSting;
	
	public AudioClip ac_winCheering;
	
	public AudioClip ac_rubbleLoop;

	bool b_fadeOutMusic;

	ReversiResourceLoader rrl_resourceLoader;

	void Start()
	{
		// Needs a GameObject named ResourceController that has a ReversiResourceLoader, and it
		// must be found before CheckAudioToggles reads it.
		rrl_resourceLoader = GameObject.Find("ResourceController").GetComponent<ReversiResourceLoader>();
		
		b_fadeInMusic = false;
		b_fadeOutMusic = false;

		if(b_muteMinionFX)
		{
			f_minionVolume = 0;
		}
		else{
			f_minionVolume = 1;
		}
		CheckAudioToggles();
	}
	
	/// <summary>
	/// The effects setting mutes both effect sources; the music setting mutes music, end music and
	/// stings together.
	/// </summary>
	public void CheckAudioToggles()
	{
		if(!rrl_resourceLoader.GetSoundFXEnabled())
		{
			as_soundFX.mute = true;
			as_loopingSoundFX.mute = true;
		}
		else
		{
			as_soundFX.mute = false;
			as_loopingSoundFX.mute = false;
		}
		
		if(!rrl_resourceLoader.GetMusicEnabled())
		{
			as_music.mute = true;
			as_endMusic.mute = true;
			as_musicStingSource.mute = true;
		}
		else
		{
			as_music.mute = false;
			as_endMusic.mute = false;
			as_musicStingSource.mute = false;
		}
		
	}



	void Update()
	{
		// Runs every frame so a setting changed elsewhere takes effect without this component
		// being told.
		CheckAudioToggles();

		if(b_fadeInMusic && as_music.volume < 1)
		{
			// Rises 0.1 per second, so a fade from 0 to full takes about 10 seconds.
			as_music.volume += Time.deltaTime * 0.1f;
		}

		if(b_fadeOutMusic && as_music.volume > 0)
		{
			// Falls three times faster: from 1.0 to the 0.1 stop point takes about 3 seconds.
			as_music.volume -= Time.deltaTime * 0.3f;
		}

		if(b_fadeOutMusic && as_music.volume <= 0.1f)
		{
			as_music.Stop();
			// Music stops just short of silence and the end track starts 3 seconds later; clearing
			// the flag keeps this from repeating.
			as_endMusic.PlayDelayed(3);
			b_fadeOutMusic = false;
		}
		
		// Runs after the fades and sets both volumes to 0 each frame, so it overrides them.
		if(b_muteMusic)
		{
			as_music.volume = 0;
			as_endMusic.volume = 0;
		}
	}

	public void PlayMusic()
	{
		if(!as_music.isPlaying)
		{
			as_music.Play();
			b_fadeInMusic = true;
		}
	}

	public void PlayButtonSound()
	{
		as_soundFX.PlayOneShot(acA_buttonSounds[0]);
	}

	public IEnumerator PlayPanelSlideIn0p5()
	{
		yield return new WaitForSeconds(.5f);
		as_soundFX.PlayOneShot(acA_panelSlideSounds[0]);
	}

	public IEnumerator PlayPanelSlideIn1()
	{
		yield return new WaitForSeconds(1f);
		as_soundFX.PlayOneShot(acA_panelSlideSounds[0]);
	}

	public IEnumerator PlayPanelSlideIn1p5()
	{
		yield return new WaitForSeconds(1.5f);
		as_soundFX.PlayOneShot(acA_panelSlideSounds[0]);
	}

	public IEnumerator PlayPanelSlideIn2()
	{
		yield return new WaitForSeconds(2f);
		as_soundFX.PlayOneShot(acA_panelSlideSounds[0]);
	}

	public void PlayPanelSlideOut0()
	{
		as_soundFX.PlayOneShot(acA_panelSlideSounds[1]);
	}

	public IEnumerator PlayPanelSlideOut3()
	{
		yield return new WaitForSeconds(3);
		as_soundFX.PlayOneShot(acA_panelSlideSounds[1]);
	}

	public void PlayPlayerOddSelect()
	{
		as_soundFX.PlayOneShot(ac_playerOddSelect, f_minionVolume);
	}

	public void PlayPlayerOddUpgrade(int numberUpgraded)
	{
		int index = 0;

		// Maps the count to a clip tier: up to 3 gives 0, 4 gives 1, 5 to 7 gives 2, 8 or 9 gives
		// 3, and 10 or more gives 4. For example, 6 upgraded plays clip 2. The array needs five
		// clips.
		if(numberUpgraded <= 3)
		{
			index = 0;
		}

		else if(numberUpgraded > 3 && numberUpgraded < 5)
		{
			index = 1;
		}
		else if(numberUpgraded >= 5 && numberUpgraded < 8)
		{
			index = 2;
		}
		else if(numberUpgraded > 7 && numberUpgraded < 10)
		{
			index = 3;
		}
		else if(numberUpgraded >= 10)
		{
			index = 4;
		}

		as_soundFX.PlayOneShot(acA_playerOddUpgrades[index], f_minionVolume);
	}

	public void PlayPlayerOddCheer()
	{
		System.Random rnd = new System.Random();
		// Picks an index from 0 to Length-1 with equal chance; the array needs at least one clip.
		int randomIndex = rnd.Next(0, acA_playerOddCheers.Length); 

		as_soundFX.PlayOneShot(acA_playerOddCheers[randomIndex], f_minionVolume);
	}

	public void PlayEnemyOddSelect()
	{
		as_soundFX.PlayOneShot(ac_enemyTileSelect, f_minionVolume);
	}

	public void PlayEnemyOddUpgrade()
	{
		System.Random rnd = new System.Random();
		int randomIndex = rnd.Next(0, acA_enemyOddUpgrades.Length); 

		as_soundFX.PlayOneShot(acA_enemyOddUpgrades[randomIndex], f_minionVolume);
	}

	public void PlayEnemyOddGrunt()
	{
		System.Random rnd = new System.Random();
		int randomIndex = rnd.Next(0, acA_enemyOddGrunts.Length); 

		as_soundFX.PlayOneShot(acA_enemyOddGrunts[randomIndex], f_minionVolume);
	}

	public void StartEndMusic()
	{
		// Clears the fade-in so it cannot push against the fade-out; Update then stops the music
		// and queues the end track.
		b_fadeInMusic = false;
		b_fadeOutMusic = true;
	}

	public void PlayPotSelectSound(int type)
	{
		as_soundFX.PlayOneShot(acA_potSelectSounds[type]);
	}

	public void PlayPotUseSound(int type)
	{
		as_soundFX.PlayOneShot(acA_potUseSounds[type]);
	}

	public void PlayPotLoopSound(int type)
	{
		// The looping source holds one clip, so a pot loop replaces any rubble loop; the new clip
		// starts half a second later.
		as_loopingSoundFX.Stop();
		as_loopingSoundFX.clip = acA_potLoopSounds[type];
		as_loopingSoundFX.PlayDelayed(.5f);
	}

	public void StopPotLoopSound()
	{
		as_loopingSoundFX.Stop();
	}

	public void PlaySplashCelebrate()
	{
		as_soundFX.PlayOneShot(ac_splashCelebrate);
	}

	public void PlayGameWinSting()
	{
		as_musicStingSource.PlayOneShot(ac_gameWinSting);
	}

	public void PlayGameLoseSting()
	{
		as_musicStingSource.PlayOneShot(ac_gameLoseSting);
	}

	public IEnumerator PlayConditionalExplanationSlideIn()
	{
		yield return new WaitForSeconds(1.5f);
		// The slide sound plays only when level progress is from 1 to 25; at 0 or above 25 the
		// coroutine ends without a sound.
		if(rrl_resourceLoader.GetLevelProgress() > 0 && rrl_resourceLoader.GetLevelProgress() <= 25)
		{
			as_soundFX.PlayOneShot(acA_panelSlideSounds[0]);
		}
	}

	public void PlayWinCheering()
	{
		as_soundFX.PlayOneShot(ac_winCheering);
	}

	public void PlayRubbleLoop()
	{
		as_loopingSoundFX.Stop();
		as_loopingSoundFX.clip = ac_rubbleLoop;
		as_loopingSoundFX.Play();
	}

	public void StopLoopingFX()
	{
		as_loopingSoundFX.Stop();
	}
}
