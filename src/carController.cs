/*
 * The player's car. The HUD and the input hand it throttle, reverse (which brakes first while the
 * car rolls forward), handbrake and steering; each physics step turns them into speed and heading
 * on its Rigidbody. The engine pushes along the heading, the tyres' grip takes the sideways speed
 * away, and the steering turns the car: at speed (or with the handbrake on) it turns faster than
 * the grip follows, so the car slides, and the slide angle is the heading against the velocity.
 * The car follows its progress along the track's checkpoints (off the track, the wrong way, the
 * finish), takes damage from collisions, and feeds the HUD: speed, slide angle, progress and the
 * drift scoring. Lifting off the throttle at speed, its exhausts backfire; its reverb follows the
 * track's reverb triggers (ReverbController).
 */
using System.Collections.Generic;
using UnityEngine;

public class carController : carBase
{
	// Handling, from the car's figures (0 to 1): speeds in m/s, engine, brakes and grip in m/s²,
	// turning in degrees per second, all in game time.
	private const float ACCEL_BASE = 6f;
	private const float ACCEL_PER_STAT = 10f;
	private const float TOP_SPEED_BASE = 30f;
	private const float TOP_SPEED_PER_STAT = 30f;
	private const float GRIP_BASE = 8f;
	private const float GRIP_PER_STAT = 10f;
	private const float BRAKE_BASE = 15f;
	private const float BRAKE_PER_STAT = 20f;
	private const float HANDBRAKE_GRIP = 8f;
	private const float HANDBRAKE_DRAG = 4f;
	private const float HANDBRAKE_YAW = 1.2f;
	private const float ROLLING_DRAG = 2f;
	private const float MAX_REVERSE_SPEED = 8f;
	private const float MAX_YAW_RATE = 60f;
	/// <summary>
	/// The steering turns the car less the wider it slides, and no more at this slide angle.
	/// </summary>
	private const float MAX_SLIDE_ANGLE = 60f;
	/// <summary>
	/// Below this forward speed the steering turns the car less.
	/// </summary>
	private const float FULL_STEER_SPEED = 10f;
	/// <summary>
	/// The upgrade screen's tuning sliders (0 to 1, 0.5 as delivered) scale by up to this either way:
	/// the steering sensitivity the turning, the suspension the grip (stiffer grips less), the weight
	/// distribution the slide angle the steering still turns at (more weight at the rear, wider).
	/// </summary>
	private const float TUNING_RANGE = 0.3f;

	/// <summary>
	/// The wrong way: faster than this (mph), against the track's direction.
	/// </summary>
	private const float WRONG_WAY_SPEED = 10f;
	private const float WRONG_WAY_DOT = -0.3f;
	/// <summary>
	/// Game seconds off the track before the car is put back at the nearest spawn point.
	/// </summary>
	private const float OFFTRACK_RESET_TIME = 6f;
	/// <summary>
	/// Damage (0 to 1) per m/s of impact speed.
	/// </summary>
	private const float DAMAGE_PER_IMPACT_SPEED = 0.004f;
	/// <summary>
	/// Lifting off the throttle from this speed (mph) on makes the exhausts backfire.
	/// </summary>
	private const float BACKFIRE_SPEED = 30f;

	/// <summary>
	/// 0 (none) to 1 (wrecked).
	/// </summary>
	public float Damage;
	/// <summary>
	/// The highest speed of the race, km/h.
	/// </summary>
	public int topSpeed;
	public int offtrackCount;
	public Vector3 v3ImpactVelocity;
	public bool Handbrake;

	private float m_motor;
	private float m_reverse;
	private carSteering m_wheelSteer = new carSteering();
	private carAndroidSteer m_tiltSteer;
	private eSteeringType m_steeringType;
	private eSpeedUnit m_speedUnit;
	private float m_accel;
	private float m_topSpeed;
	private float m_grip;
	private float m_brake;
	private float m_yawRate;
	private float m_maxSlideAngle;
	/// <summary>
	/// The input drives the car: from the start to the end of the race, unless paused.
	/// </summary>
	private bool m_isRunning;
	/// <summary>
	/// The physics moves the car: from the start until the race is reset for the replay.
	/// </summary>
	private bool m_isMoving;
	private int m_nextCheckPoint;
	private Vector3 m_startPosition;
	private bool m_isOffTrack;
	private bool m_isWrongWay;
	private float m_offTrackTime;
	private GameController m_gc;
	private HUDController m_hud;
	private BackfireController m_backfire;
	private float m_lastMotor;

