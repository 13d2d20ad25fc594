/*
 * Drives the loading screen through three states: plugin start with a one-second minimum, a
 * validation phase that polls game-network login and store readiness once per second, and a final
 * scene choice. Login success and failure arrive as static events, subscribed while the component
 * is enabled. Success re-runs the login check at once, and failure counts as loaded so startup
 * never waits on it. Validation ends when both flags are set or on timeout. The saved tutorial
 * flag and the device class then pick the main menu or the tutorial scene.
 */
using System;
using UnityEngine;

using RRPlugin.RRPattern;
using RRPlugin;

public class RRIntroLoadingHandler : UIBase
{
	/// <summary>
	/// Times in seconds; the timeouts count from entering validatePlugins, not from scene start.
	/// </summary>
	private const float LOAD_PLUGINS_MIN_TIME = 1.0f;
	private const float CHECK_LOAD_PLUGINS_DELTA = 1.0f;
	private const float FIRST_LAUNCH_TIMEOUT = 30.0f;
	private const float NORMAL_TIMEOUT = 10.0f;

	private enum eUIState
	{
		loadPlugins = 0,
		validatePlugins,
		loadGame
	}
	
	private RRPlugin.RRPattern.RRStateMachine<eUIState> m_stateMachine = new RRPlugin.RRPattern.RRStateMachine<eUIState>();

	/// <summary>
	/// Set once and never cleared here; shared between the polled checks and the login event
	/// handlers.
	/// </summary>
	bool m_isGameNetworkLoaded = false;
	bool m_isIAPLoaded = false;
	/// <summary>
	/// Zero lets the first validation frame run the checks at once, because at least a second of
	/// unscaled time has already passed in loadPlugins.
	/// </summary>
	float m_lastCheckTime = 0;
	bool m_isLoginRequested = false;
	
	protected override void OnEnableImpl()
	{
		RRPlugin.RRGameNetwork.OnLoggedInEvent += OnGameNetworkSuccessEvent;
		RRPlugin.RRGameNetwork.OnLoginFailedEvent += OnGameNetworkFailedEvent;
	}
	
	protected override void OnDisableImpl()
	{
		// deregistering for events even though we don't have to and eventually could remove this method
		// -> reflects understanding and consistency
		RRPlugin.RRGameNetwork.OnLoggedInEvent -= OnGameNetworkSuccessEvent;
		RRPlugin.RRGameNetwork.OnLoginFailedEvent -= OnGameNetworkFailedEvent;
	}
	
	public override void Awake()
    {
		//prefab within the unity engine
		prefabName = "INTROLOADING";

		base.Awake();
    }
	
	public override void Start ()
	{
		base.Start();

		m_stateMachine.AddState(eUIState.loadPlugins, new RRPlugin.RRPattern.RRState(InitLoadPlugins, UpdateLoadPlugins, null));
		m_stateMachine.AddState(eUIState.validatePlugins, new RRPlugin.RRPattern.RRState(InitValidatePlugins, UpdateValidatePlugins, null));
		m_stateMachine.AddState(eUIState.loadGame, new RRPlugin.RRPattern.RRState(InitLoadGame, null, null));
		
		m_stateMachine.SetState(eUIState.loadPlugins);
	}
	
	public override void Update ()
	{
		base.Update();

        m_stateMachine.UpdateState();
	}

	void InitLoadPlugins()
	{
        // All plugin setup, the version check and the analytics events start here once;
        // UpdateLoadPlugins then only waits out LOAD_PLUGINS_MIN_TIME.
        PluginsController.INSTANCE.Initialize();

		UIManager.instance.isMultitouchEnabled = false;
		
		RRPlugin.RRPlugins.GetInstance().VersionCheck.CheckVersion(CONST.APP_PLATFORM, CONST.APP_VERSION_TYPE, KEYS.VERSION_URL_DEV);
		
		GameUtil.LogEventWithParameter("DeviceClassGroup", "DeviceClass", CONST.DEVICE_CLASS.ToString());

		InitAndroid();
	}
	
	void UpdateLoadPlugins()
	{
		if (m_stateMachine.StateActiveTime > LOAD_PLUGINS_MIN_TIME)
		{
			m_stateMachine.SetState(eUIState.validatePlugins);
		}
	}
	
	void InitValidatePlugins()
	{
	}
	
