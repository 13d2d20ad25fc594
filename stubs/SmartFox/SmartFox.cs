// Stands in for the SmartFoxServer 2X client (Sfs2X.SmartFox). It talks to the game server's
// stand-in (stubs/SmartFoxServer/) over TCP, one JSON object a line each way (see GameServer):
// Connect opens the socket on a thread of its own (the port SMARTFOX_PORT names, if set, else the
// one given), and with no server there the connection event says it failed, as the real client's
// does; the server's events then queue as they arrive and reach the listeners in ProcessEvents, on
// the caller's thread, as in the real client. The client keeps its own user, its zone, the room it
// last joined and the room list the server sends. Each extension command is logged the first time
// the client sends it.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;
using Sfs2X.Requests;
using UnityEngine;

namespace Sfs2X
{
    public class SmartFox
    {
        // The server's room list (each room's users counted), which the client keeps.
        private const string ROOM_LIST = "roomList";

        private readonly Dictionary<string, List<EventListenerDelegate>> m_listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<BaseEvent> m_events = new Queue<BaseEvent>();
        private readonly HashSet<string> m_loggedCommands = new HashSet<string>();
        private Dictionary<string, Room> m_rooms = new Dictionary<string, Room>();
        private TcpClient m_socket;
        private StreamWriter m_writer;

