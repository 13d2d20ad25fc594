/*
 * The five achievements of each track, saved through PlayerPrefsExt as one bit each under the
 * track's key: finish the track, finish without leaving the track, finish within the track's time,
 * drift its length over the race, score its combo.
 */
public class ACHIEVEMENT
{
	public const int ACHIEVEMENTS_PER_TRACK = 5;
	private const string KEY_ACHIEVEMENT = "ACHIEVEMENT_";

	/// <summary>
	/// The achievements done on a track, 0 to 5.
	/// </summary>
	public static int GetAchievementCount(eTrack track)
	{
		int bits = PlayerPrefsExt.GetInt(KEY_ACHIEVEMENT + track, 0);
		int count = 0;
		for (int i = 0; i < ACHIEVEMENTS_PER_TRACK; i++)
		{
			if ((bits & (1 << i)) != 0)
			{
				count++;
			}
		}
		return count;
	}

	public static bool IsDone(eTrack track, int achievement)
	{
		return (PlayerPrefsExt.GetInt(KEY_ACHIEVEMENT + track, 0) & (1 << achievement)) != 0;
	}

	/// <summary>
	/// After a finished career race, adds the achievements that the session's stats reach against the
	/// track's figures (eAchievementType); those done stay done.
	/// </summary>
	public static void UpdateAchievement(eTrack track, sTrackAchievementData data)
	{
		bool[] done = new bool[]
		{
			true,
			SESSION.STAT.OFF_TRACK == 0,
			SESSION.STAT.RACE_TIME <= data.m_dataList[(int)eAchievementType.underXmin],
			SESSION.STAT.TOTAL_DRIFT_LEN >= data.m_dataList[(int)eAchievementType.driftLen],
			SESSION.STAT.BEST_COMBO >= data.m_dataList[(int)eAchievementType.minCombo]
		};
		int bits = PlayerPrefsExt.GetInt(KEY_ACHIEVEMENT + track, 0);
		for (int i = 0; i < ACHIEVEMENTS_PER_TRACK; i++)
		{
			if (done[i])
			{
				bits |= 1 << i;
			}
		}
		PlayerPrefsExt.SetInt(KEY_ACHIEVEMENT + track, bits);
	}
}
