/*
 * The race's opening shots: the main camera shows each of the track's intro points in turn (or,
 * when it has none, the player's car from above and behind), a few seconds each, with the
 * section under it shown; then, or at once on any key or touch, the countdown sequence begins
 * (GameController.StartSequence1). A multiplayer opponent's skip arrives as SkipIntro.
 */
using UnityEngine;

public class GameIntro : MonoBehaviour
{
	/// <summary>
	/// Game seconds per shot.
	/// </summary>
	private const float SHOT_TIME = 3f;
	private static readonly Vector3 c_carShotOffset = new Vector3(6f, 5f, -12f);

	public EnvironmentOcclusionSystem OcclusionSystem;

	private int m_shot;
	private float m_shotTime;
	private bool m_isDone;

	void Start()
	{
		ShowShot();
	}

	void Update()
	{
		if (Input.anyKeyDown || Input.touchCount > 0 || RRInput.Instance.AnyKey())
		{
			if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
			{
				GameController.GetInstance().SendSkipIntroRequest();
			}
			SkipIntro();
			return;
		}

		m_shotTime += Time.deltaTime;
		if (m_shotTime >= SHOT_TIME)
		{
			m_shot++;
			m_shotTime = 0f;
			if (m_shot >= Mathf.Max(1, GameController.GetInstance().IntroPointList.Count))
			{
				SkipIntro();
				return;
			}
			ShowShot();
		}
	}

	private void ShowShot()
	{
		Transform cam = Camera.main.transform;
		GameController gc = GameController.GetInstance();
		if (gc.IntroPointList.Count > 0)
		{
			GameObject point = (GameObject)gc.IntroPointList[m_shot];
			cam.position = point.transform.position;
			cam.rotation = point.transform.rotation;
			if (OcclusionSystem != null && OcclusionSystem.GetSectionUnder(point) > 0)
			{
				OcclusionSystem.SetSectionVisible(OcclusionSystem.GetSectionUnder(point) - 1, true);
			}
		}
		else
		{
			Transform car = gc.GetPlayer().transform;
			cam.position = car.TransformPoint(c_carShotOffset);
			cam.LookAt(car);
		}
	}

	public void SkipIntro()
	{
		if (m_isDone)
		{
			return;
		}
		m_isDone = true;
		GameController.GetInstance().StartSequence1();
		Destroy(this);
	}
}
