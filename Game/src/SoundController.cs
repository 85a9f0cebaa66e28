/*
 * Plays named sound effects from a clip list, and mutes the assigned AudioSource.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
    public AudioSource thisAudioSource;
	public AudioClip[] audioClips;
	
	public void PlaySFX(string name){
		foreach(AudioClip a in audioClips)
		{
			// Every non-null clip whose name matches is played, so clips sharing a name play
			// together; a name with no match plays nothing.
			if(a != null && a.name == name)
			{
				GetComponent<AudioSource>().PlayOneShot(a);
			}
		}
	}
	
	public void Mute(bool mute){
		thisAudioSource.mute = mute;
	}
}
