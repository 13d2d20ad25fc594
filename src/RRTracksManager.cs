/*
 * The tracks (used as TRACKS): their unlock order, which of them are unlocked and which one is
 * current, saved through PlayerPrefsExt. An index is a position in the unlock order: the twelve
 * career tracks, then the parking lot. A fresh career has only the first track unlocked.
 * Also each track's name, scene, details, medal points, achievement targets and the cash a race
 * there earns.
 */
using UnityEngine;

/// <summary>
/// Language keys of a track's difficulty and time of day; a country's name is its flag's state.
/// </summary>
public enum eTrackDifficulty : int
{
	detail_easy = 0,
	detail_medium,
	detail_hard
}

public enum eDayTime : int
{
	detail_day = 0,
	detail_sunset,
	detail_night
}

public enum eCountry : int
{
	japan = 0,
	usa,
	switzerland
}

/// <summary>
/// A track's details: length in km, curves, difficulty, time of day, altitude and country.
/// </summary>
public struct sTrackSpec
{
	public float m_length;
	public int m_curveCount;
	public eTrackDifficulty m_difficulty;
	public eDayTime m_dayTime;
	public int m_altitudeMETER;
	public int m_altitudeFEET;
	public eCountry m_country;
	/// <summary>
	/// The cash a race earns per 100000 points.
	/// </summary>
	public int m_moneyGain;
}

/// <summary>
/// The points a race needs for each medal at one difficulty.
/// </summary>
public struct sTrackDiffSpec
{
	public long m_goldCupPts;
	public long m_silverCupPts;
	public long m_bronzeCupPts;
}

/// <summary>
/// The figures of a track's timed, drift and combo achievements: seconds, metres, points.
/// </summary>
public struct sTrackAchievementData
{
	public int[] m_dataList;
}

public class RRTracksManager
{
	private const string KEY_TRACK_UNLOCKED = "TRACK_UNLOCKED_";
	private const string KEY_CURRENT_TRACK_INDEX = "CURRENT_TRACK_INDEX";

	private static readonly eTrack[] ar_trackUnlockOrder = new eTrack[]
	{
		eTrack.japan1,
		eTrack.japan2,
		eTrack.japan3,
		eTrack.canyon1,
		eTrack.canyon2,
		eTrack.canyon3,
		eTrack.sanfrancisco1,
		eTrack.sanfrancisco2,
		eTrack.sanfrancisco3,
		eTrack.alps1,
		eTrack.alps2,
		eTrack.alps3,
		eTrack.parking
	};

	/// <summary>
	/// The career tracks, which count towards the game progress; the parking lot does not.
	/// </summary>
	public static int GetProgressTotal()
	{
		return ar_trackUnlockOrder.Length - 1;
	}

	public static eTrack GetTrackUnlockOrder(int index)
	{
		return ar_trackUnlockOrder[index];
	}

	public static int GetTrackIndex(eTrack track)
	{
		return System.Array.IndexOf(ar_trackUnlockOrder, track);
	}

	public static bool IsTrackLocked(int index)
	{
		return !PlayerPrefsExt.GetBool(KEY_TRACK_UNLOCKED + index, false);
	}

	public static void UnlockTrack(int index)
	{
		PlayerPrefsExt.SetBool(KEY_TRACK_UNLOCKED + index, true);
	}

	public static void LockTrack(int index)
	{
		PlayerPrefsExt.SetBool(KEY_TRACK_UNLOCKED + index, false);
	}

	/// <summary>
	/// Whether the career's achievements unlock the track; the last four career tracks, the premium
	/// ones, are bought instead.
	/// </summary>
	public static bool IsUnlockable(int index)
	{
		return index < GetNbTracks() - 4;
	}

	public static int GetCurrentTrackIndex()
	{
		return PlayerPrefsExt.GetInt(KEY_CURRENT_TRACK_INDEX, 0);
	}

	public static void SetCurrentTrackIndex(int index)
	{
		PlayerPrefsExt.SetInt(KEY_CURRENT_TRACK_INDEX, index);
	}