	protected override void Awake()
	{
		base.Awake();
		m_tiltSteer = new carAndroidSteer(this);
		m_backfire = new BackfireController(gameObject);
		gameObject.AddComponent<ReverbController>();

		CarStats stats = CAR_SPECS.CAR_STATS;
		m_accel = ACCEL_BASE + ACCEL_PER_STAT * stats.MaxAcceleration;
		m_topSpeed = TOP_SPEED_BASE + TOP_SPEED_PER_STAT * stats.MaxTopSpeed;
		m_grip = (GRIP_BASE + GRIP_PER_STAT * stats.MaxHandling) * Tuning(1f - CAR_SPECS.GetSuspensionAdjustment(CONST.CAR_TYPE));
		m_brake = BRAKE_BASE + BRAKE_PER_STAT * stats.MaxBrake;
		m_yawRate = MAX_YAW_RATE * Tuning(CAR_SPECS.GetSteeringSensitivity(CONST.CAR_TYPE));
		m_maxSlideAngle = MAX_SLIDE_ANGLE * Tuning(CAR_SPECS.GetWeigthDistribution(CONST.CAR_TYPE));
	}

	static float Tuning(float slider)
	{
		return 1f + TUNING_RANGE * (2f * slider - 1f);
	}

	void Start()
	{
		m_gc = GameController.GetInstance();
		m_hud = HUDController.GetInstance();
		m_steeringType = GAME_SETTINGS.SteeringType;
		m_speedUnit = GAME_SETTINGS.UnitType;
	}

	#region input

	public void UpdateMotor(float value, bool isRelease)
	{
		m_motor = isRelease ? 0f : value;
	}

	/// <summary>
	/// value is negative: the reverse pedal's strength.
	/// </summary>
	public void UpdateReverseMotor(float value, bool isRelease)
	{
		m_reverse = isRelease ? 0f : value;
	}

	/// <summary>
	/// The on-screen wheel's steering.
	/// </summary>
	public void SetHorizontal(float value)
	{
		m_wheelSteer.SetSteering(value);
	}

	#endregion

	#region race messages

	void OnGameStart(DMEvent evt)
	{
		m_isRunning = true;
		m_isMoving = true;
		m_startPosition = transform.position;
		recRef.startRecording();
	}

	void OnGamePause(DMEvent evt)
	{
		m_isRunning = false;
		Time.timeScale = 0f;
		recRef.pause();
		carSounds.SetMute(true);
	}

	void OnGameResume(DMEvent evt)
	{
		m_isRunning = true;
		Time.timeScale = Timer.RACE_TIME_SCALE;
		recRef.resumeRecording();
		carSounds.SetMute(false);
	}

	/// <summary>
	/// The race is over: the input stops and the car rolls out.
	/// </summary>
	void Cleanup()
	{
		m_isRunning = false;
		recRef.stopRecording();
		if (CHEATS.s_debugMode == eDebugMode.RecordingAI)
		{
			AICar.Replayer.WriteReplay(recRef.CurrentReplay);
		}
	}

	/// <summary>
	/// The race is put back for the replay, which moves the car from now on.
	/// </summary>
	void OnGameEnd(DMEvent evt)
	{
		m_isMoving = false;
		m_body.Sleep();
	}

	/// <summary>
	/// Ends the race as the finish line does.
	/// </summary>
	public void OnFinishRace()
	{
		if (!m_isRunning)
		{
			return;
		}
		string type = GameManager.Instance.PlayMode == ePlayMode.playmode_practice ? GameEvent.PRACTICE_END : GameEvent.GAME_FINISHED;
		m_gc.SendMessage("OnGameEnd", new GameEvent(type));
	}

	#endregion

	void Update()
	{
		carSteering steering = m_steeringType == eSteeringType.virtual_wheel && !RRInput.AnyActiveController() ? m_wheelSteer : m_tiltSteer;
		steering.Update();
		Steer = m_isRunning ? Mathf.Clamp(steering.SteerValue, -1f, 1f) : 0f;
		UpdateEngineSound();

		if (m_isRunning)
		{
			UpdateTrackPosition();
			if (m_motor == 0f && m_lastMotor > 0f && MySpeed >= BACKFIRE_SPEED)
			{
				m_backfire.DoBackfire();
			}
			m_lastMotor = m_motor;
		}
		// (passing the finish there ends the race)
		if (m_isRunning)
		{
			m_hud.SetSpeedo(Mathf.RoundToInt(m_speedUnit == eSpeedUnit.kph ? GameUtil.MileToKm(MySpeed) : MySpeed));
			m_hud.UpdateAngleMeter(MyAngle);
			m_hud.ComboController.UpdateDrift();
		}
	}

	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		if (!m_isMoving || m_body.isKinematic || dt <= 0f)
		{
			return;
		}

