using UnityEngine;

/// <summary>
/// That class is the base for all game cameras.
/// </summary>
public abstract class CameraBase : MonoBehaviour
{
	protected bool m_isActive;
	protected carBase m_car;
	
	protected RaycastHit m_hitInfo;	
	
	protected abstract void StartImpl();
	protected abstract void UpdateImpl();
	protected abstract bool HasLensFlares();
	protected abstract bool HasVolumetricLight();
	protected abstract Vector3 GetGoalPosition();
	
	protected Vector3 m_realPos = Vector3.zero; //Position that's transitioning to GoalPos (smooth damp)
	protected Vector3 m_lastGoalPos = Vector3.zero; //Goal position in last frame

	protected Vector3 m_posOffset = Vector3.zero;
	protected Vector3 m_lastPosOffset = Vector3.zero;

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="CameraBase"/> is active. Only one type of camera
	/// can be active at any given time.
	/// </summary>
	/// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
	public bool IsActive
	{
		get { return m_isActive; }
		set {
			if( !value && m_isActive ) {
				OnDeactivate();
			}
			m_isActive = value;
			if( m_isActive ) {
				OnActivate();
			}
		}
	}

	/// <summary>
	/// Unity awake event
	/// </summary>
	private void Awake() {
		//Get car
		m_car = GameController.GetInstance().GetPlayer();

		if( m_car == null ) {
			Debug.LogError("Cannot find car in this game object!", gameObject);
			return;
		}
		
		//Awake implementation method (called in all derived cameras)
		AwakeImpl();
	}
	
	/// <summary>
	/// Unity start event
	/// </summary>
	protected void Start() {
		//Start implementation (called in all derived cameras)
		StartImpl();
	}

	/// <summary>
	/// Unity late update event: it is called after all other update functions, including animation.
	/// </summary>
	private void LateUpdate() {
		//Only update the active camera scripts
		if( !IsActive ) {
			return;
		}
		
		UpdateImpl();
		UpdateCollisionDetect(20f);
		m_car.UpdateFlareFade();
	}

	/// <summary>
	/// Detects obstacles between the car and the goal position and places the main camera with the resulting offset.
	/// </summary>
	protected virtual void UpdateCollisionDetect(float speed) {
		float c_camCollisionDetectSphereRadius = 1.5f;
		
		Vector3 goalPosition = GetGoalPosition();
		Vector3 goalDir = m_car.transform.position - goalPosition;
		Vector3 goalNextDir = (m_car.transform.position - goalPosition) + m_car.GetComponent<Rigidbody>().velocity;
		
		float goalDist = goalDir.magnitude;
		Vector3 posOffset = Vector3.zero;
		
		if( Physics.SphereCast(m_car.transform.position, c_camCollisionDetectSphereRadius, -goalDir, out m_hitInfo, goalDist, 1 << 30) ||
			Physics.SphereCast(m_car.transform.position, c_camCollisionDetectSphereRadius, -goalNextDir, out m_hitInfo, goalDist, 1 << 30) ) {
			if( Mathf.Abs(Vector3.Dot(m_hitInfo.normal, Vector3.down)) > .5f ) {
				posOffset = goalDir - ((goalDir/goalDist) * m_hitInfo.distance);
			}else{
				posOffset = m_hitInfo.point - goalPosition + m_hitInfo.normal * Mathf.Abs(goalDist-m_hitInfo.distance);
				speed /= 5f;
			}
		}
		m_posOffset = SmoothApproach(m_posOffset, m_lastPosOffset, posOffset, speed);
		m_lastPosOffset = m_posOffset;
		
		Camera.main.transform.position = GetGoalPosition() + m_posOffset;
	}
	
	/// <summary>
	/// OnActivate this instance.
	/// </summary>
	private void OnActivate() {
		Camera.main.fieldOfView = 30f;
		
		//Active the headlights lens flares
		m_car.ActivateHeadLightLensFlares( HasLensFlares() );
		m_car.ActivateVolumetricLight( HasVolumetricLight() );

		if( !QUALITY_SPECS.HasVolumetricConeLight(false) )
			m_car.SetLightSystemShader(Shader.Find("Ratrod/Lights/NoOffset"));

		//Call implementation
		OnActivateImpl();
	}
	
	/// <summary>
	/// OnDeactivate this instance.
	/// </summary>
	private void OnDeactivate() {
		m_posOffset = Vector3.zero;
		m_lastPosOffset = Vector3.zero;
		//Call implementation
		OnDeactivateImpl();
	}

	/// <summary>
	///  Auxiliar method to apply a smooth over the damping
	/// </summary>
	/// <returns>Position smoothed</returns>
	/// <param name="pastPosition">Pasthed position.</param>
	/// <param name="pastTargetPosition">Pasthed target position.</param>
	/// <param name="targetPosition">Actual target position.</param>
	/// <param name="speed">Camera Transition speed.</param>
	protected static Vector3 SmoothApproach( Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed ) {
		if( Time.deltaTime == 0.0f ) {
			return targetPosition;
		}
		
		float t = Time.deltaTime * speed;
		Vector3 v = ( targetPosition - pastTargetPosition ) / t;
		Vector3 f = pastPosition - pastTargetPosition + v;
		return targetPosition - v + f * Mathf.Exp( -t );
	}

	/// <summary>
	/// Awakes the implementation.
	/// </summary>
	protected virtual void AwakeImpl() {
	}
	
	/// <summary>
	/// Actions to do when the camera is activated
	/// </summary>
	protected virtual void OnActivateImpl() {
	}
	
	/// <summary>
	/// Actions to do when the camera is deactivated 
	/// </summary>
	protected virtual void OnDeactivateImpl() {
	}
}
