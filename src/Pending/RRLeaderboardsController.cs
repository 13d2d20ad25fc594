/*
 * Temporary: stands for src/RRLeaderboardsController.cs, which joins the build with the
 * leaderboards (issue 12). UIBase asks it for a game-network board id, which is only used where
 * the game network is implemented (not on this platform); the main menu asks it for the career
 * board's index, which opens the leaderboards scene; the race results report to the best-combo and
 * career boards by their game-network ids (where the game network is signed in). Delete this file when
 * RRLeaderboardsController.cs compiles.
 */
public class RRLeaderboardsController
{
	public static string LB_BEST_COMBO_ID
	{
		get
		{
			return "CgkIn8OnudcVEAIQSg";
		}
	}

	public static string LB_CAREER_ID
	{
		get
		{
			return "CgkIn8OnudcVEAIQPQ";
		}
	}

	// The career board comes after the tracks' boards and the best-combo board.
	public static int LB_CAREER_INDEX
	{
		get
		{
			return TRACKS.GetProgressTotal() + 1;
		}
	}

	public static string GetLBID(int index)
	{
		return string.Empty;
	}
}
