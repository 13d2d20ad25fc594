/*
 * Records its car for the replay and plays it back. While recording it keeps a snapshot of the car
 * each physics step (up to MAXSNAP); the playback then poses the car from them in game time (times
 * m_timeMult), with the velocity only when CanApplyVelocity. When the player's playback reaches its
 * last snapshot the replay ends, as a key press would end it (EndOfReplay).
 */
using UnityEngine;

public enum eRecorderState
{
	state_idle = 0,
	state_recording,
	state_paused,
	state_playing
}

public class Recorder : MonoBehaviour
{
	/// <summary>
	/// Five minutes of physics steps at the race's speed.
	/// </summary>
	public const int MAXSNAP = 9000;

	public class Replay
	{
		public snapShot[] m_arSnaps = new snapShot[MAXSNAP];
		public int m_nbSnaps;
	}

	public Replay CurrentReplay = new Replay();
	public float m_timeMult = 1f;
	public bool CanApplyVelocity = true;

	private eRecorderState m_state = eRecorderState.state_idle;
	private float m_recordTime;
	private float m_playTime;
	private int m_playIndex;
	private carBase m_car;
	private Rigidbody m_body;

	void Awake()
	{
		m_car = GetComponent<carBase>();
		m_body = GetComponent<Rigidbody>();
	}

	public eRecorderState State
	{
		get { return m_state; }
	}

	/// <summary>
	/// Game seconds recorded.
	/// </summary>
	public float TotalRecordTime
	{
		get { return m_recordTime; }
	}

	public void startRecording()
	{
		CurrentReplay.m_nbSnaps = 0;
		m_recordTime = 0f;
		m_state = eRecorderState.state_recording;
	}

	public void pause()
	{
		if (m_state == eRecorderState.state_recording)
		{
			m_state = eRecorderState.state_paused;
		}
	}

	public void resumeRecording()
	{
		if (m_state == eRecorderState.state_paused)
		{
			m_state = eRecorderState.state_recording;
		}
	}

	public void stopRecording()
	{
		if (m_state != eRecorderState.state_playing)
		{
			m_state = eRecorderState.state_idle;
		}
	}

	/// <summary>
	/// The car as it is now; the score is the player's drift score so far.
	/// </summary>
	public snapShot GetSnapshot()
	{
		snapShot snap = new snapShot();
		snap.time = m_recordTime;
		snap.position = transform.position;
		snap.rotation = transform.rotation;
		snap.velocity = m_body.velocity;
		snap.motorSpeed = m_car.Motor;
		snap.steer = m_car.Steer;
		snap.speed = m_car.MySpeed;
		snap.angle = m_car.MyAngle;
		HUDController hud = HUDController.GetInstance();
		snap.score = hud != null && hud.ComboController != null ? hud.ComboController.TotalPoints : 0;
		return snap;
	}

	void FixedUpdate()
	{
		if (m_state == eRecorderState.state_recording && Time.fixedDeltaTime > 0f && CurrentReplay.m_nbSnaps < MAXSNAP)
		{
			CurrentReplay.m_arSnaps[CurrentReplay.m_nbSnaps++] = GetSnapshot();
			m_recordTime += Time.fixedDeltaTime;
		}
	}

	public void startPlayback()
	{
		m_playTime = 0f;
		m_playIndex = 0;
		m_state = CurrentReplay.m_nbSnaps > 0 ? eRecorderState.state_playing : eRecorderState.state_idle;
		if (m_state == eRecorderState.state_playing)
		{
			ApplySnap(0);
		}
	}

	void Update()
	{
		if (m_state != eRecorderState.state_playing)
		{
			return;
		}
		m_playTime += Time.deltaTime * m_timeMult;
		while (m_playIndex + 1 < CurrentReplay.m_nbSnaps && CurrentReplay.m_arSnaps[m_playIndex + 1].time <= m_playTime)
		{
			m_playIndex++;
		}
		ApplySnap(m_playIndex);

		if (m_playIndex + 1 >= CurrentReplay.m_nbSnaps)
		{
			m_state = eRecorderState.state_idle;
			EndOfReplay end = FindObjectOfType<EndOfReplay>();
			if (end != null && GameController.GetInstance().GetPlayer() == m_car)
			{
				end.Skip();
			}
		}
	}

	public void ApplySnap(int index)
	{
		snapShot snap = CurrentReplay.m_arSnaps[index];
		transform.position = snap.position;
		transform.rotation = snap.rotation;
		if (CanApplyVelocity)
		{
			m_body.velocity = snap.velocity;
		}
		m_car.SetSnapshotFigures(snap);
	}

	public snapShot GetFirstPlaybackSnapshot()
	{
		return CurrentReplay.m_nbSnaps > 0 ? CurrentReplay.m_arSnaps[0] : new snapShot();
	}

	public snapShot GetLastPlaybackSnapshot()
	{
		return CurrentReplay.m_nbSnaps > 0 ? CurrentReplay.m_arSnaps[CurrentReplay.m_nbSnaps - 1] : new snapShot();
	}
}
