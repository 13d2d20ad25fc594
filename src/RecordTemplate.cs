/*
 * One row of a local leaderboard: who scored, in which car, when (the date as shown), the score
 * and the race's time in seconds.
 */
public class RecordTemplate
{
	public string name;
	public string car_model;
	public string date;
	public long score;
	public int time;
}
