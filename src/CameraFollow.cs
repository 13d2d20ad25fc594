using UnityEngine;

/// <summary>
/// This script is the Follow game camera, classic game camera used in many Unity/Iphone games
/// </summary>
public class CameraFollow : CameraBase
{
	private const float maxFOVDelta = .05f;
	private const float minCapsuleRad = 0.5f;
	private const float maxCapsuleRad = 4f;
	private Transform target;
	private float realFOV;
	//private Vars
	private carController playerRef;
	private bool isReplay;
	private bool oldStabization;
	
	// more private vars
	private bool hasStabilizationSetting;
	public float xFactor;
	private Vector3 vel;
	private float wantedAngle;
	private float prevSteer;
	private float initFOV;
	
	private GameController m_gameController;
	
	private bool m_isReplayMode;
	
	private enum HeadTrackDirection{
		None, Left, Right
	};

	/// <summary>
	/// The camera mode by default.
	/// </summary>
	public eCameraMode m_curCamMode = eCameraMode.None;

	/// <summary>
	/// stabilization demo
	/// </summary>
	private bool isStablizerOn = true;
	private Vector3 realForward = Vector3.forward;
	private Quaternion realRot = Quaternion.identity;
	
	/// <summary>
	/// The height.
	/// </summary>
	public float height = -1f;
	
	/// <summary>
	/// The distance.
	/// </summary>
	public float distance = 10f;
	
	/// <summary>
	/// The max cam dist.
	/// </summary>
	public float maxCamDist = 9f;

	/// <summary>
	/// The smooth.
	/// </summary>
	public float smooth = 20f;
	private float realSmooth = 20f;

	/// <summary>
	/// The last rotation.
	/// </summary>
	private Vector3 lastRotation = Vector3.zero;

	/// <summary>
	/// The last eased rotation.
	/// </summary>
	private Vector3 lastEasedRotation = Vector3.zero;

	/// <summary>
	/// The last goal position
	/// </summary>
	private Vector3 lastGoalPos = Vector3.zero;

	/// <summary>
	/// The position adjustment.
	/// </summary>
	private Vector3 adjOffset = Vector3.zero;
	
	private float maxFOVOffset = 20f;
	
	/// <summary>
	/// The instance.
	/// </summary>
	public static CameraFollow INSTANCE = null;
	
	private GameObject HeadTrackReference;
	private float finalAngle;
	private HeadTrackDirection headTrackDirection;
	
	private bool didPauseUpdate;

	/// <summary>
	/// Predict future position, for replay mode
	/// </summary>
	private Vector3 m_predictPosOffset = Vector3.zero;
	
	private Vector3 m_lastPredictPosOffset = Vector3.zero;
	
	private float c_minNearClip = GAME_SETTINGS.MIN_NEAR_CLIP;
	private float c_maxNearClip = GAME_SETTINGS.MAX_NEAR_CLIP;
	private float m_nearClipObjective = 0.3f;
	private float m_realClip=0.3f;
	private float capsuleRad = minCapsuleRad;

	/// <summary>
	/// Awake implementation
	/// </summary>
	protected override void AwakeImpl() {
		INSTANCE = this;
		c_minNearClip = GAME_SETTINGS.MIN_NEAR_CLIP;
		c_maxNearClip = GAME_SETTINGS.MAX_NEAR_CLIP;
	}

	/// <summary>
	/// Start implementation
	/// </summary>
	protected override void StartImpl() {
		// initialize camera
		CONST.InitCameraProperty( GAME_SETTINGS.CameraMode );
		InitializeCamera( GAME_SETTINGS.CameraMode );
		
		//We need volumetric lights, and if they are not obtain a warning
		if( QUALITY_SPECS.HasVolumetricConeLight(false) ) {
			Camera.main.depthTextureMode = DepthTextureMode.Depth;
		}else{
			Debug.LogWarning("NO VOLUMETRIC LIGHTS FOR THIS QUALITY SETTING.");
		}
	}
	
