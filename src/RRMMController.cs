/*
 * Runs the multiplayer setup screen. It binds the prefab's buttons to handler methods by name,
 * lets the player pick local or online play, host or join, a track and public or private mode, and
 * on continue writes these choices into shared static settings and starts the online connection.
 * Static fields keep the track index and session type between visits, and InitialSimulation
 * restores them on the next Initialize. Controller input arrives through events bound in
 * OnEnableImpl and through popup callbacks. UpdatePlayerInfo reschedules itself every two seconds
 * to refresh the online player count.
 */
using System;
using UnityEngine;

using RRPlugins = RRPlugin.RRPlugins;
using VersionCheck = RRPlugin.RRVersionCheck;

public class RRMMController : UIBase
{
	/// <summary>
	/// Static so it outlives this screen: OnContinue writes it and InitialSimulation reads it back
	/// on the next visit.
	/// </summary>
	static int LAST_TRACK_INDEX = 0;
	static eMMState LAST_SESSION_TYPE = eMMState.join;
	/// <summary>
	/// ConfigButton sets this to online before InitialSimulation reads it, so after Initialize only
	/// the track index and session type carry over from the previous visit.
	/// </summary>
	static eMMType LAST_CONNECTION_TYPE = eMMType.online;

	/// <summary>
	/// Upper-cased friend name typed for a private join. Awake clears it, OnNameEditConfirm sets
	/// it, and OnContinue requires it to pass IsValidName for a private online guest.
	/// </summary>
	public static string HOST_NAME = string.Empty;

	/// <summary>
	/// 0 selects local play and 1 selects online play, matching the two cases of SetConnectionType
	/// and the checks in OnContinue and SyncSessionType.
	/// </summary>
	private int m_connectionType = 1;
	/// <summary>
	/// Track count from TRACKS, used as the modulus for the course arrows. A value of zero would
	/// make the integer % in OnCourseLeft and OnCourseRight throw.
	/// </summary>
	private int m_totalTrack = 0;
	/// <summary>
	/// Position in TRACKS' unlock order, not an eTrack value. SyncTrack maps it to m_currentTrack.
	/// </summary>
	private int m_trackIndex = 0;
	private eTrack m_currentTrack = eTrack.Australia;
	
	private GameObject m_lockIcon;
	private GameObject m_connectGO;
	private GameObject m_settingsPanelGO;
	private GameObject m_settingsGO;
	private GameObject m_hostGO;
	private GameObject m_joinGO;
	private GameObject m_joinPrvate;
	/// <summary>
	/// True while a name-entry or invalid-name popup opened by this screen is up. OnItemSelect and
	/// OnBack return early while it is set.
	/// </summary>
	private bool m_localPopupActive = false;

	private UIInputController m_inputController;
	
	private SpriteText m_coureName;
	private SpriteText m_typeText;
	private SpriteText m_joinInfo;
	private SpriteText m_playerCountInfo;

	private UIStateToggleBtn m_courseToggle;
	private UIStateToggleBtn m_flagToggle;

	private bool m_isLocked = false;
	private float xOffSet = 20; // text need this to x property to positon correctly at left of center alignment
	private bool m_hasHostName = false;
	private UIStateToggleBtn m_hostBtn;
	private UIStateToggleBtn m_joinBtn;
	/// <summary>
	/// The join button that SyncSessionType toggles. SetConnectionType assigns it m_joinBtn in both
	/// of its cases.
	/// </summary>
	private UIStateToggleBtn m_joinBtnTemp;

	public static eConnectionMode HOST_CONNECTION_MODE = eConnectionMode.Public;
	public static eConnectionMode GUEST_CONNECTION_MODE = eConnectionMode.Public;
	private float simulationTime = 1.0f;

	/// <summary>
	/// Starts at none, so the first SyncSessionType call always takes its state-change branch for
	/// either host or join.
	/// </summary>
	private eMMState m_currentState = eMMState.none;

	private bool m_useAmazonCrapySettings = false;
	/// <summary>
	/// Count shown by OnPopupTextUpdate. CrapyWorkAround sets it to 20.
	/// </summary>
	private int m_countDown = 0;
	/// <summary>
	/// Focus saved by OnPopupOpen and restored by OnPopupDone after a popup closes.
	/// </summary>
	private UIButtonNavigation m_lastSelctedItem = null;
	/// <summary>
	/// Host and join buttons that InitialSimulation gives controller focus to, depending on the
	/// restored session type.
	/// </summary>
	private GameObject m_hostSearchGo = null;
	private GameObject m_guestSearchGo = null;

