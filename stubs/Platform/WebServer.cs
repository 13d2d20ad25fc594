// Stands in for the studio's web server, which the game reaches over WWW at the addresses its KEYS
// give (this machine: http://localhost/...). No socket is opened: the WWW stand-in hands it each
// request to such an address and takes its answer. It serves the e-mail list, which keeps every
// record posted to it, and the score server, which keeps every score posted to it on its boards
// and answers a board request from them: the best 15 rows and the asking name's rank (JSON, the
// numbers as text); an address it does not serve answers "404 Not Found".
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class WebServer
{
	private const string EMAIL_LIST = "http://localhost/driftgame/email";
	private const string SCORES = "http://localhost/driftgame/scores";
	private const int BOARD_ROWS = 15;

	private static List<string> s_emailRecords = new List<string>();

	// Board name -> its rows (name, car_model, time, score, date), as posted.
	private static Dictionary<string, List<Dictionary<string, string>>> s_boards = new Dictionary<string, List<Dictionary<string, string>>>();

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
		if (url == SCORES && fields != null && fields.TryGetValue("data", out data))
		{
			using (JsonDocument doc = JsonDocument.Parse(data))
			{
				JsonElement request = doc.RootElement;
				JsonElement board;
				return request.TryGetProperty("board", out board) ? Board(board.GetString(), request.GetProperty("name").GetString()) : Keep(request);
			}
		}
		return null;
	}

	// A score record: each of its boards' scores becomes a row there.
	private static string Keep(JsonElement record)
	{
		foreach (JsonProperty score in record.GetProperty("scores").EnumerateObject())
		{
			Dictionary<string, string> row = new Dictionary<string, string>();
			foreach (string field in new[] { "name", "car_model", "time", "date" })
			{
				row[field] = record.GetProperty(field).GetString();
			}
			row["score"] = score.Value.GetString();
			if (!s_boards.ContainsKey(score.Name))
			{
				s_boards[score.Name] = new List<Dictionary<string, string>>();
			}
			s_boards[score.Name].Add(row);
		}
		return "OK";
	}

	private static string Board(string board, string name)
	{
		List<Dictionary<string, string>> rows = s_boards.ContainsKey(board) ? s_boards[board].OrderByDescending(r => long.Parse(r["score"])).ToList() : new List<Dictionary<string, string>>();
		int rank = rows.FindIndex(r => r["name"] == name) + 1;
		return JsonSerializer.Serialize(new Dictionary<string, object> { { "rank", rank.ToString() }, { "payload", rows.Take(BOARD_ROWS) } });
	}
}
