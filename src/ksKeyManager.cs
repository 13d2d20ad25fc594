/*
 * The addresses of the game's online services (CONST's sibling, used as KEYS). They point at this
 * machine, where the WWW stand-in answers them.
 */
public class ksKeyManager
{
	public const string VERSION_URL_DEV = "http://localhost/driftgame/version_dev";
	public const string EMAIL_URL_LIVE = "http://localhost/driftgame/email";
	public const string SCORE_URL_LIVE = "http://localhost/driftgame/scores";
	// The multiplayer server, on this machine.
	public const string MM_SERVER_HOST = "localhost";
	// Signs the records sent to the e-mail list (md5 of the device id and this key).
	public const string SERVER_HASH_KEY = "YOUR_SERVER_HASH_KEY";

	// The soundtrack's bands' pages, in the order of the extra screen's BAND1..BAND4.
	private static readonly string[] BAND_URLS = new string[]
	{
		"http://localhost/driftgame/bands/1",
		"http://localhost/driftgame/bands/2",
		"http://localhost/driftgame/bands/3",
		"http://localhost/driftgame/bands/4"
	};

	public static string GetBandURL(int index)
	{
		return BAND_URLS[index];
	}
}
