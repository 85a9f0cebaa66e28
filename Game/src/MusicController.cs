/*
 * Fades one AudioSource between silence and the volume it was configured with, stepping 0.1 every
 * 0.2 seconds; Start records that volume and sets the source to 0. The inFade flag makes a later
 * fade wait until the running one finishes.
 */
using UnityEngine;
using System.Collections;

public class MusicController : MonoBehaviour {

	public AudioSource thisAudioSource;

	private float vol, volStep = 0.1f;
	private bool inFade;

	void Start () {
	
		vol = thisAudioSource.volume;
		thisAudioSource.volume = 0;

	}

	public void FadeIn(){

		if (vol != thisAudioSource.volume) {
			StartCoroutine (FadeInCoroutine());
		}
	}

	IEnumerator FadeInCoroutine(){


		while(inFade){
			yield return null;
		}

		inFade = true;
		thisAudioSource.Play();

		// A target of 0.5 takes five steps, about one second.
		while(thisAudioSource.volume < vol){
			thisAudioSource.volume += volStep;
			yield return new WaitForSeconds(0.2f);
		}

		inFade = false;
	}

	public void FadeOut(){

		if (thisAudioSource.volume > 0) {
			StartCoroutine (FadeOutCoroutine ());
		}
	}

	IEnumerator FadeOutCoroutine(){

		while(inFade){
			yield return null;
		}

		inFade = true;

		while(thisAudioSource.volume > 0){
			thisAudioSource.volume -= volStep;
			yield return new WaitForSeconds(0.2f);
		}

		inFade = false;
	}

	public void Mute(bool mute){
		thisAudioSource.mute = mute;
	}
}
