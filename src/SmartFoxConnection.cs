/*
 * The SmartFox client that the matchmaking made (OnlineConnectionManager), kept for the race
 * (GameController) after the scene changes.
 */
using Sfs2X;

public class SmartFoxConnection
{
	public static SmartFox Connection { get; set; }
}