	public static eTrack GetCurrentTrack()
	{
		return GetTrackUnlockOrder(GetCurrentTrackIndex());
	}

	/// <summary>
	/// Per eTrack: "name, place".
	/// </summary>
	private static readonly string[] ar_trackNames = new string[]
	{
		"Haruna Pass, Japan",
		"Irohazaka, Japan",
		"Hakone Turnpike, Japan",
		"Red Rock Road, USA",
		"Mesa Switchbacks, USA",
		"Canyon Rim, USA",
		"Lombard Street, San Francisco",
		"Nob Hill, San Francisco",
		"Twin Peaks, San Francisco",
		"Furka Pass, Switzerland",
		"Grimsel Pass, Switzerland",
		"Susten Pass, Switzerland",
		"Parking Lot, Practice"
	};

	/// <summary>
	/// Per eTrack: length (m), curves, eTrackDifficulty, eDayTime, altitude (m), eCountry; the gold
	/// medal's points at medium difficulty; achievements: finish under (s), drift length (m), combo
	/// (points); money gain.
	/// </summary>
	private static readonly int[,] ar_trackSpecs = new int[,]
	{
		{ 2800, 14, 0, 0, 1100, 0, 150000,  90, 150, 10000, 1000 },	// japan1
		{ 3400, 18, 0, 1,  800, 0, 170000,  90, 175, 12000, 1100 },	// japan2
		{ 4100, 22, 1, 2,  900, 0, 190000,  85, 200, 14000, 1200 },	// japan3
		{ 3000, 12, 0, 0, 1500, 1, 210000,  85, 225, 16000, 1300 },	// canyon1
		{ 3700, 16, 1, 1, 1700, 1, 230000,  80, 250, 18000, 1400 },	// canyon2
		{ 4500, 20, 1, 2, 2000, 1, 250000,  80, 275, 20000, 1500 },	// canyon3
		{ 1800, 10, 1, 0,   60, 1, 270000,  75, 300, 22000, 1600 },	// sanfrancisco1
		{ 2200, 13, 1, 1,  110, 1, 290000,  75, 325, 24000, 1700 },	// sanfrancisco2
		{ 2600, 16, 2, 2,  280, 1, 310000,  70, 350, 26000, 1800 },	// sanfrancisco3
		{ 3200, 19, 2, 0, 2400, 2, 330000,  70, 375, 28000, 1900 },	// alps1
		{ 3900, 23, 2, 1, 2200, 2, 350000,  65, 400, 30000, 2000 },	// alps2
		{ 4800, 27, 2, 2, 2260, 2, 370000,  65, 425, 32000, 2100 },	// alps3
		{  600,  4, 0, 0,   10, 1, 100000, 120, 100,  5000,  500 }	// parking
	};

	/// <summary>
	/// The gold medal's points per eGameDifficulty against medium; silver takes two thirds of gold,
	/// bronze one third.
	/// </summary>
	private static readonly float[] ar_difficultyFactor = new float[] { 0.75f, 1f, 1.25f };

	private const float FEET_PER_METER = 3.28084f;

	/// <summary>
	/// The tracks the track selection and the leaderboards list: the career tracks.
	/// </summary>
	public static int GetNbTracks()
	{
		return ar_trackUnlockOrder.Length - 1;
	}

	/// <summary>
	/// The track a race has just unlocked (GAME_SETTINGS.LastUnlockedTrack, -1 for none), which the
	/// track selection opens on once.
	/// </summary>
	public static bool HasAnyUnlockedTrack()
	{
		return GAME_SETTINGS.LastUnlockedTrack >= 0;
	}

	public static int GetUnlockedTrackIndex()
	{
		return GAME_SETTINGS.LastUnlockedTrack;
	}

	public static void CleanUnlockedTrackIndex()
	{
		GAME_SETTINGS.LastUnlockedTrack = -1;
	}

	public static void SetUnlockedTrackIndex(int index)
	{
		GAME_SETTINGS.LastUnlockedTrack = index;
	}

