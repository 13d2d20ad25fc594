// Stands in for the studio's web server, which the game reaches over WWW at the addresses its KEYS
// give (this machine: http://localhost/...). No socket is opened: the WWW stand-in hands it each
// request to such an address and takes its answer. So far it serves the e-mail list, which keeps
// every record posted to it; an address it does not serve answers "404 Not Found".
using System.Collections.Generic;

public static class WebServer
{
	private const string EMAIL_LIST = "http://localhost/driftgame/email";

	private static List<string> s_emailRecords = new List<string>();

	/// <summary>The records posted to the e-mail list, oldest first.</summary>
	public static IList<string> EmailRecords
	{
		get { return s_emailRecords.AsReadOnly(); }
	}

	internal static bool Serves(string url)
	{
		return url.StartsWith("http://localhost/");
	}

	/// <summary>The answer's text, or null when the address is not served.</summary>
	internal static string Request(string url, Dictionary<string, string> fields)
	{
		string data;
		if (url == EMAIL_LIST && fields != null && fields.TryGetValue("data", out data))
		{
			s_emailRecords.Add(data);
			return "OK";
		}
		return null;
	}
}
