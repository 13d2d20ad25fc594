/*
 * The career's score totals, saved through PlayerPrefsExt: the points earned over the career and
 * the events won; per track, the best medal, the best score and the medals whose upgrades were
 * given. The local leaderboards (each track's scores, the best combos, the career totals), and the
 * records the score server takes and answers its boards with (JSON).
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class SCORE
{
	private const string KEY_CAREER_TOTAL = "SCORE_CAREER_TOTAL";
	private const string KEY_EVENT_WON = "SCORE_EVENT_WON";
	private const string KEY_MEDAL = "SCORE_MEDAL_";
	private const string KEY_BEST_SCORE = "SCORE_BEST_";
	private const string KEY_UPGRADE_UNLOCK = "SCORE_UPGRADE_UNLOCK_";
	private const string KEY_LOCAL_TRACK = "SCORE_LOCAL_TRACK_";
	private const string KEY_LOCAL_COMBO = "SCORE_LOCAL_COMBO";
	private const string KEY_LOCAL_CAREER = "SCORE_LOCAL_CAREER";
	private const string BOARD_TRACK = "track";
	private const string BOARD_COMBO = "combo";
	private const string BOARD_CAREER = "career";
	/// <summary>
	/// Rows a local leaderboard keeps.
	/// </summary>
	private const int LOCAL_BOARD_SIZE = 15;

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
			long total = Math.Max(0, SESSION.RECORD.RACE_RESULT + SESSION.RECORD.TIME_BONUS + SESSION.RECORD.DMG_PENALTY);
			return SESSION.RECORD.TOTAL_SCORE > 0 && SESSION.RECORD.TOTAL_SCORE == total;
		}
	}

	/// <summary>
	/// Saves the race on the local boards under the name: its best combo, the career total, and
	/// when it was a track's race (career, tournament), its total on the track's board (trackIndex
	/// in the unlock order).
	/// </summary>
	public static void SaveLocalScore(string name, int trackIndex, bool isTrackScore)
	{
		if (isTrackScore)
		{
			AddLocalRecord(KEY_LOCAL_TRACK + trackIndex, NewRecord(name, SESSION.RECORD.TOTAL_SCORE), false);
		}
		AddLocalRecord(KEY_LOCAL_COMBO, NewRecord(name, SESSION.STAT.BEST_COMBO), false);
		AddLocalRecord(KEY_LOCAL_CAREER, NewRecord(name, CareerTotal), true);
		PlayerPrefsExt.Save();
	}

	public static ArrayList GetLocalTrackScore(int trackIndex)
	{
		return LoadLocalRecords(KEY_LOCAL_TRACK + trackIndex);
	}

	public static ArrayList GetLocalTrackCombo()
	{
		return LoadLocalRecords(KEY_LOCAL_COMBO);
	}

	public static ArrayList GetLocalTrackCareer()
	{
		return LoadLocalRecords(KEY_LOCAL_CAREER);
	}

	/// <summary>
	/// The race for the score server: its total on the track's board (trackNumber from 1), its best
	/// combo and the career total.
	/// </summary>
	public static string FormattedPostDataForTrack(string name, int trackNumber)
	{
		Hashtable scores = new Hashtable();
		scores[BOARD_TRACK + trackNumber] = SESSION.RECORD.TOTAL_SCORE.ToString();
		scores[BOARD_COMBO] = SESSION.STAT.BEST_COMBO.ToString();
		scores[BOARD_CAREER] = CareerTotal.ToString();
		return PostData(name, scores);
	}

	/// <summary>
	/// A race off the career's boards (multiplayer): its best combo and the career total.
	/// </summary>
	public static string FormattedPostDataForCareer(string name)
	{
		Hashtable scores = new Hashtable();
		scores[BOARD_COMBO] = SESSION.STAT.BEST_COMBO.ToString();
		scores[BOARD_CAREER] = CareerTotal.ToString();
		return PostData(name, scores);
	}

	/// <summary>
	/// Asks the score server for a board, with the name's rank on it.
	/// </summary>
	public static string FormattedGetDataForTrack(string name, int trackNumber)
	{
		return GetData(name, BOARD_TRACK + trackNumber);
	}

	public static string FormattedGetDataForCombo(string name)
	{
		return GetData(name, BOARD_COMBO);
	}

	public static string FormattedGetDataForCareer(string name)
	{
		return GetData(name, BOARD_CAREER);
	}

	private static RecordTemplate NewRecord(string name, long score)
	{
		RecordTemplate record = new RecordTemplate();
		record.name = name;
		record.car_model = CAR_SPECS.GetCarNameByIndex(CONST.CAR_TYPE);
		record.date = DateTime.Now.ToString("yyyy-MM-dd");
		record.score = score;
		record.time = SESSION.STAT.RACE_TIME;
		return record;
	}

	private static string PostData(string name, Hashtable scores)
	{
		RecordTemplate record = NewRecord(name, 0);
		Hashtable data = new Hashtable();
		data["name"] = record.name;
		data["car_model"] = record.car_model;
		data["date"] = record.date;
		data["time"] = record.time.ToString();
		data["scores"] = scores;
		return data.toJson();
	}

	private static string GetData(string name, string board)
	{
		Hashtable data = new Hashtable();
		data["name"] = name;
		data["board"] = board;
		return data.toJson();
	}

	/// <summary>
	/// Rows are saved one a line, their fields split by tabs (a name holds neither).
	/// </summary>
	private static ArrayList LoadLocalRecords(string key)
	{
		ArrayList records = new ArrayList();
		foreach (string line in PlayerPrefsExt.GetString(key, string.Empty).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] fields = line.Split('\t');
			RecordTemplate record = new RecordTemplate();
			record.name = fields[0];
			record.car_model = fields[1];
			record.date = fields[2];
			record.score = long.Parse(fields[3]);
			record.time = int.Parse(fields[4]);
			records.Add(record);
		}
		return records;
	}

	/// <summary>
	/// Keeps the board best first and LOCAL_BOARD_SIZE long; oneByName replaces the name's row.
	/// </summary>
	private static void AddLocalRecord(string key, RecordTemplate record, bool oneByName)
	{
		List<RecordTemplate> records = new List<RecordTemplate>();
		foreach (RecordTemplate saved in LoadLocalRecords(key))
		{
			if (!oneByName || saved.name != record.name)
			{
				records.Add(saved);
			}
		}
		int at = records.FindIndex(r => r.score < record.score);
		records.Insert(at < 0 ? records.Count : at, record);
		List<string> lines = new List<string>();
		for (int i = 0; i < records.Count && i < LOCAL_BOARD_SIZE; i++)
		{
			RecordTemplate r = records[i];
			lines.Add(string.Join("\t", r.name, r.car_model, r.date, r.score.ToString(), r.time.ToString()));
		}
		PlayerPrefsExt.SetString(key, string.Join("\n", lines));
	}
}
