/*
 * The tracks (used as TRACKS): their unlock order, which of them are unlocked and which one is
 * current, saved through PlayerPrefsExt. An index is a position in the unlock order: the twelve
 * career tracks, then the parking lot. A fresh career has only the first track unlocked.
 * Also each track's scene, figures and achievement targets.
 */
using UnityEngine;

/// <summary>
/// A track's figures for the race: the cash a race there earns per 100000 points.
/// </summary>
public struct sTrackSpec
{
	public int m_moneyGain;
}

/// <summary>
/// The figures of a track's timed, drift and combo achievements, indexed by eAchievementType:
/// seconds, metres, points.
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
	/// <summary>
	/// Per eTrack: money gain; achievements: finish under (s), drift length (m), combo (points);
	/// gold score at medium difficulty (silver and bronze take two thirds and one third).
	/// </summary>
	private static readonly int[,] ar_trackTable = new int[,]
	{
		{ 1000,  90, 150, 10000, 150000 },	// japan1
		{ 1100,  90, 175, 12000, 170000 },	// japan2
		{ 1200,  85, 200, 14000, 190000 },	// japan3
		{ 1300,  85, 225, 16000, 210000 },	// canyon1
		{ 1400,  80, 250, 18000, 230000 },	// canyon2
		{ 1500,  80, 275, 20000, 250000 },	// canyon3
		{ 1600,  75, 300, 22000, 270000 },	// sanfrancisco1
		{ 1700,  75, 325, 24000, 290000 },	// sanfrancisco2
		{ 1800,  70, 350, 26000, 310000 },	// sanfrancisco3
		{ 1900,  70, 375, 28000, 330000 },	// alps1
		{ 2000,  65, 400, 30000, 350000 },	// alps2
		{ 2100,  65, 425, 32000, 370000 },	// alps3
		{  500, 120, 100,  5000, 100000 }	// parking
	};

	/// <summary>
	/// The gold score's share per eGameDifficulty.
	/// </summary>
	private static readonly float[] ar_difficultyFactor = new float[] { 0.75f, 1f, 1.25f };

	/// <summary>
	/// eTrack.current stands for the track of the race (CONST.TRACK_TYPE).
	/// </summary>
	private static int Row(eTrack track)
	{
		return (int)(track == eTrack.current ? CONST.TRACK_TYPE : track);
	}

	public static sTrackSpec GetTrackSpec(eTrack track)
	{
		sTrackSpec spec = new sTrackSpec();
		spec.m_moneyGain = ar_trackTable[Row(track), 0];
		return spec;
	}

	public static sTrackAchievementData GetTrackAchievement(eTrack track)
	{
		sTrackAchievementData data = new sTrackAchievementData();
		data.m_dataList = new int[] { ar_trackTable[Row(track), 1], ar_trackTable[Row(track), 2], ar_trackTable[Row(track), 3] };
		return data;
	}

	/// <summary>
	/// Sets the race's track and the medal scores for the difficulty.
	/// </summary>
	public static void InitTrackProperties(eTrack track, eGameDifficulty difficulty)
	{
		CONST.TRACK_TYPE = track;
		CONST.GOLDEN_CUP_PTS = (long)(ar_trackTable[Row(track), 4] * ar_difficultyFactor[(int)difficulty]);
		CONST.SILVER_CUP_PTS = CONST.GOLDEN_CUP_PTS * 2 / 3;
		CONST.BRONZE_CUP_PTS = CONST.GOLDEN_CUP_PTS / 3;
	}

	/// <summary>
	/// The track's scene: track_1 for the first eTrack, in the order of GameManager.arSceneNames.
	/// </summary>
	public static string GetSceneNameFromTrack(eTrack track)
	{
		return GameManager.GetLevelName(eGameState.gamestate_track_1 + Row(track));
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
}
