/*
 * The drift scoring of the HUD. A drift is the car sliding at MIN_DRIFT_ANGLE or more at
 * MIN_DRIFT_SPEED or more; it earns points by its angle (up to MAX_SCORED_ANGLE) and speed for as
 * long as it lasts. A drift that lasts MIN_DRIFT_TIME joins the combo; the next drift must begin
 * within CHAIN_TIME after, or the combo ends and scores its points times the number of drifts
 * chained. A collision, leaving the track or going the wrong way breaks the combo: the drift and
 * the combo's points are lost. Time up and the finish end the combo and score it. It keeps the
 * race's best combo, longest drift, total drift length and total points, and shows the current
 * combo (TxtDrift, the label that also counts the race down), the combo's points and the total.
 * Game seconds throughout (the race runs at timeScale 2).
 */
using UnityEngine;

public class ComboController
{
	private const float MIN_DRIFT_ANGLE = 15f;
	private const float MIN_DRIFT_SPEED = 15f;
	private const float MAX_SCORED_ANGLE = 60f;
	private const float MIN_DRIFT_TIME = 1f;
	private const float CHAIN_TIME = 3f;
	/// <summary>
	/// Points per degree of slide and mph of speed, each game second.
	/// </summary>
	private const float POINTS_PER_DEGREE_MPH = 0.5f;
	/// <summary>
	/// Game seconds the ended combo's score stays shown.
	/// </summary>
	private const float RESULT_TIME = 3f;

	private carBase m_car;
	private SpriteText m_txtDrift;
	private SpriteText m_txtComboPoints;
	private SpriteText m_txtTotal;
	private GameObject m_imgTireMark;
	private ComboSlider m_comboSlider;
	private ComboSoundPlayer m_soundPlayer;

	private bool m_isDrifting;
	private float m_driftTime;
	private float m_driftPoints;
	private float m_driftLength;
	private int m_comboCount;
	private float m_comboPoints;
	private float m_chainTime;
	private float m_resultTime;
	private bool m_isWrongWay;
	private bool m_isOver;

	private long m_bestCombo;
	private float m_longestDrift;
	private float m_totalDrift;
	private long m_totalPoints;

	public ComboController(GameObject hud)
	{
		GameObject combo = GameUtil.FindChildByName(hud, "HUD_COMBO");
		m_txtDrift = GameUtil.FindChildByName(combo, "TEXT_DRIFT").GetComponent<SpriteText>();
		m_txtComboPoints = GameUtil.FindChildByName(combo, "TEXT_COMBO_POINTS").GetComponent<SpriteText>();
		m_imgTireMark = GameUtil.FindChildByName(combo, "HUD_TIREMARK");
		m_txtTotal = GameUtil.FindChildByName(GameUtil.FindChildByName(hud, "HUD_TEXTS"), "TEXT_TOTAL_SCORE").GetComponent<SpriteText>();
		m_txtTotal.Text = "0";
		m_txtDrift.gameObject.SetActive(false);
		m_soundPlayer = hud.AddComponent<ComboSoundPlayer>();
		SyncHandChange();
	}

	public carBase Car
	{
		set { m_car = value; }
	}

	public SpriteText TxtDrift
	{
		get { return m_txtDrift; }
	}

	public GameObject ImgTireMark
	{
		get { return m_imgTireMark; }
	}

	/// <summary>
	/// Points of the best combo of the race.
	/// </summary>
	public long BestCombo
	{
		get { return m_bestCombo; }
	}

	/// <summary>
	/// Real seconds, as the timer counts them.
	/// </summary>
	public float LongestDrift
	{
		get { return m_longestDrift; }
	}

	/// <summary>
	/// Metres.
	/// </summary>
	public int TotalDrift
	{
		get { return Mathf.RoundToInt(m_totalDrift); }
	}

	public long TotalPoints
	{
		get { return m_totalPoints; }
	}

	/// <summary>
	/// The combo's points slide in from the side of the HUD the player's hands leave free.
	/// </summary>
	public void SyncHandChange()
	{
		ComboSlider.eSide side = GAME_SETTINGS.HUDLayout == eHUDLayout.layout_left ? ComboSlider.eSide.Right : ComboSlider.eSide.Left;
		m_comboSlider = new ComboSlider(m_txtComboPoints, side, true);
		m_comboSlider.State = ComboSlider.eState.None;
	}

