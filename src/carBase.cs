/*
 * What every car of the race has, whoever drives it: its Rigidbody, the figures that the HUD, the
 * cameras and the scoring read (steering, speed, slide angle and sideways speed), the recorder that
 * keeps its snapshots for the replay, its sounds (CAR_SPECS gives them), its lights and the tyre
 * smoke of its rear wheels.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class carBase : MonoBehaviour
{
	public const float MPH_PER_MS = 2.23694f;
	private const float BURNOUT_TIME = 1.5f;
	/// <summary>
	/// The engine's revs run from idle to the top with the speed, up to REV_TOP_SPEED (mph).
	/// </summary>
	private const float IDLE_RPM = 900f;
	private const float TOP_RPM = 6500f;
	private const float REV_TOP_SPEED = 120f;
	/// <summary>
	/// The tyres smoke from this slide angle (degrees) on.
	/// </summary>
	protected const float SMOKE_ANGLE = 10f;
	private static readonly string[] c_arSmokeNames = { "smoke_RL", "smoke_RR" };
	private const string VOLUMETRIC_LIGHT_NAME = "volumetric_light";

	/// <summary>
	/// -1 (full left) to 1 (full right).
	/// </summary>
	public float Steer;
	/// <summary>
	/// The throttle in use, 0 to 1.
	/// </summary>
	public float Motor;
	/// <summary>
	/// Miles per hour.
	/// </summary>
	public float MySpeed;
	/// <summary>
	/// The slide angle in degrees: the heading against the direction of travel (or against its
	/// reverse, while the car backs), positive when the car slides towards its right side.
	/// </summary>
	public float MyAngle;
	/// <summary>
	/// The sideways speed, metres per second.
	/// </summary>
	public float SlideSpeed;
	public Collider lastCollider;
	/// <summary>
	/// Who drives the car (CAR_SPECS sets it).
	/// </summary>
	public eCarDriver Driver;

	public CarSoundController carSounds;
	public Recorder recRef;
	/// <summary>
	/// While set, the tyre smoke does not start (the cars are being put back for the replay).
	/// </summary>
	public bool isParticleLock;

	protected Rigidbody m_body;
	private ParticleSystem[] m_arSmoke;
	private bool m_isBurnout;
	private Dictionary<Transform, Vector3> m_flareSizes = new Dictionary<Transform, Vector3>();

	protected virtual void Awake()
	{
		m_body = GetComponent<Rigidbody>();
		carSounds = GetComponent<CarSoundController>();
		recRef = gameObject.AddComponent<Recorder>();

		m_arSmoke = new ParticleSystem[c_arSmokeNames.Length];
		for (int i = 0; i < c_arSmokeNames.Length; i++)
		{
			GameObject smoke = new GameObject(c_arSmokeNames[i]);
			smoke.transform.parent = transform;
			smoke.transform.localPosition = new Vector3(i == 0 ? -0.8f : 0.8f, 0f, -1.4f);
			m_arSmoke[i] = smoke.AddComponent<ParticleSystem>();
		}
	}

	/// <summary>
	/// The tyres smoke while the car slides, and through a burnout.
	/// </summary>
	protected void UpdateEffects(bool isSliding)
	{
		bool smoke = (isSliding || m_isBurnout) && !isParticleLock;
		foreach (ParticleSystem ps in m_arSmoke)
		{
			if (smoke && !ps.isPlaying)
			{
				ps.Play();
			}
			else if (!smoke && ps.isPlaying)
			{
				ps.Stop();
			}
		}
	}

	/// <summary>
	/// The engine sounds by the speed (its revs) and the throttle (its load).
	/// </summary>
	protected void UpdateEngineSound()
	{
		carSounds.UpdateMotor(Mathf.Lerp(IDLE_RPM, TOP_RPM, MySpeed / REV_TOP_SPEED), 0f, Motor);
	}

	/// <summary>
	/// The rear wheels spin on the spot a moment, in smoke.
	/// </summary>
	public void DoBurnout()
	{
		m_isBurnout = true;
		UpdateEffects(false);
		Invoke("EndBurnout", BURNOUT_TIME);
	}

	private void EndBurnout()
	{
		m_isBurnout = false;
	}

	public void ResetEffects()
	{
		CancelInvoke("EndBurnout");
		m_isBurnout = false;
		UpdateEffects(false);
	}

	/// <summary>
	/// Shows or hides the headlights' lens flares (CAR_SPECS.AddLensFlares).
	/// </summary>
	public void ActivateHeadLightLensFlares(bool isActive)
	{
		foreach (Transform t in transform)
		{
			if (t.name.StartsWith(CAR_SPECS.HEAD_FLARE_NAME))
			{
				t.gameObject.SetActive(isActive);
			}
		}
	}

	/// <summary>
	/// The lens flares fade as their lights turn from the main camera: each is sized by how squarely
	/// its light (the headlights forward, the tail lights back) faces the camera, from its full size
	/// down to nothing.
	/// </summary>
	public void UpdateFlareFade()
	{
		Vector3 cameraPosition = Camera.main.transform.position;
		foreach (Transform t in transform)
		{
			bool isHead = t.name.StartsWith(CAR_SPECS.HEAD_FLARE_NAME);
			if (isHead || t.name.StartsWith(CAR_SPECS.TAIL_FLARE_NAME))
			{
				if (!m_flareSizes.ContainsKey(t))
				{
					m_flareSizes[t] = t.localScale;
				}
				float facing = Vector3.Dot(isHead ? transform.forward : -transform.forward, (cameraPosition - t.position).normalized);
				t.localScale = m_flareSizes[t] * Mathf.Clamp01(facing);
			}
		}
	}

	/// <summary>
	/// Shows or hides the headlights' volumetric cones (the car's children named "volumetric_light*").
	/// </summary>
	public void ActivateVolumetricLight(bool isActive)
	{
		foreach (Transform t in transform)
		{
			if (t.name.StartsWith(VOLUMETRIC_LIGHT_NAME))
			{
				t.gameObject.SetActive(isActive);
			}
		}
	}

	public eCarDriver GetDriver()
	{
		return Driver;
	}

	/// <summary>
	/// The car has no suspension travel and never leaves the ground here.
	/// </summary>
	public bool HasWheelOnGround()
	{
		return true;
	}

	/// <summary>
	/// The shader of the car's lights (its renderers named "*light*").
	/// </summary>
	public void SetLightSystemShader(Shader shader)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r.name.ToLower().Contains("light"))
			{
				r.material.shader = shader;
			}
		}
	}

	/// <summary>
	/// The driving figures of a snapshot that moves the car (an AI replay's, a remote player's), with
	/// the engine sound and the tyre smoke (from SMOKE_ANGLE degrees of slide) they give.
	/// </summary>
	protected void TakeSnapshotFigures(snapShot snap)
	{
		SetSnapshotFigures(snap);
		UpdateEngineSound();
		UpdateEffects(Mathf.Abs(MyAngle) > SMOKE_ANGLE);
	}

	/// <summary>
	/// The driving figures a snapshot holds: motor, steering, speed and slide angle.
	/// </summary>
	public void SetSnapshotFigures(snapShot snap)
	{
		Motor = snap.motorSpeed;
		Steer = snap.steer;
		MySpeed = snap.speed;
		MyAngle = snap.angle;
	}

	/// <summary>
	/// Speed, slide angle and sideways speed from the body's velocity against the heading.
	/// </summary>
	protected void UpdateMotionFigures(Vector3 velocity)
	{
		float forward = Vector3.Dot(velocity, transform.forward);
		float sideways = Vector3.Dot(velocity, transform.right);
		MySpeed = velocity.magnitude * MPH_PER_MS;
		SlideSpeed = Mathf.Abs(sideways);
		MyAngle = MySpeed > 1f ? Mathf.Atan2(sideways, Mathf.Abs(forward)) * Mathf.Rad2Deg : 0f;
	}
}
