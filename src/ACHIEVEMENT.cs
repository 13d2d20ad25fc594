/*
 * The five achievements of each track, saved through PlayerPrefsExt as one bit each under the
 * track's key.
 */
public class ACHIEVEMENT
{
	private const int ACHIEVEMENTS_PER_TRACK = 5;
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
}
