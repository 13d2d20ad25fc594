/*
 * A car's engine sound: a looping source whose pitch follows the car's speed, faded in or out (the
 * end of the race, the replay), muted while the race is paused, heard over the distances the race
 * sets.
 */
using UnityEngine;

public enum eFadeState
{
	In = 0,
	Out
}

public class CarSoundController : MonoBehaviour
{
	/// <summary>
	/// Real seconds for a fade.
	/// </summary>
	private const float FADE_TIME = 1f;
	private const float PITCH_BASE = 0.6f;
	private const float PITCH_PER_MPH = 0.012f;

	private AudioSource m_engine;
	private eFadeState m_fadeState = eFadeState.In;
	private float m_fade = 1f;
	private carBase m_car;

	void Awake()
	{
		m_car = GetComponent<carBase>();
		m_engine = gameObject.AddComponent<AudioSource>();
		m_engine.clip = Resources.Load("Audio/InGame/engine_loop", typeof(AudioClip)) as AudioClip;
		m_engine.loop = true;
		m_engine.minDistance = GAME_SETTINGS.c_audioDistanceIngame;
		m_engine.maxDistance = GAME_SETTINGS.c_audioMaxDistanceIngame;
		m_engine.Play();
	}

	public void SetFadeState(eFadeState state)
	{
		m_fadeState = state;
	}

	public void SetMinDistance(float distance)
	{
		m_engine.minDistance = distance;
	}

	public void SetMaxDistance(float distance)
	{
		m_engine.maxDistance = distance;
	}

	public void ForceMute(bool mute)
	{
		m_engine.mute = mute;
	}

	void Update()
	{
		m_fade = Mathf.MoveTowards(m_fade, m_fadeState == eFadeState.In ? 1f : 0f, Time.unscaledDeltaTime / FADE_TIME);
		m_engine.volume = m_fade * GAME_SETTINGS.EngineFxValue;
		m_engine.pitch = PITCH_BASE + m_car.MySpeed * PITCH_PER_MPH;
	}
}
