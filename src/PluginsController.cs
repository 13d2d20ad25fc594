/**
 * Managers all plugins
 */

using UnityEngine;

using Prime31;
using RR_BuildInfo;
using RRMediation;
using RRPlugin;

public class PluginsController : MonoBehaviour
{
	public static bool AndroidFBisActive = false;
	/// <summary>
	/// Publishes this object as INSTANCE and keeps it across scenes. If the component wakes more
	/// than once, the last instance to wake wins.
	/// </summary>
	void Awake()
	{
		INSTANCE = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start()
	{
		RRGameNetwork.OnLoggedInEvent += this.playerAuthenticated;
		RRGameNetwork.OnReportScoreSuccessful += this.reportScoreFinished;
		RRVersionCheck.ShowPopup += OnShowVersionCheckPopup;
		// Focus changes are routed to OnFocusChange, which pauses or resumes scaled time.
		RRInput.Instance.BindFocusEvent(OnFocusChange);
	}

	private void OnShowVersionCheckPopup()
	{
		// The VersionCheck plugin object is passed together with the name GoToMarket as the
		// popup's callback target.
		PopUpController.INSTANCE.ShowInfoPopup(Language.Get("popup_app_update"),Language.Get("popup_app_update_content"),RRPlugins.GetInstance().VersionCheck,"GoToMarket",false);

		
	}//OnShowVersionCheckPopup

	// Watch the product list property until we get it back from the billing system.
	// It may take a while since iTunes has to contact the AppStore servers
	private const float PRODUCT_LIST_REQUEST_DELTA = 5.0f;
	private float m_lastProductListRequestTime = 0;
	private int m_productListRequestCount = 0;
	private const int PRODUCT_LIST_REQUEST_MAX_COUNT = 10;
	/// <summary>
	/// Re-requests the product list at most PRODUCT_LIST_REQUEST_MAX_COUNT times, at least
	/// PRODUCT_LIST_REQUEST_DELTA unscaled seconds apart. It runs only once IAP has initialized and
	/// while the list is still missing. Unscaled time keeps the retries going when timeScale is 0.
	/// For example, if Initialize runs at 12 s, the first retry comes after 17 s, the next after 22
	/// s, and so on, stopping after ten.
	/// </summary>
	void Update()
	{
		if (m_productListRequestCount < PRODUCT_LIST_REQUEST_MAX_COUNT &&
			RRPlugins.GetInstance().IAP.HasInitialized() && !RRPlugins.GetInstance().IAP.HasProductList &&
		  Time.unscaledTime > m_lastProductListRequestTime + PRODUCT_LIST_REQUEST_DELTA)
		{
			Debug.LogWarning("Still no product list available! SendProductListRequest");
			m_productListRequestCount++;
			m_lastProductListRequestTime = Time.unscaledTime;
			RRPlugins.GetInstance().IAP.SendProductListRequest();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if( pauseStatus )
			ScheduleLocalNotification();
	}

	// There is a known issue when repeated restore requests are made - you will get old transactions in the restore list.
	// Because of this, we will explicit call Init on IAP manager
	public static bool hasInitialized = false;
	/// <summary>
	/// The static flag makes the body run once per app process, however many times or from however
	/// many instances it is called.
	/// </summary>
	public void Initialize()
	{
		// Don't initialize dupe transactions
		if( !hasInitialized )
		{
			// Init as full for the full version
			if (CONST.APP_TYPE == eAppType.full)
				RRMediationController.IsFullVersion = true;

			// Sets the baseline so the first product-list retry waits a full interval after
			// IAP.Initialize.
			m_lastProductListRequestTime = Time.unscaledTime;

			// initialize IAP
			RRPlugins.GetInstance().IAP.Initialize();



            // Ad mediation is configured and started only on devices that are neither Google TV
            // nor Amazon TV.
            if(!RREtcetera.IsGoogleTV() && !RREtcetera.IsAmazonFireTV()) {
				// Configure ad mediation mediators
				RRMediationController mediationController = RRPlugins.GetInstance().MediationController;
				
				mediationController.AddMediator(eMediator.ADMOB, PluginDatabase.Instance.AdMobDataHashtable);
				mediationController.AddMediator(eMediator.FYBER, PluginDatabase.Instance.FyberDataHashtable);
				mediationController.AddMediator(eMediator.MOPUB, PluginDatabase.Instance.MoPubDataHashtable);
				
				mediationController.StartMediation(PluginDatabase.Instance.MediationURL);
			}

			//in game recorder to record certain sections of the game.
			RRPlugins.GetInstance().Recorder.SetLowQualityDevice(true);
			
			//init application twitter - register application and set delegates
			if (PluginDatabase.Instance.TwitterEnabled)
			{
				RRPlugins.GetInstance().Twitter.Init (PluginDatabase.Instance.Twitter.ConsumerKey, PluginDatabase.Instance.Twitter.ConsumerSecret);
			}

			//init the ask it once now popup
			InitAskForReview();

			ScheduleLocalNotification();

			InitUnityCrash();
			
			hasInitialized = true;
		}
	}
	
	void InitAskForReview()
	{
		// The test is for exact equality, so the review prompt appears only on that one run count.
		if(CONST.APP_RUN_COUNT == CONST.SHOW_POP_UP_AFTER)
		{
			ShowAskForReview();
		}//if
	}//InitAskForReview

	void ShowAskForReview()
	{
		if(!RREtcetera.IsAmazonFireTV() && !RREtcetera.IsGoogleTV())
		{
			EtceteraAndroid.askForReviewNow (Language.Get ("popup_rate_title"), Language.Get ("popup_rate_message"), false);
		}
	}//ShowAskForReview


	/**
	 * Init unity cloud crash reporter
	 */
	void InitUnityCrash()
	{
		// Crash reporting is enabled only when a PUID is configured, and a null or empty value
		// skips it.
		if(PluginDatabase.Instance.UnityCrashPUID != null && PluginDatabase.Instance.UnityCrashPUID != string.Empty)
		{
			RRPlugins.GetInstance().EnableUnityCrashReporting(PluginDatabase.Instance.UnityCrashPUID, RRBuildInfo.GetInfo().GameVersion, RRSystemInfo.deviceUniqueIdentifier);
		}//if
	}//InitUnityCrash

    public void RestoreIAP()
    {
        RRPlugins.GetInstance().IAP.RestoreIAP();
    }//RestoreIAP
	
	public static PluginsController INSTANCE;
	
	private bool		m_tokenSent = false;

	void playerAuthenticated()
	{
	}

	void reportScoreFinished()
	{
	}



	private int notificationIndex = 0;

	//tab and then launch again
	void OnFocusChange(bool focus)	
	{		
		Debug.Log("OnFocusChange");
		// Vehicle select, race results and game options scenes never change timeScale. In track
		// and tutorial scenes, timeScale changes only when a GameController exists and the game is
		// not paused, so a paused race stays paused. In every other scene, gaining focus sets
		// timeScale to 2 and losing focus sets it to 0, which freezes scaled time.
		string lvlName = Application.loadedLevelName;
		if(lvlName.Contains("select_vehicle") || lvlName.Contains("race_results") || lvlName.Contains("game_options"))
		{
			return;
		}//if
		if(lvlName.Contains("track_")  || lvlName.Contains("tutorial"))
		{
			if(GameController.GetInstance() != null && GameController.GetInstance().GameCurrentState != GameState.GamePaused)
			{
				if(focus)
				{
					AdjustTimeScale(Timer.RACE_TIME_SCALE);
				}
				else
				{
					AdjustTimeScale(0f);
				}//if-else
			}//if
		}//if
		else
		{
			if(focus)
			{
				AdjustTimeScale(2f);
			}
			else
			{
				AdjustTimeScale(0f);
			}//if-else
		}//if-else
	} // end OnFocusChange

	void AdjustTimeScale(float timeScale)
	{
		Time.timeScale = timeScale;
	}//AdjustTimeScale
	
	void ScheduleLocalNotification()
	{
	}//ScheduleLocalNotification
}