	public override void Awake()
	{
		prefabName = "MULTIPLAYER";

		// prefabName is assigned before base.Awake runs.
		base.Awake();
				
		// forbid friend connection feature while friend tab is working
		HOST_CONNECTION_MODE = eConnectionMode.Public;
		GUEST_CONNECTION_MODE = eConnectionMode.Public;
		HOST_NAME = string.Empty;
		
		// Drops earlier online connection state when entering the screen, unless the settings flag
		// is set. OnBack does the same when leaving.
		if (!m_useAmazonCrapySettings)
			OnlineConnectionManager.Cleanup();
		
		// The text-input helper lives on its own new GameObject. OnEnterName configures it, and
		// OnBack checks IsActive to ignore back while it is open.
		GameObject _obj = new GameObject("INPUT_CONTROLLER");
		m_inputController = _obj.AddComponent<UIInputController>();
	}

	public override void Start()
	{
		base.Start();

        // The version check runs here and again whenever the app resumes, in OnApplicationPause.
        RRPlugin.RRPlugins.GetInstance().VersionCheck.CheckVersion(ksConstManager.APP_PLATFORM, ksConstManager.APP_VERSION_TYPE, ksKeyManager.VERSION_URL_DEV);
	}

	public override void Initialize ()
	{
		Debug.Log("override -> Initialize");

		base.Initialize ();

		RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);

		// These FindChild paths must match the prefab hierarchy. A missing child gives null, and
		// reading .gameObject on it throws.
		m_connectGO = prefabGO.transform.FindChild("UIConnectionPanel").gameObject;
		m_settingsPanelGO = prefabGO.transform.FindChild("UIGameSettingsPanel").gameObject;
		m_settingsGO = m_settingsPanelGO.transform.FindChild("SETTINGS").gameObject;
		m_hostGO = m_settingsPanelGO.transform.FindChild("HOSTMODE").gameObject;
		m_joinGO = m_settingsPanelGO.transform.FindChild("JOINMODE").gameObject;

		// Order matters: ConfigButton and ConfigMisc cache the buttons and texts that
		// InitialSimulation and UpdatePlayerInfo use right after.
		ConfigProfile();
		ConfigButton();
		ConfigMisc();
		
