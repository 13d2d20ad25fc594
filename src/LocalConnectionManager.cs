/*
 * Pairs two devices over a local peer link. Connect arms a timeout and shows a waiting popup,
 * onPeerConnected starts a three-step exchange, and SendReceiveMessage answers each step by its
 * header. The steps run sending_token, then player_config carrying the local profile, then
 * level_info carrying the scene name, which only the Server side fills in. On level_info both
 * sides cancel the timeout, mark the state Connected and load the scene, and a Client takes its
 * track from the payload. m_connection, m_timeToken and m_levelToPlay are shared by every step.
 */
using UnityEngine;
using System.Collections;

public class LocalConnectionManager : MonoBehaviour
{
public static bool USE_BINARY_DATA = true;
static LocalConnectionManager mInstance = null;
	public static LocalConnectionManager INSTANCE
	{
	get
	{
	    // Creates a host GameObject on first access, so the getter never returns null.
	    if (mInstance == null)
	    {
		mInstance = new GameObject("LocalConnectionManager").AddComponent(typeof(LocalConnectionManager)) as LocalConnectionManager;
	    }
	    return mInstance;
	}
	set
	{
	    if (mInstance == null)
	    {
		mInstance = new GameObject("LocalConnectionManager").AddComponent(typeof(LocalConnectionManager)) as LocalConnectionManager;
	    }
	    mInstance = value;
	}
	}//INSTANCE


	
	public eConnectionState m_connection;
	float m_timeToken = 0;
	string m_levelToPlay = string.Empty;
	
	public LocalConnectionManager()
	{
	    
	}//LocalConnectionManager
	
	
	public void Connect()
	{
	    m_timeToken = 0;
	    m_connection = eConnectionState.Connecting;
	    // Invoke counts in scaled time, so the timeout is multiplied by timeScale to last the same
	    // number of real seconds. For a timeout of 30 at timeScale 2 the call is scheduled 60
	    // scaled seconds ahead, which is 30 real seconds.
	    Invoke("Disconnect", CONST.LOCAL_MM_TIME_OUT*Time.timeScale);
	    ConnectionManager.INSTANCE.Log("Starting connection as "+CONST.SESSION_MODE);
	    // OnWaitingClose is passed by name together with this, so closing the waiting popup ends
	    // the attempt and stops the timeout.
	    PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_please_wait"),Language.Get("text_mm_waiting"),this,"OnWaitingClose",false);
	}//Connect
	
	
	/// <summary>
	/// Dropping to Dosconnected makes onPeerConnected ignore any peer that arrives after the popup
	/// is closed.
	/// </summary>
	void OnWaitingClose()
	{
	    m_timeToken = 0;
	    CancelInvoke("Disconnect");
	    m_connection = eConnectionState.Dosconnected;
	}//OnWaitingClose

	/// <summary>
	/// Runs when the timeout fires. It resets the state and offers a popup that names Connect on
	/// this object, so the player can start a new attempt.
	/// </summary>
	void Disconnect()
	{
	    ConnectionManager.INSTANCE.Log("Disconnecting...Time out!");
	    m_timeToken = 0;
	    m_connection = eConnectionState.Dosconnected;
	    PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_warning"),Language.Get("text_unable_mm_connect"),this,"Connect",null,0,false,true);
	}//Disconnect

	public void onPeerConnected(string peerId)
	{
	ConnectionManager.INSTANCE.Log("onPeerConnected-> " + peerId);
	    // Only a non-null peer during an active attempt starts the exchange. A peer that arrives
	    // after a timeout or a cancel, when the state is Dosconnected, is ignored.
	    if(peerId != null && m_connection == eConnectionState.Connecting)
	    {
		m_levelToPlay = string.Empty;
		m_timeToken = Time.timeSinceLevelLoad;
		// Only the Server picks the scene. A Client keeps an empty level name and later takes the
		// Server's choice from level_info.
		if(CONST.SESSION_MODE == GameKitSessionMode.Server)
		{
		    m_levelToPlay = TRACKS.GetSceneNameFromTrack(CONST.TRACK_TYPE);
		}//if
		
		StartCommunication();
	    }//if
	  
	}//onPeerConnected