		Vector3 forward = transform.forward;
		Vector3 right = transform.right;
		float vf = Vector3.Dot(m_body.velocity, forward);
		float vs = Vector3.Dot(m_body.velocity, right);
		float throttle = m_isRunning ? m_motor : 0f;
		float reverse = m_isRunning ? m_reverse : 0f;
		bool handbrake = m_isRunning && Handbrake;
		Motor = throttle;

		if (reverse < 0f && vf > 0.5f)
		{
			vf = Mathf.MoveTowards(vf, 0f, m_brake * dt);
		}
		else if (reverse < 0f)
		{
			vf = Mathf.Max(vf + reverse * m_accel * dt, -MAX_REVERSE_SPEED);
		}
		else if (throttle > 0f)
		{
			vf += throttle * m_accel * (1f - vf / m_topSpeed) * dt;
		}
		else
		{
			vf = Mathf.MoveTowards(vf, 0f, ROLLING_DRAG * dt);
		}
		if (handbrake)
		{
			vf = Mathf.MoveTowards(vf, 0f, HANDBRAKE_DRAG * dt);
		}
		vs = Mathf.MoveTowards(vs, 0f, (handbrake ? HANDBRAKE_GRIP : m_grip) * dt);
		float yawRate = Steer * m_yawRate * Mathf.Clamp(vf / FULL_STEER_SPEED, -1f, 1f) * (handbrake ? HANDBRAKE_YAW : 1f)
			* Mathf.Clamp01(1f - Mathf.Abs(MyAngle) / m_maxSlideAngle);

		m_body.velocity = forward * vf + right * vs;
		m_body.angularVelocity = new Vector3(0f, yawRate * Mathf.Deg2Rad, 0f);

		UpdateMotionFigures(m_body.velocity);
		topSpeed = Mathf.Max(topSpeed, Mathf.RoundToInt(GameUtil.MileToKm(MySpeed)));
		UpdateEffects(Mathf.Abs(MyAngle) > SMOKE_ANGLE);
	}

	/// <summary>
	/// Progress, off the track and the wrong way, from the car's place between the last checkpoint
	/// passed (or the start) and the next; passing the last checkpoint finishes the race. The track
	/// runs on along that line behind the last checkpoint, where a spawn point may put the car back.
	/// </summary>
	void UpdateTrackPosition()
	{
		List<CheckPoint> checkPoints = m_gc.Checkpoints;
		if (checkPoints.Count == 0)
		{
			return;
		}
		Vector3 position = transform.position;
		if (checkPoints[m_nextCheckPoint].HasPassed(position))
		{
			m_nextCheckPoint++;
			if (m_nextCheckPoint == checkPoints.Count)
			{
				m_hud.ProgressPercent = 100;
				OnFinishRace();
				return;
			}
		}

		CheckPoint next = checkPoints[m_nextCheckPoint];
		Vector3 from = m_nextCheckPoint == 0 ? m_startPosition : checkPoints[m_nextCheckPoint - 1].transform.position;
		Vector3 segment = Vector3.Scale(next.transform.position - from, new Vector3(1f, 0f, 1f));
		Vector3 offset = Vector3.Scale(position - from, new Vector3(1f, 0f, 1f));
		float along = Vector3.Dot(offset, segment.normalized);
		float aside = (offset - segment.normalized * along).magnitude;
		m_hud.ProgressPercent = Mathf.FloorToInt(100f * (m_nextCheckPoint + Mathf.Clamp01(along / segment.magnitude)) / checkPoints.Count);

		bool isOffTrack = aside > next.m_halfWidth;
		if (isOffTrack && !m_isOffTrack)
		{
			offtrackCount++;
			m_hud.OnOffTrack();
		}
		m_isOffTrack = isOffTrack;
		m_offTrackTime = isOffTrack ? m_offTrackTime + Time.deltaTime : 0f;
		if (m_offTrackTime > OFFTRACK_RESET_TIME)
		{
			m_gc.ResetToNearestSpawnPoint();
			m_body.Sleep();
			m_offTrackTime = 0f;
		}

		bool isWrongWay = MySpeed > WRONG_WAY_SPEED && Vector3.Dot(m_body.velocity.normalized, segment.normalized) < WRONG_WAY_DOT;
		if (isWrongWay != m_isWrongWay)
		{
			m_isWrongWay = isWrongWay;
			m_hud.OnWrongWay(isWrongWay);
		}
	}

	/// <summary>
	/// The engine's message for a hit: damage by the impact's speed, and the combo breaks.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		lastCollider = collision.collider;
		v3ImpactVelocity = collision.relativeVelocity;
		if (!m_isRunning)
		{
			return;
		}
		Damage = Mathf.Clamp01(Damage + collision.relativeVelocity.magnitude * DAMAGE_PER_IMPACT_SPEED);
		m_hud.OnCollision();
	}
}
