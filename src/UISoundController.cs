/*
 * Fills in the generic sound controller's settings with overridden properties: a path for each UI
 * sound, the music track names and folder, volumes from game settings and a pause check. It also
 * adds a looping rolling sound, live music-volume updates and music mute.
 */
using System.Collections.Generic;
using UnityEngine;

public enum UISound
{
	NONE, 
	NAVIGATION_SOUND,
	SELECTION_SOUND,
	EXTRA_SOUND,
	CHANGE_SELECTION,	
	BACK_SOUND,
	PURCHASE_CONFIRM,
	OVERLAY_CLOSE,
	CAMERA_SHOT,
	SLIDER_CHANGE,
	INSTALL_UPGRADE,
	LOCKED_UPGRADE,	
	POPUP_APPEAR,
	ACCEPT_SOUND,
	CASH_GAIN,
	TOGGLE_SOUND,
	UNI_SELECTION_FX,
	THUMBNAIL_FX,
	POINT_ADDED,
	POINT_LOST
}

public class UISoundController : RRPlugin.RRAudio.RRSoundController<UISound, UISoundController>
{
	/// <summary>
	/// Every UISound except NONE has a path here.
	/// </summary>
	private static readonly Dictionary<UISound, string> arAudioPaths = new Dictionary<UISound, string>()
	{
		{ UISound.NAVIGATION_SOUND, "Audio/UI/ui_click_02" },
		{ UISound.SELECTION_SOUND, "Audio/UI/ui_click_10" },
		{ UISound.EXTRA_SOUND, "Audio/UI/ui_click_08" },
		{ UISound.CHANGE_SELECTION, "Audio/UI/ui_click_changeselection" },
		{ UISound.BACK_SOUND, "Audio/UI/ui_popup_close" },
		{ UISound.PURCHASE_CONFIRM, "Audio/UI/ui_confirm_purchase" },
		{ UISound.OVERLAY_CLOSE, "Audio/UI/ui_click_04" },
		{ UISound.CAMERA_SHOT, "Audio/UI/camera_shot" },
		{ UISound.SLIDER_CHANGE, "Audio/UI/ui_click03" },
		{ UISound.INSTALL_UPGRADE, "Audio/UI/ui_swipe_01" },
		{ UISound.LOCKED_UPGRADE, "Audio/UI/ui_click_06" },
		{ UISound.POPUP_APPEAR, "Audio/UI/ui_popup_appear" },
		{ UISound.ACCEPT_SOUND, "Audio/UI/ui_click_accept"},
		{ UISound.CASH_GAIN, "Audio/UI/cash_gain" },
		{ UISound.TOGGLE_SOUND, "Audio/UI/ui_click_01" },
		{ UISound.UNI_SELECTION_FX, "Audio/UI/ui_click_05" },
		{ UISound.THUMBNAIL_FX, "Audio/UI/ui_click_03" },
		{ UISound.POINT_ADDED, "Audio/UI/points_cashed" },
		{ UISound.POINT_LOST, "Audio/UI/points_lost" }
	};
	
	/// <summary>
	/// These names reach the base class through GameMusicTracks.
	/// </summary>
	private static readonly List<string> arInGameTracks = new List<string>()
	{
		"track01",
		"track02",
		"track03",
		"track04",
		"track05",
		"track06",
		"track07",
		"track08"
	};
	
	protected override string UIMusicTrack { get { return "ui_music"; } }
	protected override string MusicRoot { get { return "Audio/Music/"; } }	
	protected override bool IsOwnMusicPlaying { get { return GAME_SETTINGS.IsOwnMusicPlaying; } }
	protected override Dictionary<UISound, string> AudioPaths { get { return arAudioPaths; } }
	protected override List<string> GameMusicTracks { get { return arInGameTracks; } }
	protected override float SfxVolume { get { return GAME_SETTINGS.SoundFxVolume; } }
	/// <summary>
	/// The music setting is scaled by a constant, so a setting of 0.8 and a constant of 0.5 give
	/// 0.4.
	/// </summary>
	protected override float MusicVolume { get { return GAME_SETTINGS.MusicVolume * GAME_SETTINGS.c_volumeMusic; } }
	/// <summary>
	/// Reports paused only if a GameController exists and its state is GamePaused; with no
	/// controller it reports false.
	/// </summary>
	protected override bool IsGamePaused { get { return GameController.GetInstance() != null && GameController.GetInstance().GameCurrentState == GameState.GamePaused; } }
		
	/// <summary>
	/// This class keeps no reference to the new looping object. Only the caller can stop or destroy
	/// it, because it loops until then.
	/// </summary>
	public GameObject PlayRollingSound()
	{
		GameObject soundGameObject = new GameObject("RollingSound");
		soundGameObject.AddComponent<AudioSource>();
		soundGameObject.GetComponent<AudioSource>().clip = (AudioClip) Resources.Load("Audio/UI/raceresults_points_rolling", typeof(AudioClip));
		soundGameObject.GetComponent<AudioSource>().volume = this.SfxVolume;
		soundGameObject.GetComponent<AudioSource>().loop = true;
		soundGameObject.GetComponent<AudioSource>().mute = false;
		soundGameObject.GetComponent<AudioSource>().Play();
		return soundGameObject;
	}
	
	public void AdjustMusicVolume()
	{
		// Only a source that exists and is playing gets the new volume.
		if( (m_musicAudioSource != null) && (m_musicAudioSource.isPlaying) )
		{
			m_musicAudioSource.volume = this.MusicVolume;
		}
	}
	
	public void SetMute(bool isMute)
	{
		// This method has no null check, so the music source must already exist.
		if(isMute)
		{
			m_musicAudioSource.PauseAudio();
		}
		else
		{
			m_musicAudioSource.ResumeAudio();
		}
	}
}