	void UpdateValidatePlugins()
	{
		// Throttles the plugin queries to one round per second of unscaled time, so a zero time
		// scale does not stop them.
		if (Time.unscaledTime > m_lastCheckTime + CHECK_LOAD_PLUGINS_DELTA)
		{
			m_lastCheckTime = Time.unscaledTime;

			Debug.Log("Validating plugins ...");

			CheckGameNetworkLoaded();

			CheckIAPLoaded();

		}

		// wait until one of each has loaded then move on
		if (m_isIAPLoaded && m_isGameNetworkLoaded)
		{
			Debug.Log("LoadPlugins all loaded!");
			
			m_stateMachine.SetState(eUIState.loadGame);
		}
		// not loaded, check for timeout (first launch gets more time to work)
		else if (m_stateMachine.StateActiveTime >= (CONST.APP_RUN_COUNT == 1 ? FIRST_LAUNCH_TIMEOUT : NORMAL_TIMEOUT))
		{
			// Reached after 30 s in validation when APP_RUN_COUNT is 1, otherwise after 10 s; the
			// game then loads even though a plugin is not ready.
			Debug.LogWarning("LoadPlugins timeout.");
			m_stateMachine.SetState(eUIState.loadGame);
		}
	}

	void InitLoadGame()
	{
		// A nonzero ShowTutorial means the tutorial was already started once, so go straight to
		// the menu.
		if (GAME_SETTINGS.ShowTutorial != 0)
		{
			GameManager.Instance.GameState = eGameState.gamestate_main_menu;
			RRPlugin.RRApplication.LoadScene(CONST.MAIN_MENU);
		}
		else
		{
			// These device classes skip the tutorial but never set ShowTutorial, so this branch is
			// taken again on every later launch.
			if (CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidSlowDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidSlowLargeDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidMediDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidMediLargeDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidFastDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidFastLargeDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.MetroRTDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.SlowDevice ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.MediumDevice || 
				CONST.DEVICE_CLASS == eDeviceClassDMO.MediumDevice_Large ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.FastDevice || 
				CONST.DEVICE_CLASS == eDeviceClassDMO.FastDevice_Large ||
				CONST.DEVICE_CLASS == eDeviceClassDMO.WP8LowDevice)
			{
				GameManager.Instance.GameState = eGameState.gamestate_main_menu;
				RRPlugin.RRApplication.LoadScene(CONST.MAIN_MENU);
			}
			else
			{
				TutorialController.LOADED_FROM = CONST.MAIN_MENU;
				
				//only the first time we load the tutorial
				GAME_SETTINGS.ShowTutorial = 1;
				GameManager.Instance.PlayMode = ePlayMode.playmode_tutorial;
				RRPlugin.RRApplication.LoadScene("tutorial" + QUALITY_SPECS.GetTrackQualitySuffix());
			}
		}
	}
	
	void CheckIAPLoaded()
	{
		if (!m_isIAPLoaded)
		{
			Debug.Log("Checking IAP ...");

			// Both are required: an initialized store without its product list still counts as not
			// loaded.
			if (RRPlugins.GetInstance().IAP.HasInitialized() && RRPlugins.GetInstance().IAP.HasProductList)
			{
				Debug.Log("IAP Loaded!");
				
				m_isIAPLoaded = true;
			}
		}
	}
	
	void CheckGameNetworkLoaded()
	{
		if (!m_isGameNetworkLoaded)
		{
			Debug.Log("Checking GameNetwork ...");
			
			// Authenticated with an empty alias leaves the flag false, so the check repeats on the
			// next poll.
			if (RRPlugins.GetInstance().GameNetwork.IsAuthenticated())
			{
				if (!string.IsNullOrEmpty(RRPlugins.GetInstance().GameNetwork.GetPlayerAlias()))
				{
					Debug.Log("GameNetwork Loaded!");
					Debug.Log("RRPlugins.GetInstance().GameNetwork.GetPlayerAlias()=" + RRPlugins.GetInstance().GameNetwork.GetPlayerAlias());

					m_isGameNetworkLoaded = true;
				}
			}
			else
			{
				// didn't login 1x, do it once
				if (!m_isLoginRequested && RRPlugins.GetInstance().GameNetwork.LoginFailedCount == 0)
				{
					// A login is requested only while LoginFailedCount is zero; otherwise
					// validation waits for the failure event or the timeout.
					Debug.Log("CheckGameNetworkLoaded::GameNetwork.Login");
					
					m_isLoginRequested = true;
					RRPlugins.GetInstance().GameNetwork.Login();
				}
			}
		}
	}
	
	void OnGameNetworkSuccessEvent()
	{
		// immediately check
		CheckGameNetworkLoaded();
	}
	
	/// <summary>
	/// With this flag set, validation finishes as soon as the store is ready.
	/// </summary>
	void OnGameNetworkFailedEvent()
	{
		// even if something fails, still move on
		m_isGameNetworkLoaded = true;
	}

	/// <summary>
	/// Logs exactly one device type: the large-device test wins over the TV tests, and anything
	/// else counts as a phone.
	/// </summary>
	void InitAndroid()
	{
		if (RREtcetera.IsLargeDevice())
		{
			GameUtil.LogEventWithParameter("Device Type", "Type", "Tablet");
		}
		else if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV())
		{
			GameUtil.LogEventWithParameter("Device Type", "Type", "TV");
		}
		else
		{
			GameUtil.LogEventWithParameter("Device Type", "Type", "Phone");
		}
	}
}