	public void onPeerDisconnect(string peerId)
	{
	    m_timeToken = 0;
	    ConnectionManager.INSTANCE.Log("onPeerDisconnect-> " + peerId);
	}//onPeerDisconnect

	public void onPeerPickerCanceled()
	{
m_connection = eConnectionState.Dosconnected;
	CancelInvoke("Disconnect");
	}//onPeerPickerCanceled

	void receivedConnectionRequestFromPeer(string peerId)
	{
	    ConnectionManager.INSTANCE.Log("receivedConnectionRequestFromPeer-> " + peerId);
	}//receivedConnectionRequestFromPeer

	void peerBecameAvailable(string peerId)
	{
	    ConnectionManager.INSTANCE.Log("peerBecameAvailable-> " + peerId);
	}//peerBecameAvailable

	void peerBecameUnavailable(string peerId)
	{
	    ConnectionManager.INSTANCE.Log("peerBecameUnavailable-> " + peerId);
	}//peerBecameUnavailable
	
	
	void StartCommunication()
	{
	    // Opens the exchange with the sending_token header and the connect time as payload. The
	    // header value decides which branch of SendReceiveMessage handles the message.
	    Hashtable data = new Hashtable();
	    data.Add(eMessageKeys.header.ToString(), eMessageTag.sending_token.ToString());
	    data.Add(eMessageKeys.payload.ToString(), m_timeToken.ToString());
	    SendMessageToRemote(gameObject.name, "SendReceiveMessage", data.toJson());
	}//StartCommunication
	
	void SendMessageToRemote (string obejctName,string methodName, string message)
	{

	}//SendMessageToRemote
	
	void SendReceiveMessage(string message)
	{
	    
	    // Dispatches on the header string. A message whose header matches none of the three tags
	    // falls through every branch and is ignored.
	    Hashtable dt = message.hashtableFromJson();
	    string header = dt[eMessageKeys.header.ToString()] as string;

	    if(header == eMessageTag.sending_token.ToString())
	    {
		Hashtable data = new Hashtable();
		data.Add(eMessageKeys.header.ToString(), eMessageTag.player_config.ToString());
		data.Add(eMessageKeys.payload.ToString(), GameManager.Instance.Player.GetMMSerializedData());
		SendMessageToRemote(gameObject.name, "SendReceiveMessage", data.toJson());
	    }
	    else if(header == eMessageTag.player_config.ToString())
	    {
		// The remote profile is kept on ConnectionManager as a Hashtable. The reply carries
		// m_levelToPlay, which is empty on the Client side.
		ConnectionManager.INSTANCE.m_remoteUserData  = dt[eMessageKeys.payload.ToString()] as Hashtable;
		Hashtable data = new Hashtable();
		data.Add(eMessageKeys.header.ToString(), eMessageTag.level_info.ToString());
		data.Add(eMessageKeys.payload.ToString(), m_levelToPlay);
		
		SendMessageToRemote(gameObject.name, "SendReceiveMessage", data.toJson());
	    }
	    else if(header == eMessageTag.level_info.ToString())
	    {
		// This is the final step. The timeout is cancelled first, so Disconnect cannot fire while
		// the scene loads.
		CancelInvoke("Disconnect");
		PopUpController.INSTANCE.UpdateInfoText(Language.Get("online_mm_step4"));
	        m_connection = eConnectionState.Connected;
		
	        PopUpController.INSTANCE.HidePopup();
	       
		if(CONST.SESSION_MODE == GameKitSessionMode.Client)
		{
		    // The Client sets TRACK_TYPE from the received scene name before loading, so its track
		    // setting matches the Server's. The Server loads its own m_levelToPlay and ignores the
		    // payload.
		    CONST.TRACK_TYPE = TRACKS.GetTrackFromSceneName(dt[eMessageKeys.payload.ToString()] as string);
		    StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(dt[eMessageKeys.payload.ToString()] as string)); 
		}
		else
		{
		    StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(m_levelToPlay));
		}//if-else
	    }//if-else
	}//SendReceiveMessage

	
	public static void Cleanup()
	{
	    if(mInstance != null)
	    {
		
	    }//if
	}//Cleanup
	

}//LocalConnectionManager
