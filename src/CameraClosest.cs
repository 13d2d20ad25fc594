using System;
using UnityEngine;

/// <summary>
/// Closest camera, places the camera in one of the replay cameras Nodes
/// </summary>
public class CameraClosest : CameraBase
{
	const float m_lockTotalTime = 1.33f;

	float m_lockTime;
	
	private GameObject[] m_cameras;
	private ReplayCamera[] m_replayCameras;
	public float m_upOffset = 2f;

	private Vector3 m_lockPosition = Vector3.zero;
	private float m_initNear = 0.3f;
	
	protected override void StartImpl() {
		//Get the available replay cameras
		m_cameras = GameObject.FindGameObjectsWithTag("replayCam");
		Array.Sort(m_cameras, CompareObjNames);

		int i = 0;
		m_replayCameras = new ReplayCamera[m_cameras.Length];

		//For each camera, add our script to the camera node
		foreach(GameObject go in m_cameras) {
			m_replayCameras[i++] = go.AddComponent<ReplayCamera>();
		}
		
		//Set camera links
		i=0;
		foreach(ReplayCamera rc in m_replayCameras) {
			rc.PreviousCamera = m_replayCameras[(i-1) < 0 ? (m_replayCameras.Length-1) : (i-1)];
			rc.NextCamera = m_replayCameras[(i+1) >= m_replayCameras.Length ? 0 : (i+1)];
			i++;
		}
		
		//Set the camera position & rotation
		Camera.main.transform.position = m_replayCameras[0].transform.position;
		Camera.main.transform.rotation = m_replayCameras[0].transform.rotation;
	}
	
	protected override bool HasLensFlares() {
		return true;
	}
	
	protected override bool HasVolumetricLight() {
		return true;
	}

	protected override void UpdateImpl() {
		//Getting the closest replay cam to the player's position
		if( GameManager.Instance.PlayMode != ePlayMode.playmode_tutorial )
			SetClosestCamera( GetClosestReplayCamera() );

		Camera.main.transform.LookAt(m_car.transform.position + m_car.transform.up * m_upOffset);
	}
	
	protected override void OnActivateImpl() {
		m_initNear = Camera.main.nearClipPlane;
	}
	
	protected override void OnDeactivateImpl() {
	}
	
	/// <summary>
	/// Is the car too close to the camera?
	/// </summary>
	/// <returns><c>true</c>, if car too close was ised, <c>false</c> otherwise.</returns>
	public bool IsCarTooClose() {
		return Vector3.Angle(Vector3.down, (m_car.transform.position - Camera.main.transform.position).normalized) < 20f;
	}
	
	protected override void UpdateCollisionDetect(float speed) {
		//Nothing to do, there's no specific configuration here
	}

	/// <summary>
	/// Gets the goal position.
	/// </summary>
	/// <returns>The goal position.</returns>
	protected override Vector3 GetGoalPosition() {
		return GetClosestReplayCamera().transform.position;
	}
	
	/// <summary>
	/// Compares the object names.
	/// </summary>
	/// <returns>Int indicating the which game object is bigger</returns>
	/// <param name="x">First game object.</param>
	/// <param name="y">Second game object.</param>
	private int CompareObjNames(GameObject x, GameObject y) {
		return x.name.CompareTo(y.name);
	}
	
	/// <summary>
	/// Sets the closest camera from the given Replay Camera
	/// </summary>
	/// <param name="closestCamera">Closest Camera variable</param>
	private void SetClosestCamera(ReplayCamera closestCamera) {
		Camera.main.transform.position = closestCamera.transform.position;
		Camera.main.transform.rotation = closestCamera.transform.rotation;
	}

	/// <summary>
	/// Forces the camera to copy a given transform.
	/// Used in crashes.
	/// </summary>
	/// <param name="t">The transform to copy</param>
	public void SetClosestTransform(Transform t) {
		Camera.main.transform.position = t.position;
		Camera.main.transform.rotation = t.rotation;
	}
	
	/// <summary>
	/// Gets the closest camera in the level.
	/// </summary>
	/// <returns>The closest camera.</returns>
	public ReplayCamera GetClosestReplayCamera() {
		float closestDistance = 999999f;
		return GetClosestReplayCamera(ref closestDistance);
	}
	
	/// <summary>
	/// Gets the closest camera in the level, also returning the closest distance
	/// </summary>
	/// <returns>The closest camera</returns>
	/// <param name="closestDist">Distance to closest camera.</param>
	public ReplayCamera GetClosestReplayCamera(ref float closestDist) {
		if( m_replayCameras == null ) {
			return null;
		}

		closestDist = 999999f;
		ReplayCamera closestCamera = null;

		foreach( ReplayCamera cam in m_replayCameras ) {
			float dist = Vector3.Distance(cam.transform.position, m_car.transform.position);

			if( dist < closestDist ) {
				closestDist = dist;
				closestCamera = cam;
			}
		}

		return closestCamera;
	}
}
