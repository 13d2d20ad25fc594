/*
 * One row of a leaderboard: who, in which car, when, the score and the race time (seconds).
 * Saved as one line of tab-separated fields, the form the score server's boards keep too.
 */
using System.Globalization;

public class RecordTemplate
{
	public string name;
	public string car_model;
	public string date;
	public long score;
	public float time;

	public override string ToString()
	{
		return name + "\t" + car_model + "\t" + date + "\t" + score + "\t" + time.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The record a line of ToString holds, or null when it holds none.
	/// </summary>
	public static RecordTemplate Parse(string line)
	{
		string[] fields = line.Split('\t');
		RecordTemplate record = new RecordTemplate();
		if (fields.Length != 5 || !long.TryParse(fields[3], out record.score) ||
			!float.TryParse(fields[4], NumberStyles.Float, CultureInfo.InvariantCulture, out record.time))
		{
			return null;
		}
		record.name = fields[0];
		record.car_model = fields[1];
		record.date = fields[2];
		return record;
	}
}
