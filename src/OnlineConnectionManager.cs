/*
 * Pairs two players through a SmartFoxServer 2X server. Connect builds the client, OnConnection
 * logs into the zone, OnLogin starts UDP, OnUdpInit joins the lobby, and OnJoinRoom then calls
 * InitiateMatchMaking, which sends a host_game or join_game extension request. When the player
 * lands in a game room, OnJoinRoom picks Server or Client by the room name and sends the profile.
 * The Server, on receiving the opponent's profile, sends loadLevel and loads the track, while the
 * Client loads the track named in the loadlevel reply. A countdown popup driven by
 * UpdatePopupState and OnPopupTextUpdate ends the attempt when time runs out. Server callbacks are
 * delivered from FixedUpdate through ProcessEvents, and they share the smartFox field,
 * m_connection and the countdown fields.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;

public class OnlineConnectionManager : MonoBehaviour
{
public static bool USE_UDP = true;
public static bool SHOW_ACTIVITY = true;
static OnlineConnectionManager mInstance = null;
private bool eventRegistered;
	public static GameKitSessionMode BASE_MODE;
	public static OnlineConnectionManager INSTANCE
	{
	get
	{
	    // Creates its host GameObject on first access, and Awake then keeps that object alive
	    // across scene loads.
	    if (mInstance == null)
	    {
		mInstance = new GameObject("OnlineConnectionManager").AddComponent(typeof(OnlineConnectionManager)) as OnlineConnectionManager;
	    }
	    return mInstance;
	}
	set
	{
	    if (mInstance == null)
	    {
		mInstance = new GameObject("OnlineConnectionManager").AddComponent(typeof(OnlineConnectionManager)) as OnlineConnectionManager;
	    }
	    mInstance = value;
	}
	}//INSTANCE

	
        private void Awake()
        {
		
            // Is the plugin's code base running in the WebPlayer? If so the socket policy need to to be pre-loaded
            if (Application.isWebPlayer)
            {
                // Pre-fetch the socket policy from serverName, serverPort using a timeout value of 500 milliseconds
                if (!Security.PrefetchSocketPolicy(serverName, serverPort, 500))
                {
                    Debug.LogError("Security Exception. Policy file load failed!");
                }
            }

            // Make sure we stay alive
            DontDestroyOnLoad(gameObject);
	    	    
        }//Awake

	

		private void InitializeSmartFox()
		{
		    // Builds a client only when none exists. A reset, a timeout or a lost connection sets
		    // smartFox to null, so the next call starts over with a fresh client and fresh
		    // listeners.
		    if(smartFox == null)
		    {
smartFox = new SmartFox(false);
			SmartFoxConnection.Connection = smartFox;
				
		Debug.Log("Instantiating SmartFox!");
		
			RegisterSmartFoxEvent();
        
		    }//if
		}//InitializeSmartFox

		void RegisterSmartFoxEvent()
		{
		    // eventRegistered stops the same listeners from being added twice, which would run
		    // each callback more than once per event.
		    if(!eventRegistered)
		    {
			eventRegistered = true;
			// Register callback delegate
			smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
			smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomError);
			smartFox.AddEventListener(SFSEvent.UDP_INIT, OnUdpInit);
			smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
			smartFox.AddLogListener(Sfs2X.Logging.LogLevel.DEBUG, OnDebugMessage);
			Debug.Log("Registering Event!");
		    }//if
		}//RegisterSmartFoxEvent
		
		void UnRegisterSmartFoxEvent()
		{
		    if(smartFox != null)
		    {
		    // Clearing the flag lets RegisterSmartFoxEvent add listeners again for the next
		    // client.
		    eventRegistered = false;
		    smartFox.RemoveAllEventListeners();
		    }//if
		}//UnRegisterSmartFoxEvent
		
		/// <summary>
		/// Connection creates the client when needed. GetSmartFox returns the field as it is, which
		/// can be null.
		/// </summary>
		public SmartFox Connection
		{
		get{
InitializeSmartFox();
			return smartFox;
		}
		}//Connection 
		
	public SmartFox GetSmartFox
		{
		get{

			return smartFox;
		}
		}//GetSmartFox
		
		/// <summary>
		/// This is the target of a fallback timer set one second after the countdown would end. It
		/// only releases the input lock, which matters when the countdown stopped ticking early,
		/// for example after OnConnectionLost cancelled it.
		/// </summary>
		void Disconnect()
		{
		    UIManager.instance.ClearInputLock();
		}//Disconnect

	public void Connect()
	{
	    
		isNewSession  = true;
		// Step 0 matches no case in UpdatePopupState. If no popup is showing, it opens the
		// countdown popup with the default waiting text.
		UpdatePopupState(0);
		InitializeSmartFox();
Debug.Log("Session: " + smartFox.SessionToken 
				 + " IsConnected->" + smartFox.IsConnected
				 + " IsConnecting->" + smartFox.IsConnecting
				 + " IsJoining->" + smartFox.IsJoining);

		// A client that is already connected and has a last joined room goes straight to
		// matchmaking. With no zone or no room, this branch only logs.
		if (smartFox.IsConnected)
		{
		    Debug.Log("SmartFox Connected!");
		    if(smartFox.CurrentZone != null)
		    {
			Debug.Log("CurrentZone: " + smartFox.CurrentZone);
			
			if(smartFox.LastJoinedRoom != null && SHOW_ACTIVITY)
			{
			    Debug.Log("Last Joind room: " + smartFox.LastJoinedRoom.Name);
			    InitiateMatchMaking();
			}
			else
			{
			Debug.Log("No Joind room!");
			}
			
		    }
		    else
		    {
			Debug.Log("Empty Zone!");
		    }//if-else
		}
		else if (!smartFox.IsConnecting)
		{
			// OnConnection carries the chain forward once the server answers.
			smartFox.Connect(serverName, serverPort);
			m_connection = eConnectionState.Connecting;
		}
		else
		{
		    	Debug.Log("Already Connecting!");
		}//if-else
			
	}//Connect

        private void JoinRoom()
        {
	    m_joinPrivate = RRMMController.GUEST_CONNECTION_MODE == eConnectionMode.Private;
	    m_privateHostId = RRMMController.HOST_NAME;
	    
	    Debug.Log("Join Info: "+m_joinPrivate+" Host Name: "+m_privateHostId);
            ISFSObject parameters = new SFSObject();
            parameters.PutBool("private", m_joinPrivate);
            parameters.PutUtfString("host_id", m_privateHostId);
            
	    
	    ExtensionRequest request = new ExtensionRequest(SERVER_COMMAND_JOIN, parameters);

          
            smartFox.Send(request);
	    UpdatePopupState(6);
        }//JoinRoom

	void HostGame()
        {
            m_hostPrivate = RRMMController.HOST_CONNECTION_MODE == eConnectionMode.Private;
	    	    
	    m_hostInfo = GameManager.Instance.Player.Name.ToUpper();
	    Debug.Log("Host Info: "+m_hostPrivate+" Host Name: "+m_hostInfo);
	    // The Server fixes the track here. The scene name is sent later in the loadLevel request.
	    m_levelToPlay = TRACKS.GetSceneNameFromTrack(CONST.TRACK_TYPE);        
	    ISFSObject parameters = new SFSObject();
            parameters.PutBool("private", m_hostPrivate);
            parameters.PutUtfString("host_id", m_hostInfo);
            
            ExtensionRequest request = new ExtensionRequest(SERVER_COMMAND_HOST, parameters);
	    
            smartFox.Send(request);
	    UpdatePopupState(6);
        }//HostGame
	
	int m_countDown = 0;
	/// <summary>
	/// Opens the popup and arms both timers only when no popup is active. Later calls only change
	/// m_currentText, which the next tick displays. Step 1 gives the waiting text, 2 connected, 3
	/// and 4 the host and guest texts, 5 loading, and 6 a matchmaking text chosen by role and
	/// privacy; any other step keeps the current text.
	/// </summary>
	void UpdatePopupState(int step)
	{
	    if(SHOW_ACTIVITY)
	    {
		if(!PopUpController.INSTANCE.IsPopupActive())
		{
		    UIManager.instance.LockInput();
		    m_countDown = (int)CONST.ONLINE_MM_TIME_OUT;
		    // The timeout is multiplied by timeScale so it is counted in real seconds. The extra
		    // second makes this fallback fire after the countdown's last tick.
		    Invoke("Disconnect", (CONST.ONLINE_MM_TIME_OUT+1)*Time.timeScale);
		    // A zero-delay Invoke runs on a later frame. State set after this call, such as
		    // Connecting in Connect, is therefore in place at the first tick.
		    Invoke("OnPopupTextUpdate", 0);
		    m_currentText = Language.Get("text_mm_waiting");
		    
		    string mesg = Language.Get("text_mm_waiting") + "\n\n" + m_countDown.ToString("00");
		    PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_please_wait"),mesg,null,null,true); 
		}//if

		switch(step)
		{
		case 1:
		   m_currentText = Language.Get("text_mm_waiting");
		   break;
		case 2:
		   m_currentText = Language.Get("online_mm_step2");
		   break;
		case 3:
		   m_currentText = Language.Get("online_mm_step3_host");
		   break;
		case 4:
		   m_currentText = Language.Get("online_mm_step3_guest");
		   break;
		case 5:
		   m_currentText = Language.Get("online_mm_step4");
		   break;
		case 6:
		  if(CONST.SESSION_MODE == GameKitSessionMode.Client && RRMMController.GUEST_CONNECTION_MODE == eConnectionMode.Private)
		  {
		    m_currentText = string.Format(Language.Get("text_mm_looking_popup_text"),RRMMController.HOST_NAME).ToUpper();
		  }
		  else if(CONST.SESSION_MODE == GameKitSessionMode.Server && RRMMController.HOST_CONNECTION_MODE == eConnectionMode.Private)
		  {
		    m_currentText = Language.Get("text_mm_waiting_host_popup_text");
		  }
		  else
		  {
		    m_currentText = Language.Get("mm_looking_opponent");
		  }//if-else
		  
		  break;
		
		}
		
	    }//if
		
	}//UpdatePopupState
	
	string m_currentText = string.Empty;
	/// <summary>
	/// Each tick shows the text with the remaining seconds, schedules itself one real second later
	/// and decrements the count. For a timeout of 20 it shows 20 down to 00. In the same call that
	/// shows 00 the count drops to -1 and the attempt is abandoned. While the state is
	/// Dosconnected, the ticks stop without abandoning.
	/// </summary>
	void OnPopupTextUpdate()
	{
	    if(m_connection != eConnectionState.Dosconnected && m_countDown >= 0)
	    {
			string mesg = m_currentText + "\n\n" + m_countDown.ToString("00");
	    PopUpController.INSTANCE.UpdateInfoText(mesg);
	    Invoke("OnPopupTextUpdate",1 * Time.timeScale);
	    m_countDown --;
	    }//if
		
	    if(m_countDown < 0)
	    {
		Debug.Log("OnPopupTextUpdate");
		// To abandon, both timers are cancelled, the lock is released and the client is disconnected
		// and dropped, so the next Connect builds a new one. Connect is then offered again by name.
		CancelInvoke("Disconnect");
		CancelInvoke("OnPopupTextUpdate");
		UIManager.instance.ClearInputLock();
		    if(smartFox != null && smartFox.IsConnected) smartFox.Disconnect();
		    UnRegisterSmartFoxEvent();
		    smartFox = null;
		PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_warning"),Language.Get("text_unable_mm_connect"),this,"Connect",null,0,false,true);
	    }//if
	}//OnPopupTextUpdate
	
	
	void InitiateMatchMaking()
	{

		// Any session mode other than Server or Client does nothing.
		switch(CONST.SESSION_MODE)
		{
		case GameKitSessionMode.Server:
			HostGame();
		break;
		
		case GameKitSessionMode.Client:
			JoinRoom();
		break;
		
		}

	}//InitiateMatchMaking
		
    	private void FixedUpdate()
	    {
		    // Server events reach the registered listeners here, once per physics step, while a
		    // client exists.
		    if (smartFox != null)
			    smartFox.ProcessEvents();
	    }
	    
	    /// <summary>
	    /// Keeps the GameObject, while Cleanup also destroys it.
	    /// </summary>
	    public void ResetSmartFox()
	    {
	        // Disable input block
            UIManager.instance.ClearInputLock();
            if(smartFox != null && smartFox.IsConnected) smartFox.Disconnect();
            UnRegisterSmartFoxEvent();
	        smartFox = null;
		m_connection = eConnectionState.Dosconnected;
		Debug.Log("ResetSmartFox......");
	
	    }//ResetSmartFox
	    
	    public static void Cleanup()
	    {

		if(mInstance)
		{
		    mInstance.ResetSmartFox();
		    Destroy(mInstance.gameObject);
		    // Clearing the static lets INSTANCE build a new manager on its next access.
		    mInstance = null;
		    Debug.Log("Online Connection Cleaned up");
		}//if
	    }//Cleanup
	    
	    
	    public int UserCount()
	    {
		if(smartFox != null && smartFox.IsConnected)
		{
		    Room room = smartFox.GetRoomByName("The Lobby");
		    if(room != null)
		    {
			// Subtracts the local player, so 5 users in the lobby gives 4. Returns 0 when not
			// connected or when the lobby room is not known.
			return room.UserCount - 1;
		    }//if
		}//if
		return 0;
	    }//UserCount
	    

		
	public eConnectionState m_connection;
		
	string serverName = KEYS.MM_SERVER_HOST;
        int serverPort = 9933;
        string zone = "Driftoutlaw";
        
	SmartFox smartFox;
        LogLevel logLevel = LogLevel.DEBUG;
        

	
	string m_levelToPlay = string.Empty;
	string m_privateHostId = string.Empty;
	string m_hostInfo = string.Empty;
	bool isNewSession = true;
	
	
	public bool m_hostPrivate = false;
	public bool m_joinPrivate = false;
	
	/// <summary>
	/// Command names sent to the server extension. Its answers come back to OnExtensionResponse as
	/// userinfo and loadlevel.
	/// </summary>
	public static string SERVER_COMMAND_HOST = "host_game";
	public static string SERVER_COMMAND_JOIN = "join_game";	
	public static string SERVER_COMMAND_SENDINFO = "sendUserInfo";
	public static string SERVER_COMMAND_LOADLEVEL = "loadLevel";

//smartfox callback
public void OnConnection(BaseEvent evt)
{
    // A missing success key counts as failure. On failure the method only logs, and the countdown
    // ends the attempt.
    bool success = false;
    if(evt.Params.Contains("success"))
    {
	success = (bool)evt.Params["success"];
    }//if
    
    string error = string.Empty;
    if(evt.Params.Contains("error"))
    {
	error = (string)evt.Params["error"];
    }//if
    
    
    Debug.Log("On Connection callback got: " + success + " (error : <" + error + ">)");
    if(success)
    {
	UpdatePopupState(2);
	// Logs into the zone with an empty user name and password, and OnLogin continues.
	smartFox.Send(new LoginRequest("", "", zone));
    }//if
    
}//OnConnection

void OnConnectionLost(BaseEvent evt)
{
Debug.Log("OnConnectionLost");
    bool resetData = true;
    // A showing info popup, which is the countdown, is hidden and the client is torn down. While a
    // query popup is current, state is kept. With no popup the teardown also runs.
    if(PopUpController.INSTANCE.IsPopupActive() && PopUpController.INSTANCE.currentPopUp == PopupType.InfoPopup)
    {
	PopUpController.INSTANCE.HidePopup();
    }
    else if(PopUpController.INSTANCE.currentPopUp == PopupType.QueryPopUp)
    {
	resetData = false;
    }//if-else
    
    if(resetData)
    {
	CancelInvoke("OnPopupTextUpdate");
        UIManager.instance.ClearInputLock();
	    UnRegisterSmartFoxEvent();
	    smartFox = null;
    }//if
}//OnConnectionLost


		
    public void OnDebugMessage(BaseEvent evt)
    {
	if(evt.Params.Contains("message"))
	{
		string logMessage = (string)evt.Params["message"];
		Debug.Log("[SFS DEBUG] " + logMessage);
    	}//if
    }//OnDebugMessage


    public void OnLogin(BaseEvent evt)
    {
	// Only an explicit false counts as failure. A missing success key proceeds to UDP init on the
	// same host and port.
	if (evt.Params.Contains("success") && !(bool)evt.Params["success"])
	{
	// Login failed, display error message
	    if(evt.Params.Contains("errorMessage"))
	    {
		string error = (string)evt.Params["errorMessage"];
		Debug.Log("Login error: " + error);
	    }//if
	}
	else
	{
		Debug.Log("Logged in as "+CONST.SESSION_MODE);
		
        smartFox.InitUDP(serverName, serverPort);
	}//if
	
    }//OnLogin


    public void OnLoginError(BaseEvent evt)
    {
	if(evt.Params.Contains("errorMessage"))
	{
	    string error = (string)evt.Params["errorMessage"];
	    Debug.Log("JOnLoginError: " + (string)evt.Params["errorMessage"]);
	}//if
    }//OnLoginError


    public void OnUdpInit(BaseEvent evt)
    {
	if (evt.Params.Contains("success") && (bool)evt.Params["success"])
	{
	
	    // Only a client with no room yet joins the lobby. OnJoinRoom then starts matchmaking.
	    if(smartFox.LastJoinedRoom == null)
	    {
		Debug.Log(GetType().ToString() + "-> Joining in The Lobby");
		smartFox.Send(new JoinRoomRequest("The Lobby"));
	    }//if
	    else
	    {
		Debug.Log(GetType().ToString() + "-> " + smartFox.LastJoinedRoom.Name);
	    }//if-else
	}
	else
	{
	    Debug.Log("UDP init failed!");
	}//if
    }//OnUdpInit
    
    void OnJoinRoom(BaseEvent evt)
    {
	if (evt.Params.Contains("room"))
	{
	    Room room = (Room)evt.Params["room"];
	    // Any game room makes this player a Client by default. The room whose name contains this
	    // user's name is the one this player hosts, so the player becomes Server and fixes the
	    // level.
	    if (room.IsGame)
	    {
	        CONST.SESSION_MODE = GameKitSessionMode.Client;
	        if(room.Name.Contains(smartFox.MySelf.Name))
	        {
	            CONST.SESSION_MODE = GameKitSessionMode.Server;
	            m_levelToPlay = TRACKS.GetSceneNameFromTrack(CONST.TRACK_TYPE);
	        }//if
	        Debug.Log("Mode: " + CONST.SESSION_MODE);
	        SendUserInfoRequest();
		
	    }//if
	    else
	    {
		if(SHOW_ACTIVITY)
		{
		    InitiateMatchMaking();
		}//if
		
		Debug.Log("Joined to The Lobby as " + CONST.SESSION_MODE);
	    }//if-else
	}//if        
    }//OnJoinRoom  

    
    void OnJoinRoomError(BaseEvent evt)
    {
	if (evt.Params.Contains("errorMessage"))
	{
	    Debug.Log("Join Room Failure: " + (string)evt.Params["errorMessage"]);
	}//if
    }//OnJoinRoomError
    
	        
    void OnExtensionResponse(BaseEvent evt)
    {
	    try
	    {
		string responseCmd = (string)evt.Params["cmd"];
		SFSObject dt = (SFSObject)evt.Params["params"];
		// The sender id sits inside params. Echoes of this user's own messages are skipped unless
		// ConnectionManager.USE_LOOP_BACK is set.
		int sender_id = dt.GetInt("id");
		if(sender_id == smartFox.MySelf.Id && !ConnectionManager.USE_LOOP_BACK)
		{
		    return;
		}//if
		Debug.Log(responseCmd);
		if	(responseCmd == "userinfo")
		{
		    HandleUserInfo(dt);
		}//if
		
		else if	(responseCmd == "loadlevel")
		{
		    HandleLevelLoading(dt);
		}//if
	    } catch (System.Exception e)
	    {
		// A missing key or a bad cast lands here and is only logged, so the exception does not
		// leave this callback.
		Debug.Log("Exception handling response: "+e.Message + " >>> " +e.StackTrace);
	    }
    }//OnExtensionResponse

    void SendUserInfoRequest()
    {
	    // The profile is sent as JSON text under the payload key. Nothing is sent when USE_UDP is
	    // false.
	    Hashtable data = GameManager.Instance.Player.GetMMSerializedData();
	    if(USE_UDP)
	    {
		ISFSObject paramsD = new SFSObject();
		paramsD.PutUtfString(eMessageKeys.payload.ToString(), data.toJson());

		ExtensionRequest request = new ExtensionRequest(SERVER_COMMAND_SENDINFO, paramsD);
		smartFox.Send(request);
	    }//if
    }//SendUserInfoRequest
    
    void SendLevelLoadingRequest()
    {
	    if(USE_UDP)
	    {
		ISFSObject paramsD = new SFSObject();
		paramsD.PutUtfString(eMessageKeys.payload.ToString(), m_levelToPlay);

		ExtensionRequest request = new ExtensionRequest(SERVER_COMMAND_LOADLEVEL, paramsD);
		smartFox.Send(request);
	    }//if
    }//SendLevelLoadingRequest
    
    void HandleUserInfo(ISFSObject dt)
    {
	// The payload string is nested inside the data object of the response.
	ISFSObject responseParams = dt.GetSFSObject("data");	
	string payload = responseParams.GetUtfString(eMessageKeys.payload.ToString());
	Debug.Log(payload);

	ConnectionManager.INSTANCE.m_remoteUserData  = payload.hashtableFromJson();

	// Only the Server answers the profile. A Client stores it and waits for loadlevel.
	if(CONST.SESSION_MODE == GameKitSessionMode.Server)
	{
	    UpdatePopupState(5);
	    SendLevelLoadingRequest();
	    
	    // The Server loads its own track half a second after sending the request.
	    StartCoroutine(LoadLevelAfterWhile(m_levelToPlay));
	}//if
    }//HandleUserInfo
    
    
    void HandleLevelLoading(ISFSObject dt)
    {
	ISFSObject responseParams = dt.GetSFSObject("data");
	string payload = responseParams.GetUtfString(eMessageKeys.payload.ToString());

	UpdatePopupState(5);
	
	// The first loadlevel sets Connected. Any repeat only logs, so the level is never loaded
	// twice.
	if(m_connection != eConnectionState.Connected)
	{
	    m_connection = eConnectionState.Connected;
		CancelInvoke("OnPopupTextUpdate");
		PopUpController.INSTANCE.HidePopup();
			
		
		if(CONST.SESSION_MODE == GameKitSessionMode.Client)
		{
			CONST.TRACK_TYPE = TRACKS.GetTrackFromSceneName(payload);
			// Listeners are removed before loading, so no further server callbacks reach this
			// object during the scene change. The client object itself stays.
			UnRegisterSmartFoxEvent();
			Debug.Log(CONST.SESSION_MODE + " room: " + smartFox.LastJoinedRoom.Name);

			StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(payload)); 
		}
		else
		{
		    Debug.Log("It should get call only for Client not for Server!");
		}//if-else
	}
	else
	{
	    Debug.Log("Loading Bug due to dupe message token!");
	}//if-else
    }//HandleLevelLoading
	
	IEnumerator LoadLevelAfterWhile(string level)
	{
	    // This is the Server's counterpart of the Client branch in HandleLevelLoading, run after a
	    // half-second wait.
	    yield return new WaitForSeconds(0.5f);

	    m_connection = eConnectionState.Connected;
	    CancelInvoke("OnPopupTextUpdate");
	    PopUpController.INSTANCE.HidePopup();
	    UnRegisterSmartFoxEvent();
	    Debug.Log(CONST.SESSION_MODE + " room: " + smartFox.LastJoinedRoom.Name);
	    StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(level));;
	}//LoadLevelAfterWhile
	
	
	 
}//OnlineConnectionManager