	/// <summary>
	/// Initializes the camera
	/// </summary>
	/// <param name="camMode">Cam mode defined in eCameraMode</param>
	/// <param name="isReplay">Is it replay mode?</param>
	/// <param name="forceUpdate">Should we force to paint?</param>
	public void InitializeCamera(eCameraMode camMode, bool isReplay = false, bool forceUpdate = true) {
		m_curCamMode = camMode;
		m_isReplayMode = isReplay;

		m_gameController = GameController.GetInstance();
		height = CONST.CAMERA_HEIGHT;
		smooth = realSmooth = CONST.CAMERA_SMOOTH;
		distance = CONST.CAMERA_DIST;
		xFactor = CONST.CAMERA_X_FACTOR;
		maxCamDist = CONST.CAMERA_MAX_DISTANCE;
		maxFOVOffset = CONST.CAMERA_MAX_FOV_OFFSET;
		initFOV = CONST.CAMERA_INIT_FOV;
		adjOffset = Vector3.zero;
		
		//Lights
		UpdateLightsShader();
	
		//Get the camera target if it does not exists
		if( target == null && GameObject.FindWithTag("cameraNode") ) {
			target = GameObject.FindWithTag("cameraNode").transform;
		}

		hasStabilizationSetting = GAME_SETTINGS.StabilityState == eActiveState.enabled;

		//Stabilization on/off
		if( !hasStabilizationSetting || GAME_SETTINGS.SteeringType == eSteeringType.virtual_wheel || RRInput.Instance.IsInputAvailable() || RRInput.Instance.TouchBlocked || isReplay ) {
			isStablizerOn = false;
		}else{
			isStablizerOn = true;
		}

		//No stabilization in the editors and on the OSX player
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			isStablizerOn = false;
		}

