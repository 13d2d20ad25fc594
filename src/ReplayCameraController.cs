/*
 * The replay's cameras: it begins on the replay camera nearest the car (CameraClosest), then
 * switches between that and the chase camera (in its replay mode) every SWITCH_TIME game seconds.
 */
using UnityEngine;

public class ReplayCameraController : MonoBehaviour
{
	private const float SWITCH_TIME = 6f;

	private CameraBase[] m_cameras;
	private int m_current;
	private float m_time;

	void Start()
	{
		GameObject cam = Camera.main.gameObject;
		CameraClosest closest = cam.GetComponent<CameraClosest>();
		if (closest == null)
		{
			closest = cam.AddComponent<CameraClosest>();
		}
		CameraFollow follow = cam.GetComponent<CameraFollow>();
		follow.InitializeCamera(GAME_SETTINGS.CameraMode, true, true);
		m_cameras = new CameraBase[] { closest, follow };
		Activate(0);
	}

	void Update()
	{
		m_time += Time.deltaTime;
		if (m_time >= SWITCH_TIME)
		{
			m_time = 0f;
			Activate((m_current + 1) % m_cameras.Length);
		}
	}

	private void Activate(int index)
	{
		foreach (CameraBase camera in m_cameras)
		{
			camera.IsActive = false;
		}
		m_current = index;
		m_cameras[index].IsActive = true;
	}
}
