/*
 * Temporary: stands for the multiplayer side of the race (the SmartFox client stand-in, the
 * connection managers, the time manager, the remote car, the message keys and tags, the
 * matchmaking kinds), which joins the build with multiplayer (issue 13: stubs/SmartFox and the
 * game's own classes). Outside a multiplayer race none of it is reached except the empty data
 * object GameController keeps. Delete this file when those classes compile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sfs2X.Core
{
	public class BaseEvent
	{
		public IDictionary Params = new Hashtable();
	}

	public delegate void EventListenerDelegate(BaseEvent evt);

	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION_LOST = "connectionLost";
		public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
		public const string EXTENSION_RESPONSE = "extensionResponse";
	}
}

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		int GetInt(string key);
		long GetLong(string key);
		string GetUtfString(string key);
		ISFSObject GetSFSObject(string key);
		void PutUtfString(string key, string val);
		bool ContainsKey(string key);
		void RemoveElement(string key);
	}

	public class SFSObject : ISFSObject
	{
		Hashtable m_data = new Hashtable();
		public int GetInt(string key) { return (int)m_data[key]; }
		public long GetLong(string key) { return (long)m_data[key]; }
		public string GetUtfString(string key) { return (string)m_data[key]; }
		public ISFSObject GetSFSObject(string key) { return (ISFSObject)m_data[key]; }
		public void PutUtfString(string key, string val) { m_data[key] = val; }
		public bool ContainsKey(string key) { return m_data.ContainsKey(key); }
		public void RemoveElement(string key) { m_data.Remove(key); }
	}
}

namespace Sfs2X.Entities.Variables
{
	public class UserVariable
	{
		protected object m_value;
		public string GetStringValue() { return (string)m_value; }
	}

	public class SFSUserVariable : UserVariable
	{
		public SFSUserVariable(string name, object val) { m_value = val; }
	}
}

namespace Sfs2X.Entities
{
	public class User
	{
		public int Id;
		public Sfs2X.Entities.Variables.UserVariable GetVariable(string name) { return null; }
	}

	public class Room
	{
	}
}

namespace Sfs2X.Requests
{
	public interface IRequest
	{
	}

	public class ExtensionRequest : IRequest
	{
		public ExtensionRequest(string cmd, Sfs2X.Entities.Data.ISFSObject data) { }
	}

	public class SetUserVariablesRequest : IRequest
	{
		public SetUserVariablesRequest(List<Sfs2X.Entities.Variables.UserVariable> userVariables) { }
	}
}

namespace Sfs2X
{
	public class SmartFox
	{
		public Sfs2X.Entities.User MySelf;
		public Sfs2X.Entities.Room LastJoinedRoom;
		public bool IsConnected;
		public void AddEventListener(string eventType, Sfs2X.Core.EventListenerDelegate listener) { }
		public void RemoveAllEventListeners() { }
		public void Send(Sfs2X.Requests.IRequest request) { }
	}
}

public enum eMMType
{
	none = 0,
	online,
	local
}

public enum eSessionMode
{
	session_1 = 0,
	session_2
}

public enum eMessageKeys
{
	header = 0,
	payload
}

public enum eMessageTag
{
	skip_intro = 0,
	count_down,
	pause_game,
	resume_game,
	end_game,
	replay_done,
	timer_update,
	game_data
}

public class SmartFoxConnection
{
	public static Sfs2X.SmartFox Connection;
}

public class OnlineConnectionManager
{
	public static bool USE_UDP = false;

	public static void Cleanup()
	{
	}
}

public class ConnectionManager
{
	public static ConnectionManager INSTANCE;
	public static bool USE_LOOP_BACK = false;
	public int RemoteCarIndex;
	public CarCostume RemoteCarCostume;
	public string RemotePlayerName = string.Empty;

	public void Log(string text)
	{
		Debug.Log(text);
	}
}

public class TimeManager : MonoBehaviour
{
	public static TimeManager Instance;
	public double AveragePing;

	public void Init()
	{
	}

	public void Synchronize(double serverTime)
	{
	}
}

public class carRemote : carBase
{
	public void ReceiveMessage(string message)
	{
	}

	public void ReceiveNetworkTransform(string json, double timestamp)
	{
	}
}
