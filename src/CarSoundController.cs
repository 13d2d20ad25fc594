/*
 * A car's engine and tyre sounds. Init gives the engine the car's sound set (eCarSoundType): a
 * looping clip for each rev band (idle, low, mid, high) and one for off-throttle. UpdateMotor
 * plays the loop of the revs and the engine load, pitched by the revs against the revs it was
 * recorded at, at its volume from GAME_SETTINGS.GetCarVolume times VolumeEngineMult and the
 * player's engine volume setting. In the race the engine fades in or out (SetFadeState: the end of
 * the race, the replay) and is heard over the distances the race sets.
 */
using UnityEngine;

public enum eFadeState
{
	In = 0,
	Out
}

public class CarSoundController : MonoBehaviour
{
	private const string SOUND_PATH = "Audio/Cars/";

	/// <summary>
	/// The highest revs of the idle, low and mid bands; above them the high loop plays.
	/// </summary>
	private static readonly float[] ar_bandTopRpm = new float[] { 1200f, 3000f, 5000f };

	/// <summary>
	/// The revs each loop was recorded at, per eCarVolumeType (Idle, Low, Mid, High, Off).
	/// </summary>
	private static readonly float[] ar_loopRpm = new float[] { 900f, 2200f, 4000f, 6000f, 3000f };

	/// <summary>
	/// Real seconds for a fade.
	/// </summary>
	private const float FADE_TIME = 1f;

	public float VolumeEngineMult = 1f;
	private float m_fadeTarget = -1f;

	private eCarSoundType m_soundType;
	private AudioClip[] m_loops;
	private AudioSource m_engine;
	private AudioSource m_tires;

	void Awake()
	{
		m_engine = gameObject.AddComponent<AudioSource>();
		m_engine.loop = true;
		m_engine.playOnAwake = false;
		m_tires = gameObject.AddComponent<AudioSource>();
		m_tires.playOnAwake = false;
	}

	/// <summary>
	/// Loads the sound set's loops and the tyre screech; play starts the engine at once, at idle.
	/// </summary>
	public void Init(eCarSoundType soundType, bool play)
	{
		m_soundType = soundType;
		m_loops = new AudioClip[ar_loopRpm.Length];
		for (int i = 0; i < m_loops.Length; i++)
		{
			m_loops[i] = Resources.Load(SOUND_PATH + soundType + "_" + (eCarVolumeType)i, typeof(AudioClip)) as AudioClip;
		}
		m_tires.clip = Resources.Load(SOUND_PATH + "tire_start", typeof(AudioClip)) as AudioClip;
		m_engine.clip = m_loops[(int)eCarVolumeType.Idle];
		if (play)
		{
			m_engine.Play();
		}
	}

	/// <summary>
	/// rpm: the engine's revs, rpmOffset added to them for the pitch; load: the engine's load, none
	/// (zero or less) being off-throttle.
	/// </summary>
	public void UpdateMotor(float rpm, float rpmOffset, float load)
	{
		eCarVolumeType loop = eCarVolumeType.High;
		for (int i = 0; i < ar_bandTopRpm.Length; i++)
		{
			if (rpm <= ar_bandTopRpm[i])
			{
				loop = (eCarVolumeType)i;
				break;
			}
		}
		if (load <= 0f)
		{
			loop = eCarVolumeType.Off;
		}

		if (m_engine.clip != m_loops[(int)loop])
		{
			bool playing = m_engine.isPlaying;
			m_engine.clip = m_loops[(int)loop];
			if (playing)
			{
				m_engine.Play();
			}
		}
		m_engine.pitch = (rpm + rpmOffset) / ar_loopRpm[(int)loop];
		m_engine.volume = GAME_SETTINGS.GetCarVolume(m_soundType, loop) * VolumeEngineMult * GAME_SETTINGS.EngineFxValue;
	}

	public void SetMute(bool mute)
	{
		m_engine.mute = mute;
		m_tires.mute = mute;
	}

	/// <summary>
	/// 0 keeps the pitch as it is whatever the car's speed towards the listener; 1 is the full shift.
	/// </summary>
	public void SetDopplerEffect(float level)
	{
		m_engine.dopplerLevel = level;
		m_tires.dopplerLevel = level;
	}

	/// <summary>
	/// The tyres' screech of a hard start.
	/// </summary>
	public void DoTireStart()
	{
		m_tires.Play();
	}

	/// <summary>
	/// From now on the engine's volume (VolumeEngineMult) goes up to full or down to silence.
	/// </summary>
	public void SetFadeState(eFadeState state)
	{
		m_fadeTarget = state == eFadeState.In ? 1f : 0f;
	}

	void Update()
	{
		if (m_fadeTarget >= 0f)
		{
			VolumeEngineMult = Mathf.MoveTowards(VolumeEngineMult, m_fadeTarget, Time.unscaledDeltaTime / FADE_TIME);
		}
	}

	public void SetMinDistance(float distance)
	{
		m_engine.minDistance = distance;
		m_tires.minDistance = distance;
	}

	public void SetMaxDistance(float distance)
	{
		m_engine.maxDistance = distance;
		m_tires.maxDistance = distance;
	}
}
