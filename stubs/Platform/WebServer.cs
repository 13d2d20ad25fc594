// Stands in for the studio's web server, which the game reaches over WWW at the addresses its KEYS
// give (this machine: http://localhost/...). No socket is opened: the WWW stand-in hands it each
// request to such an address and takes its answer. It serves the e-mail list, which keeps every
// record posted to it, and the score server, which keeps each player's best score per board
// ("board\tname\tcar\tdate\tscore\tseconds") and answers a board request ("board\tname") with
// {"rank":"n","payload":[{name,car_model,date,score,time}...]}, the best 15 first, rank "0" when
// the player has none. An address it does not serve answers "404 Not Found". The boards are kept
// in a file of the server's own (scores.txt, one row a line as posted, in the folder WEB_SERVER_DIR
// names, else ~/.local/share/driftgame-server), so they outlast a restart of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

public static class WebServer
{
	private const string EMAIL_LIST = "http://localhost/driftgame/email";

	private const string SCORE_SERVER = "http://localhost/driftgame/scores";

	private static List<string> s_emailRecords = new List<string>();

	/// <summary>Set by tests: the score server answers with nothing.</summary>
	public static bool ScoreServerSilent;
	/// <summary>Set by tests: the seconds the score server's answers take to arrive.</summary>
	public static float ScoreServerDelay;

	/// <summary>The records posted to the e-mail list, oldest first.</summary>
	public static IList<string> EmailRecords
	{
		get { return s_emailRecords.AsReadOnly(); }
	}

	internal static bool Serves(string url)
	{
		return url.StartsWith("http://localhost/");
	}

	internal static float AnswerDelay(string url)
	{
		return url == SCORE_SERVER ? ScoreServerDelay : 0f;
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
		if (url == SCORE_SERVER && fields != null && fields.TryGetValue("data", out data))
		{
			return ScoreServerSilent ? string.Empty : Scores(data.Split('\t'));
		}
		return null;
	}

	static string BoardsFile
	{
		get
		{
			string folder = Environment.GetEnvironmentVariable("WEB_SERVER_DIR");
			return Path.Combine(!string.IsNullOrEmpty(folder) ? folder
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "driftgame-server"), "scores.txt");
		}
	}

	static string Scores(string[] data)
	{
		string file = BoardsFile;
		List<string[]> rows = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToList() : new List<string[]>();
		List<string[]> board = rows.Where(r => r[0] == data[0]).Select(r => r.Skip(1).ToArray()).ToList();
		int mine = board.FindIndex(r => r[0] == data[1]);
		if (data.Length == 6)
		{
			if (mine < 0 || long.Parse(data[4]) > long.Parse(board[mine][3]))
			{
				board.RemoveAll(r => r[0] == data[1]);
				board.Add(data.Skip(1).ToArray());
				board.Sort((a, b) => long.Parse(b[3]).CompareTo(long.Parse(a[3])));
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllLines(file, rows.Where(r => r[0] != data[0]).Concat(board.Select(r => new[] { data[0] }.Concat(r).ToArray())).Select(r => string.Join("\t", r)));
			}
			return "OK";
		}
		var payload = board.Take(15).Select(r => new Dictionary<string, string>
		{
			{ "name", r[0] }, { "car_model", r[1] }, { "date", r[2] }, { "score", r[3] },
			{ "time", TimeSpan.FromSeconds(double.Parse(r[4], CultureInfo.InvariantCulture)).ToString(@"m\:ss\.ff") }
		});
		return JsonSerializer.Serialize(new Dictionary<string, object> { { "rank", (mine + 1).ToString() }, { "payload", payload } });
	}
}
