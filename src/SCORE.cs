/*
 * The career's score totals, saved through PlayerPrefsExt: the points earned over the career and
 * the events won; per track, the best medal and the best score.
 */
public class SCORE
{
	private const string KEY_CAREER_TOTAL = "SCORE_CAREER_TOTAL";
	private const string KEY_EVENT_WON = "SCORE_EVENT_WON";
	private const string KEY_MEDAL = "SCORE_MEDAL_";
	private const string KEY_BEST_SCORE = "SCORE_BEST_";

	/// <summary>
	/// Saved as text, as the prefs hold no 64-bit numbers.
	/// </summary>
	public static long CareerTotal
	{
		get
		{
			long total;
			return long.TryParse(PlayerPrefsExt.GetString(KEY_CAREER_TOTAL, "0"), out total) ? total : 0;
		}
		set
		{
			PlayerPrefsExt.SetString(KEY_CAREER_TOTAL, value.ToString());
		}
	}

	public static int EventWon
	{
		get
		{
			return PlayerPrefsExt.GetInt(KEY_EVENT_WON, 0);
		}
		set
		{
			PlayerPrefsExt.SetInt(KEY_EVENT_WON, value);
		}
	}

	public static eMedal GetMedalByTrack(eTrack track)
	{
		return (eMedal)PlayerPrefsExt.GetInt(KEY_MEDAL + track, (int)eMedal.none);
	}

	/// <summary>
	/// Keeps the better medal.
	/// </summary>
	public static void SetMedalByTrack(eTrack track, eMedal medal)
	{
		if (medal > GetMedalByTrack(track))
		{
			PlayerPrefsExt.SetInt(KEY_MEDAL + track, (int)medal);
		}
	}

	public static long GetBestScoreByTrack(eTrack track)
	{
		long score;
		return long.TryParse(PlayerPrefsExt.GetString(KEY_BEST_SCORE + track, "0"), out score) ? score : 0;
	}

	/// <summary>
	/// Keeps the higher score.
	/// </summary>
	public static void SetBestScoreByTrack(eTrack track, long score)
	{
		if (score > GetBestScoreByTrack(track))
		{
			PlayerPrefsExt.SetString(KEY_BEST_SCORE + track, score.ToString());
		}
	}
}