        public SmartFox(bool debug)
        {
        }

        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public bool IsJoining { get; private set; }
        public string SessionToken { get; private set; }
        public string CurrentZone { get; private set; }
        public User MySelf { get; private set; }
        public Room LastJoinedRoom { get; private set; }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!m_listeners.ContainsKey(eventType))
            {
                m_listeners[eventType] = new List<EventListenerDelegate>();
            }
            m_listeners[eventType].Add(listener);
        }

        // The client's own log messages: none here.
        public void AddLogListener(LogLevel level, EventListenerDelegate listener)
        {
        }

        public void RemoveAllEventListeners()
        {
            m_listeners.Clear();
        }

        public void Connect(string host, int port)
        {
            string setting = System.Environment.GetEnvironmentVariable("SMARTFOX_PORT");
            port = string.IsNullOrEmpty(setting) ? port : int.Parse(setting);
            Debug.Log("SmartFox: connect to " + host + ":" + port);
            IsConnecting = true;
            new Thread(() => Receive(host, port)) { IsBackground = true }.Start();
        }

        // The socket's thread: connects, then queues each event the server sends until the connection ends.
        private void Receive(string host, int port)
        {
            try
            {
                m_socket = new TcpClient(host, port);
                m_writer = new StreamWriter(m_socket.GetStream()) { AutoFlush = true };
            }
            catch (SocketException e)
            {
                Queue(new SFSEvent(SFSEvent.CONNECTION, new Hashtable { { "success", false }, { "error", e.Message } }));
                return;
            }
            try
            {
                StreamReader reader = new StreamReader(m_socket.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Queue(ToEvent(JsonNode.Parse(line).AsObject()));
                }
            }
            catch (System.Exception e) when (e is IOException || e is System.ObjectDisposedException)
            {
            }
            Queue(new SFSEvent(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", "unknown" } }));
        }

        private void Queue(BaseEvent evt)
        {
            lock (m_events)
            {
                m_events.Enqueue(evt);
            }
        }

        // A server's event with its parameters as the client library gives them.
        private static BaseEvent ToEvent(JsonObject message)
        {
            Hashtable args = new Hashtable();
            foreach (KeyValuePair<string, JsonNode> p in message)
            {
                switch (p.Key)
                {
                    case "event":
                        break;
                    case "user":
                        args[p.Key] = ToUser(p.Value);
                        break;
                    case "room":
                        args[p.Key] = ToRoom(p.Value);
                        break;
                    case "rooms":
                        args[p.Key] = p.Value.AsArray().Select(ToRoom).ToList();
                        break;
                    case "params":
                        args[p.Key] = SFSObject.FromWire(p.Value.AsObject());
                        break;
                    default:
                        args[p.Key] = p.Value.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)p.Value : (bool)p.Value;
                        break;
                }
            }
            return new SFSEvent((string)message["event"], args);
        }

        private static User ToUser(JsonNode node)
        {
            User user = new User((int)node["id"], (string)node["name"]);
            foreach (KeyValuePair<string, JsonNode> variable in node["variables"].AsObject())
            {
                user.SetVariable(new SFSUserVariable(variable.Key, (string)variable.Value));
            }
            return user;
        }

        private static Room ToRoom(JsonNode node)
        {
            return new Room((int)node["id"], (string)node["name"], (bool)node["isGame"], (int)node["userCount"]);
        }

        // Closes the connection; the socket's thread then queues the lost connection.
        public void Disconnect()
        {
            IsConnected = false;
            m_socket.Client.Shutdown(SocketShutdown.Both);
            m_socket.Close();
        }

        public void InitUDP(string host, int port)
        {
            Write(new JsonObject { ["request"] = "udpInit" });
        }

        public void Send(IRequest request)
        {
            if (request is LoginRequest login)
            {
                Write(new JsonObject { ["request"] = "login", ["userName"] = login.UserName, ["zoneName"] = login.ZoneName });
            }
            else if (request is JoinRoomRequest join)
            {
                Write(new JsonObject { ["request"] = "joinRoom", ["id"] = join.Id is int id ? id : join.Id.ToString() });
            }
            else if (request is SetUserVariablesRequest variables)
            {
                JsonObject values = new JsonObject();
                foreach (UserVariable variable in variables.Variables)
                {
                    values[variable.Name] = variable.GetStringValue();
                }
                Write(new JsonObject { ["request"] = "setUserVariables", ["variables"] = values });
            }
            else if (request is ExtensionRequest extension)
            {
                if (m_loggedCommands.Add(extension.Command))
                {
                    Debug.Log("SmartFox: " + request + " (this client's next " + extension.Command + " requests go unlogged)");
                }
                Write(new JsonObject { ["request"] = "extension", ["cmd"] = extension.Command, ["params"] = ((SFSObject)extension.Parameters).ToWire() });
            }
        }

        // A request to the server; none while not connected (a lost connection's event is on its way).
        private void Write(JsonObject request)
        {
            try
            {
                if (IsConnected)
                {
                    m_writer.WriteLine(request.ToJsonString());
                }
            }
            catch (IOException)
            {
            }
        }

        // Delivers the queued events: the client's state changes as each arrives, then its listeners run.
        public void ProcessEvents()
        {
            while (true)
            {
                BaseEvent evt;
                lock (m_events)
                {
                    if (m_events.Count == 0)
                    {
                        return;
                    }
                    evt = m_events.Dequeue();
                }
                Apply(evt);
                List<EventListenerDelegate> listeners;
                if (m_listeners.TryGetValue(evt.Type, out listeners))
                {
                    foreach (EventListenerDelegate listener in listeners.ToArray())
                    {
                        listener(evt);
                    }
                }
            }
        }

        private void Apply(BaseEvent evt)
        {
            switch (evt.Type)
            {
                case SFSEvent.CONNECTION:
                    IsConnecting = false;
                    IsConnected = (bool)evt.Params["success"];
                    SessionToken = (string)evt.Params["token"];
                    break;
                case SFSEvent.CONNECTION_LOST:
                    IsConnected = false;
                    CurrentZone = null;
                    LastJoinedRoom = null;
                    m_rooms.Clear();
                    m_socket.Close();
                    break;
                case SFSEvent.LOGIN:
                    MySelf = (User)evt.Params["user"];
                    CurrentZone = (string)evt.Params["zone"];
                    break;
                case SFSEvent.ROOM_JOIN:
                    LastJoinedRoom = (Room)evt.Params["room"];
                    break;
                case ROOM_LIST:
                    m_rooms = ((List<Room>)evt.Params["rooms"]).ToDictionary(r => r.Name);
                    break;
                case SFSEvent.USER_VARIABLES_UPDATE:
                    // This client's own user is MySelf.
                    User user = (User)evt.Params["user"];
                    if (MySelf != null && user.Id == MySelf.Id)
                    {
                        user.CopyVariablesTo(MySelf);
                        evt.Params["user"] = MySelf;
                    }
                    break;
            }
        }

        public Room GetRoomByName(string name)
        {
            Room room;
            return CurrentZone != null && m_rooms.TryGetValue(name, out room) ? room : null;
        }
    }
}