	/// <summary>
	/// "name, place" when withPlace, else the name alone.
	/// </summary>
	public static string GetTrackName(eTrack track, bool withPlace = false)
	{
		string name = ar_trackNames[(int)track];
		return withPlace ? name : name.Split(',')[0];
	}

	/// <summary>
	/// The track's scene: track_1 for the first eTrack, in the order of GameManager.arSceneNames.
	/// </summary>
	public static string GetSceneNameFromTrack(eTrack track)
	{
		return GameManager.GetLevelName(eGameState.gamestate_track_1 + (int)track);
	}

	/// <summary>
	/// eTrack.current stands for the track of the race (CONST.TRACK_TYPE).
	/// </summary>
	private static int Row(eTrack track)
	{
		return (int)(track == eTrack.current ? CONST.TRACK_TYPE : track);
	}

	public static sTrackSpec GetTrackSpec(eTrack track)
	{
		int row = Row(track);
		sTrackSpec spec = new sTrackSpec();
		spec.m_length = ar_trackSpecs[row, 0] / 1000f;
		spec.m_curveCount = ar_trackSpecs[row, 1];
		spec.m_difficulty = (eTrackDifficulty)ar_trackSpecs[row, 2];
		spec.m_dayTime = (eDayTime)ar_trackSpecs[row, 3];
		spec.m_altitudeMETER = ar_trackSpecs[row, 4];
		spec.m_altitudeFEET = (int)System.Math.Round(ar_trackSpecs[row, 4] * FEET_PER_METER);
		spec.m_country = (eCountry)ar_trackSpecs[row, 5];
		spec.m_moneyGain = ar_trackSpecs[row, 10];
		return spec;
	}

	public static sTrackDiffSpec GetTrackDiffSpec(eTrack track, eGameDifficulty difficulty)
	{
		sTrackDiffSpec spec = new sTrackDiffSpec();
		spec.m_goldCupPts = (long)(ar_trackSpecs[(int)track, 6] * ar_difficultyFactor[(int)difficulty]);
		spec.m_silverCupPts = spec.m_goldCupPts * 2 / 3;
		spec.m_bronzeCupPts = spec.m_goldCupPts / 3;
		return spec;
	}

	public static sTrackAchievementData GetTrackAchievement(eTrack track)
	{
		int row = Row(track);
		sTrackAchievementData data = new sTrackAchievementData();
		data.m_dataList = new int[] { ar_trackSpecs[row, 7], ar_trackSpecs[row, 8], ar_trackSpecs[row, 9] };
		return data;
	}

	/// <summary>
	/// Sets the race's track and the medal points for the difficulty.
	/// </summary>
	public static void InitTrackProperties(eTrack track, eGameDifficulty difficulty)
	{
		CONST.TRACK_TYPE = track;
		sTrackDiffSpec points = GetTrackDiffSpec(track, difficulty);
		CONST.GOLDEN_CUP_PTS = points.m_goldCupPts;
		CONST.SILVER_CUP_PTS = points.m_silverCupPts;
		CONST.BRONZE_CUP_PTS = points.m_bronzeCupPts;
	}

	/// <summary>
	/// The track of a track scene, its quality suffix ignored; MAX for any other scene.
	/// </summary>
	public static eTrack GetTrackFromSceneName(string sceneName)
	{
		for (eTrack track = eTrack.japan1; track < eTrack.MAX; track++)
		{
			string name = GetSceneNameFromTrack(track);
			if (sceneName == name || sceneName == name + QUALITY_SPECS.GetTrackQualitySuffix())
			{
				return track;
			}
		}
		return eTrack.MAX;
	}

	/// <summary>
	/// The number of the loaded track scene: 1 in track_1, and so on.
	/// </summary>
	public static int GetCurrentNumberInTrackName()
	{
		return (int)GetTrackFromSceneName(Application.loadedLevelName) + 1;
	}

	/// <summary>
	/// One of the tracks the track selection lists, at random.
	/// </summary>
	public static eTrack GetRandomTrack()
	{
		return GetTrackUnlockOrder(UnityEngine.Random.Range(0, GetNbTracks()));
	}
}
