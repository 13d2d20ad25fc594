/*
 * The race time, counted down in real seconds on the HUD's timer text (the race runs at timeScale
 * 2, so a game second is half a real one). It counts only while started, each running frame
 * (doUpdate), or takes the time a multiplayer opponent syncs; at zero it ends a race still under
 * way with GAME_TIME_UP, once; a race the player has finished (waiting for the opponent) is not
 * ended again.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
	public const float RACE_TIME_SCALE = 2f;
	public const float REAL_SECONDS_PER_GAME_SECOND = 1f / RACE_TIME_SCALE;

	private float m_timeLeft;
	private bool m_isRunning;
	private bool m_isOver;
	private SpriteText m_text;

	void Awake()
	{
		m_text = GetComponent<SpriteText>();
		m_timeLeft = CONST.RACE_TIME;
		Show();
	}

	public void resetTime()
	{
		m_timeLeft = CONST.RACE_TIME;
		m_isRunning = true;
		m_isOver = false;
		Show();
	}

	public void stopTime()
	{
		m_isRunning = false;
	}

	public void startTime()
	{
		m_isRunning = !m_isOver;
	}

	/// <summary>
	/// The race is over: the timer keeps its time and counts no more.
	/// </summary>
	public void cleanupTimer()
	{
		m_isRunning = false;
		m_isOver = true;
	}

	/// <summary>
	/// Seconds left, to the nearest.
	/// </summary>
	public int getTime()
	{
		return Mathf.RoundToInt(m_timeLeft);
	}

	/// <summary>
	/// Whole seconds raced.
	/// </summary>
	public int raceTime()
	{
		return Mathf.RoundToInt(CONST.RACE_TIME - m_timeLeft);
	}

	public void doUpdate()
	{
		if (m_isRunning)
		{
			doUpdate(m_timeLeft - Time.deltaTime * REAL_SECONDS_PER_GAME_SECOND);
		}
	}

	public void doUpdate(float timeLeft)
	{
		if (m_isOver)
		{
			return;
		}
		m_timeLeft = Mathf.Max(0f, timeLeft);
		Show();
		if (m_timeLeft <= 0f)
		{
			cleanupTimer();
			if (GameController.GetInstance().GameCurrentState != GameState.GameFinished)
				GameController.GetInstance().SendMessage("OnGameEnd", new GameEvent(GameEvent.GAME_TIME_UP));
		}
	}

	private void Show()
	{
		m_text.Text = GameUtil.getFormattedTime(getTime(), false);
	}
}
