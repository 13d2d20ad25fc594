/*
 * The other player's car in a multiplayer race. It has no physics of its own: it goes where the
 * other player's snapshots put it. Each transform received (ReceiveNetworkTransform, or the
 * snapshot text of a game_data message, ReceiveMessage) is kept unless it is older than the one
 * kept; each frame the car covers part of the way to it, and takes its driving figures (throttle,
 * steering, speed, slide angle) for its engine sound and tyre smoke. The recorder keeps the car's
 * way from the start to the end of the race, and the replay then moves it (what still arrives is
 * ignored).
 */
using UnityEngine;

public class carRemote : carBase
{
	/// <summary>
	/// Share of the way to the received pose covered per game second.
	/// </summary>
	private const float FOLLOW_RATE = 10f;

	private NetworkTransform m_received;
	private bool m_isReplay;

	protected override void Awake()
	{
		base.Awake();
		m_body.isKinematic = true;
	}

	void OnGameStart(DMEvent evt)
	{
		recRef.startRecording();
	}

	void OnGameEnd(DMEvent evt)
	{
		recRef.stopRecording();
		m_isReplay = true;
	}

	/// <summary>
	/// A snapshot sent as a game message: it counts from when it arrives.
	/// </summary>
	public void ReceiveMessage(string message)
	{
		ReceiveNetworkTransform(message, Time.time * 1000.0);
	}

	/// <summary>
	/// A snapshot's JSON text with the time (milliseconds) it was sent at.
	/// </summary>
	public void ReceiveNetworkTransform(string json, double timestamp)
	{
		if (m_isReplay || (m_received != null && timestamp < m_received.TimeStamp))
		{
			return;
		}
		m_received = NetworkTransform.FromJSONString(json, timestamp);
	}

	void Update()
	{
		if (m_received == null || m_isReplay)
		{
			return;
		}
		float share = FOLLOW_RATE * Time.deltaTime;
		transform.position = Vector3.Lerp(transform.position, m_received.Position, share);
		transform.rotation = Quaternion.Slerp(transform.rotation, m_received.Rotation, share);

		TakeSnapshotFigures(m_received.SnapShot);
	}
}
