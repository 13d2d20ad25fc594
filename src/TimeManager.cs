/*
 * The network clock of a multiplayer race: every few real seconds it asks the server for its time
 * (GameController.TimeSyncRequest); each answer (Synchronize) gives a round trip, and AveragePing
 * is the mean of the last ones, in milliseconds (0 before any answer).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
	private const float SYNC_PERIOD = 3f;
	private const int PING_COUNT = 10;

	public static TimeManager Instance;

	private readonly List<double> m_pings = new List<double>();
	private bool m_isRunning;
	private float m_nextRequest;
	private float m_requestTime;

	void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		m_pings.Clear();
		m_nextRequest = Time.unscaledTime;
		m_isRunning = true;
	}

	void Update()
	{
		if (m_isRunning && Time.unscaledTime >= m_nextRequest)
		{
			m_requestTime = Time.unscaledTime;
			m_nextRequest = m_requestTime + SYNC_PERIOD;
			GameController.GetInstance().TimeSyncRequest();
		}
	}

	public double AveragePing
	{
		get { return m_pings.Count > 0 ? m_pings.Average() : 0.0; }
	}

	/// <summary>
	/// The server's answer (its time, which the race does not use): the round trip since the last request.
	/// </summary>
	public void Synchronize(double serverTime)
	{
		m_pings.Add((Time.unscaledTime - m_requestTime) * 1000.0);
		if (m_pings.Count > PING_COUNT)
		{
			m_pings.RemoveAt(0);
		}
	}
}
