/*
 * Temporary: stands for src/RRLeaderboardsController.cs, which joins the build with the
 * leaderboards (issue 12). UIBase asks it for a game-network board id, which is only used where
 * the game network is implemented (not on this platform). Delete this file when
 * RRLeaderboardsController.cs compiles.
 */
public class RRLeaderboardsController
{
	public static string GetLBID(int index)
	{
		return string.Empty;
	}
}
