/*
 * The career's score totals, saved through PlayerPrefsExt: the points earned over the career and
 * the events won; per track, the best medal, the best score and the medals whose upgrades were
 * given; whether the race's score may go to the score server. And the local leaderboards: each
 * track's, the best combo's and the career's, best first, and the data sent to the score server.
 */
using System;
using System.Collections;

public class SCORE
{
	private const string KEY_BOARD = "SCORE_LB_";
	private const string BOARD_TRACK = "track";
	private const string BOARD_COMBO = "combo";
	private const string BOARD_CAREER = "career";
	private const int BOARD_SIZE = 15;

	private const string KEY_CAREER_TOTAL = "SCORE_CAREER_TOTAL";
	private const string KEY_EVENT_WON = "SCORE_EVENT_WON";
	private const string KEY_MEDAL = "SCORE_MEDAL_";
	private const string KEY_BEST_SCORE = "SCORE_BEST_";
	private const string KEY_UPGRADE_UNLOCK = "SCORE_UPGRADE_UNLOCK_";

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

	/// <summary>
	/// 1 once the track's medal has given its upgrade, else 0.
	/// </summary>
	public static int GetUpgradeUnlockByTrack(eTrack track, eMedal medal)
	{
		return PlayerPrefsExt.GetInt(KEY_UPGRADE_UNLOCK + track + "_" + medal, 0);
	}

	public static void SetUpgradeUnlockByTrack(eTrack track, eMedal medal)
	{
		PlayerPrefsExt.SetInt(KEY_UPGRADE_UNLOCK + track + "_" + medal, 1);
	}

	/// <summary>
	/// The session's total is what its parts add up to, and scores: a total changed on its way is
	/// not sent to the score server.
	/// </summary>
	public static bool IsValidScore
	{
		get
		{
			return SESSION.RECORD.TOTAL_SCORE > 0 && SESSION.RECORD.TOTAL_SCORE == SESSION.SumOfRecords();
		}
	}

	/// <summary>
	/// Adds the race just ended to the local boards: its score to the track's (index in unlock
	/// order) and its best combo to the combo board when ranked, and the career total to the
	/// career board (one row a player).
	/// </summary>
	public static void SaveLocalScore(string name, int trackIndex, bool ranked)
	{
		if (ranked)
		{
			AddToBoard(BOARD_TRACK + (trackIndex + 1), Record(name, SESSION.RECORD.TOTAL_SCORE), false);
			AddToBoard(BOARD_COMBO, Record(name, SESSION.STAT.BEST_COMBO), false);
		}
		AddToBoard(BOARD_CAREER, Record(name, CareerTotal), true);
	}

	public static ArrayList GetLocalTrackScore(int trackIndex)
	{
		return GetBoard(BOARD_TRACK + (trackIndex + 1));
	}

	public static ArrayList GetLocalTrackCombo()
	{
		return GetBoard(BOARD_COMBO);
	}

	public static ArrayList GetLocalTrackCareer()
	{
		return GetBoard(BOARD_CAREER);
	}

	/// <summary>
	/// The race's score for the score server's board of the track (number from 1).
	/// </summary>
	public static string FormattedPostDataForTrack(string name, int trackNumber)
	{
		return BOARD_TRACK + trackNumber + "\t" + Record(name, SESSION.RECORD.TOTAL_SCORE);
	}

	public static string FormattedPostDataForCareer(string name)
	{
		return BOARD_CAREER + "\t" + Record(name, CareerTotal);
	}

	/// <summary>
	/// Asks the score server for the board of the track (number from 1) and the player's rank.
	/// </summary>
	public static string FormattedGetDataForTrack(string name, int trackNumber)
	{
		return BOARD_TRACK + trackNumber + "\t" + name;
	}

	public static string FormattedGetDataForCombo(string name)
	{
		return BOARD_COMBO + "\t" + name;
	}

	public static string FormattedGetDataForCareer(string name)
	{
		return BOARD_CAREER + "\t" + name;
	}

	private static RecordTemplate Record(string name, long score)
	{
		RecordTemplate record = new RecordTemplate();
		record.name = name;
		record.car_model = CAR_SPECS.GetCarNameByIndex(CONST.CAR_TYPE);
		record.date = DateTime.Now.ToString("yyyy-MM-dd");
		record.score = score;
		record.time = SESSION.STAT.RACE_TIME;
		return record;
	}

	private static ArrayList GetBoard(string board)
	{
		ArrayList list = new ArrayList();
		foreach (string line in PlayerPrefsExt.GetString(KEY_BOARD + board, string.Empty).Split('\n'))
		{
			RecordTemplate record = RecordTemplate.Parse(line);
			if (record != null)
			{
				list.Add(record);
			}
		}
		return list;
	}

	/// <summary>
	/// Best first (an equal score after the older), the best BOARD_SIZE kept.
	/// </summary>
	private static void AddToBoard(string board, RecordTemplate record, bool onePerName)
	{
		ArrayList list = GetBoard(board);
		for (int k = list.Count - 1; onePerName && k >= 0; k--)
		{
			if (((RecordTemplate)list[k]).name == record.name)
			{
				list.RemoveAt(k);
			}
		}
		int i = 0;
		while (i < list.Count && ((RecordTemplate)list[i]).score >= record.score)
		{
			i++;
		}
		list.Insert(i, record);
		string text = string.Empty;
		for (int j = 0; j < list.Count && j < BOARD_SIZE; j++)
		{
			text += (j > 0 ? "\n" : string.Empty) + list[j];
		}
		PlayerPrefsExt.SetString(KEY_BOARD + board, text);
	}
}
