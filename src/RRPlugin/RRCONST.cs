/*
 * The studio's constants shared by its games: the address of its "more games" panel, opened from
 * the main menu and the options.
 */
namespace RRPlugin
{
	public class RRCONST
	{
		public const string RRPanelURL = "http://localhost/driftgame/more_games";
	}
}