		if( forceUpdate ) {
			ForceUpdate();
		}
	}

	/// <summary>
	/// Unity's late update event
	/// While the time is stopped only one more update is done
	/// </summary>
	private void LateUpdate() {
		//Avoiding divisions by 0
		if( Time.deltaTime == 0f || Time.timeScale == 0f ) {
			if( didPauseUpdate ) {
				return;
			}
			didPauseUpdate = true;
		}else{
			didPauseUpdate = false;
		}
		
		//Updating position & rotation
		UpdatePosition();
		UpdatePositionAdjustment();
		UpdateRotation();
		
		if( m_gameController != null && m_gameController.GameCurrentState != GameState.GameReplay ) {
			UpdateFOV();
		}
		
		UpdateCollisionDetect(8f);

		//Transform the camera position & rotation with the last updated position & rotation
		ApplyRealTransform();
		UpdateNearClipPlane();
	}
	
	/// <summary>
	/// Updates the near clip plane
	/// </summary>
	private void UpdateNearClipPlane() {
		float speed = 0f;
		m_realClip = Mathf.SmoothDamp(m_realClip, m_nearClipObjective, ref speed, 0.2f);
	}
	
	/// <summary>
	/// Updates the position adjustment
	/// </summary>
	private void UpdatePositionAdjustment() {
		float dist = (target.parent.transform.position-m_realPos).magnitude;
		float diff = dist - maxCamDist;
		if( diff > 0 && dist > Mathf.Epsilon ) {
			adjOffset =  ( target.parent.transform.position - m_realPos )/dist*diff;		
			adjOffset.y = 0f;
		}else{
			adjOffset = Vector3.zero;
		}
	}

	/// <summary>
	/// Unity's update event
	/// </summary>
	protected override void UpdateImpl() {
		//Empty on purpose.
	}
	
	protected override bool HasLensFlares() {
		return false;
	}
	
	protected override bool HasVolumetricLight() {
		return true;
	}

	/// <summary>
	/// Updates car light's shaders
	/// </summary>
	private void UpdateLightsShader() {
		if( !QUALITY_SPECS.HasVolumetricConeLight(false) ) {
			if( IsHoodCam() ) {
				m_car.SetLightSystemShader(Shader.Find("Ratrod/Lights/Hood"));
			}else if(m_curCamMode == eCameraMode.High) {
				m_car.SetLightSystemShader(Shader.Find("Ratrod/Lights/FollowFar"));
			}else{
				m_car.SetLightSystemShader(Shader.Find("Ratrod/Lights/Follow"));
			}
		}
	}

	/// <summary>
	/// Callback to OnActivate this instance.
	/// </summary>
	protected override void OnActivateImpl() {
		m_nearClipObjective = 1f;
		m_realClip = 1f;
		realFOV = initFOV;
		ApplyRealTransform();
		UpdateLightsShader();
	}

	/// <summary>
	/// Callback to OnDeactivate this instance.
	/// </summary>
	protected override void OnDeactivateImpl() {
		eCameraMode camMode = (eCameraMode)UnityEngine.Random.Range(0, 4);

		if( GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial ) {
			camMode = eCameraMode.Low;
		}

		CONST.InitCameraProperty(camMode);
		InitializeCamera(camMode, true, true);
	}	
	
	/// <summary>
	/// Forces the update as private method does not try to use them all the time.
	/// </summary>
	public void ForceUpdate() {
		lastGoalPos = GetGoalPosition();
		m_realPos = lastGoalPos;
		
		if( distance < 0 ) {
			realForward = target.parent.forward;			
		}else{
			lastRotation = realRot.eulerAngles;
			Quaternion targetRotation = Quaternion.LookRotation(target.parent.position - GetGoalPosition());
			wantedAngle += targetRotation.eulerAngles.z;
			Vector3 newEuler = new Vector3(targetRotation.eulerAngles.x + xFactor, targetRotation.eulerAngles.y, wantedAngle);
			lastEasedRotation = SmoothApproach(realRot.eulerAngles, lastRotation, newEuler, 100000.0f);
			lastEasedRotation.y = newEuler.y;
			realRot = Quaternion.Euler(lastEasedRotation);
			lastRotation = newEuler;
		}

		UpdatePositionAdjustment();
		realFOV = initFOV;
		
		//Paint the camera as it is now
		ApplyRealTransform();
	}
	
	/// <summary>
	/// Sets car reference.
	/// </summary>
	/// <param name="newRef">New car reference.</param>
	public void setPlayerRef(carController newRef) {
		playerRef = newRef;
	}
	
	/// <summary>
	/// Applies the real transform calculated and apply them to the camera component
	/// </summary>
	private void ApplyRealTransform() {
		if( !IsActive ) {
			return;
		}

		transform.position = m_realPos + adjOffset;
		
		if( distance < 0 ) {
			transform.forward = realForward;
		}else{
			transform.rotation = realRot;
		}
		
		gameObject.GetComponent<Camera>().fieldOfView = realFOV;
		gameObject.GetComponent<Camera>().nearClipPlane = m_realClip;
	}

	/// <summary>
	/// Updates the camera position.
	/// </summary>
	private void UpdatePosition() {
		Vector3 goalPos = GetGoalPosition() + m_posOffset + m_predictPosOffset;

		if( lastGoalPos != goalPos ) {
			m_realPos = SmoothApproach(m_realPos, lastGoalPos, goalPos, realSmooth);
		}
		
		lastGoalPos = goalPos;
	}
	
	/// <summary>
	///   Turns the stabilization off while any key is pressed and back on afterwards.
	/// </summary>
	private void UpdateRotation_ANDROID() {
		if( RRInput.Instance.AnyKey() ) {
			if( isStablizerOn ) {
				oldStabization = true;
			}
			isStablizerOn = false;
			wantedAngle = 0;
			prevSteer = 0;
		}else if( oldStabization ) {
			isStablizerOn = true;
			oldStabization = false;
		}
	}
	
	/// <summary>
	/// Is the camera mode se to hood?
	/// </summary>
	/// <returns><c>true</c>, if hood camera, <c>false</c> otherwise</returns>
	public bool IsHoodCam() {
		return distance < 0;
	}
	
	/// <summary>
	/// Updates the camera rotation
	/// </summary>
	private void UpdateRotation() {
		if( IsHoodCam() ) {
			realForward = target.parent.forward;
		}else{
			wantedAngle = 0;
			//Calculate the possible stabilization
			UpdateRotation_ANDROID();

			//Get the lineal interpolation for the steer
			if( isStablizerOn )	{
				prevSteer = Mathf.Lerp(prevSteer, -playerRef.Steer, Time.deltaTime*CONST.CAMERA_STEER_SMOOTH);
				wantedAngle = CONST.MAX_CAMERA_TILT * prevSteer;
			}
			
			if( target.parent.position != m_realPos ) {
				//Look at the car
				Quaternion lookAtCar = Quaternion.LookRotation(target.parent.position - (m_realPos + adjOffset));
				Quaternion goalRot = Quaternion.LookRotation(target.parent.position - GetGoalPosition());
				
				wantedAngle += goalRot.eulerAngles.z;

				Vector3 newEuler = new Vector3(goalRot.eulerAngles.x + xFactor, lookAtCar.eulerAngles.y, wantedAngle);
				
				lastEasedRotation = SmoothApproach(lastEasedRotation, lastRotation, newEuler, 4f);
				lastEasedRotation.y = newEuler.y;
				Vector3 r = lastEasedRotation;
				
				if( wantedAngle < 0 ) {
					r.z += 360;
				} 

				realRot = Quaternion.Euler(r);
				
				lastRotation = newEuler;
			}
		}
	}
	
	/// <summary>
	/// Updates the camera FOV
	/// </summary>
	private void UpdateFOV() {
		float wantedFOV = initFOV + maxFOVOffset*(Mathf.Max(0f,playerRef.MySpeed)/CONST.CAR_MAX_POSSIBLE_SPEED);
		wantedFOV = Mathf.Clamp(wantedFOV,1,179);
		float fovDelta = wantedFOV - gameObject.GetComponent<Camera>().fieldOfView;
		realFOV = gameObject.GetComponent<Camera>().fieldOfView + Mathf.Clamp(fovDelta, -maxFOVDelta, maxFOVDelta);
	}

	private void OnDrawGizmos() {
		if( IsActive ) {
			Gizmos.color = Color.green;
			Gizmos.DrawRay( m_hitInfo.point, m_hitInfo.normal );
			Gizmos.DrawSphere( GetGoalPosition(), capsuleRad );
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(m_hitInfo.point, Vector3.one);
			Gizmos.DrawRay( m_hitInfo.point, m_hitInfo.normal * Mathf.Clamp01(Mathf.Abs(m_car.MyAngle)/30.0f) *capsuleRad );
		}
	}
	
	protected override void UpdateCollisionDetect(float speed) {
		speed = 8f;
		
		if( IsHoodCam() ) {
			m_realClip = c_minNearClip;
			m_nearClipObjective = c_minNearClip;
			return;
		}
		bool objectInWay = false;
		Vector3 goalPosition = GetGoalPosition();
		Vector3 goalDir = target.parent.position - goalPosition + m_predictPosOffset;
		float goalDist = goalDir.magnitude;
		capsuleRad = minCapsuleRad + (maxCapsuleRad - minCapsuleRad)*Mathf.Clamp01(m_car.MySpeed/80f);

		Vector3 posOffset = Vector3.zero;
		if( m_car.SlideSpeed < 9 && Physics.SphereCast(target.parent.position, capsuleRad, -goalDir, out m_hitInfo, goalDist, 1 << 30) ) {
			float hitDist = Mathf.Max(6f, m_hitInfo.distance);
			float dist = Mathf.Max(6f,goalDist);
			posOffset = goalDir/goalDist*Mathf.Abs(dist-hitDist+capsuleRad/2);
			posOffset.y /= 2; 
			objectInWay = true;
		}
		
		m_posOffset = SmoothApproach(m_posOffset, m_lastPosOffset, posOffset, speed);
		m_lastPosOffset = m_posOffset;
		
		posOffset=Vector3.zero;
		float s = smooth; 	
		float speedClip = 0.5f;
		//Look for obstacles ahead of the car outside replay mode
		if( !m_isReplayMode && m_car.MySpeed > 10 && m_car.SlideSpeed < 9 ) {
			Vector3 velocityDir = m_car.GetComponent<Rigidbody>().velocity.normalized;
			
			if( Physics.SphereCast(target.parent.position + velocityDir * Mathf.Min(m_car.MySpeed*0.75f, 15f), capsuleRad, -goalDir, out m_hitInfo, goalDist, 1 << 30) ) {
				if( Mathf.Abs( Vector3.Dot(m_hitInfo.normal, transform.up) ) > .5f ) {
				}else{
					speedClip = 0.05f;
					s = 3;					
				}
				objectInWay = true;
			}
		}
		float velo=0f;
		realSmooth = Mathf.SmoothDamp(realSmooth, s, ref velo, speedClip);
		m_predictPosOffset = SmoothApproach(m_predictPosOffset, m_lastPredictPosOffset, posOffset, speed/4);
		m_lastPredictPosOffset = m_predictPosOffset;
		if( objectInWay ) {
			m_nearClipObjective = c_minNearClip;
		}else{
			m_nearClipObjective = c_maxNearClip;
		}
	}
	
	protected override Vector3 GetGoalPosition() {
		if( target == null || target.parent == null ) {
			return Vector3.zero;
		}

		return target.parent.position + (target.position-target.parent.position)*distance + new Vector3(0,height,0);
	}
}
