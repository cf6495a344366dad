/*
 * Fades music in and out. On Awake it registers as GameController's current music and starts
 * fading in. FadeIn reads the saved volume (default 0.5) and a music on/off flag from PlayerPrefs,
 * and disables the source when either is zero. Stop and Pause fade out in three steps, then stop
 * or pause.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour
{
	public AudioSource musicSource;
	
	// True while a fade-out runs: the source still plays, but that fade will stop it.
	private bool fadingOut;
	
	private void Awake()
	{
		GameController.Instance.currentMusic = this;
		StartCoroutine(FadeIn());
	}
	
	public void Play()
	{
		// Restarts only when the music is silent or mid fade-out. StopAllCoroutines cancels that
		// fade-out so it cannot stop the new track.
		if(!musicSource.isPlaying || fadingOut)
		{
			StopAllCoroutines();
			StartCoroutine(FadeIn());
		}
	}
	
	public void Stop()
	{
		StartCoroutine(FadeOut());
	}
	
	public void Pause()
	{
		StartCoroutine(FadeOut(true));
	}
	
	private IEnumerator FadeOut(bool pause = false)
	{
		fadingOut = true;
		float toVolume = 0;
		int steps = 3;
		
		float delta = musicSource.volume / steps;
		for(int i = 0; i < steps; i++)
		{
			// Steps the volume down in thirds: from 0.6 it goes 0.6, 0.4, 0.2, and then 0.
			musicSource.volume = (steps - i) * delta;
			yield return new WaitForSeconds(0.05f);
		}
		
		musicSource.volume = toVolume;
		
		if(pause)
		{
			musicSource.Pause();
		}
		else
		{
			musicSource.Stop();
		}
	}
	
	private IEnumerator FadeIn()
	{
		fadingOut = false;
		//1 кадр на init
		yield return new WaitForSeconds(0.1f);
		
		float toVolume = 0.5f;
		if(PlayerPrefs.HasKey("musicVol"))
		{
			toVolume = PlayerPrefs.GetFloat("musicVol");
		}

		int musicAllowed = 1;
		if(PlayerPrefs.HasKey("music"))
		{
			musicAllowed = PlayerPrefs.GetInt("music");
		}
		
		if(toVolume == 0 || musicAllowed == 0)
		{
			musicSource.volume = 0;
			musicSource.enabled = false;
			yield break;
		}
		
		musicSource.volume = 0;
		
		musicSource.enabled = true;
		musicSource.Play();
		
		int steps = 5;
		
		float delta = toVolume / steps;
		for(int i = 0; i < steps; i++)
		{
			// Ramps through 0, 1/5, 2/5, 3/5 and 4/5 of the target, then sets the exact target
			// after the loop.
			musicSource.volume = i * delta;
			yield return new WaitForSeconds(0.05f);
		}
		
		musicSource.volume = toVolume;
	}
}
