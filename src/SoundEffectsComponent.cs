/*
 * Plays indexed clips through one audio source. A static entry point forwards to the component
 * found on the object named SoundEffects once this component has started.
 */
using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour {
	private static SoundEffectsComponent instance;

	[SerializeField]
	private AudioSource source;

	[SerializeField]
	private AudioClip[] clips;
	private bool playSounds = true;

	private static SoundEffectsComponent GetSoundEffects(){
		var soundEffectsObject = GameObject.Find("SoundEffects");
		if (!soundEffectsObject){
			return null;
		}
		return soundEffectsObject.GetComponent<SoundEffectsComponent>();
	}

	private void Start(){
		instance = GetSoundEffects();
	}

	public void Play(int effect){
		if (!this.playSounds){
			return;
		}
		var clip = clips[effect];
		if (clip != null){
			source.PlayOneShot(clip);
		}
	}

	public static void PlayEffect(SoundEffect effect){
		// Calls made before any instance has started, or when that object does not exist, are
		// silently dropped.
		if (!instance){
			return;
		}
		instance.Play((int)effect);
	}
}
