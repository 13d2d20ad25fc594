/*
 * On Awake, sets the audio source to 60% of effects volume.
 */
using UnityEngine;

public class setVolumeEffect : MonoBehaviour {

	void Awake () {
		this.GetComponent<AudioSource>().volume = GAME_SETTINGS.SoundFxVolume * 0.6f;
	
	}
}
