/*
 * The addresses of the game's online services (CONST's sibling, used as KEYS). They point at this
 * machine, where the WWW stand-in answers them.
 */
public class ksKeyManager
{
	public const string VERSION_URL_DEV = "http://localhost/driftgame/version_dev";
}