	/// <summary>
	/// Each running frame, from the car.
	/// </summary>
	public void UpdateDrift()
	{
		if (m_car == null || m_isOver)
		{
			return;
		}
		float dt = Time.deltaTime;
		bool isDrifting = !m_isWrongWay && Mathf.Abs(m_car.MyAngle) >= MIN_DRIFT_ANGLE && m_car.MySpeed >= MIN_DRIFT_SPEED;
		if (isDrifting)
		{
			if (!m_isDrifting)
			{
				m_driftTime = m_driftPoints = m_driftLength = 0f;
			}
			m_driftTime += dt;
			m_driftPoints += Mathf.Min(Mathf.Abs(m_car.MyAngle), MAX_SCORED_ANGLE) * m_car.MySpeed * POINTS_PER_DEGREE_MPH * dt;
			m_driftLength += m_car.MySpeed / carBase.MPH_PER_MS * dt;
		}
		else if (m_isDrifting)
		{
			EndDrift();
		}
		m_isDrifting = isDrifting;

		if (!m_isDrifting && m_comboCount > 0)
		{
			m_chainTime -= dt;
			if (m_chainTime <= 0f)
			{
				EndCombo();
			}
		}
		if (m_resultTime > 0f)
		{
			m_resultTime -= dt;
			if (m_resultTime <= 0f)
			{
				m_comboSlider.ForceClear();
			}
		}
		m_imgTireMark.SetActive(m_isDrifting);
		m_txtDrift.gameObject.SetActive(m_comboCount > 0 || (m_isDrifting && m_driftTime >= MIN_DRIFT_TIME));
		if (m_comboCount > 0 || m_isDrifting)
		{
			ShowCombo(m_comboPoints + m_driftPoints, m_comboCount + (m_isDrifting ? 1 : 0));
		}
		m_comboSlider.Update();
	}

	/// <summary>
	/// A drift long enough joins the combo with its points, and the next may follow within the chain
	/// time; a shorter one is dropped, and with no combo under way its points leave the HUD.
	/// </summary>
	private void EndDrift()
	{
		float points = m_driftPoints;
		m_driftPoints = 0f;
		if (m_driftTime < MIN_DRIFT_TIME)
		{
			if (m_comboCount == 0)
			{
				m_comboSlider.ForceClear();
			}
			return;
		}
		m_comboCount++;
		m_comboPoints += points;
		m_chainTime = CHAIN_TIME;
		m_longestDrift = Mathf.Max(m_longestDrift, m_driftTime * Timer.REAL_SECONDS_PER_GAME_SECOND);
		m_totalDrift += m_driftLength;
	}

	/// <summary>
	/// The combo scores its points times its drifts, and the crowd may cheer it.
	/// </summary>
	private void EndCombo()
	{
		m_soundPlayer.PlayComboSound();
		long points = (long)(m_comboPoints * m_comboCount);
		m_totalPoints += points;
		m_bestCombo = (long)Mathf.Max(m_bestCombo, points);
		m_txtTotal.Text = m_totalPoints.ToString("N0");
		ShowCombo(m_comboPoints, m_comboCount);
		m_resultTime = RESULT_TIME;
		m_comboCount = 0;
		m_comboPoints = 0f;
	}

	/// <summary>
	/// The drift and the combo are lost.
	/// </summary>
	private void BreakCombo()
	{
		m_isDrifting = false;
		m_driftTime = m_driftPoints = m_driftLength = 0f;
		m_comboCount = 0;
		m_comboPoints = 0f;
		m_txtDrift.gameObject.SetActive(false);
		m_comboSlider.ForceClear();
	}

	private void ShowCombo(float points, int drifts)
	{
		m_txtComboPoints.Text = ((long)points).ToString("N0") + " x" + Mathf.Max(1, drifts);
		if (m_comboSlider.State == ComboSlider.eState.None)
		{
			m_comboSlider.State = ComboSlider.eState.SlidingIn;
		}
		m_resultTime = 0f;
	}

	/// <summary>
	/// The race is over: the drift under way counts, and the combo scores.
	/// </summary>
	private void FinishCombo()
	{
		if (m_isOver)
		{
			return;
		}
		if (m_isDrifting)
		{
			EndDrift();
			m_isDrifting = false;
		}
		if (m_comboCount > 0)
		{
			EndCombo();
		}
		m_isOver = true;
	}

	public void OnCollision()
	{
		BreakCombo();
	}

	public void OnOffTrack()
	{
		BreakCombo();
	}

	public void OnWrongWay(bool isActive)
	{
		m_isWrongWay = isActive;
		if (isActive)
		{
			BreakCombo();
		}
	}

	public void OnTimeUp()
	{
		FinishCombo();
	}

	public void OnGameFinished()
	{
		FinishCombo();
	}
}
