// Stands in for the SmartFoxServer 2X client library's events, users, rooms, data objects, user
// variables and requests (the part the game names). A request's ToString is what the client
// stand-in logs of it; a data object travels to the server stand-in with its values' types.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args)
        {
            Type = type;
            Params = args ?? new Hashtable();
        }

        public string Type { get; private set; }
        public IDictionary Params { get; private set; }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string UDP_INIT = "udpInit";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";

        public SFSEvent(string type, Hashtable args) : base(type, args)
        {
        }
    }
}

namespace Sfs2X.Logging
{
    public enum LogLevel
    {
        DEBUG = 100,
        INFO = 200,
        WARN = 300,
        ERROR = 400
    }
}

namespace Sfs2X.Entities
{
    using Sfs2X.Entities.Variables;

    public class User
    {
        private readonly Dictionary<string, UserVariable> m_variables = new Dictionary<string, UserVariable>();

        public User(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }

        public UserVariable GetVariable(string name)
        {
            UserVariable variable;
            return m_variables.TryGetValue(name, out variable) ? variable : null;
        }

        public void SetVariable(UserVariable variable)
        {
            m_variables[variable.Name] = variable;
        }

        internal void CopyVariablesTo(User user)
        {
            foreach (UserVariable variable in m_variables.Values)
            {
                user.SetVariable(variable);
            }
        }
    }

    public class Room
    {
        public Room(int id, string name, bool isGame, int userCount)
        {
            Id = id;
            Name = name;
            IsGame = isGame;
            UserCount = userCount;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsGame { get; private set; }

        public int UserCount { get; private set; }
    }
}

namespace Sfs2X.Entities.Variables
{
    public class UserVariable
    {
        protected object m_value;

        public string Name { get; protected set; }

        public string GetStringValue()
        {
            return (string)m_value;
        }
    }

    public class SFSUserVariable : UserVariable
    {
        public SFSUserVariable(string name, object val)
        {
            Name = name;
            m_value = val;
        }
    }
}

namespace Sfs2X.Entities.Data
{
    using System.Text.Json.Nodes;

    public interface ISFSObject
    {
        bool ContainsKey(string key);
        void RemoveElement(string key);
        void PutBool(string key, bool val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutUtfString(string key, string val);
        void PutSFSObject(string key, ISFSObject val);
        int GetInt(string key);
        long GetLong(string key);
        string GetUtfString(string key);
        ISFSObject GetSFSObject(string key);
    }

    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, object> m_data = new Dictionary<string, object>();

        public bool ContainsKey(string key) { return m_data.ContainsKey(key); }
        public void RemoveElement(string key) { m_data.Remove(key); }
        public void PutBool(string key, bool val) { m_data[key] = val; }
        public void PutInt(string key, int val) { m_data[key] = val; }
        public void PutLong(string key, long val) { m_data[key] = val; }
        public void PutUtfString(string key, string val) { m_data[key] = val; }
        public void PutSFSObject(string key, ISFSObject val) { m_data[key] = val; }
        public int GetInt(string key) { return (int)m_data[key]; }
        public long GetLong(string key) { return (long)m_data[key]; }
        public string GetUtfString(string key) { return (string)m_data[key]; }
        public ISFSObject GetSFSObject(string key) { return (ISFSObject)m_data[key]; }

        // {"key":{"int":1}, ...}: each value under its type's name.
        internal JsonObject ToWire()
        {
            JsonObject wire = new JsonObject();
            foreach (KeyValuePair<string, object> p in m_data)
            {
                wire[p.Key] = p.Value switch
                {
                    bool b => new JsonObject { ["bool"] = b },
                    int i => new JsonObject { ["int"] = i },
                    long l => new JsonObject { ["long"] = l },
                    string s => new JsonObject { ["utf"] = s },
                    _ => new JsonObject { ["obj"] = ((SFSObject)p.Value).ToWire() }
                };
            }
            return wire;
        }

        internal static SFSObject FromWire(JsonObject wire)
        {
            SFSObject data = new SFSObject();
            foreach (KeyValuePair<string, JsonNode> p in wire)
            {
                KeyValuePair<string, JsonNode> typed = p.Value.AsObject().First();
                data.m_data[p.Key] = typed.Key switch
                {
                    "bool" => (bool)typed.Value,
                    "int" => (int)typed.Value,
                    "long" => (long)typed.Value,
                    "utf" => (string)typed.Value,
                    _ => FromWire(typed.Value.AsObject())
                };
            }
            return data;
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", m_data.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}

namespace Sfs2X.Requests
{
    using Sfs2X.Entities.Data;
    using Sfs2X.Entities.Variables;

    public interface IRequest
    {
    }

    public class LoginRequest : IRequest
    {
        public LoginRequest(string userName, string password, string zoneName)
        {
            UserName = userName;
            ZoneName = zoneName;
        }

        public string UserName { get; private set; }
        public string ZoneName { get; private set; }
    }

    public class JoinRoomRequest : IRequest
    {
        public JoinRoomRequest(object id)
        {
            Id = id;
        }

        public object Id { get; private set; }
    }

    public class ExtensionRequest : IRequest
    {
        public ExtensionRequest(string extCmd, ISFSObject parameters)
        {
            Command = extCmd;
            Parameters = parameters;
        }

        public string Command { get; private set; }
        public ISFSObject Parameters { get; private set; }

        public override string ToString()
        {
            return "extension request " + Command + " " + Parameters;
        }
    }

    public class SetUserVariablesRequest : IRequest
    {
        public SetUserVariablesRequest(List<UserVariable> userVariables)
        {
            Variables = userVariables;
        }

        public List<UserVariable> Variables { get; private set; }
    }
}
