/*
 * Plays a random crowd clip when a combo happens, but only on a random roll against a set
 * probability and while crowd sound is enabled; Start loads the clips and adds the audio source.
 */
using System;

using UnityEngine;

public class ComboSoundPlayer : MonoBehaviour
{
	private AudioSource m_audioSource;
	private AudioClip[] m_arSounds = null;
	
	private const int nbSounds = 2;
	private const string ASSET_PATH = "Audio/InGame/ingame_crowd0";
	
	void Start()
	{
		m_arSounds = new AudioClip[nbSounds];
		
		for(int i=0; i<nbSounds; i++)
		{
			// Adding i+1 gives the suffixes 1 and 2 for the two clips.
			string assetPath = ASSET_PATH + (i+1);
			m_arSounds[i] = Resources.Load(assetPath, typeof(AudioClip)) as AudioClip;
		}
		
		m_audioSource = gameObject.AddComponent<AudioSource>();
	}
	
	public void PlayComboSound(){
		
		// A roll in 0..100 is checked against the probability times 100; with 0.3, only rolls
		// below 30 play.
		if(UnityEngine.Random.Range(0f, 100f) >= CONST.COMBO_SOUND_PLAY_PROBABILITY*100f || GAME_SETTINGS.CrowSound == eActiveState.disabled)
			return;
		
		// Integer Range excludes its maximum, so the index is 0 or 1.
		m_audioSource.clip = m_arSounds[UnityEngine.Random.Range(0, nbSounds)];
		m_audioSource.volume = GAME_SETTINGS.SoundFxVolume * GAME_SETTINGS.c_volumeComboSound;
		this.m_audioSource.Play ();
	}		
}
