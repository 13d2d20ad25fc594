/*
 * The career's score totals, saved through PlayerPrefsExt: the points earned over the career and
 * the events won.
 */
public class SCORE
{
	private const string KEY_CAREER_TOTAL = "SCORE_CAREER_TOTAL";
	private const string KEY_EVENT_WON = "SCORE_EVENT_WON";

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
}