		InitialSimulation();		
		UpdatePlayerInfo();
	}

	private void OnPopupDone()
	{
		// Only matters with a controller: focus returns to the item saved by OnPopupOpen, or
		// FindNextNav picks one if nothing was saved.
		if(RRInput.AnyActiveController())
		{
			if(m_lastSelctedItem != null)
			{
				SetNavBy(m_lastSelctedItem.owner);
			}
			else
			{
				FindNextNav();
			}
		}
	}

	private void OnPopupOpen()
	{
		if(RRInput.AnyActiveController())
		{
			// Remembers the focused item and deselects it, so navigation doesn't act on the screen
			// underneath the popup.
			m_lastSelctedItem = currentNav;
			ItemDeselect();
		}
	}

	protected override void ConfigProfile ()
	{		
		GameObject _obj = null;
		SpriteText _text = null;
		
		_obj = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
		_text = _obj.GetComponent<SpriteText>();
		// "N0" gives group separators and no decimals in the current culture, e.g. 1234567 becomes
		// "1,234,567" under en-US.
		_text.Text = GameManager.Instance.Player.Money.ToString("N0");
		
		_obj = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
		_text = _obj.GetComponent<SpriteText>();
		_text.Text = GameManager.Instance.Player.Name;
	}

	private void ConfigButton()
	{
		GameObject _obj = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
		UIButton _button = _obj.GetComponent<UIButton>();
		// Buttons call back by method-name string. Renaming a handler without updating its string
		// breaks that button.
		_button.scriptWithMethodToInvoke = this;
		_button.methodToInvoke = "OnBack";
		GameObject leftBackGo = _obj;
		
		_obj = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
		_button = _obj.GetComponent<UIButton>();
		_button.scriptWithMethodToInvoke = this;
		_button.methodToInvoke = "OnContinue";
		GameObject rightNextGo = _obj;
		
		// Forced to online on every Initialize, before InitialSimulation restores the connection
		// type from it.
		LAST_CONNECTION_TYPE = eMMType.online;		

		_obj = prefabGO.transform.FindChild("UIConnectionPanel/UIConTypeLeftBtn").gameObject;		
		// Both connection-type arrows are hidden, so the local/online choice can't be changed from
		// this screen's arrows.
		_obj.SetActiveRecursively(false);
		
		_obj = prefabGO.transform.FindChild("UIConnectionPanel/UIConTypeRightBtn").gameObject;
		_obj.SetActiveRecursively(false);
		
		_obj = prefabGO.transform.FindChild("UIConnectionPanel/UIHostBtn").gameObject;
		m_hostBtn = _obj.GetComponent<UIStateToggleBtn>();
		m_hostBtn.scriptWithMethodToInvoke = this;
		m_hostBtn.methodToInvoke = "OnHost";
		GameObject hostGo = _obj;
		m_hostSearchGo = hostGo;
		
		_obj = prefabGO.transform.FindChild("UIConnectionPanel/UIJoinBtn").gameObject;
		m_joinBtn = _obj.GetComponent<UIStateToggleBtn>();
		m_joinBtn.scriptWithMethodToInvoke = this;
		m_joinBtn.methodToInvoke = "OnJoin";
		GameObject joinGO = _obj;
		m_guestSearchGo = _obj;
		_obj = m_guestSearchGo;
		
		m_joinBtnTemp = m_joinBtn;
		
		_obj = prefabGO.transform.FindChild("UIGameSettingsPanel/SETTINGS/UISelCourseLeftBtn").gameObject;
		_button = _obj.GetComponent<UIButton>();
		_button.scriptWithMethodToInvoke = this;
		_button.methodToInvoke = "OnCourseLeft";
		_button.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);
		GameObject leftCourseGo = _obj;
		
		_obj = prefabGO.transform.FindChild("UIGameSettingsPanel/SETTINGS/UISelCourseRightBtn").gameObject;
		_button = _obj.GetComponent<UIButton>();
		_button.scriptWithMethodToInvoke = this;
		_button.methodToInvoke = "OnCourseRight";
		_button.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);
		GameObject rightCourseGo = _obj;
		
		_obj = m_hostGO.transform.FindChild("UIHostModeBtn").gameObject;
		UIButtonGesture hostBtn = _obj.GetComponent<UIButtonGesture>();
		hostBtn.scriptTocall = this;
		hostBtn.methodTocall = "OnHostModeChange";
		// States are added in Public, Private order, and the index passed to OnHostModeChange is
		// cast straight to eConnectionMode, so this order must match the enum's values.
		hostBtn.AddState(eConnectionMode.Public.ToString());
		hostBtn.AddState(eConnectionMode.Private.ToString());
		hostBtn.SetCurrentIndex((int)eConnectionMode.Public);
		GameObject hostModeGo = _obj;
		
		_obj = m_joinGO.transform.FindChild("UIJoinModeBtn").gameObject;
		hostBtn = _obj.GetComponent<UIButtonGesture>();
		hostBtn.scriptTocall = this;
		hostBtn.methodTocall = "OnJoinModeChange";
		hostBtn.AddState(eConnectionMode.Public.ToString());
		hostBtn.AddState(eConnectionMode.Private.ToString());
		hostBtn.SetCurrentIndex((int)eConnectionMode.Public);
		GameObject joinModeGo = _obj;
		
		// The name button sits under JOINPRIVATE, which SyncJoinMode shows only for a private
		// join.
		_obj = m_joinGO.transform.FindChild("JOINPRIVATE/UINameBtn").gameObject;
		_button = _obj.GetComponent<UIButton>();
		_button.scriptWithMethodToInvoke = this;
		_button.methodToInvoke = "OnEnterName";
		m_joinPrvate = m_joinGO.transform.FindChild("JOINPRIVATE").gameObject;
		GameObject nameGO = _obj;	
		
		// Builds the controller navigation graph. Each call gives a control, its neighbour arrays
		// for the four directions, and the method name that OnItemSelect sends when that control
		// is chosen.
		AddNavButton(joinGO, null, new GameObject[] { nameGO, joinModeGo }, new GameObject[] { hostGo }, new GameObject[] { leftBackGo }, "OnJoin", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		AddNavButton(hostGo, null, new GameObject[] { leftCourseGo }, null, new GameObject[] { joinGO }, "OnHost", NavigationAction.HighLightItem, NavigationAction.HighLightItem);		
	
		
		AddNavButton(leftBackGo, null, new GameObject[] { rightNextGo }, new GameObject[] { joinGO }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);		
		AddNavButton(rightNextGo, new GameObject[] { leftBackGo }, new GameObject[] { null }, new GameObject[] { nameGO , hostModeGo, joinModeGo }, null, "OnContinue", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		
		AddNavButton(leftCourseGo, new GameObject[] { hostGo }, new GameObject[] { rightCourseGo }, null, new GameObject[] { hostModeGo }, "OnCourseLeft", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		AddNavButton(rightCourseGo, new GameObject[] { leftCourseGo  }, null, null, new GameObject[] { hostModeGo }, "OnCourseRight", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		
		AddNavButton(hostModeGo, new GameObject[] { hostGo }, null, new GameObject[] { rightCourseGo }, new GameObject[] { rightNextGo }, "OnHostModeChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		
		AddNavButton(joinModeGo, new GameObject[] { joinGO }, null, null, new GameObject[] { nameGO,rightNextGo }, "OnJoinModeChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);				
		AddNavButton(nameGO, new GameObject[] { joinGO }, null, new GameObject[] { joinModeGo }, new GameObject[] { rightNextGo }, "OnEnterName", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
	}

	protected override void OnEnableImpl()
	{
		// Each subscription here is removed in OnDisableImpl. The two lists must stay matched, or
		// handlers stay bound after the screen is disabled.
		PopUpController.onPopupDone += OnPopupDone;
		PopUpController.onPopupOpen += OnPopupOpen;
		
		RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.BindOkEvent(OnItemSelect);
		RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
		
		RRInput.Instance.BindCancelEvent(OnBack);
		RRInput.Instance.BindDeviceBackEvent(OnBack);
	}

	protected override void OnDisableImpl()
	{
		PopUpController.onPopupDone -= OnPopupDone;
		PopUpController.onPopupOpen -= OnPopupOpen;
		
		RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.UnbindOkEvent(OnItemSelect);
		RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
		
		RRInput.Instance.UnbindCancelEvent(OnBack);
		RRInput.Instance.UnbindDeviceBackEvent(OnBack);	
	}

	private void OnItemSelect()
	{
		// Selection is ignored while an overlay or one of this screen's own popups holds input.
		if(UIManager.instance.m_isXamlOverride || m_localPopupActive)
			return;
		
		if(CanUseCaurrentNav && CanBeActiveNav())
		{
			// Gesture buttons step to their next state and keep their hover look. Every other
			// control gets its callback name sent to this component, e.g. "OnContinue".
			UIButtonGesture btnGesture = currentNav.owner.GetComponent<UIButtonGesture>();
			if(btnGesture)
			{
				currentNav.owner.SendMessage("NextItem",SendMessageOptions.DontRequireReceiver);
				currentNav.owner.SendMessage("SetHover",SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				SendMessage(currentNav.callBack);
			}
		}
	}

	private void OnChangeNavigation(RRInput.eInputNavigation direction)
	{
		if(CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0)
		{
			UIButtonNavigation _nav = GetNavigationObject(currentNav.owner, direction);
			
			if(_nav != null)
			{
				// Toggle buttons keep their look when focus leaves them. Other controls are
				// switched back to their unhighlighted state.
				UIStateToggleBtn currToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
				if(currToggle)
				{
				}
				else
				{
					SetUIControlState(currentNav.owner, false);
				}
				
				currentNav = _nav;
								
				UIStateToggleBtn newToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
				// Moving from one toggle to another also selects the new one. For example, moving
				// from the host button to the join button sends "OnJoin", so focus and the
				// host/join choice change together.
				if(newToggle)
				{
					if(currToggle)
					{
						OnItemSelect();
					}
				}
				else
				{
					SetUIControlState(currentNav.owner, true);
				}
			}
			else
			{
				MonoBehaviour.print("OnChangeNavigation -> "+ direction+ " no Nav!");
			}
		}
	}

	private void ConfigMisc()
	{
		m_lockIcon = prefabGO.transform.FindChild("UIGameSettingsPanel/SETTINGS/UISelectCourse/UICourseLock").gameObject;
		GameObject courseIconToggle = prefabGO.transform.FindChild("UIGameSettingsPanel/SETTINGS/UISelectCourse/UICourseToggle").gameObject;
		m_courseToggle = courseIconToggle.GetComponent<UIStateToggleBtn>();
		// Course and flag toggles are disabled as controls and serve only as image switchers that
		// SyncTrack sets.
		m_courseToggle.controlIsEnabled = false;
		courseIconToggle = prefabGO.transform.FindChild("UIGameSettingsPanel/SETTINGS/UISelectCourse/UIFlagToggle").gameObject;
		m_flagToggle = courseIconToggle.GetComponent<UIStateToggleBtn>();
		m_flagToggle.controlIsEnabled = false;
		GameObject courseName = prefabGO.transform.FindChild("UIGameSettingsPanel/SETTINGS/UISelectCourse/UICourseNameText").gameObject;
		m_coureName = courseName.GetComponent<SpriteText>();
		GameObject textObj = prefabGO.transform.FindChild("UIConnectionPanel/UIConnectionType/TEXT").gameObject;
		m_typeText = textObj.GetComponent<SpriteText>();
		
		textObj = prefabGO.transform.FindChild("UIGameSettingsPanel/UIGuestMsgText").gameObject;
		m_joinInfo = textObj.GetComponent<SpriteText>();
		
		textObj = prefabGO.transform.FindChild("UIGameSettingsPanel/JOINMODE/UIPlayerCount").gameObject;
		m_playerCountInfo = textObj.GetComponent<SpriteText>();
		// Stays hidden until UpdatePlayerInfo finds a connected online public join.
		m_playerCountInfo.Hide(true);
	}

	private void OnBack()
	{
		if(m_localPopupActive)
			return;
		
		// With a popup up, back closes it: an info popup through OnDone, any other type through
		// OnCancel.
		if (PopUpController.INSTANCE.IsPopupActive())
		{
			PopupType type = PopUpController.INSTANCE.currentPopUp;
			if (type == PopupType.InfoPopup)
				PopUpController.INSTANCE.OnDone();
			else
				PopUpController.INSTANCE.OnCancel();
		}
		else if (!m_inputController.IsActive())
		{
			if (!m_useAmazonCrapySettings)
				OnlineConnectionManager.Cleanup();
			
			PlaySoundById(UISound.BACK_SOUND);
			StartCoroutine(LoadLevelByName(eGameState.gamestate_select_vehicle));
		}
	}

	private void CrapyWorkAround()
	{
		// Locks UI input and starts a 20-step countdown that OnPopupTextUpdate runs once per tick.
		UIManager.instance.LockInput();
		m_countDown = 20;
		Invoke("OnPopupTextUpdate", 0);
	}
	
	private void OnPopupTextUpdate()
	{
		// "00" pads to two digits, e.g. 5 shows as "05". The first call opens the info popup, and
		// later calls only update its text.
		string s = Language.Get("text_mm_waiting") + "\n\n" + m_countDown.ToString("00");
		if (!PopUpController.INSTANCE.IsPopupActive())
			PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_please_wait"), s, null, null, true);
		else
			PopUpController.INSTANCE.UpdateInfoText(s);
		
		// The value is shown before it is decremented, so 20 down to 0 are displayed (21 ticks).
		// At -1 input is unlocked and the loop stops.
		m_countDown--;
		
		if (m_countDown < 0)
		{
			UIManager.instance.UnlockInput();
			CancelInvoke("OnPopupTextUpdate");
			// Passes CrapyWorkAround as this yes/no popup's callback, which starts another 20-step
			// countdown.
			PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_warning"), Language.Get("text_unable_mm_connect"), this, "CrapyWorkAround", null, 0, false);
		}
		else
		{
			// Invoke counts scaled time, so scaling the delay by timeScale keeps each tick near
			// one real second, e.g. at 0.5 a 0.5 scaled-second delay lasts one real second.
			Invoke("OnPopupTextUpdate", 1.0f * Time.timeScale);
		}
	}
	
	private void OnContinue()
	{		
		// A locked track blocks only hosting. A guest's selected track is replaced in the online
		// branch below.
		if (m_isLocked && m_currentState == eMMState.host)
		{
			PlaySoundById(UISound.SELECTION_SOUND);
			PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_locked"), Language.Get("text_mm_track_locked"), this);
		}
		else
		{		
			// A private online guest must have entered a friend name that passes IsValidName.
			// Otherwise the invalid-name popup opens and this screen's input is blocked until
			// OnWrongNameEnterClose.
			if(m_connectionType == 1 && CONST.SESSION_MODE == GameKitSessionMode.Client && GUEST_CONNECTION_MODE == eConnectionMode.Private
			   && !IsValidName(HOST_NAME))
			{
				m_localPopupActive = true;
				PopUpController.INSTANCE.ShowInfoPopup(Language.Get("profile_name_title"), Language.Get("text_not_valid_name"), this, "OnWrongNameEnterClose");
			}
			else
			{					
				PlaySoundById(UISound.SELECTION_SOUND);
				// Without network reachability, no settings are written and an error popup is
				// shown instead.
				if(RRPlugin.RRApplication.internetReachability!= NetworkReachability.NotReachable)
				{	
					if (m_useAmazonCrapySettings)
					{
						Invoke("CrapyWorkAround", 0.2f);
					}
					else
					{
						// Copies the chosen car, track and mode into the shared static settings
						// before any connection starts.
						ksConstManager.CAR_TYPE = GameManager.Instance.Player.GetCurrentCar();
						ksConstManager.TRACK_TYPE = m_currentTrack;
						
						// Saved so the next visit to this screen restores the same session type
						// and track.
						LAST_SESSION_TYPE = m_currentState;
						LAST_TRACK_INDEX = m_trackIndex;			
						
						// The session is reset first and then marked valid, so stale values from
						// an earlier session are cleared.
						SESSION.Reset();
						SESSION.VALID = true;
						
						if(m_connectionType == 0)
						{
							ksConstManager.MM_TYPE = eMMType.local;	
							LAST_CONNECTION_TYPE = eMMType.local;
						}
						else
						{
							// A client's selected track is replaced by a random one.
							if(ksConstManager.SESSION_MODE == GameKitSessionMode.Client)						
								ksConstManager.TRACK_TYPE = TRACKS.GetRandomTrack();						
							
							
							// BASE_MODE takes the session mode that SyncSessionType set: Server
							// for host, Client for join.
							OnlineConnectionManager.BASE_MODE = ksConstManager.SESSION_MODE;				
							ksConstManager.MM_TYPE = eMMType.online;
							LAST_CONNECTION_TYPE = eMMType.online;
							OnlineConnectionManager.SHOW_ACTIVITY = true;
							
							OnlineConnectionManager.INSTANCE.Connect();
						}		
						
						// Sends three separate analytics events under the same tag, each with one
						// parameter: connection type, session type and track.
						var param1 = new System.Collections.Generic.Dictionary<string, string>();
						param1.Add(eLocalyticsKey.MultiplayerType.ToString(), LAST_CONNECTION_TYPE.ToString());
						RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Multiplayer.ToString(), param1);
						
						var param2 = new System.Collections.Generic.Dictionary<string, string>();
						param2.Add(eLocalyticsKey.MMSessionType.ToString(), m_currentState.ToString());
						RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Multiplayer.ToString(), param2);
						
						var param3 = new System.Collections.Generic.Dictionary<string, string>();
						param3.Add(eLocalyticsKey.MMTrack.ToString(), m_currentTrack.ToString());
						RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Multiplayer.ToString(), param3);
					}
				}
				else
				{
					PopUpController.INSTANCE.ShowInfoPopup(Language.Get("mm_connection"), Language.Get("popup_connection_error_text"), null, string.Empty);
				}
			}
		}
	}
	
	
	private void OnConnectionNext()
	{
		PlaySoundById(UISound.CHANGE_SELECTION);
        // With only two types, next and previous both flip between 0 and 1.
        m_connectionType = m_connectionType == 0 ? 1 : 0;
		SetConnectionType(m_connectionType);
	}
	
	private void OnConnectionPrev()
	{
		PlaySoundById(UISound.CHANGE_SELECTION);
		m_connectionType = m_connectionType == 0 ? 1 : 0;
		SetConnectionType(m_connectionType);
	}
	
	private void OnHost()
	{		
		PlaySoundById(UISound.UNI_SELECTION_FX);
		
		SyncSessionType(eMMState.host);
	}
	
	private void OnJoin()
	{
		PlaySoundById(UISound.UNI_SELECTION_FX);
		
		SyncSessionType(eMMState.join);
	}
	
	private void SyncJoinMode()
	{
		// Private shows the name entry and hides the player count. Public hides the name entry and
		// leaves the count to UpdatePlayerInfo.
		if (GUEST_CONNECTION_MODE == eConnectionMode.Private)
		{
			m_playerCountInfo.Hide(true);
			m_joinPrvate.SetActive(true);	
			m_joinPrvate.BroadcastMessage("SetNormal",SendMessageOptions.DontRequireReceiver);
		}
		else
		{	
			m_joinPrvate.SetActive(false);
		}
	}
	
	private void SyncSessionType(eMMState type)
	{		
		switch(type)
		{
		case eMMState.host:
			{							
				// The host options panel is shown only for online play.
				if(m_connectionType == 0)
					GameUtil.SetActiveRecursively(m_hostGO, false);
				else
					GameUtil.SetActiveRecursively(m_hostGO, true);
				
				// Toggle and hover visuals are reapplied on every call, even when the state
				// doesn't change.
				m_hostBtn.SetToggleState("ON");
				m_joinBtnTemp.SetToggleState("OFF");
				m_hostBtn.gameObject.SendMessage("SetHover",SendMessageOptions.DontRequireReceiver);
				m_joinBtnTemp.gameObject.SendMessage("SetNormal",SendMessageOptions.DontRequireReceiver);
			 
				// Runs only on a real switch to host: it sets the Server session mode, shows the
				// track settings and refreshes the track display.
				if(m_currentState != eMMState.host)
				{					
					ksConstManager.SESSION_MODE = GameKitSessionMode.Server;
					m_joinInfo.Hide(true);
					m_settingsGO.SetActiveRecursively(true);
					m_joinGO.SetActive(false);
					m_hostGO.SetActive(true);
					m_currentState = eMMState.host;
					
					SyncTrack();
				}
			}
			break;
		case eMMState.join:
			{
				m_hostBtn.SetToggleState("OFF");
				m_joinBtnTemp.SetToggleState("ON");			
				m_joinBtnTemp.gameObject.SendMessage("SetHover",SendMessageOptions.DontRequireReceiver);
				m_hostBtn.gameObject.SendMessage("SetNormal",SendMessageOptions.DontRequireReceiver);
				
				if(m_currentState != eMMState.join)
				{
					ksConstManager.SESSION_MODE = GameKitSessionMode.Client;
					m_joinInfo.Hide(false);
					m_settingsGO.SetActiveRecursively(false);
					m_currentState = eMMState.join;
				}
				
				// An online join starts a background connection (activity indicator off) if none
				// is up yet. UpdatePlayerInfo needs that connection before it can show a count.
				if (!m_useAmazonCrapySettings && (m_connectionType == 1 && !OnlineConnectionManager.INSTANCE.Connection.IsConnected))
				{
					OnlineConnectionManager.SHOW_ACTIVITY = false;
					OnlineConnectionManager.INSTANCE.Connect();
				}
				
				m_joinGO.SetActive(true);
				m_hostGO.SetActive(false);
				
				
				// A local join hides the whole join panel. Online shows it and applies the
				// public/private layout.
				if(m_connectionType == 0)
				{					
					GameUtil.SetActiveRecursively(m_joinGO, false);
				}
				else
				{
					GameUtil.SetActiveRecursively(m_joinGO, true);
					SyncJoinMode();
				}
			}
			break;
		}
	}
	
	private void OnCourseLeft()
	{
		PlaySoundById(UISound.CHANGE_SELECTION);
		// Adding m_totalTrack keeps the index non-negative, because C# % keeps the sign of the
		// dividend. With 8 tracks, index 0 becomes (-1+8)%8 = 7.
		m_trackIndex = ((m_trackIndex - 1) + m_totalTrack) % m_totalTrack;
		SyncTrack();
	}
	
	private void OnCourseRight()
	{
		PlaySoundById(UISound.CHANGE_SELECTION);
		// With 8 tracks, index 7 wraps to (7+1)%8 = 0.
		m_trackIndex = (m_trackIndex + 1) % m_totalTrack; 
		SyncTrack();
	}
	
	private void OnEnterName()
	{
		// Saves and clears navigation focus as if a popup had opened. The cancel and confirm
		// handlers restore focus through OnPopupDone after 0.1 seconds.
		OnPopupOpen();
		
		PlaySoundById(UISound.EXTRA_SOUND);
		m_inputController.descText = Language.Get("text_mm_friend_name_desc");
		m_inputController.titleText = Language.Get("text_mm_friend_name_title");
		m_inputController.defaultText = HOST_NAME;
		m_inputController.scriptToInvoke = this;
		m_inputController.cancelMethod = "OnNameEditCancel";
		m_inputController.confirmMethod = "OnNameEditConfirm";
		// Input is capped at 12 characters. The current HOST_NAME is prefilled so it can be
		// edited.
		m_inputController.characterLimit = 12;
		m_inputController.anchor = SpriteText.Anchor_Pos.Middle_Center;
		m_inputController.ShowInputHandler(Language.Get("cancel"), Language.Get("confirm"));
	}
	
	private void OnNameEditCancel()
	{		
		m_localPopupActive = false;
		
		if(RRInput.AnyActiveController())							
			Invoke("OnPopupDone", 0.1f);			
	}
	
	private void OnNameEditConfirm(string name)
	{				
		m_localPopupActive = false;
		
		if(RRInput.AnyActiveController())							
			Invoke("OnPopupDone", 0.1f);			
		
		// The name is cleaned by GameUtil.ValidateName and then checked. A valid name is stored
		// upper-cased in both the label and HOST_NAME.
		name = GameUtil.ValidateName(name);
		
		Debug.Log(name);
		
		if(IsValidName(name))
		{
			SpriteText textName = m_joinGO.transform.FindChild("JOINPRIVATE/UIPlayerNameText").gameObject.GetComponent<SpriteText>();
			textName.Text = name.ToUpper();		
			HOST_NAME = name.ToUpper();
			m_hasHostName = false;
		}
		else
		{
			// Sets the popup flag again so select and back stay blocked until
			// OnWrongNameEnterClose clears it.
			m_localPopupActive = true;
			PopUpController.INSTANCE.ShowInfoPopup(Language.Get("profile_name_title"), Language.Get("text_not_valid_name"), this, "OnWrongNameEnterClose");
		}
	}
	
	private void OnWrongNameEnterClose()
	{		
		m_hasHostName = false;
		m_localPopupActive = false;
	}
	
	private void OnHostModeChange(int index)
	{
		// The index comes from the gesture button's state order, 0 for Public and 1 for Private,
		// as set up in ConfigButton.
		HOST_CONNECTION_MODE = (eConnectionMode)index;
		Debug.Log(HOST_CONNECTION_MODE);
		PlaySoundById(UISound.CHANGE_SELECTION);
		
		// The private-host tip appears only the first time. The setting is then set to 1 so it
		// isn't shown again.
		if(HOST_CONNECTION_MODE == eConnectionMode.Private && GAME_SETTINGS.ShowMMPrivateHostTip == 0)
		{
			GAME_SETTINGS.ShowMMPrivateHostTip = 1;
			
			PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tip_title"), Language.Get("mm_host_private_tip").ToUpper(), this);
		}
	}
	
	private bool IsValidHostName(string name)
	{
		// Any non-ASCII name is rejected first.
		if(!GameUtil.ContainsOnlyASCIICharacter(name))
			return false;
		
		string[] filtered = {
			"HOST NAME",
			"NOM HEBERGEUR",
			"HOST-NAME",
			"NOME OSPITE"
		};
		
		// Exact, case-sensitive match against the four literals, so "HOST NAME" is rejected but
		// "Host Name" passes this check.
		for(int i = 0; i < filtered.Length; i++)
		{
			if(name.Equals(filtered[i]))
				return false;
		}
				
		return true;
	}
	
	private bool IsValidName(string name)
	{
		if(!IsValidHostName(name))
			return false;
		
		// An empty name is rejected. A whitespace-only name passes this check and reaches
		// IsValidPlayerName trimmed and upper-cased.
		if(name.Equals(string.Empty))
			return false;
		
		if(!PlayerProfile.IsValidPlayerName(name.Trim().ToUpper()))
			return false;	
		
		return true;
	}
	
	private void OnJoinModeChange(int index)
	{
		PlaySoundById(UISound.CHANGE_SELECTION);
		GUEST_CONNECTION_MODE = (eConnectionMode)index;
		Debug.Log(GUEST_CONNECTION_MODE);
		
		// Layout is updated before the first-time private-join tip appears.
		SyncJoinMode();
		
		if(GUEST_CONNECTION_MODE == eConnectionMode.Private && GAME_SETTINGS.ShowMMPrivateJoinTip == 0)
		{
			GAME_SETTINGS.ShowMMPrivateJoinTip = 1;
			
			PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tip_title"), Language.Get("mm_jion_private_tip").ToUpper(), this);
		}
	}

	private void InitialSimulation()
	{
		m_totalTrack = TRACKS.GetNbTracks();
		m_trackIndex = LAST_TRACK_INDEX;
		// Restores the track from the saved index. The display itself is refreshed only when
		// SyncSessionType switches to host.
		m_currentTrack = TRACKS.GetTrackUnlockOrder(m_trackIndex);
		
		// SetConnectionType switches on 0 and 1, so eMMType's values are used as those indexes. It
		// also calls SyncSessionType itself, and the next line then applies the saved session type
		// on top.
		SetConnectionType((int)LAST_CONNECTION_TYPE);
		SyncSessionType(LAST_SESSION_TYPE);
		
		if(RRInput.AnyActiveController())
		{
			// With a controller, focus starts on the button that matches the restored session
			// type.
			if(LAST_SESSION_TYPE == eMMState.host)
				SetNavBy(m_hostSearchGo);
			else			
				SetNavBy(m_guestSearchGo);
		}
	}
	
	private void SetConnectionType(int index)
	{
		m_connectionType = index;
		switch(index)
		{
		case 0:
			{
				m_typeText.Text = Language.Get("text_local");
				m_joinBtnTemp = m_joinBtn;
				
				m_joinBtn.gameObject.SetActive(true);
				// Local forces host mode and then hides both the host and join panels that
				// SyncSessionType may have shown.
				SyncSessionType(eMMState.host);
				m_hostGO.SetActive(false);
				m_joinGO.SetActive(false);
			}
			break;
		case 1:
			{
				m_typeText.Text = Language.Get("text_online");
				m_joinBtnTemp = m_joinBtn;
				m_joinBtn.gameObject.SetActive(true);
				// Online defaults to join, which may start the background connection.
				SyncSessionType(eMMState.join);
			}
			break;
		}
	}
	
	private void SyncTrack()
	{
		// The index goes through the unlock order to an eTrack. The lock check below uses the
		// index, not the track.
		m_currentTrack = TRACKS.GetTrackUnlockOrder(m_trackIndex);
		string track = m_currentTrack.ToString().ToUpper();
		sTrackSpec trackSpec = TRACKS.GetTrackSpec(m_currentTrack);
		m_coureName.Text = TRACKS.GetTrackName(m_currentTrack, true).ToUpper();
		
		// Toggle states are named after the track's country in upper case and the track name in
		// lower case.
		m_flagToggle.SetToggleState(trackSpec.m_country.ToString().ToUpper());	
		m_courseToggle.SetToggleState(track.ToLower());

		m_isLocked = TRACKS.IsTrackLocked(m_trackIndex);
		
		// Hide(false) shows the lock icon for a locked track, and Hide(true) hides it otherwise.
		if(m_isLocked)
			m_lockIcon.SendMessage("Hide", false,SendMessageOptions.DontRequireReceiver);
		else
			m_lockIcon.SendMessage("Hide", true ,SendMessageOptions.DontRequireReceiver);
		
		Debug.Log(track.ToLower());
	}
	
	private void OnApplicationPause(bool pause)
	{
		// Runs the version check again only when the app resumes, not when it pauses.
		if(!pause)
        RRPlugin.RRPlugins.GetInstance().VersionCheck.CheckVersion(ksConstManager.APP_PLATFORM, ksConstManager.APP_VERSION_TYPE, ksKeyManager.VERSION_URL_DEV);
	}
	
	private void UpdatePlayerInfo()
	{		
		// The player count is shown only for an online public join on a live connection. Every
		// other case hides it.
		if (!m_useAmazonCrapySettings && (m_connectionType == 1 && m_currentState == eMMState.join && GUEST_CONNECTION_MODE == eConnectionMode.Public))
		{
					if(OnlineConnectionManager.INSTANCE.Connection != null && OnlineConnectionManager.INSTANCE.Connection.IsConnected)
					{
						if(OnlineConnectionManager.INSTANCE.Connection != null)
						{
							int count = OnlineConnectionManager.INSTANCE.UserCount();
							
							m_playerCountInfo.Hide(false);
							
							// Clamped to 0..1000, e.g. 1500 is shown as 1000.
							count = Mathf.Clamp(count, 0, 1000);
							
							// Exactly 1 uses the singular text. Every other value, including 0,
							// uses the plural text.
							if(count == 1)
								m_playerCountInfo.Text = string.Format(Language.Get("mm_player_online_single"), count);
							else
								m_playerCountInfo.Text = string.Format(Language.Get("mm_player_online"), count);
						}
					}
					else
					{
						m_playerCountInfo.Hide(true);
					}
		}
		else
		{
			m_playerCountInfo.Hide(true);
		}
		
		// Reschedules itself every two seconds whichever branch ran, so the count follows
		// join-mode and connection changes.
		Invoke("UpdatePlayerInfo", 2f);
	}
}
