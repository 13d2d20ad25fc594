// Stands in for the SmartFoxServer 2X client (Sfs2X.SmartFox) and the server it talks to, in
// process: no socket is opened, whatever address is named. Connect, login (a guest name when none
// is given), UDP init and joining a room succeed with the events the client waits for; the lobby
// "The Lobby" and the game rooms hold the users of this process (each connected client in it).
// User variables go to the clients of this process in the sender's room. Extension requests reach
// no game server: they get no answer (each command is logged the first time a client sends it).
// Events queue and reach the listeners in ProcessEvents, as in the real client; DispatchEvent
// queues one as if the server had sent it, and ExtensionRequestSent hands the requests on (a test
// plays the server's part with them).
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;
using Sfs2X.Requests;
using UnityEngine;

namespace Sfs2X
{
    public class SmartFox
    {
        public const string LOBBY = "The Lobby";

        // The clients of this process that are connected: the users the server knows.
        private static List<SmartFox> s_clients = new List<SmartFox>();
        private static int s_lastId = 0;

        private readonly Dictionary<string, List<EventListenerDelegate>> m_listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<BaseEvent> m_events = new Queue<BaseEvent>();
        private readonly HashSet<string> m_loggedCommands = new HashSet<string>();

        /// <summary>
        /// The game server's part, which a test may play: it gets each extension request sent.
        /// </summary>
        public static event System.Action<SmartFox, ExtensionRequest> ExtensionRequestSent;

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
            Debug.Log("SmartFox: connect to " + host + ":" + port + " (in process, no socket)");
            IsConnecting = true;
            DispatchEvent(new SFSEvent(SFSEvent.CONNECTION, new Hashtable { { "success", true } }));
        }

        public void InitUDP(string host, int port)
        {
            DispatchEvent(new SFSEvent(SFSEvent.UDP_INIT, new Hashtable { { "success", true } }));
        }

        public void Send(IRequest request)
        {
            if (request is LoginRequest login)
            {
                int id = ++s_lastId;
                User user = new User(id, login.UserName != string.Empty ? login.UserName : "Guest#" + id);
                DispatchEvent(new SFSEvent(SFSEvent.LOGIN, new Hashtable { { "user", user }, { "zone", login.ZoneName } }));
            }
            else if (request is JoinRoomRequest join)
            {
                Room room = FindRoom(join.Id);
                DispatchEvent(room != null
                    ? new SFSEvent(SFSEvent.ROOM_JOIN, new Hashtable { { "room", room } })
                    : new SFSEvent(SFSEvent.ROOM_JOIN_ERROR, new Hashtable { { "errorMessage", "no room " + join.Id } }));
            }
            else if (request is SetUserVariablesRequest variables)
            {
                foreach (UserVariable variable in variables.Variables)
                {
                    MySelf.SetVariable(variable);
                }
                // The others get the user as it is now; this client gets its own MySelf.
                foreach (SmartFox client in s_clients)
                {
                    if (client.LastJoinedRoom != null && LastJoinedRoom != null && client.LastJoinedRoom.Name == LastJoinedRoom.Name)
                    {
                        User user = client == this ? MySelf : MySelf.Copy();
                        client.DispatchEvent(new SFSEvent(SFSEvent.USER_VARIABLES_UPDATE, new Hashtable { { "user", user } }));
                    }
                }
            }
            else if (request is ExtensionRequest extension)
            {
                if (ExtensionRequestSent != null)
                {
                    ExtensionRequestSent(this, extension);
                }
                if (m_loggedCommands.Add(extension.Command))
                {
                    Debug.Log("SmartFox: " + request + " (no game server here: no answer; this client's next " + extension.Command + " requests go unlogged)");
                }
            }
        }

        // An event as the server would send it, delivered at the next ProcessEvents.
        public void DispatchEvent(BaseEvent evt)
        {
            m_events.Enqueue(evt);
        }

        // Delivers the queued events: the client's state changes as each arrives, then its listeners run.
        public void ProcessEvents()
        {
            while (m_events.Count > 0)
            {
                BaseEvent evt = m_events.Dequeue();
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
                    SessionToken = IsConnected ? "session" + (s_lastId + 1) : null;
                    if (IsConnected && !s_clients.Contains(this))
                    {
                        s_clients.Add(this);
                    }
                    break;
                case SFSEvent.CONNECTION_LOST:
                    IsConnected = false;
                    CurrentZone = null;
                    LastJoinedRoom = null;
                    s_clients.Remove(this);
                    break;
                case SFSEvent.LOGIN:
                    MySelf = (User)evt.Params["user"];
                    CurrentZone = (string)evt.Params["zone"];
                    break;
                case SFSEvent.ROOM_JOIN:
                    LastJoinedRoom = (Room)evt.Params["room"];
                    break;
            }
        }

        public Room GetRoomByName(string name)
        {
            return CurrentZone != null ? FindRoom(name) : null;
        }

        // The lobby, or a room that a user of this process is in, by name or id.
        private static Room FindRoom(object nameOrId)
        {
            if (LOBBY.Equals(nameOrId) || nameOrId.Equals(1))
            {
                return new Room(1, LOBBY, false);
            }
            foreach (SmartFox client in s_clients)
            {
                Room room = client.LastJoinedRoom;
                if (room != null && (room.Name.Equals(nameOrId) || nameOrId.Equals(room.Id)))
                {
                    return room;
                }
            }
            return null;
        }

        // The users of this process in the named room.
        internal static int CountIn(string roomName)
        {
            return s_clients.FindAll(c => c.LastJoinedRoom != null && c.LastJoinedRoom.Name == roomName).Count;
        }
    }
}
