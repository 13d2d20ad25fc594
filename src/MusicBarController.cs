/*
 * A music bar of the HUD (the in-race bar and the intro's preview): the song's name on its text,
 * shown for a while when the song changes, then hidden again.
 */
using UnityEngine;

public class MusicBarController : MonoBehaviour
{
	/// <summary>
	/// Real seconds the song's name stays shown.
	/// </summary>
	private const float SHOW_TIME = 4f;

	private SpriteText m_text;
	private float m_hideTime = -1f;

	void Awake()
	{
		m_text = GameUtil.FindChildByName(gameObject, "TEXT_MUSIC").GetComponent<SpriteText>();
	}

	public void UpdateMusicText(string text)
	{
		m_text.Text = text;
	}

	public void ShowText()
	{
		m_text.gameObject.SetActive(true);
		m_hideTime = Time.unscaledTime + SHOW_TIME;
	}

	public void HideText()
	{
		m_text.gameObject.SetActive(false);
		m_hideTime = -1f;
	}

	void Update()
	{
		if (m_hideTime >= 0f && Time.unscaledTime >= m_hideTime)
		{
			HideText();
		}
	}
}
