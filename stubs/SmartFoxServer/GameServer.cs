// Stands in for the SmartFoxServer 2X game server and the game's server extension, for the SmartFox
// client stand-in (stubs/SmartFox/), over TCP on this machine: one JSON object a line each way
// (requests "login", "udpInit", "joinRoom", "setUserVariables", "extension"; events as the client
// library names them). It keeps the zone's users, the lobby "The Lobby", the game rooms and the
// users' variables. The extension: host_game opens a game room named after the host's user
// ("game_" + user name) that waits for a guest; join_game puts the guest, with the waiting host,
// into the room of the newest waiting public host (or, private, of the host of that host_id), and
// both get the room join; getTime answers "time" with the server's clock (milliseconds); any other
// command from a user in a game room goes to every user of the room (its sender too) as the
// command's reply, named without "send" in lower case (sendUserInfo -> userinfo, loadLevel ->
// loadlevel), with the sender's id and its parameters under "data" (sendTransform -> transform:
// under "snapshot", with the server's clock as "timestamp"). Data objects travel with their types:
// {"key":{"int":1}}, "long", "bool", "utf", "obj". Each change of the rooms' users goes to every
// user as the room list ("roomList"). Listens on the port given as argument, else SMARTFOX_PORT,
// else 9933.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
	public const string LOBBY = "The Lobby";

	private class User
	{
		public int Id;
		public string Name;
		public Room Room;
		public JsonObject Variables = new JsonObject();
		public TcpClient Socket;
		public StreamWriter Writer;
	}

	private class Room
	{
		public int Id;
		public string Name;
		public bool IsGame;
		public List<User> Users = new List<User>();
		// A game room before its guest comes: the host waiting, its privacy and host_id.
		public User Host;
		public bool Private;
		public string HostId;
	}

	private readonly TcpListener m_listener;
	private readonly TextWriter m_log;
	private readonly List<User> m_users = new List<User>();
	private readonly List<Room> m_rooms = new List<Room>();
	private int m_lastUserId;
	private int m_lastRoomId = 1;

	public static void Main(string[] args)
	{
		string env = Environment.GetEnvironmentVariable("SMARTFOX_PORT");
		int port = args.Length > 0 ? int.Parse(args[0]) : !string.IsNullOrEmpty(env) ? int.Parse(env) : 9933;
		new GameServer(port, Console.Out).Start();
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>A server on this machine's port (0: a free one, see Port); log, if given, gets its events.</summary>
	public GameServer(int port, TextWriter log = null)
	{
		m_listener = new TcpListener(IPAddress.Loopback, port);
		m_log = log ?? TextWriter.Null;
		m_rooms.Add(new Room { Id = 1, Name = LOBBY });
	}

	public int Port
	{
		get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
	}

	public void Start()
	{
		m_listener.Start();
		m_log.WriteLine("server: listening on " + m_listener.LocalEndpoint);
		new Thread(Accept) { IsBackground = true }.Start();
	}

	/// <summary>Stops listening and drops every connection.</summary>
	public void Stop()
	{
		m_listener.Stop();
		lock (m_users)
		{
			foreach (User user in m_users.ToArray())
			{
				user.Socket.Close();
			}
		}
	}

	private void Accept()
	{
		try
		{
			while (true)
			{
				TcpClient socket = m_listener.AcceptTcpClient();
				new Thread(() => Serve(socket)) { IsBackground = true }.Start();
			}
		}
		catch (SocketException)
		{
		}
	}

	// One connection: the handshake, then each request in turn; at the end the user leaves.
	private void Serve(TcpClient socket)
	{
		User user = new User { Socket = socket, Writer = new StreamWriter(socket.GetStream()) { AutoFlush = true } };
		lock (m_users)
		{
			m_users.Add(user);
			Send(user, new JsonObject { ["event"] = "connection", ["success"] = true, ["token"] = Guid.NewGuid().ToString("N") });
		}
		try
		{
			StreamReader reader = new StreamReader(socket.GetStream());
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lock (m_users)
				{
					Handle(user, JsonNode.Parse(line).AsObject());
				}
			}
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
		}
		lock (m_users)
		{
			m_users.Remove(user);
			m_rooms.RemoveAll(r => r.Host == user);
			Leave(user);
			SendRoomList();
			m_log.WriteLine("server: " + (user.Name ?? "a connection") + " left");
		}
		socket.Close();
	}

	private void Handle(User user, JsonObject request)
	{
		switch ((string)request["request"])
		{
			case "login":
				user.Id = ++m_lastUserId;
				string zone = (string)request["zoneName"];
				string name = (string)request["userName"];
				// A guest's name ends with the zone, so that no guest's name is part of another's.
				user.Name = name != string.Empty ? name : "guest" + user.Id + "@" + zone;
				m_log.WriteLine("server: " + user.Name + " logged in");
				Send(user, new JsonObject { ["event"] = "login", ["user"] = Describe(user), ["zone"] = zone });
				SendRoomList();
				break;
			case "udpInit":
				Send(user, new JsonObject { ["event"] = "udpInit", ["success"] = user.Name != null });
				break;
			case "joinRoom":
				JsonNode id = request["id"];
				Room room = m_rooms.Find(r => r.Name == id.ToString() || r.Id.ToString() == id.ToString());
				if (room == null)
				{
					Send(user, new JsonObject { ["event"] = "roomJoinError", ["errorMessage"] = "no room " + id });
				}
				else
				{
					Join(user, room);
				}
				break;
			case "setUserVariables":
				foreach (KeyValuePair<string, JsonNode> variable in request["variables"].AsObject())
				{
					user.Variables[variable.Key] = variable.Value.DeepClone();
				}
				foreach (User other in user.Room != null ? user.Room.Users : new List<User> { user })
				{
					Send(other, new JsonObject { ["event"] = "userVariablesUpdate", ["user"] = Describe(user) });
				}
				break;
			case "extension":
				Extension(user, (string)request["cmd"], request["params"].AsObject());
				break;
		}
	}

	private void Extension(User user, string cmd, JsonObject parameters)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		switch (cmd)
		{
			case "host_game":
				m_rooms.RemoveAll(r => r.Host == user);
				Room room = new Room { Id = ++m_lastRoomId, Name = "game_" + user.Name, IsGame = true, Host = user };
				room.Private = (bool)parameters["private"]["bool"];
				room.HostId = (string)parameters["host_id"]["utf"];
				m_rooms.Add(room);
				m_log.WriteLine("server: " + user.Name + " hosts " + room.Name + (room.Private ? " (private, as " + room.HostId + ")" : ""));
				SendRoomList();
				break;
			case "join_game":
				bool joinPrivate = (bool)parameters["private"]["bool"];
				string hostId = (string)parameters["host_id"]["utf"];
				// The newest waiting host: an older room may be one that a client gave up on.
				Room waiting = m_rooms.FindLast(r => r.Host != null && r.Host != user && (joinPrivate ? r.HostId == hostId : !r.Private));
				if (waiting != null)
				{
					m_log.WriteLine("server: " + user.Name + " joins " + waiting.Name);
					User host = waiting.Host;
					waiting.Host = null;
					Join(host, waiting);
					Join(user, waiting);
				}
				break;
			case "getTime":
				JsonObject time = new JsonObject { ["id"] = new JsonObject { ["int"] = 0 }, ["t"] = new JsonObject { ["long"] = now } };
				Send(user, new JsonObject { ["event"] = "extensionResponse", ["cmd"] = "time", ["params"] = time });
				break;
			default:
				if (user.Room == null || !user.Room.IsGame)
				{
					break;
				}
				string reply = (cmd.StartsWith("send") ? cmd.Substring(4) : cmd).ToLowerInvariant();
				JsonObject args = new JsonObject { ["id"] = new JsonObject { ["int"] = user.Id } };
				if (reply == "transform")
				{
					args["timestamp"] = new JsonObject { ["long"] = now };
				}
				args[reply == "transform" ? "snapshot" : "data"] = new JsonObject { ["obj"] = parameters.DeepClone() };
				foreach (User other in user.Room.Users)
				{
					Send(other, new JsonObject { ["event"] = "extensionResponse", ["cmd"] = reply, ["params"] = args.DeepClone() });
				}
				break;
		}
	}

	// The user leaves its room (an emptied game room closes) and enters the given one; the users get
	// the room list once, as it is after the move.
	private void Join(User user, Room room)
	{
		Leave(user);
		room.Users.Add(user);
		user.Room = room;
		Send(user, new JsonObject { ["event"] = "roomJoin", ["room"] = Describe(room) });
		SendRoomList();
	}

	private void Leave(User user)
	{
		if (user.Room != null)
		{
			user.Room.Users.Remove(user);
			if (user.Room.IsGame && user.Room.Users.Count == 0)
			{
				m_rooms.Remove(user.Room);
			}
			user.Room = null;
		}
	}

	private void SendRoomList()
	{
		JsonArray rooms = new JsonArray(m_rooms.Select(r => (JsonNode)Describe(r)).ToArray());
		foreach (User user in m_users.Where(u => u.Name != null))
		{
			Send(user, new JsonObject { ["event"] = "roomList", ["rooms"] = rooms.DeepClone() });
		}
	}

	private static JsonObject Describe(User user)
	{
		return new JsonObject { ["id"] = user.Id, ["name"] = user.Name, ["variables"] = user.Variables.DeepClone() };
	}

	private static JsonObject Describe(Room room)
	{
		return new JsonObject { ["id"] = room.Id, ["name"] = room.Name, ["isGame"] = room.IsGame, ["userCount"] = room.Users.Count };
	}

	private static void Send(User user, JsonObject message)
	{
		try
		{
			user.Writer.WriteLine(message.ToJsonString());
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
		}
	}
}
