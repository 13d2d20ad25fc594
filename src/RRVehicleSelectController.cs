/*
 * Runs the vehicle selection and customization screen. It builds a showroom car under a scene
 * holder, lets the player cycle cars, body kits, wheels, window tints and spoilers, and charges
 * in-game money to unlock locked items. Index fields per category feed the Change* methods, which
 * rebuild or re-skin the model, save a costume part only when nothing previewed is locked, and
 * refresh texts, price, overlays and buttons through SyncLockState. SyncSelectionState switches
 * tabs and drops unbought previews back to the saved costume. A camera mode hides the main UI,
 * saves a screenshot to persistent data and offers email, Twitter or Facebook sharing with a
 * one-time cash reward. Static PendingInfo carries the car, costume and tab across a trip to the
 * shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using RRPlugin;


/// <summary>
/// Members used here without a declaration, such as prefabGO, currentNav, navButtonList, isInit,
/// isTV and m_popupQueue, are inherited from UIBase, as are the navigation helpers AddNavButton,
/// SetNavBy, PushNavBy, PopNav and FindNextNav.
/// </summary>
public class RRVehicleSelectController : UIBase
{
    /*************************************** Members ***************************************/
	// Common GameObject
	
	private GameObject m_commonGO 		 = null;
	/// <summary>
	/// Layer roots found by path under prefabGO in Initialize. All later button lookups start from
	/// these, so renaming a child in the prefab makes Initialize throw when .gameObject is read
	/// from a null FindChild result.
	/// </summary>
	private GameObject m_ButtonLayerGO 	 = null;
	private GameObject m_panelsGO 		 = null;
	private GameObject m_TextLayerGO 	 = null;
	private GameObject m_BackGO 	 	 = null;
	private GameObject m_ContinueGO 	 = null;
	private GameObject m_PurchaseGO		 = null;
	/// <summary>
	/// Scene object named PLACE_HOLDER. It parents the car, its mirrored copy and the tarp, is spun
	/// by LateUpdate and swipes, is tweened by the wheel and spoiler tabs, and serves as the camera
	/// look-at point.
	/// </summary>
	private GameObject m_carHolder		 = null;
	private GameObject m_3dCamGO		 = null;
	private GameObject m_cameraLayer 	 = null;
	private GameObject m_shareBtn		 = null;
	private GameObject m_cameraGO		 = null;
	private GameObject m_colorGO		 = null;
	private GameObject m_upgradeGO		 = null;
	
	/// <summary>
	/// Two flare instances made in Initialize. UpdateLensflares moves them onto the headlight
	/// objects of the current car every LateUpdate.
	/// </summary>
	private GameObject m_lensflareL		= null;
	private GameObject m_lensflareR 	= null;	
	private GameObject m_headlightL		= null;
	private GameObject m_headlightR 	= null;
	
	/// <summary>
	/// Component on the 3D camera. OnPreloadDone writes the current car index into it once two
	/// preloads have reported.
	/// </summary>
	private IndexToFOV m_3dCamFov		= null;	
	
	
	/// <summary>
	/// Tab toggle buttons for the five customization states. SyncSelectionState turns exactly one
	/// of them ON, matching m_CurrentState.
	/// </summary>
	private UIStateToggleBtn m_VehicleBTN 		= null;	
	private UIStateToggleBtn m_StageBTN 		= null;	
	private UIStateToggleBtn m_WheelBTN			= null;	
	private UIStateToggleBtn m_WindowBTN		= null;
	private UIStateToggleBtn m_SpoilerBTN 		= null;	
	
	/// <summary>
	/// Gates the slide-in animations in SwitchToVehicleSelection and AnimateUI. SyncSelectionState
	/// and PlayMainUIWideInAnimation clear it after a state switch.
	/// </summary>
	private bool m_IsFirstPass		= false;
	/// <summary>
	/// True while the share popup is open. Update checks it together with the global popup state to
	/// stop swipe rotation under the popup.
	/// </summary>
	private bool m_IsPopupActive	= false;
	/// <summary>
	/// Cleared in ConfigButtons on TV devices. It selects the navigation graph without a camera
	/// button, and every later camera button SetActive call ANDs it in so the button stays hidden.
	/// </summary>
	private bool m_hasCameraBtn		= true;
	private bool m_isPostingScreenshot = false;
	
	/// <summary>
	/// Number of entries in the category shown on the current tab, set by each SwitchTo* method.
	/// The Prev/Next methods use it as the modulus for wrap-around.
	/// </summary>
	private int m_totalItem			= 0;	
	
	/// <summary>
	/// Currently previewed index per category. UpdateItems reloads the part indices from
	/// m_carCostume; the Prev/Next methods step them.
	/// </summary>
	private int m_CarIndex 			= 0;	
	private int m_StageIndex 		= 0;	
	private int m_WheelIndex 		= 0;	
	private int m_SpoilerIndex 		= 0;	
	private int m_WindowIndex		= 0;	
	
	/// <summary>
	/// Last index actually applied to the model. Starting at NO_INDEX (-1) guarantees the first
	/// Change* call sees a difference and builds or re-skins the car.
	/// </summary>
	private int m_PrevCarIndex 		= NO_INDEX;	
	private int m_PrevStageIndex 	= NO_INDEX;	
	private int m_PrevWheelIndex 	= NO_INDEX;	
	private int m_PrevSpoilerIndex 	= NO_INDEX;	
	private int m_PrevWindowIndex 	= NO_INDEX;	
	
	/// <summary>
	/// Item keys for the four body-kit stages and four spoilers of the current car, rebuilt by
	/// UpdateItems whenever the car index changes.
	/// </summary>
	private eItemKeys[] m_StageItemList 	= new eItemKeys[4];
	private eItemKeys[] m_SpoilerItemList 	= new eItemKeys[4];
	
	/// <summary>
	/// Each stat uses four bars in slots EMPTY, CARMAX, PREVIEW and FULL, filled by ConfigStats and
	/// indexed by UpdateBar through eUIBarType.
	/// </summary>
	private UIButton[] m_accelBars		= new UIButton[4];
	private UIButton[] m_brakeBars		= new UIButton[4];
	private UIButton[] m_handleBars		= new UIButton[4];
	private UIButton[] m_speedBars		= new UIButton[4];
	
	/// <summary>
	/// The showroom car and a vertically mirrored clone of it, scale y = -1, under the same holder.
	/// Colour and wheel changes are applied to both so they stay alike.
	/// </summary>
	private GameObject m_CurrentCarGO 		= null;
	private GameObject m_CurrentCarGOFlip 	= null;
	/// <summary>
	/// Lock overlay, shown by SyncLockState whenever any previewed part or colour is locked.
	/// </summary>
	private GameObject m_LockObject			= null;
	
	/// <summary>
	/// Active tab. CameraShots is entered only through SyncSelectionState, which stores the
	/// previous tab in m_lastStateToRestore first.
	/// </summary>
	private eVehicleSelectionState m_CurrentState   = eVehicleSelectionState.None;	
 	
	private eCarType m_carType = eCarType.car_tomahawk_600gt;
	/// <summary>
	/// Working costume being previewed. Parts are written to saved customization one at a time only
	/// while nothing is locked, or all together in OnPurchaseConfirm.
	/// </summary>
	private CarCostume m_carCostume;
	
	/// <summary>
	/// Item key of what the purchase flow will unlock. ChangeCar, ChangeCarStage, ChangeWheel and
	/// ChangeSpoiler set it for their category.
	/// </summary>
	private eItemKeys m_selectedItem = 0;
	private int m_selectedWindow     = 0;
	
	private SpriteText m_titleText		 = null;
	private SpriteText m_itemNameText	 = null;
	private SpriteText m_itemPriceText 	 = null;
	private SpriteText m_carInfoText	 = null;
	private UIButton   m_leftBtn		 = null;
	private UIButton   m_rightBtn		 = null;
	private UIButton 	m_upgrade		 = null;
	private UIButton	m_colorbtn		 = null;
	private UIButton	m_camerabtn		 = null;
	
	
	private GameObject m_accelTextRoot   	= null;
	private GameObject m_brakeTextRoot 		= null;
	private GameObject m_handleTextRoot  	= null;
	private GameObject m_speedTextRoot    	= null;
	
	private GameObject m_carTarp			= null;
	
	/// <summary>
	/// xOffSet is the off-screen start distance for slide-ins. simulationTime is the duration of
	/// those slides and of the camera-offset tween. camSimulation is the duration of holder
	/// rotations on the wheel and spoiler tabs.
	/// </summary>
	private float xOffSet = 20;
	private float simulationTime = 1;
	private float camSimulation = 2;
	
	/// <summary>
	/// Computed by UpdateSelectedItemCost and subtracted from the player's money in
	/// OnPurchaseConfirm.
	/// </summary>
	private int   m_selectedItemCost = 0;
	
	
	/***************************************************************************************/
	
	// Touch and Swipe 
	private Rect m_leftBtnRect 					= new Rect(0,0,0,0);
	/// <summary>
	/// Screen-space rectangles built in UpdateSwipeZone. Touches inside the arrow rects do not
	/// start a swipe, and m_swipeZone is whichever zone is active.
	/// </summary>
	private Rect m_rightBtnRect					= new Rect(0,0,0,0);
	/// <summary>
	/// m_swipeZoneNormal serves the main screen and m_swipeZoneNWide, twice as wide, serves camera
	/// mode; OnCamera and OnCameraBack swap between them.
	/// </summary>
	private Rect m_swipeZoneNormal 				= new Rect(0,0,0,0);
	private Rect m_swipeZoneNWide 				= new Rect(0,0,0,0);
	private Rect m_swipeZone					= new Rect(0,0,0,0);
	
	/// <summary>
	/// Idle spin rate passed to Transform.Rotate per second of frame time in LateUpdate, giving 6
	/// degrees per second.
	/// </summary>
	private float ROTATION_SPEED 				= 6;
	
	
	/// <summary>
	/// LateUpdate clamps the camera pitch to this range every frame.
	/// </summary>
	private float CAM_MIN_Y_ANGLE 				= 0;	
	private float CAM_MAX_Y_ANGLE 				= 30;
	
	private Transform m_camLookAt				= null;
	private Vector3 m_eulerAngles;
	private float m_camYAngle;
	
	/// <summary>
	/// Per-device camera offsets relative to the look-at point: x to the side, y up, and z as a
	/// distance, negated in LateUpdate so the camera sits behind. NORMAL is the browsing framing
	/// and CAP the capture framing.
	/// </summary>
	private Vector3 CAM_OFFSET_NORMAL_IPHONE		= new Vector3(1.3f, 1f, 15);
	private Vector3 CAM_OFFSET_NORMAL_IPHONE5	= new Vector3(0.92f, 1f, 14.21f);
	private Vector3 CAM_OFFSET_NORMAL_IPAD		= new Vector3(1.3f, 1f, 15);
	private Vector3 CAM_OFFSET_CAP_IPHONE		= new Vector3(0, 0.7f, 12);
	private Vector3 CAM_OFFSET_CAP_IPAD			= new Vector3(0,0.7f,12);
	 
	
	/// <summary>
	/// Swipe speeds multiply Time.deltaTime to form the SmoothDamp smoothing time in Update.
	/// Initialize copies the iPad or iPhone pair into SWIPE_VERT_SPEED and SWIPE_HORI_SPEED.
	/// </summary>
	private float SWIPE_VERT_SPEED_IPHONE		= 5;
	private float SWIPE_HORI_SPEED_IPHONE		= 15;
	
	private float SWIPE_VERT_SPEED_IPAD			= 10;
	private float SWIPE_HORI_SPEED_IPAD			= 30;
	
	/// <summary>
	/// Per-second decay rates for the finger deltas, applied with Lerp in LateUpdate.
	/// </summary>
	private float SMOOTHING_X 					= 2;
	private float SMOOTHING_Y 					= 2;
	
	/// <summary>
	/// Per-frame cap on touch delta in pixels before smoothing, so a fast flick turns the car at
	/// most 4 degrees and tilts the camera at most 2 degrees per frame.
	/// </summary>
	private float SWIPE_DELTA_X 					= 4;
	private float SWIPE_DELTA_Y 					= 2;
	
	/// <summary>
	/// Swipe state shared between Update, which writes it from touches, and LateUpdate, which
	/// decays it and applies it to the holder and camera pitch.
	/// </summary>
	private float fingerXdiff;
	private float fingerYdiff;
	private bool usingUserFinger;
	private float dumpSpeedX;
	private float dumpSpeedY;
	
	
	/***************************************************************************************/
	private Vector3 CAM_OFFSET_NORMAL 	= Vector3.zero;
	private Vector3 CAM_OFFSET_CAP 		= Vector3.zero;
	

	/// <summary>
	/// Live camera offset read by LateUpdate. The camera tweens overwrite it through
	/// updateFromValueX while they run.
	/// </summary>
	private float CAM_X_OFFSET 			= 1.3f;
	private float CAM_Y_OFFSET 			= 1f;
	private float CAM_Z_OFFSET 			= 1f;
    
	private float SWIPE_VERT_SPEED 		= 20;
	private float SWIPE_HORI_SPEED 		= 30;
	
	/// <summary>
	/// Local holder rotations tweened to on the wheel and spoiler tabs. The vulture car has its own
	/// spoiler angle.
	/// </summary>
	private static  Vector3 CAR_WHEEL_ROT 			= new Vector3(0,215,0);
	private static  Vector3 CAR_SPOILER_ROT 			= new Vector3(0,322.43f,0);
	private static  Vector3 CAR_SPOILER_VULTURE_ROT 	= new Vector3(0,209.3f,0);
	
	/***************************************************************************************/
	
	// Lite Version Text
	private SpriteText 			m_addonText			= null;
	
	/// <summary>
	/// Sentinel for "nothing applied yet" in the m_Prev*Index fields.
	/// </summary>
	private static int NO_INDEX  = -1 ;
	private static int FLASH_MEM_COUNT = 3;
	
	/***************************************************************************/
	// Setup for restoreMode
	/***************************************************************************/
	private struct PendingInfo
	{
		/// <summary>
		/// Static, so the values outlive this screen. OnGetMoreCash fills them before going to the
		/// shop and InitialSimulation reads them when the screen reloads. SyncSelectionState and
		/// every exit path clear isPending.
		/// </summary>
		public static bool isPending 			= false;
		public static int lastCar 				= 0;
		public static CarCostume lastCostume;
		public static eVehicleSelectionState lastState = eVehicleSelectionState.VehicleSelection;
	}

	/// <summary>
	/// OnTutorial sets these before leaving. Initialize puts the saved play mode back the next time
	/// this screen initializes.
	/// </summary>
	private static bool restoreMode = false;
	private static ePlayMode savedMode;
	/***************************************************************************/

	
	private SpriteText m_captureCarName  = null;
	/// <summary>
	/// Share popup root under the camera layer. Its children are shown and hidden with the "Hide"
	/// broadcast.
	/// </summary>
	private GameObject m_sharePopup = null;
	
	/// <summary>
	/// Logo child of the camera layer, shown while a screenshot is taken and hidden again when
	/// mediation reports valid.
	/// </summary>
	private GameObject m_screenShotDMOLogo =null;
    /// <summary>
    /// Set when leaving for another scene. OnPurchase returns early once it is true, so no purchase
    /// popup opens during the transition.
    /// </summary>
    private bool m_wasBackPressed =false;
	
    
    
    /// <summary>
    /// Per-car share flags, cleared in Awake. The Facebook flag is set after a rewarded post and
    /// makes OnSharePhotoFB refuse a second share of the same car.
    /// </summary>
    private bool[] m_arTwitterShares = new bool[(int)eCarType.qty];
    private bool[] m_arFacebookShares = new bool[(int)eCarType.qty];

    /// <summary>
    /// True while the share popup is open. OnGamePadOpen uses it to restore focus, and OnBack
    /// refuses to leave the scene while it is set.
    /// </summary>
    private bool localPopupIsActive = false;
    
    private GameObject m_lastSelectedGo = null;
    
    
    /// <summary>
    /// Tab that was active before camera mode, restored by PlayMainUIWideInAnimation.
    /// </summary>
    private eVehicleSelectionState m_lastStateToRestore;
    /// <summary>
    /// preloadCount is advanced by OnPreloadDone, which applies the car index to the camera from
    /// the second report on.
    /// </summary>
    private int unloadingCount = 0, preloadCount = 0;
    private bool doFacebookPostImageToFacebook = false;
	/// <summary>
	/// Set for the length of the capture coroutine. Update and LateUpdate return at once, so the
	/// car stops spinning and the camera holds still for the screenshot.
	/// </summary>
	private bool freezInput = false;
	/// <summary>
	/// Set by OnImageUploadTimeout so a late upload result does not show a second popup after the
	/// timeout one.
	/// </summary>
	private bool hasTimeout;
	private int m_cashGainAmount;
	/***************************************************************************/
    // init
	/***************************************************************************/
	public override void Awake()
    {
        // Resets the per-car share flags for every car type each time the screen is created.
        for(int i=0; i < (int)eCarType.qty ; i++)
        {
            m_arTwitterShares[i] = false;
            m_arFacebookShares[i] = false;
        }

        // Assigned before base.Awake() is called.
        prefabName = "SELECT_VEHICLE";
		base.Awake();
	}

	
	public override void Start () 
	{
		base.Start();
        // Plays the UI music with false as its argument and requests the banner ad once the base
        // start has run.
        UISoundController.Instance.PlayUIMusic(false);
        
        ShowBannerAd();
    }
	
	public override void Initialize()
	{
        // Opening this screen marks the player as having a car.
        GameManager.Instance.Player.SetHasCar(true);
        
        
        Debug.Log("override -> Initialize");
		base.Initialize();
	
		// Every path must exist in the prefab; a missing child throws here, because .gameObject is
		// read from the null lookup.
		m_commonGO 			= prefabGO.transform.FindChild("UICommonLayer").gameObject;
		m_ButtonLayerGO 	= prefabGO.transform.FindChild("UIButtonLayer").gameObject;
		m_panelsGO 	 		= prefabGO.transform.FindChild("UICommonLayer/UIStatsPanel").gameObject;
		m_TextLayerGO 		= prefabGO.transform.FindChild("UICommonLayer/UITextLayer").gameObject;
		m_BackGO 	 		= prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
		m_ContinueGO 	 	= prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
		m_PurchaseGO	 	= prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIPurchaseBtn").gameObject;
		m_LockObject		= prefabGO.transform.FindChild("UICommonLayer/UILocaked").gameObject;
        m_cameraLayer       = prefabGO.transform.FindChild("UIScreenShot").gameObject;
		
		// GameObject.Find only finds active scene objects, so the holder, the 3D camera and the
		// tarp must be active when Initialize runs.
		m_carHolder			= GameObject.Find("PLACE_HOLDER");
		m_3dCamGO			= GameObject.Find("3DCamera");
		m_carTarp			= GameObject.Find("CAR_TARP");

		
		 
		
		// The camera orbits the holder: LateUpdate adds its rotated offset to this transform's
		// position.
		m_camLookAt 		= m_carHolder.transform;
		
		m_3dCamFov			= m_3dCamGO.GetComponent<IndexToFOV>();
		
		// Parenting the tarp to the holder makes it turn with the car during idle spin and swipes.
		m_carTarp.transform.parent = m_carHolder.transform;
		
		
		// Walkaround 
		if( CONST.GAME_UI == UIType.UIIpad ||
			CONST.GAME_UI == UIType.UIIpadRetina ||
			CONST.GAME_UI == UIType.UIIphone5
		  )
		{
			// iPad, iPad retina and iPhone5 layouts use the faster iPad swipe speeds and the iPad
			// capture offset.
			SWIPE_VERT_SPEED    = SWIPE_VERT_SPEED_IPAD;
			SWIPE_HORI_SPEED	= SWIPE_HORI_SPEED_IPAD;
			
			
			// A 1136-pixel-wide screen gets the iPhone5 browsing offset; the other wide layouts
			// get the iPad one.
			if(Screen.width == 1136)
			{
				CAM_OFFSET_NORMAL 	= CAM_OFFSET_NORMAL_IPHONE5;
			}
			else
			{
				CAM_OFFSET_NORMAL 	= CAM_OFFSET_NORMAL_IPAD;
			}
			
			
			CAM_OFFSET_CAP		= CAM_OFFSET_CAP_IPAD;
			
			// Starting camera pose is copied from a marker object in the scene. Its euler x
			// becomes the initial pitch.
			Transform camTransform = GameObject.Find("ipad_0001_cam").transform;
			m_3dCamGO.transform.position = camTransform.position;
			m_3dCamGO.transform.rotation = camTransform.rotation;
			m_eulerAngles = camTransform.eulerAngles;
		}
		else
		{
			SWIPE_VERT_SPEED    = SWIPE_VERT_SPEED_IPHONE;
			SWIPE_HORI_SPEED	= SWIPE_HORI_SPEED_IPHONE;
			
			CAM_OFFSET_NORMAL 	= CAM_OFFSET_NORMAL_IPHONE;
			CAM_OFFSET_CAP		= CAM_OFFSET_CAP_IPHONE;
			
			
			Transform camTransform = GameObject.Find("Iphone_0001_cam").transform;
			
			m_3dCamGO.transform.position = camTransform.position;
			m_3dCamGO.transform.rotation = camTransform.rotation;
			m_eulerAngles = camTransform.eulerAngles;
		}
			
		
		// Pitch starts at the marker's x angle, and LateUpdate clamps it on the first frame. A
		// marker at 12 degrees stays at 12; one at 350 degrees is clamped to 30.
		m_camYAngle = m_eulerAngles.x;
		
		// The camera starts at the browsing framing; only the camera tweens move it toward
		// CAM_OFFSET_CAP.
		CAM_X_OFFSET = CAM_OFFSET_NORMAL.x;
		CAM_Y_OFFSET = CAM_OFFSET_NORMAL.y;
		CAM_Z_OFFSET = CAM_OFFSET_NORMAL.z;
		
        // Start Configuration Elements
        ConfigProfile();
        // Order matters. ConfigProfile sets m_titleText for SyncAdVisibility. ConfigButtons sets
        // the colour and camera buttons that ChangeCar touches. ConfigStats fills the bars
        // SyncStatsBar truncates. ConfigCameraLayer must run before InitialSimulation hides that
        // layer.
        ConfigButtons();
        ConfigStats();
        ConfigCameraLayer();
		 
		// Initialize Simulation 
		InitialSimulation();
		
		// Restore playmode
		if( restoreMode)
		{
			// Consumes the flag set by OnTutorial so the play mode is restored only once.
			restoreMode = false;
			GameManager.Instance.PlayMode = savedMode;
		}
		
		
		// The flares are created after InitialSimulation, so its UpdateLensflares call from
		// CreateNewCar finds both null and does nothing.
		m_lensflareL	= (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/InGame/carLensflare"));
		m_lensflareR	= (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/InGame/carLensflare"));
		
		
		SyncAdVisibility();
		
        // Startup popups run in sequence: each queued action either shows a popup or calls
        // NextPopup to move to the next one. The upgrade tip comes first, then any pending reward.
        m_popupQueue.Enqueue(new System.Action(CheckShowCarUpgradeTip));
        m_popupQueue.Enqueue(new System.Action(CheckPendingReward));
        NextPopup();
	}
    /*******************************************************************************************************/
    void CheckShowCarUpgradeTip()
    {
        // The first time, the tip is shown and the flag set to 1. The popup's callback names this
        // same method, so on dismissal it runs again, takes the else branch and advances the
        // queue.
        if (GAME_SETTINGS.ShowCarUpgradeTip == 0)
        {
            ItemDeselect();
            
            GAME_SETTINGS.ShowCarUpgradeTip = 1;
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tips"), Language.Get("tutorial_popup_upgrade_tip"), this, "CheckShowCarUpgradeTip");
        }
        else
        {
            NextPopup();
        }
    }
    /*******************************************************************************************************/
    
    protected override void OnEnableImpl()
    {
		// Every handler added here is removed in OnDisableImpl. The two lists must stay paired, or
		// a disabled screen keeps receiving share and ad events.
		PopUpController.onPopupDone += OnPopupDone;
		
		RRFacebook.OnFacebookLoginSuccessfulEvent +=  facebookLogin;
		RRFacebook.OnFacebookLoginFailedEvent 	  +=  facebookLoginFailed;
		
		RRTwitter.OnLoginSucceededEvent      += twitterLogin;
		RRTwitter.OnLoginFailedEvent         += twitterLoginFailed;
		RRTwitter.OnRequestDidFinishEvent    += twitterPost;
		RRTwitter.OnRequestDidFailEvent	     += twitterPostFailed;
		
		RRMail.OnEmailSharedSucceededEvent   +=	mailComposerFinished;
		RRMail.OnEmailSharedFailedEvent      +=	mailComposerFailed;
		 
		// Mapping the NGUI callback with RRController
		RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.BindOkEvent(OnItemSelect);
		RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
		RRInput.Instance.BindCancelEvent(OnBack);
		RRInput.Instance.BindDeviceBackEvent(OnBack);
        // The mediation controller may be absent, so its events are hooked only when the instance
        // exists; OnDisableImpl makes the same check.
        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent              += HandleUserReward;
            RRMediation.RRMediationController.INSTANCE.videoAdReadyEevent               += HandleVideoAdReady;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent       += HandleVideoAdFailed;
            RRMediation.RRMediationController.INSTANCE.offerRequestFinishedEevent       += HandleOfferWallFinished;
            RRMediation.RRMediationController.INSTANCE.offerRequestFailedEevent         += HandleOfferWallFailed;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent     += MediationController_videoAdRequestCancelledEvent;
            RRMediation.RRMediationController.INSTANCE.getBannerTypeForScene            += INSTANCE_getBannerTypeForScene;
        }
    }
    
    protected override void OnDisableImpl()
    {
		PopUpController.onPopupDone -= OnPopupDone;
		
		RRFacebook.OnFacebookLoginSuccessfulEvent 	-=   facebookLogin;
		RRFacebook.OnFacebookLoginFailedEvent 		-=   facebookLoginFailed;
		RRTwitter.OnLoginSucceededEvent   			-=   twitterLogin;
		RRTwitter.OnLoginFailedEvent      			-=   twitterLoginFailed;
		RRTwitter.OnRequestDidFinishEvent 			-=   twitterPost;
		RRTwitter.OnRequestDidFailEvent	  			-=   twitterPostFailed;
		
		RRMail.OnEmailSharedSucceededEvent -=	mailComposerFinished;
		RRMail.OnEmailSharedFailedEvent    -=	mailComposerFailed;
		
		
		// Reset Input
		RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.UnbindOkEvent(OnItemSelect);
		RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
		RRInput.Instance.UnbindCancelEvent(OnBack);
		RRInput.Instance.UnbindDeviceBackEvent(OnBack);
        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent              -= HandleUserReward;
            RRMediation.RRMediationController.INSTANCE.videoAdReadyEevent               -= HandleVideoAdReady;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent       -= HandleVideoAdFailed;
            RRMediation.RRMediationController.INSTANCE.offerRequestFinishedEevent       -= HandleOfferWallFinished;
            RRMediation.RRMediationController.INSTANCE.offerRequestFailedEevent         -= HandleOfferWallFailed;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent     -= MediationController_videoAdRequestCancelledEvent;
            RRMediation.RRMediationController.INSTANCE.getBannerTypeForScene            -= INSTANCE_getBannerTypeForScene;
        }
	}
	
    /// <summary>
    /// Answers the mediation controller's banner-size query. TV devices and the "960" resolution
    /// class get 728x90; everything else gets 320x50.
    /// </summary>
    RRMediation.eSceneAdSize INSTANCE_getBannerTypeForScene ()
    {
        if (isTV)
            return RRMediation.eSceneAdSize.BANNER_TYPE_728x90;

        if (CONST.GetResolutionText(UIType.UIInvalid) == "960")
            return RRMediation.eSceneAdSize.BANNER_TYPE_728x90;

        return RRMediation.eSceneAdSize.BANNER_TYPE_320x50;
    }  

	void SyncAdVisibility()
	{
		// With a mediation provider implemented on a non-TV device, the title text is hidden.
		if( RRPlugins.GetInstance().MediationController.IsImplemented() &&
            !isTV)
		{
			m_titleText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Base-class version of the banner query. Unlike the event handler above, it does not check
	/// isTV.
	/// </summary>
	protected override RRMediation.eSceneAdSize GetBannerTypeForScene ()
    {
        if(CONST.GetResolutionText(UIType.UIInvalid) == "960")
            return RRMediation.eSceneAdSize.BANNER_TYPE_728x90;
        
        return RRMediation.eSceneAdSize.BANNER_TYPE_320x50;
	}
    
    // for interstitial question popup
    void OnOpenAmazon()
    {
        // Popup callbacks are method names resolved as strings, so renaming OnAmazonMobile would
        // break the confirm button silently.
        PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnAmazonMobile");
    }
    
    void OnAmazonMobile()
    {
    }

    #region PopUp Checking Logic
    /********************************************************************************/
    // PopUp Checking Logic
    /********************************************************************************/
    void OnPopupDone()
    {
        // After any popup closes, focus returns to the screen only if a controller is active.
        if (RRInput.AnyActiveController())
        {   
            OnGamePadOpen();
        }
    }

    /// <summary>
    /// While the share popup is open, focus returns to the last selected share button; otherwise
    /// the base picks the next navigable item.
    /// </summary>
    protected override void OnGamePadOpen()
    {
        Debug.Log("localPopupIsActive: "+localPopupIsActive);
        if(localPopupIsActive)
        {
            SetNavBy(m_lastSelectedGo);
        }
        else
        {
            FindNextNav();
        }
    }

    /// <summary>
    /// The current item is handed to the base close only when it is not a tab toggle, so a focused
    /// tab keeps its toggle state when the gamepad goes away.
    /// </summary>
    protected override void OnGamePadClose()
    {   
        if(CanUseCaurrentNav)
        {
            UIStateToggleBtn button = currentNav.owner.GetComponent<UIStateToggleBtn>();

            if(button == null)
                base.OnGamePadClose();
        }
    }
    /********************************************************************************/
    #endregion 
    
    #region Input NGUI Callback
    /********************************************************************************/
    // Input Section
	void OnItemSelect()
	{
		// Triggers the focused item by sending its callback name with SendMessage, so every name
		// given to AddNavButton must match a method on this component.
		if( CanUseCaurrentNav && CanBeActiveNav() )
		{
			SendMessage(currentNav.callBack);
			return;
		}
	}
	
	void OnChangeNavigation(RRInput.eInputNavigation direction)
	{
        if (CanUseCaurrentNav && navButtonList.Count > 0 && CanBeActiveNav())
		{
            // Pressing Up from the camera button, colour button or left arrow, or from the right
            // arrow when the colour button is hidden and the camera is inactive, jumps straight to
            // the tab button of the current state instead of following the graph.
            if ((currentNav.callBack == "OnCamera" || currentNav.callBack == "OnColorChange" || currentNav.callBack == "OnLeftSelection" || (currentNav.callBack == "OnRightSelection" && m_colorbtn.IsHidden() && !m_camerabtn.gameObject.activeSelf)) && direction == RRInput.eInputNavigation.Up)
            {
                SetUIControlState(currentNav.owner, false);
                if (m_CurrentState == eVehicleSelectionState.VehicleSelection)
                    SetNavBy(m_VehicleBTN.gameObject);
                else if (m_CurrentState == eVehicleSelectionState.StageSelection)
                    SetNavBy(m_StageBTN.gameObject);
                else if (m_CurrentState == eVehicleSelectionState.WheelSelection)
                    SetNavBy(m_WheelBTN.gameObject);
                else if (m_CurrentState == eVehicleSelectionState.WindowTintSelection)
                    SetNavBy(m_WindowBTN.gameObject);
                else
                    SetNavBy(m_SpoilerBTN.gameObject);
                return;
            }
			// Neighbour lookup for the pressed direction from the navigation graph built in
			// ConfigButtons and ConfigCameraLayer.
			UIButtonNavigation navObject = GetNavigationObject(currentNav.owner, direction);
			
			if( navObject != null)
			{
				// Tab toggles keep their own ON/OFF look, so only a non-toggle item loses its
				// highlight when focus leaves it.
				UIStateToggleBtn button = currentNav.owner.GetComponent<UIStateToggleBtn>();
				
				if( button )
				{
				}
				else
				{
					SetUIControlState(currentNav.owner, false); 
				}
				
				
				currentNav = navObject;
				
				UIStateToggleBtn nextButton = currentNav.owner.GetComponent<UIStateToggleBtn>();
				
				if( nextButton )
				{
					// Moving from one tab toggle to another selects the new tab at once, so
					// Left/Right along the tab row switches categories without a confirm press.
					if(button)
					{
						// Only Onchange the VehicleSelection Button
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
				print("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
			}

            
		}
        else if (!PopUpController.INSTANCE.IsPopupActive(false))
        {
            // With no usable focus and no popup open, any direction press first finds something to
            // focus.
            FindNextNav();
        }
	}
	
	#endregion
    
	// 	Initial Config
    protected override void ConfigProfile()
	{
		// get and set profile 
		GameObject temp		= null;
		SpriteText	tempTxt = null;
		
		// Money is shown with group separators and no decimals ("N0"), for example 12345 as 12,345
		// in cultures that group with commas.
		temp = m_TextLayerGO.transform.FindChild("PROFILE_INFO/UITextCashValue").gameObject;
		tempTxt = temp.GetComponent<SpriteText>(); 
		tempTxt.Text = GameManager.Instance.Player.Money.ToString("N0");
		
		temp = m_TextLayerGO.transform.FindChild("PROFILE_INFO/UITextNameValue").gameObject;
		tempTxt = temp.GetComponent<SpriteText>(); 
		tempTxt.Text = GameManager.Instance.Player.Name;
		 
		m_titleText 		= m_TextLayerGO.transform.FindChild("UITitleText").gameObject.GetComponent<SpriteText>(); 
		m_itemNameText		= m_TextLayerGO.transform.FindChild("UICarNameText").gameObject.GetComponent<SpriteText>(); 
		m_itemPriceText 	= m_TextLayerGO.transform.FindChild("UICarPriceText").gameObject.GetComponent<SpriteText>();
		m_carInfoText		= m_TextLayerGO.transform.FindChild("UICarInfoText").gameObject.GetComponent<SpriteText>();
		
		m_addonText			= m_TextLayerGO.transform.FindChild("UITextAddup").gameObject.GetComponent<SpriteText>();
		// The cash-gain label stays hidden until UpdateCashGain shows it.
		m_addonText.Hide(true);
	}
	
	private void ConfigButtons()
	{
		GameObject temp		 = null;
        UIButton	tempBtn	 = null;
		UIStateToggleBtn	tempSelectBtn	 = null;
		
		// Buttons are wired by target object and method name string, so the string must match a
		// method below exactly.
		temp = m_ButtonLayerGO.transform.FindChild("UICarSelectBtn").gameObject;
		tempSelectBtn = temp.GetComponent<UIStateToggleBtn>();
		tempSelectBtn.scriptWithMethodToInvoke = this;
		tempSelectBtn.methodToInvoke	  	   = "OnVehicleChange";
		
		m_VehicleBTN = tempSelectBtn;
		
		temp = m_ButtonLayerGO.transform.FindChild("UIBodyKitsBtn").gameObject;
		tempSelectBtn = temp.GetComponent<UIStateToggleBtn>();
		tempSelectBtn.scriptWithMethodToInvoke = this;
		tempSelectBtn.methodToInvoke	  	   = "OnStageChange";
		
		m_StageBTN = tempSelectBtn;
        
        temp = m_ButtonLayerGO.transform.FindChild("UISpoilersBtn").gameObject;
		tempSelectBtn = temp.GetComponent<UIStateToggleBtn>();
		tempSelectBtn.scriptWithMethodToInvoke = this;
		tempSelectBtn.methodToInvoke	  	   = "OnSpoilerChange";
		
		m_SpoilerBTN = tempSelectBtn;
		
		
		temp = m_ButtonLayerGO.transform.FindChild("UITintColorBtn").gameObject;
		tempSelectBtn					  	   = temp.GetComponent<UIStateToggleBtn>();
		tempSelectBtn.scriptWithMethodToInvoke = this;
		tempSelectBtn.methodToInvoke	  	   = "OnWindowTintChange";
		
		m_WindowBTN = tempSelectBtn;
		
		temp = m_ButtonLayerGO.transform.FindChild("UIWheelsBtn").gameObject;
		tempSelectBtn = temp.GetComponent<UIStateToggleBtn>();
		tempSelectBtn.scriptWithMethodToInvoke = this;
		tempSelectBtn.methodToInvoke	  	   = "OnWheelChange";
		
		m_WheelBTN = tempSelectBtn;


        temp = m_ButtonLayerGO.transform.FindChild("UIChangeColorBtn").gameObject;
        m_colorbtn = temp.GetComponent<UIButton>();
        m_colorbtn.scriptWithMethodToInvoke                 = this;
        m_colorbtn.methodToInvoke                           = "OnColorChange";
        m_colorbtn.touchScaleFactor = new Vector3(2,2,1);

        m_colorGO = temp;



        temp = m_ButtonLayerGO.transform.FindChild("UICameraBtn").gameObject;
        m_camerabtn = temp.GetComponent<UIButton>();
        m_camerabtn.scriptWithMethodToInvoke = this;
        m_camerabtn.methodToInvoke = "OnCamera";
        m_camerabtn.touchScaleFactor = new Vector3(2, 2, 1);
        m_cameraGO = temp;

        // The camera button is hidden when neither mail nor Twitter sharing is enabled.
        if (!PluginDatabase.Instance.MailEnabled &&
            !PluginDatabase.Instance.TwitterEnabled)
        {
            m_cameraGO.SetActive(false);
        }

		// TV devices lose the camera button for the whole session: the flag chooses the graph
		// without it and keeps later SetActive calls false.
		if( RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV())
		{
			m_hasCameraBtn = false;
			m_cameraGO.SetActive(false);
		}


        
        temp = m_ButtonLayerGO.transform.FindChild("UIGetCashBtn").gameObject;
        tempBtn = temp.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnGetMoreCash";
        GameObject getCashBtnObj = temp;

        
        temp = m_ButtonLayerGO.transform.FindChild("UIMainLeftArrowBtn").gameObject;
        tempBtn = temp.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnLeftSelection";
		tempBtn.touchScaleFactor = new Vector3(2,2,1);
        
        m_leftBtn = tempBtn; 
        
        temp = m_ButtonLayerGO.transform.FindChild("UIMainRightArrowBtn").gameObject;
        tempBtn = temp.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnRightSelection";
		tempBtn.touchScaleFactor = new Vector3(2,2,1);
		
        m_rightBtn = tempBtn;

        Transform offerContainer = null;
        // Without an implemented mediation provider the LITE container is used and FULL hidden,
        // otherwise the reverse. The upgrade button is then looked up inside the chosen container.
        if (RRMediation.RRMediationController.INSTANCE == null || !RRMediation.RRMediationController.INSTANCE.IsImplemented())
        {
            offerContainer = m_ButtonLayerGO.transform.FindChild("LITE");
            RRUtils.TrySetChildActive(m_ButtonLayerGO, "FULL", false);
            
        }
        else
        {
            offerContainer = m_ButtonLayerGO.transform.FindChild("FULL");
            RRUtils.TrySetChildActive(m_ButtonLayerGO, "LITE", false);
            
        }

        temp = offerContainer.FindChild("UIPerfModsBtn").gameObject;
        tempBtn = temp.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnUpgrade";
		
        m_upgrade = tempBtn;   
        m_upgradeGO = temp;     
        
        
        temp = m_ButtonLayerGO.transform.FindChild("UIFreeExpBtn").gameObject;
        tempBtn = temp.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnFreeEXP";

        // The free-reward button is hidden without an implemented mediation provider that has
        // reward support. It is still added to the navigation graph below.
        if (RRMediation.RRMediationController.INSTANCE == null || !RRMediation.RRMediationController.INSTANCE.IsImplemented() || 
            !RRPlugins.GetInstance().MediationController.HasRewardSupport())
        {
            temp.SetActive(false);
        }
        GameObject rewardVideoBtnObj = temp;


        tempBtn                                         = m_BackGO.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnBack";

        tempBtn                                         = m_ContinueGO.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnContinue";
        
        tempBtn                                         = m_PurchaseGO.GetComponent<UIButton>();
        tempBtn.scriptWithMethodToInvoke                = this;
        tempBtn.methodToInvoke                          = "OnPurchase";
        
        // Each entry gives the button, four neighbour arrays for the four directions, the callback
        // name OnItemSelect sends, and the highlight actions. The third array of the camera button
        // holds the tab buttons, matching the Up shortcut in OnChangeNavigation.
        AddNavButton(m_ContinueGO,
                     new GameObject[] { m_BackGO },
                     null,
					 new GameObject[] { rewardVideoBtnObj, m_upgrade.gameObject, m_rightBtn.gameObject},
                     null,
                     "OnContinue",
                     NavigationAction.HighLightItem,
                     NavigationAction.HighLightItem);
        AddNavButton(m_PurchaseGO,
                    new GameObject[] { m_BackGO },
                    null,
					new GameObject[] { rewardVideoBtnObj, m_upgrade.gameObject, m_rightBtn.gameObject},
                    null,
                    "OnPurchase",
                    NavigationAction.HighLightItem,
                    NavigationAction.HighLightItem);
    
         AddNavButton(m_BackGO,
                      null,
                     new GameObject[] { m_ContinueGO, m_PurchaseGO },
					 new GameObject[] { getCashBtnObj, m_leftBtn.gameObject},
                      null,
                      "OnBack",
                      NavigationAction.HighLightItem,
                      NavigationAction.HighLightItem);

         // Two graphs are built: one that routes through the camera button and one that leaves it
         // out on devices without it.
         if( m_hasCameraBtn)
	     {
             AddNavButton(m_VehicleBTN.gameObject,
                          null,
                          new GameObject[] { m_StageBTN.gameObject },
                          null,
                          new GameObject[] { m_cameraGO, m_colorbtn.gameObject, m_rightBtn.gameObject },
                          "OnVehicleChange",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
        
        
	         AddNavButton(m_StageBTN.gameObject,
	                      new GameObject[] { m_VehicleBTN.gameObject },
	                      new GameObject[] { m_WheelBTN.gameObject },
	                      null,
	                      new GameObject[] { m_cameraGO, m_colorbtn.gameObject, m_rightBtn.gameObject },
	                      "OnStageChange",
	                      NavigationAction.HighLightItem,
	                      NavigationAction.HighLightItem);
        
	         AddNavButton(m_WheelBTN.gameObject,
                          new GameObject[] { m_StageBTN.gameObject },
                          new GameObject[] { m_WindowBTN.gameObject },
                          null,
                          new GameObject[] { m_cameraGO, m_colorbtn.gameObject, m_rightBtn.gameObject },
                          "OnWheelChange",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
	         AddNavButton(m_WindowBTN.gameObject,
                          new GameObject[] { m_WheelBTN.gameObject },
                          new GameObject[] { m_SpoilerBTN.gameObject },
                          null,
                          new GameObject[] { m_cameraGO, m_colorbtn.gameObject, m_rightBtn.gameObject },
                          "OnWindowTintChange",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
        
	         AddNavButton(m_SpoilerBTN.gameObject,
                          new GameObject[] { m_WindowBTN.gameObject },
                          null,
                          null,
                          new GameObject[] { m_cameraGO, m_colorbtn.gameObject, m_rightBtn.gameObject },
                          "OnSpoilerChange",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
		
             AddNavButton(m_cameraGO,
                          null,
                          new GameObject[] { m_colorbtn.gameObject },
						  new GameObject[] { m_VehicleBTN.gameObject,  m_StageBTN.gameObject, m_WheelBTN.gameObject, m_WindowBTN.gameObject, m_SpoilerBTN.gameObject },
						  new GameObject[] { m_rightBtn.gameObject },
                          "OnCamera",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
            
             AddNavButton(m_colorbtn.gameObject,
                          new GameObject[] { m_cameraGO, m_rightBtn.gameObject },
                          null,
                          new GameObject[] { m_VehicleBTN.gameObject, m_StageBTN.gameObject, m_WheelBTN.gameObject,  m_WindowBTN.gameObject,  m_SpoilerBTN.gameObject },
						  new GameObject[] { m_upgrade.gameObject},
                          "OnColorChange",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
             AddNavButton(m_rightBtn.gameObject,
                          new GameObject[] { m_leftBtn.gameObject},
                          new GameObject[] { m_colorbtn.gameObject },
                          new GameObject[] { m_cameraGO, m_colorbtn.gameObject},
                          new GameObject[] { m_upgrade.gameObject, m_ContinueGO, m_PurchaseGO},
                          "OnRightSelection",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
         }
         else // hide camera button
         {
	         AddNavButton(m_VehicleBTN.gameObject,
	                      null,
	                      new GameObject[] { m_StageBTN.gameObject },
	                      null,
						  new GameObject[] { m_colorbtn.gameObject, m_rightBtn.gameObject},
	                      "OnVehicleChange",
	                      NavigationAction.HighLightItem,
	                      NavigationAction.HighLightItem);
        
        
	         AddNavButton(m_StageBTN.gameObject,
	                      new GameObject[] { m_VehicleBTN.gameObject },
	                      new GameObject[] { m_WheelBTN.gameObject },
	                      null,
						  new GameObject[] { m_colorbtn.gameObject, m_rightBtn.gameObject},
	                      "OnStageChange",
	                      NavigationAction.HighLightItem,
	                      NavigationAction.HighLightItem);
        
	         AddNavButton(m_WheelBTN.gameObject,
	                      new GameObject[] { m_StageBTN.gameObject },
	                      new GameObject[] { m_WindowBTN.gameObject },
	                      null,
						  new GameObject[] { m_colorbtn.gameObject, m_rightBtn.gameObject},
	                      "OnWheelChange",
	                      NavigationAction.HighLightItem,
	                      NavigationAction.HighLightItem);
	         AddNavButton(m_WindowBTN.gameObject,
	                      new GameObject[] { m_WheelBTN.gameObject },
	                      new GameObject[] { m_SpoilerBTN.gameObject },
	                      null,
						  new GameObject[] { m_colorbtn.gameObject, m_rightBtn.gameObject},
	                      "OnWindowTintChange",
	                      NavigationAction.HighLightItem,
	                      NavigationAction.HighLightItem);
        
	         AddNavButton(m_SpoilerBTN.gameObject,
	                      new GameObject[] { m_WindowBTN.gameObject },
	                      null,
	                      null,
						  new GameObject[] { m_colorbtn.gameObject, m_rightBtn.gameObject},
	                      "OnSpoilerChange",
	                      NavigationAction.HighLightItem,
	                      NavigationAction.HighLightItem);

             AddNavButton(m_colorbtn.gameObject,
                          new GameObject[] { m_rightBtn.gameObject },
                          null,
                          new GameObject[] { m_VehicleBTN.gameObject, m_StageBTN.gameObject, m_WheelBTN.gameObject, m_WindowBTN.gameObject, m_SpoilerBTN.gameObject },
                          new GameObject[] { m_rightBtn.gameObject },
                          "OnColorChange",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
             AddNavButton(m_rightBtn.gameObject,
                          new GameObject[] { m_leftBtn.gameObject },
                          new GameObject[] { m_colorbtn.gameObject },
                          new GameObject[] { m_colorbtn.gameObject, m_VehicleBTN.gameObject, m_StageBTN.gameObject, m_WheelBTN.gameObject, m_WindowBTN.gameObject, m_SpoilerBTN.gameObject },
						  new GameObject[] { m_upgrade.gameObject, m_ContinueGO, m_PurchaseGO},
                          "OnRightSelection",
                          NavigationAction.HighLightItem,
                          NavigationAction.HighLightItem);
         }

        AddNavButton(m_leftBtn.gameObject,
                      null,
                      new GameObject[] { m_rightBtn.gameObject },
                      new GameObject[] { m_VehicleBTN.gameObject, m_StageBTN.gameObject, m_WheelBTN.gameObject, m_WindowBTN.gameObject, m_SpoilerBTN.gameObject },
                      new GameObject[] { getCashBtnObj, m_BackGO.gameObject },
                      "OnLeftSelection",
                      NavigationAction.HighLightItem,
                      NavigationAction.HighLightItem);

         AddNavButton(m_upgrade.gameObject,
                      new GameObject[] { getCashBtnObj, m_BackGO.gameObject},
                      null,
                      new GameObject[] { m_rightBtn.gameObject },
					  new GameObject[] { rewardVideoBtnObj, m_ContinueGO, m_PurchaseGO},
                      "OnUpgrade",
                      NavigationAction.HighLightItem,
                      NavigationAction.HighLightItem); 
         AddNavButton(getCashBtnObj,
                      null,
                      new GameObject[] { rewardVideoBtnObj, m_upgrade.gameObject},
                      new GameObject[] { m_leftBtn.gameObject },
                      new GameObject[] { m_BackGO.gameObject},
                      "OnGetMoreCash",
                      NavigationAction.HighLightItem,
                      NavigationAction.HighLightItem);
        AddNavButton(rewardVideoBtnObj,
                      new GameObject[] { getCashBtnObj},
                      null,
                      new GameObject[] { m_upgrade.gameObject, m_rightBtn.gameObject},
					  new GameObject[] { m_ContinueGO, m_PurchaseGO},
                      "OnFreeEXP",
                      NavigationAction.HighLightItem,
                      NavigationAction.HighLightItem);
	}
	
	// Stats
	private void ConfigStats()
	{
		
		// UpdateBar indexes these arrays by eUIBarType values, so the slot order filled here must
		// match that enum.
		m_accelBars[0] = m_panelsGO.transform.FindChild("ACCEL/EMPTY").gameObject.GetComponent<UIButton>();
		m_accelBars[1] = m_panelsGO.transform.FindChild("ACCEL/CARMAX").gameObject.GetComponent<UIButton>();
		m_accelBars[2] = m_panelsGO.transform.FindChild("ACCEL/PREVIEW").gameObject.GetComponent<UIButton>();
		m_accelBars[3] = m_panelsGO.transform.FindChild("ACCEL/FULL").gameObject.GetComponent<UIButton>();
		
		m_brakeBars[0] = m_panelsGO.transform.FindChild("BRAKE/EMPTY").gameObject.GetComponent<UIButton>();
		m_brakeBars[1] = m_panelsGO.transform.FindChild("BRAKE/CARMAX").gameObject.GetComponent<UIButton>();
		m_brakeBars[2] = m_panelsGO.transform.FindChild("BRAKE/PREVIEW").gameObject.GetComponent<UIButton>();
		m_brakeBars[3] = m_panelsGO.transform.FindChild("BRAKE/FULL").gameObject.GetComponent<UIButton>();
		
		m_handleBars[0] = m_panelsGO.transform.FindChild("HANDLING/EMPTY").gameObject.GetComponent<UIButton>();
		m_handleBars[1] = m_panelsGO.transform.FindChild("HANDLING/CARMAX").gameObject.GetComponent<UIButton>();
		m_handleBars[2] = m_panelsGO.transform.FindChild("HANDLING/PREVIEW").gameObject.GetComponent<UIButton>();
		m_handleBars[3] = m_panelsGO.transform.FindChild("HANDLING/FULL").gameObject.GetComponent<UIButton>();
		
		m_speedBars[0] = m_panelsGO.transform.FindChild("SPEED/EMPTY").gameObject.GetComponent<UIButton>();
		m_speedBars[1] = m_panelsGO.transform.FindChild("SPEED/CARMAX").gameObject.GetComponent<UIButton>();
		m_speedBars[2] = m_panelsGO.transform.FindChild("SPEED/PREVIEW").gameObject.GetComponent<UIButton>();
		m_speedBars[3] = m_panelsGO.transform.FindChild("SPEED/FULL").gameObject.GetComponent<UIButton>();
		
		m_accelTextRoot		= m_panelsGO.transform.FindChild("ACCEL/TEXT").gameObject;
		m_brakeTextRoot 	= m_panelsGO.transform.FindChild("BRAKE/TEXT").gameObject;
		m_handleTextRoot 	= m_panelsGO.transform.FindChild("HANDLING/TEXT").gameObject;
		m_speedTextRoot 	= m_panelsGO.transform.FindChild("SPEED/TEXT").gameObject;
	}
	
    private void ConfigCameraLayer()
    {
        GameObject temp		 = null;
        UIButton	tempBtn	 = null;

        // Logo shown only while a capture runs; PlayWindInForCapture turns it on.
        m_screenShotDMOLogo          = GameUtil.FindChildByName(m_cameraLayer, "UIDMC2");

        temp		 				 = m_cameraLayer.transform.FindChild("UIBackButton").gameObject;
		tempBtn						 = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke = this;
		tempBtn.methodToInvoke			 = "OnCameraBack";
		
		GameObject buttonBack = temp;
		
		temp						   = m_cameraLayer.transform.FindChild("UICaptureBtn").gameObject;
		tempBtn						   = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke = this;
		tempBtn.methodToInvoke			 = "OnCapture";
		
		GameObject buttonCapture = temp;
		
		temp						   = m_cameraLayer.transform.FindChild("UIShareBtn").gameObject;
		tempBtn						   = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke = this;
		tempBtn.methodToInvoke			 = "OnSharePhoto";
		
		
		GameObject buttonShare = temp;
	
		// Share Popup Routine

		temp										 = m_cameraLayer.transform.FindChild("UISharePopup/UIPanel/UIButtonLayer/UICloseBtn").gameObject;
		tempBtn										 = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke			 = this;
		tempBtn.methodToInvoke						 = "OnCloseSharePopup";
		tempBtn.touchScaleFactor = new Vector3(2,2,1);
		
		GameObject buttonCloseSharePopup = temp;
		
		temp				   = m_cameraLayer.transform.FindChild("UISharePopup/UIPanel/UIButtonLayer/UIFBBtn").gameObject;
		tempBtn				 = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke = this;
		tempBtn.methodToInvoke			 = "OnSharePhotoFB";
		
		// The Facebook share button is deactivated here whatever the settings, and no navigation
		// entry is added for it.
		temp.SetActive(false);
		GameObject buttonSharePhotoFb = temp;
		
        
		temp				   = m_cameraLayer.transform.FindChild("UISharePopup/UIPanel/UIButtonLayer/UITWBtn").gameObject;
		tempBtn				 = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke = this;
		tempBtn.methodToInvoke			 = "OnSharePhotoTW";
		
        // The Twitter button is disabled when Twitter sharing is off; it is still moved and added
        // to navigation.
        if (!RRPlugin.PluginDatabase.Instance.TwitterEnabled)
        {
			temp.SetActive(false);
        }
		
		// Move the Buttons
		Vector3 tempPos = temp.transform.localPosition;
		// The Twitter button is placed at local x 1.5 and the email button below at x -1.4,
		// keeping their y and z.
		temp.transform.localPosition = new Vector3(1.5f, tempPos.y, tempPos.z);

		GameObject buttonSharePhotoTw = temp;
		
		temp				   = m_cameraLayer.transform.FindChild("UISharePopup/UIPanel/UIButtonLayer/UIEmailBtn").gameObject;
		tempBtn				 = temp.GetComponent<UIButton>();
		tempBtn.scriptWithMethodToInvoke = this;
		tempBtn.methodToInvoke			 = "OnSharePhotoEmail";
		
        if (!RRPlugin.PluginDatabase.Instance.MailEnabled)
        {
			temp.SetActive(false);
        }
		
		// Move the Buttons
		tempPos = temp.transform.localPosition;
		temp.transform.localPosition = new Vector3(-1.4f, tempPos.y, tempPos.z);

        // Email sharing is unavailable on TV devices.
        if(RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV())
		{
			temp.SetActive(false);
		}
        
		GameObject buttonSharePhotoEmail = temp;
		
		m_sharePopup		                 = m_cameraLayer.transform.FindChild("UISharePopup").gameObject;
		
		m_captureCarName					 = m_cameraLayer.transform.FindChild("UICarNameText").GetComponent<SpriteText>();

        // The camera-layer graph links back, share and capture. The share-popup graph links close,
        // Twitter and email; OnSharePhoto pushes focus into it.
        AddNavButton(buttonBack, null, new GameObject[] { buttonShare, buttonCapture }, null, null, "OnCameraBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(buttonShare, new GameObject[] { buttonBack }, null, new GameObject[] { buttonCapture }, null, "OnSharePhoto", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(buttonCapture, new GameObject[] { buttonBack }, null, null, new GameObject[] { buttonShare }, "OnCapture", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(buttonCloseSharePopup, null, null, null, new GameObject[] { buttonSharePhotoEmail, buttonSharePhotoTw }, "OnCloseSharePopup", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(buttonSharePhotoTw, null, new GameObject[] { buttonSharePhotoEmail }, new GameObject[] { buttonCloseSharePopup }, null, "OnSharePhotoTW", NavigationAction.HighLightItem , NavigationAction.HighLightItem);
        AddNavButton(buttonSharePhotoEmail, new GameObject[] { buttonSharePhotoTw }, null, new GameObject[] { buttonCloseSharePopup }, null, "OnSharePhotoEmail", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }
	
    
    
    private void OnTutorial()
    {
        // Save Current Game Play Mode before change
        restoreMode = true;
        // The current play mode is saved so Initialize can restore it when this screen loads again
        // after the tutorial.
        savedMode = GameManager.Instance.PlayMode;
        PlaySoundById(UISound.SELECTION_SOUND);
        GameManager.Instance.PlayMode = ePlayMode.playmode_tutorial;
        StartCoroutine(LoadLevelByName(eGameState.gamestate_tutorial));
    }
	
	private void OnTutorialCancel()
	{
		if( RRInput.AnyActiveController() )
		{
			FindNextNav();	
		}
	}

	private void OnBack()
	{
        // The blockInput guard stops a second back press from starting another scene load.
        if(UIManager.instance.blockInput)
        {
            return;
        }
        
        if( PopUpController.INSTANCE.IsPopupActive(false) )
		{
            // Back closes an open popup instead of leaving: an info popup is completed with
            // OnDone, any other type cancelled with OnCancel.
            switch(PopUpController.INSTANCE.currentPopUp)
            {
                case PopupType.InfoPopup:
                        PopUpController.INSTANCE.OnDone();
                    break;
                default:
                        PopUpController.INSTANCE.OnCancel();
                    break;
            }
		}
		else if( m_CurrentState == eVehicleSelectionState.CameraShots )
        {
            // In camera mode, back returns to the customization tabs.
            OnCameraBack();
        }
		else if(!PopUpController.INSTANCE.IsPopupActive(false) && !localPopupIsActive)
        {   
            // Leaving blocks further input first, so no tap can run while the level loads.
            UIManager.instance.blockInput = true;
            
            PlaySoundById(UISound.BACK_SOUND);
            // PopulateVehicleSelectionPendingRequest
			PendingInfo.isPending = false;
            // Marks the exit so OnPurchase ignores presses during the transition.
            m_wasBackPressed = true;
            StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
        }
        else
        {
            // Back is refused while the share popup is open, with the locked sound as feedback.
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
	}
	
	private void OnContinue()
	{
        UIManager.instance.blockInput = true;
        
        PlaySoundById(UISound.SELECTION_SOUND);
		// PopulateVehicleSelectionPendingRequest
		PendingInfo.isPending = false;
		
		// Where Continue leads depends on the play mode: the tournament scene, the multiplayer
		// scene, or otherwise course selection.
		if( GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
		{
			StartCoroutine(LoadLevelByName(eGameState.gamestate_drift_battle));
		}
		else if(GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
		{
			StartCoroutine(LoadLevelByName(eGameState.gamestate_multiplayer));
		}
		else
		{
			StartCoroutine(LoadLevelByName(eGameState.gamestate_select_course));
		}
	}
	
	private void OnUpgrade()
	{
        // Marks the exit so a purchase popup cannot open while the upgrade scene loads.
        m_wasBackPressed = true;
        
        UIManager.instance.blockInput = true;
        
        PlaySoundById(UISound.SELECTION_SOUND);
		// PopulateVehicleSelectionPendingRequest
		PendingInfo.isPending = false;
		StartCoroutine(LoadLevelByName(eGameState.gamestate_perfmods));
	}
	
	private void OnVehicleChange()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		// A click on the active tab keeps the state and only sets its toggle back ON; a click on
		// another tab runs the full switch.
		if( m_CurrentState != eVehicleSelectionState.VehicleSelection)
		{
			SyncSelectionState(eVehicleSelectionState.VehicleSelection);
		}
		else
		{
			// Deselect the previous selected state button , but keep the 
			// current state untouch
			m_VehicleBTN.SetToggleState("ON");
		}
		
		
		// Discards any unbought colour preview by reloading the saved body and wheel colours onto
		// both models.
		ResetColors();
        // The colour button is hidden when anything is locked or the current car and body kit do
        // not allow colour changes.
        m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit));
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}
	private void OnStageChange()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		if( m_CurrentState != eVehicleSelectionState.StageSelection)
		{
			SyncSelectionState(eVehicleSelectionState.StageSelection);
		}
		else
		{
			m_StageBTN.SetToggleState("ON");
		}
		
        ResetColors();
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit));
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}
	
	private void OnWindowTintChange()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		if( m_CurrentState != eVehicleSelectionState.WindowTintSelection)
		{
			SyncSelectionState(eVehicleSelectionState.WindowTintSelection);
		}
		else
		{
			m_WindowBTN.SetToggleState("ON");
		}
		
		// Window tint and spoiler tabs have no colour option, so the colour button is always
		// hidden there.
		m_colorbtn.Hide(true);
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}
	private void OnWheelChange()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		// Turns the holder to the wheel viewing angle over camSimulation seconds on every click of
		// this tab. LateUpdate skips the idle spin on this tab, so the car stays at that angle.
		iTween.RotateTo(m_carHolder, iTween.Hash("rotation", CAR_WHEEL_ROT, "islocal", true, "time", camSimulation,"easeType", "linear"));
		
		
		if( m_CurrentState != eVehicleSelectionState.WheelSelection)
		{
			SyncSelectionState(eVehicleSelectionState.WheelSelection);
		}
		else
		{
			m_WheelBTN.SetToggleState("ON");
		}
		
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsWheelColorChangeable(m_selectedItem));
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}
	private void OnSpoilerChange()
	{
		PlaySoundById(UISound.NAVIGATION_SOUND);
		
		if( m_CurrentState != eVehicleSelectionState.SpoilerSelection)
		{
			// The spoiler angle is tweened only when entering the tab, and the vulture car uses
			// its own angle.
			if(m_carType == eCarType.car_vulture)
			{
				iTween.RotateTo(m_carHolder, iTween.Hash("rotation", CAR_SPOILER_VULTURE_ROT, "islocal", true, "time", camSimulation,"easeType", "linear"));
			}
			else
			{
				iTween.RotateTo(m_carHolder, iTween.Hash("rotation", CAR_SPOILER_ROT, "islocal", true, "time", camSimulation,"easeType", "linear"));
			}
			
			
			SyncSelectionState(eVehicleSelectionState.SpoilerSelection);
		}
		else
		{
			m_SpoilerBTN.SetToggleState("ON");
		}
		
		m_colorbtn.Hide(true);
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}
	
	
	private void SetCarBodyColor(int colorIndex)
	{
		// colorIndex must be within this car's Colors array; OnColorChange wraps it before
		// calling. The colour goes to both the main and the mirrored model under the "car" mask.
		Color targetColor = CAR_SPECS.GetCarSpecs(m_carType).Colors[colorIndex];
		CAR_CUSTOMIZATION.CustomizeMaskColor(ref m_CurrentCarGO, targetColor, "car" );
		CAR_CUSTOMIZATION.CustomizeMaskColor(ref m_CurrentCarGOFlip, targetColor, "car" );
	}
	
	private void SetWheelColor(int colorIndex)
	{
		// Wheel colours come from one shared table, so colorIndex must be below its length.
		Color targetColor = WHEEL_SPECS.GetWheelColors()[colorIndex];
		
		
		CAR_CUSTOMIZATION.CustomizeMaskColor(ref m_CurrentCarGO, targetColor, "wheel" );
		CAR_CUSTOMIZATION.CustomizeMaskColor(ref m_CurrentCarGOFlip, targetColor, "wheel" );
	}
	
	#region Locks Getters
	private bool IsCarLocked()
	{
		// A car's unlock key is 1 plus its index, for example index 4 gives key 5. UpdateItems
		// uses the same key as stage 0, so the basic stage is locked exactly when the car is.
		return UNLOCKING.IsLocked((eItemKeys)(1+m_CarIndex)); 
	}
	private bool IsSpoilerLocked()
	{
		// Uses the key list built by UpdateItems, so it needs m_SpoilerIndex in 0..3.
		return UNLOCKING.IsLocked(m_SpoilerItemList[m_SpoilerIndex]); 
	}
	
	private bool IsWheelLocked()
	{
		// Wheel unlock keys are 85 plus the wheel index, for example wheel 3 gives key 88;
		// ChangeWheel builds m_selectedItem the same way.
		return UNLOCKING.IsLocked((eItemKeys)(85 + m_WheelIndex)); 
	}
	
	private bool IsWindowLocked()
	{
		return UNLOCKING.IsWindowLocked(m_carType, m_WindowIndex); 
	}
	
	private bool IsStageLocked()
	{
		return UNLOCKING.IsLocked(m_StageItemList[m_StageIndex]); 
	}
	
	private bool IsCarColorLocked()
	{
		return UNLOCKING.IsCarColorLocked(m_carType, m_carCostume.bodyColor); 
	}
	
	private bool IsWheelColorLocked()
	{
		return UNLOCKING.IsWheelColorLocked(m_WheelIndex, m_carCostume.wheelColor); 
	}

	private bool IsColorLocked()
	{
		// Only the vehicle and stage tabs check the body colour and only the wheel tab checks the
		// wheel colour. Camera mode, window tint and spoiler tabs report no colour lock.
		switch(m_CurrentState)
		{
			case eVehicleSelectionState.CameraShots:break;
			case eVehicleSelectionState.VehicleSelection:
			case eVehicleSelectionState.StageSelection:return IsCarColorLocked();
			case eVehicleSelectionState.WheelSelection:return IsWheelColorLocked();
		}
		
		return false;
	}
	
	private bool IsLocked()
	{
		// True if any previewed part (car, spoiler, stage, wheel or window) is locked. Colour
		// locks are checked separately by IsColorLocked.
		if( IsCarLocked() ||
            IsSpoilerLocked() ||
            IsStageLocked() ||
            IsWheelLocked() ||
		  	IsWindowLocked())
		{
			return true;
		}

        return false;
	}
	
	#endregion
	
	
	private void OnColorChange()
	{
		PlaySoundById(UISound.EXTRA_SOUND);
		switch(m_CurrentState)
		{
			case eVehicleSelectionState.VehicleSelection:
			// Steps the body colour and wraps at the car's colour count: with 5 colours, index 4
			// becomes 5 and is reset to 0. The new colour is previewed at once but saved only when
			// neither the colour nor any part is locked.
			case eVehicleSelectionState.StageSelection:  	++m_carCostume.bodyColor;
										if(m_carCostume.bodyColor >= CAR_SPECS.GetCarSpecs(m_carType).Colors.Length)
										{
											m_carCostume.bodyColor = 0;
										}
							
										SetCarBodyColor(m_carCostume.bodyColor);
							
										// Trigger The Display Mode
										if( !IsColorLocked() && !IsLocked())
										{
											CAR_CUSTOMIZATION.SetCarColorIndex(m_carType, m_carCostume.bodyColor);
										}
							
										// Local Analytics part
										Dictionary<string, string> provider = new Dictionary<string, string>();
										provider.Add( eLocalyticsKey.FavoriteVehicleColor.ToString(), 
													  "BodyColorIndex_"+m_carCostume.bodyColor.ToString() );
										
										RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_carType], provider);
										break;
										
			// Steps the wheel colour through the shared table the same way. It is saved under a
			// per-wheel key, the enum name plus the wheel index, so wheel 3 stores "WheelColor3"
			// and each wheel remembers its own colour.
			case eVehicleSelectionState.WheelSelection:	++m_carCostume.wheelColor;
										if(m_carCostume.wheelColor >= WHEEL_SPECS.GetWheelColors().Length)
										{
											m_carCostume.wheelColor = 0;
										}
							
										SetWheelColor(m_carCostume.wheelColor);
							
										// Trigger The Display Mode
										if( !IsColorLocked() && !IsLocked())
										{
											CAR_CUSTOMIZATION.SetCarCostumePart( m_carType, 
																				 eCostumePart.WheelColor.ToString()+m_WheelIndex,
																				 m_carCostume.wheelColor
																				); 
										}
							
										// Local Analytics part
										Dictionary<string, string> provider2 = new Dictionary<string, string>();
										provider2.Add( eLocalyticsKey.FavoriteVehicleColor.ToString(), 
													  "WheelColorIndex_"+m_carCostume.wheelColor.ToString() );
										RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_carType], provider2);
										break;
		}
	
		// Recomputes the price, switches Continue and Purchase, and hides the camera while the
		// colour is still unbought.
		UpdateSelectedItemCost();
		SyncLockState();
		m_camerabtn.gameObject.SetActive(!IsLocked() && !IsColorLocked() && m_hasCameraBtn);
	}
	
	private void OnGetMoreCash()
	{
        // The current car, costume and tab go into PendingInfo so the screen reopens on the same
        // preview after the shop.
        UIManager.instance.blockInput = true;
        
		m_wasBackPressed = true;
		PlaySoundById(UISound.EXTRA_SOUND);
		// PopulateVehicleSelectionPendingRequest
		PendingInfo.isPending 		= true;
		PendingInfo.lastCar 		= m_CarIndex;
		PendingInfo.lastCostume		= m_carCostume;
		PendingInfo.lastState = m_CurrentState;
		
		StartCoroutine(LoadLevelByName(eGameState.gamestate_shop));

	}
	
	private void OnLeftSelection()
	{
		// A locked vulture can only be browsed on the vehicle tab; arrows on the other tabs play
		// the locked sound and change nothing.
		if( IsCarLocked() && m_carType == eCarType.car_vulture && m_CurrentState != eVehicleSelectionState.VehicleSelection)
		{
			PlaySoundById(UISound.LOCKED_UPGRADE);
			return;
		}
		
		PlaySoundById(UISound.CHANGE_SELECTION);
		
		switch(m_CurrentState)
		{
			case eVehicleSelectionState.VehicleSelection:	PrevVehicleSelection(); 	break;
			case eVehicleSelectionState.StageSelection: PrevStageSelection(); 		break;
			case eVehicleSelectionState.WheelSelection: PrevWheelSelection(); 		break;
			case eVehicleSelectionState.WindowTintSelection: PrevWindowSelection(); 		break;
			case eVehicleSelectionState.SpoilerSelection: PrevSpoilerSelection(); 	break;
		}
	}
	
	
	private void OnRightSelection()
	{
		if( IsCarLocked() && m_carType == eCarType.car_vulture && m_CurrentState != eVehicleSelectionState.VehicleSelection)
		{
			PlaySoundById(UISound.LOCKED_UPGRADE);
			return;
		}
		
		PlaySoundById(UISound.CHANGE_SELECTION);
		
		switch(m_CurrentState)
		{
			case eVehicleSelectionState.VehicleSelection: 	NextVehicleSelection(); 	break;
			case eVehicleSelectionState.StageSelection: NextStageSelection(); 		break;
			case eVehicleSelectionState.WheelSelection: NextWheelSelection(); 		break;
			case eVehicleSelectionState.WindowTintSelection: NextWindowSelection(); 		break;
			case eVehicleSelectionState.SpoilerSelection: NextSpoilerSelection(); 	break;
		}
	}
	
	private void UpdateSelectedItemCost()
	{
		// Compute for price first
		if(IsLocked())
		{
			// With the car itself locked, any tab other than the vehicle tab prices the car's
			// basic stage, so the car must be bought first.
			if(m_CurrentState != eVehicleSelectionState.VehicleSelection && IsCarLocked() )
			{
				m_selectedItemCost = UNLOCKING.STAGE_PRICE[m_carType][(int)eCarStage.CARSTAGE_BASIC];
			}
			else
			{
				switch(m_CurrentState)
				{
					// On the vehicle tab an owned car with a locked colour costs the body-colour
					// price; otherwise the car's basic-stage price.
					case eVehicleSelectionState.VehicleSelection:	if(!IsCarLocked() && IsColorLocked())
						 											m_selectedItemCost = UNLOCKING.BODYCOLOR_PRICE;
						 										else
																	m_selectedItemCost = UNLOCKING.STAGE_PRICE[m_carType][(int)eCarStage.CARSTAGE_BASIC];
                                                                break;
					// Spoiler prices come from a per-car table indexed by spoiler 0..3.
					case eVehicleSelectionState.SpoilerSelection:	m_selectedItemCost = UNLOCKING.SPOILER_PRICE[m_carType][(int)m_SpoilerIndex];	
                                                                    break;
					// On the stage tab an owned car and stage with a locked colour cost the
					// body-colour price; otherwise the price of the selected stage.
					case eVehicleSelectionState.StageSelection: 	if(!IsCarLocked() && !IsStageLocked() && IsColorLocked())
						 											m_selectedItemCost = UNLOCKING.BODYCOLOR_PRICE;
																	else
						 											m_selectedItemCost = UNLOCKING.STAGE_PRICE[m_carType][(int)m_StageIndex];
                                                                break;
					// Wheel prices are keyed by item key (85 plus wheel index). An owned wheel
					// with a locked colour costs the wheel-colour price instead.
					case eVehicleSelectionState.WheelSelection:     if(!IsWheelLocked() && IsWheelColorLocked())
						 											m_selectedItemCost = UNLOCKING.WHEELCOLOR_PRICE;
																	else
																	m_selectedItemCost = UNLOCKING.WHEEL_PRICE[m_selectedItem];	
                                                                break;
					case eVehicleSelectionState.WindowTintSelection:m_selectedItemCost = UNLOCKING.WINDOWCOLOR_PRICE;	
                                                                    break;
				}
			}
		}
		else // Lock Color
		{
			// With no part locked, only a colour lock sets a price. With nothing locked at all,
			// the previous value is left unchanged.
			if(IsColorLocked())
			{
				switch(m_CurrentState)
				{
					case eVehicleSelectionState.VehicleSelection:	
					case eVehicleSelectionState.StageSelection: 	m_selectedItemCost = UNLOCKING.BODYCOLOR_PRICE; break;
					case eVehicleSelectionState.WheelSelection: 	m_selectedItemCost = UNLOCKING.WHEELCOLOR_PRICE; break;
				}
			}
		}
	}
	
	private void OnPurchase()
    {
		// String Holder
		string confirmText = string.Empty; 
		
		// Ignored while a popup is open or after an exit has started.
		if( PopUpController.INSTANCE.IsPopupActive(false) ||
            m_wasBackPressed)
			return;
          
		PlaySoundById(UISound.SELECTION_SOUND);
		
		UpdateSelectedItemCost();
	
        // Desicion tree for prompting purchase  
		if(IsLocked())
		{
            // A locked vulture cannot be bought here; only an info popup is shown.
            if(m_carType == eCarType.car_vulture &&
            IsCarLocked())
            {
                PopUpController.INSTANCE.ShowInfoPopup(
                                                    Language.Get("text_locked"),
                                                    Language.Get("text_unlock_vulture"),
                                                    this);
            }
            else if( m_CurrentState != eVehicleSelectionState.VehicleSelection && IsCarLocked() )
			{
				// Buying a part of a locked car is offered as buying the car, at the basic-stage
				// price set by UpdateSelectedItemCost.
				PopUpController.INSTANCE.ShowYesNoPopup(
													Language.Get("popup_title_purchase_vehicle"),
													Language.Get("text_need_to_buy_car"), 
													this, 
													"OnPurchaseConfirm" ,
													null ,
													m_selectedItemCost,true);
			}
			else
			{
				switch(m_CurrentState)
				{
					case eVehicleSelectionState.VehicleSelection:		confirmText = "text_buy_car" ; 		break;
					case eVehicleSelectionState.SpoilerSelection:		confirmText = "text_buy_spoiler"; 	break;
					case eVehicleSelectionState.StageSelection: 		confirmText = "text_buy_bodykit"; 	break;
					case eVehicleSelectionState.WheelSelection: 		confirmText = "text_buy_wheel"; 	break;
					case eVehicleSelectionState.WindowTintSelection: 	confirmText = "text_buy_window"; 	break;
				}
				
				// Not enough money opens the purchase popup, whose callbacks lead to the shop or
				// back. For example 3000 money against a 5000 price gives -2000, which is below
				// zero.
				if(GameManager.Instance.Player.Money - m_selectedItemCost < 0)
				{
					PopUpController.INSTANCE.ShowPurchasePopup(this,"OnGetMoreCash", "OnGoToShopNo",  m_selectedItemCost);
				}
				else
				{
					PopUpController.INSTANCE.ShowYesNoPopup(
													Language.Get("pause_confirm"),
													Language.Get(confirmText), 
													this, 
													"OnPurchaseConfirm" ,
													null ,
													m_selectedItemCost,true);
				}
			}
		}
		// Lock Player Color
		else if(IsColorLocked())
		{
            // On the vehicle tab a vulture whose colour is locked also gets only the info popup.
            if(m_carType == eCarType.car_vulture &&
               m_CurrentState == eVehicleSelectionState.VehicleSelection)
            {
                PopUpController.INSTANCE.ShowInfoPopup(
                                                    Language.Get("text_locked"),
                                                    Language.Get("text_unlock_vulture"),
                                                    this);
            }
            else 

			if(GameManager.Instance.Player.Money - m_selectedItemCost < 0)
			{
				PopUpController.INSTANCE.ShowPurchasePopup(this,"OnGetMoreCash", "OnGoToShopNo",  m_selectedItemCost);
			}
			else
			{
				switch(m_CurrentState)
				{
					case eVehicleSelectionState.VehicleSelection:
					case eVehicleSelectionState.StageSelection: 	confirmText = "text_buy_car_color"; break;
					case eVehicleSelectionState.WheelSelection: 	confirmText = "text_buy_wheel_color"; break;
				}
				
				PopUpController.INSTANCE.ShowYesNoPopup(
													Language.Get("pause_confirm"),
													Language.Get(confirmText), 
													this, 
													"OnPurchaseConfirm" ,
													null,
													m_selectedItemCost,
													true);
			}
		}
		else
		{
			// Reached only when nothing is locked, which the buttons shown by SyncLockState
			// normally prevent.
			Debug.LogError("Potential Bug!!!!");
		} 
    }
	
	private void OnPurchaseConfirm()
	{
		// Unlocks what the confirmed popup offered, using the same decision order as OnPurchase.
		if(IsLocked())
		{
			if(m_CurrentState != eVehicleSelectionState.VehicleSelection && IsCarLocked() )
			{
				// Money is checked again here; when short, the purchase popup opens and nothing is
				// unlocked or charged.
				if(GameManager.Instance.Player.Money - m_selectedItemCost >= 0)
				{
					CAR_SPECS.UnlockCar(m_CarIndex);
                    
					PlaySoundById(UISound.PURCHASE_CONFIRM);
				}
				else
				{
					PopUpController.INSTANCE.ShowPurchasePopup(this,"OnGetMoreCash", "OnGoToShopNo",  m_selectedItemCost);
					return;
				}
			}
			else
			{
				switch(m_CurrentState)
				{
					case eVehicleSelectionState.VehicleSelection:
															// The vehicle tab unlocks the car by index, the
															// window tab unlocks the previewed tint for this
															// car, and the stage, wheel and spoiler tabs unlock
															// by m_selectedItem.
															CAR_SPECS.UnlockCar(m_CarIndex);
															break;
					case eVehicleSelectionState.WindowTintSelection:
															UNLOCKING.UnlockWindow(m_carType, (int)m_carCostume.windowColor);
															break;
					default:
															UNLOCKING.UnlockItem(m_selectedItem);
															break;
				}
                
				PlaySoundById(UISound.PURCHASE_CONFIRM);
			}
		}
		else if(IsColorLocked())
		{
			switch(m_CurrentState)
			{
				case eVehicleSelectionState.VehicleSelection:
				case eVehicleSelectionState.StageSelection: 	UNLOCKING.UnlockCarColor(m_carType, m_carCostume.bodyColor); break;
				case eVehicleSelectionState.WheelSelection: 	UNLOCKING.UnlockWheelColor(m_WheelIndex, m_carCostume.wheelColor); break;
			}
            
			PlaySoundById(UISound.PURCHASE_CONFIRM);
		}
        
		// The cost computed in OnPurchase is charged on every path that reaches here.
		GameManager.Instance.Player.Money -= m_selectedItemCost;
		
		GameManager.Instance.Player.SetCurrentCarIndex(m_CarIndex);
		
		// Wrap Up for upgrades
		CarCostume playerCarCostume = CAR_CUSTOMIZATION.GetCarCostume(m_carType);
		// Parts still locked after the purchase are replaced by their saved values before the
		// costume is stored, so a preview mixing bought and unbought parts saves only owned ones.
		// Buying a body kit while previewing a locked wheel keeps the saved wheel and its colour.
		CarCostume tempMyCar		= m_carCostume;
		
		if(IsCarLocked())
			Debug.LogError("Impossible to get here with locked car.");
		if(IsWheelLocked())
		{
			tempMyCar.wheel 				= playerCarCostume.wheel;
			tempMyCar.wheelColor			= playerCarCostume.wheelColor;
		}
		if(IsStageLocked())
		{
			tempMyCar.bodyKit 				= playerCarCostume.bodyKit;
			tempMyCar.bodyColor 			= playerCarCostume.bodyColor;
		}
		if(IsSpoilerLocked())
		{
			tempMyCar.spoiler				= playerCarCostume.spoiler;	
		}
		if(IsWindowLocked())
		{
			tempMyCar.windowColor			= playerCarCostume.windowColor;
		}
		if(IsCarColorLocked())
		{
			tempMyCar.bodyColor				= playerCarCostume.bodyColor;	
		}
		if(IsWheelColorLocked())
		{
			tempMyCar.wheelColor 			= playerCarCostume.wheelColor;	
		}
		
		CAR_CUSTOMIZATION.SetCarCostume(m_carType, tempMyCar);

		SyncLockState();
		ConfigProfile();
        
		// The colour button stays hidden while anything is locked, on the tint and spoiler tabs,
		// and wherever the car, kit or wheel does not allow colour changes.
		m_colorbtn.Hide(IsLocked() || m_CurrentState == eVehicleSelectionState.WindowTintSelection || 
						m_CurrentState == eVehicleSelectionState.SpoilerSelection ||
			            ( ( m_CurrentState == eVehicleSelectionState.VehicleSelection || m_CurrentState == eVehicleSelectionState.StageSelection ) && !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit) ) || 
		                (m_CurrentState == eVehicleSelectionState.WheelSelection && !CAR_SPECS.IsWheelColorChangeable(m_selectedItem)));
		
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
		
		// Only Do this when vehicle is free
		if( !IsLocked() )
		{
			// Once everything is owned, the price text gives way to the "available" label.
			m_carInfoText.Hide(false);
			m_itemPriceText.Hide(true);
			m_carInfoText.Text = Language.Get("text_available");
		}
		
		if( RRInput.AnyActiveController() )
		{
			ItemDeselect();	
			FindNextNav();
		}	
	}
	
	private void OnCamera()
	{
		PlaySoundById(UISound.EXTRA_SOUND);
		// A locked preview cannot be photographed; pressing the camera button starts the purchase
		// flow instead.
		if( !IsLocked() )
		{   
            if(RRMediation.RRMediationController.IsVaild())
            {
                m_screenShotDMOLogo.SetActive(false);
            }
            
			// Input is blocked while switching; PlayCameraWideInAnimation clears the block.
			UIManager.instance.blockInput = true;
			// Camera mode uses the double-width swipe zone.
			m_swipeZone = m_swipeZoneNWide;		
			// Tweens the live camera offset from the browsing framing to the capture framing over
			// simulationTime seconds. Each step calls updateFromValueX, and LateUpdate places the
			// camera from the result.
			iTween.ValueTo(gameObject, iTween.Hash("from",CAM_OFFSET_NORMAL,"to",CAM_OFFSET_CAP,"onupdatetarget",gameObject,"onupdate","updateFromValueX","time",simulationTime,"easetype","linear"));
			SyncSelectionState(eVehicleSelectionState.CameraShots);
		}
		else
		{
            OnPurchase();
		}
	}
	
	private void OnCameraBack()
	{
		// Leaving camera mode shows the banner again and clears both popup flags so swiping and
		// back work as before.
		ShowBannerAd();
		localPopupIsActive = false;
		m_IsPopupActive = false;
		Debug.Log("OnCameraBack");
        PlaySoundById(UISound.OVERLAY_CLOSE);
		m_swipeZone = m_swipeZoneNormal;
		// Tweens the offset back to the browsing framing, the reverse of OnCamera.
		iTween.ValueTo(gameObject, iTween.Hash("from",CAM_OFFSET_CAP,"to",CAM_OFFSET_NORMAL,"onupdatetarget",gameObject,"onupdate","updateFromValueX","time",simulationTime,"easetype","linear"));
		// Restores the main layers and the tab stored in m_lastStateToRestore.
		PlayMainUIWideInAnimation();
		
		if(RRInput.AnyActiveController())
		{
			FindNextNav();
		}
	}
	
	private void updateFromValueX(Vector3 value)
	{
		// iTween "onupdate" target: copies the tweened vector into the offsets LateUpdate reads.
		CAM_X_OFFSET		= value.x;
		CAM_Y_OFFSET		= value.y;
		CAM_Z_OFFSET		= value.z;
	}
	
	private void OnCapture()
	{
		PlayWindInForCapture();
	}
	
	private void OnSharePhoto()
	{
		localPopupIsActive = true;
		PlaySoundById(UISound.EXTRA_SOUND);
		m_IsPopupActive = true;
		// Shows every child of the share popup, then hides the bottom body text again.
		m_sharePopup.BroadcastMessage("Hide",false, SendMessageOptions.DontRequireReceiver);
		m_sharePopup.transform.FindChild("UIPanel/UITextLayer/UITextBodyBottom").gameObject.SetActive(false);
		
		localPopupIsActive = true;

		if(RRInput.AnyActiveController())
		{
			// Gamepad focus goes to the first enabled share option (email, then Twitter), else to
			// the close button. PushNavBy saves the previous focus for PopNav.
			if( PluginDatabase.Instance.MailEnabled )
			{
				PushNavBy(m_sharePopup.transform.FindChild("UIPanel/UIButtonLayer/UIEmailBtn").gameObject);
			}
			else if(PluginDatabase.Instance.TwitterEnabled)
			{
				PushNavBy(m_sharePopup.transform.FindChild("UIPanel/UIButtonLayer/UITWBtn").gameObject);
			}
			else
			{
				PushNavBy(m_sharePopup.transform.FindChild("UIPanel/UIButtonLayer/UICloseBtn").gameObject);
			}
		}
	}
	
	private void OnCloseSharePopup()
	{
		localPopupIsActive = false;
		Debug.Log("OnCloseSharePopup");
		m_IsPopupActive = false;
		m_sharePopup.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
		localPopupIsActive = false;
		
		if(RRInput.AnyActiveController())
		{
			// Pairs with the PushNavBy in OnSharePhoto, returning focus to the camera layer.
			PopNav();	
		}
	}
	
	// Handling Email Sharing
	private void OnSharePhotoEmail()
	{
		PlaySoundById(UISound.EXTRA_SOUND);
		
		if( RRInput.AnyActiveController() )
		{
			ItemDeselect();
			PopNav();	
		}
	
		// Image path
		string path = Application.persistentDataPath+"/"+m_carType.ToString()+".png";

		// Same file CapturePhoto writes: persistentDataPath plus the car type name and ".png".
		// Without a capture of this car nothing is sent and only a log line is written.
		if(System.IO.File.Exists(path))
		{
			string message = Language.Get("social_email_subject_android");
			// The message body has the email app link inserted into the localized text.
			RRPlugins.GetInstance().Mail.ShareImagePost(message, string.Format( Language.Get("social_image_post_msg"), CONST.EmailAppURL) , path, string.Empty);
		}
		else
		{
			Debug.Log("File Doesn't Exist: "+path);
		}
		
		m_IsPopupActive = false;
		m_sharePopup.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);	
	}
	
	
	void mailComposerFinished()
	{
		// The email share count goes to analytics before the success popup.
		Dictionary<string, string> provider = new Dictionary<string, string>();
		     provider.Add( eLocalyticsKey.EmailShare.ToString(), "EmailShare_Count");	
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Vehicle_Snapshot.ToString(), provider);
		
		PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_sucess"),
												Language.Get("text_image_post_success"), 
												this);
	}
	
	void mailComposerFailed( string error)
	{
		// The yes/no popup retries by calling OnSharePhotoEmail again.
		PopUpController.INSTANCE.ShowYesNoPopup(
												Language.Get("text_problem"),
												Language.Get("text_problem_image_sharing"), 
												this, 
												"OnSharePhotoEmail");
	}
	
	// Handling Facebook Sharing
	private void OnSharePhotoFB()
	{
		// Only one Facebook share per car per visit to this screen; further presses play the
		// locked sound.
		if(m_arFacebookShares[(int)m_carType])
		{
			PlaySoundById(UISound.LOCKED_UPGRADE);
			return;
		}

        PlaySoundById(UISound.EXTRA_SOUND);
		
		if( RRInput.AnyActiveController() )
		{
			ItemDeselect();
			PopNav();	
		}
			
		// Facebook Screenshot
		if(RRPlugins.GetInstance().Facebook.IsSessionValid())
		{
			// With a valid session the post starts at once.
			postImageToFacebook();
		}
		else
		{
			// Without a session, login is requested with the email read permission. facebookLogin
			// only logs, so the user presses share again after logging in.
			string[] permissions = {"email"};
			RRPlugins.GetInstance().Facebook.LoginWithReadPermissions(permissions);
		}
				
		m_IsPopupActive = false;
		m_sharePopup.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);	
	}
	
	private void OnSharePhotoTW()
	{	
		PlaySoundById(UISound.EXTRA_SOUND);
		
		if( RRInput.AnyActiveController() )
		{
			ItemDeselect();
			PopNav();	
		}
			
		// Image path
		string path = Application.persistentDataPath+"/"+m_carType.ToString()+".png";
		
		// Perform Twitter Sharing
		if(RRPlugins.GetInstance().Twitter.IsLoggedIn())
		{
			// Input stays locked with an uploading popup until twitterPost or twitterPostFailed
			// clears it.
			if(System.IO.File.Exists(path))
			{
				UIManager.instance.LockInput();
                PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_uploading_title"),
						 							    Language.Get("text_uploading_body"),
						 								null,
														null,
														true);
				
			    RRPlugins.GetInstance().Twitter.PerformImagePostRequest(string.Format( Language.Get("social_image_post_msg"), CONST.TwitterAppURL) ,path);
			}
			else
			{
				Debug.Log("File Doesn't Exist: "+path);
			}
		}
		else
		{
            // Without a login, only the login is started. twitterLogin posts the screenshot when
            // it succeeds.
            RRPlugins.GetInstance().Twitter.Login();
		}
		
		m_IsPopupActive = false;
		m_sharePopup.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);		
	}
	
	/* Facebook Implementation */
    void facebookLogin()
    {
        Debug.Log("Successfully logged in to Facebook");
    }
    
    void facebookLoginFailed()
    {
        UIManager.instance.ClearInputLock();
    }
    
    void facebokDialogCompleted()
    {
        Debug.Log("facebokDialogCompleted");
    }
    
    void facebookDialogDidntComplete()
    {
        Debug.Log("facebookDialogDidntComplete");
    }
	
	void postImageToFacebook()
	{
		// Image path
		string path = Application.persistentDataPath+"/"+m_carType.ToString()+".png";

		if(System.IO.File.Exists(path))
        {
			// Input lock and activity view stay on until the result arrives or
			// OnImageUploadTimeout fires.
			UIManager.instance.LockInput();
            RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 10);
			
			PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_uploading_title"),
																							   Language.Get("text_uploading_body"),
					 									   									null,
																								null,
																								true);
			// The file is read into a texture and handed straight to textureLoaded in the same
			// call.
			textureLoaded(Prime31.EtceteraAndroid.textureFromFileAtPath(path));
        }
        else
        {
            Debug.Log("File Doesn't Exist: "+path);
        }
	}
	
	/// <summary>
	/// Static, so it is shared by every instance; onImagePost destroys it and clears the field.
	/// </summary>
	private static Texture2D m_lastTakenTexture = null;
	
	public void textureLoaded(Texture2D texture)
	{
        m_lastTakenTexture = texture;
        print( "Image size : " + texture.width + "x" + texture.height );
        UploadImageToFacebook();
    }
    
    public void textureLoadFailed(string error)
    {
        print( "textureLoadFailed: " + error );
    }

	private void UploadImageToFacebook()
    {
        // Cleared before each upload so onImagePost can tell a result that arrived before the
        // timeout.
        hasTimeout = false;
		byte[] saveData = m_lastTakenTexture.EncodeToPNG();
        // Invoke counts scaled time, so the delay is multiplied by timeScale to give
        // IMAGE_UPLOAD_TIME in real seconds. For example, at timeScale 0.5 and 20 seconds, Invoke
        // waits 10 scaled seconds, which is 20 real ones.
        Invoke("OnImageUploadTimeout", CONST.IMAGE_UPLOAD_TIME * Time.timeScale);
    }
	
	private void onImagePost( string error, object result)
	{
        localPopupIsActive = false;
		// Stops the pending timeout and frees the texture before anything else, whether the post
		// succeeded or not.
		CancelInvoke("OnImageUploadTimeout");
		Destroy(m_lastTakenTexture);
		m_lastTakenTexture = null;
		System.GC.Collect();
		
        UIManager.instance.ClearInputLock();
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
        
        // After a timeout the timeout popup has already been shown, so the late result is not
        // reported.
        if(!hasTimeout)
        {
    		if( error != null )
    		{
                Debug.LogError(error);
                PopUpController.INSTANCE.ShowYesNoPopup( Language.Get("text_problem"),
                                                         Language.Get("text_problem_image_sharing"),
                                                         this,
                                                         "OnSharePhotoFB");
    		}
    		else
    		{
    			Dictionary<string, string> provider = new Dictionary<string, string>();
    			provider.Add( eLocalyticsKey.FacebookShare.ToString(), "FacebookShare_Count");	
    			RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Vehicle_Snapshot.ToString(), provider);
    			
    			// The share reward is paid once across Facebook and Twitter, because both check
    			// and set the same GAME_SETTINGS flag.
    			if( !GAME_SETTINGS.GotShareImageReward )
    			{
					
					m_arFacebookShares[(int)m_carType] = true;
    				GAME_SETTINGS.GotShareImageReward = true;
					UpdateCashGain( GAME_SETTINGS.SHARE_IMAGE_REWARD ) ;
					ConfigProfile();
    				PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_reward"),
                        											string.Format( Language.Get("record_share_image_reward"), GAME_SETTINGS.SHARE_IMAGE_REWARD) ,
                        											null);					
    				
    				Dictionary<string, string> providerR = new Dictionary<string, string>();
    				providerR.Add( eLocalyticsKey.Rewards.ToString(), GAME_SETTINGS.SHARE_IMAGE_REWARD.ToString());	
    				RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Vehicle_Snapshot.ToString(), providerR);
    			}
    			else
    			{
    				PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_sucess"),
                        											Language.Get("text_image_post_success"), 
                        											null);					
    			}
    		}
        }
	}
	
    
	private void OnImageUploadTimeout()
	{
		if( RRInput.AnyActiveController() )
		{
			FindNextNav();	
		}

        // Marks the upload as timed out so a late onImagePost skips its popups, then releases the
        // input lock and activity view.
        hasTimeout = true;
		UIManager.instance.ClearInputLock();
		RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
		
		PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_problem"),
												Language.Get("text_problem_image_sharing"), 
												null);
	}
	
	
	
	
	
	
	

	/* Twitter Implemetation */
	void twitterLogin(string username)
	{
		Debug.Log("Successfully logged in to Twitter");
		
        // After a successful login the screenshot is posted at once with the same message and path
        // as OnSharePhotoTW.
        UIManager.instance.LockInput();
		PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_uploading_title"),
						 						Language.Get("text_uploading_body"),
						 						null,
												null,
												true);
        RRPlugins.GetInstance().Twitter.PerformImagePostRequest(string.Format( Language.Get("social_image_post_msg"), CONST.TwitterAppURL), Application.persistentDataPath+"/"+m_carType.ToString()+".png");
    }
    
    void twitterLoginFailed(string error)
    {
        Debug.Log("Twitter login failed: " + error);
        
        if( RRInput.AnyActiveController() )
		{
			FindNextNav();	
		}
    }

    void twitterPost(object result)
    {
        Debug.Log("requestSucceededEvent");
		
		Dictionary<string, string> provider = new Dictionary<string, string>();
		provider.Add( eLocalyticsKey.TwitterShare.ToString(), 
					 "TwitterShare_Count");	
		Prime31.FlurryAnalytics.logEvent( eLocalyticsEventTag.Vehicle_Snapshot.ToString(), provider);
		
		UIManager.instance.ClearInputLock();
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
		
		// First successful share pays the one-time reward. The popup and analytics show the amount
		// after ApplyCashBonus.
		if( !GAME_SETTINGS.GotShareImageReward )
		{
			GAME_SETTINGS.GotShareImageReward = true;
			UpdateCashGain( GAME_SETTINGS.SHARE_IMAGE_REWARD ) ;
			ConfigProfile();
			int reward = PlayerProfile.ApplyCashBonus(GAME_SETTINGS.SHARE_IMAGE_REWARD);
			PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_reward"),
															string.Format( Language.Get("record_share_image_reward"), reward) , 
															null);					
			
			Dictionary<string, string> providerR = new Dictionary<string, string>();
			providerR.Add( eLocalyticsKey.Rewards.ToString(), 
						   reward.ToString());	
			Prime31.FlurryAnalytics.logEvent( eLocalyticsEventTag.Vehicle_Snapshot.ToString(), providerR);
		}
		else
		{
			PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_sucess"),
													Language.Get("text_image_post_success"),
													null);					
		}
    }
    
    void twitterPostFailed(string error)
    {
		Debug.Log("Twitter post failed: " + error);
		
		if( RRInput.AnyActiveController() )
		{
			FindNextNav();	
		}
		
        UIManager.instance.ClearInputLock();
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
		
		// The yes/no popup retries through OnSharePhotoTW.
		PopUpController.INSTANCE.ShowYesNoPopup( Language.Get("text_problem"),
                                                 Language.Get("text_problem_image_sharing"),
                                                 this,
                                                 "OnSharePhotoTW");
    }
    // Update Related
    
    private void UpdateCashGain(int amount)
	{
		PlaySoundById(UISound.CASH_GAIN);
		
		m_cashGainAmount = amount;
		
		m_addonText.Hide(false);
		
		// The cash bonus is applied both to the "+amount" label and to the money credited.
		m_addonText.Text = "+" + PlayerProfile.ApplyCashBonus(m_cashGainAmount).ToString("N0");
		GameManager.Instance.Player.Money += PlayerProfile.ApplyCashBonus(m_cashGainAmount);
		// The label is hidden after 3 seconds and the profile texts redrawn with the new balance.
		Invoke("HideCashGain",3);
	}
	
	void HideCashGain()
	{
		m_addonText.Hide(true);
		
		ConfigProfile();
	}

	private void InitialSimulation()
	{
		
		// Lock overlay and camera layer start hidden; SyncLockState and OnCamera show them when
		// needed.
		m_LockObject.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
		m_cameraLayer.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
	
		// PopulateVehicleSelectionPendingRequest
		eVehicleSelectionState initialState = eVehicleSelectionState.VehicleSelection;
		
		// If we are pending, then required last-state confirguration
		if( PendingInfo.isPending == true )
		{
			// Returning from the shop restores the previewed car, costume and tab instead of the
			// player's current car.
			m_CarIndex 		= PendingInfo.lastCar;
			initialState 	= PendingInfo.lastState;
            
            m_carType       = CAR_SPECS.GetCarUnlockOrder(m_CarIndex);
            
            m_carCostume    = PendingInfo.lastCostume;
			
			// A locked vulture is covered by the tarp.
			if(m_carType == eCarType.car_vulture && IsCarLocked())
			{
				m_carTarp.SetActive(true);
			}
			else
			{
				m_carTarp.SetActive(false);
			}
		}
		else
		{
			// A normal entry starts on the player's current car and its saved costume.
			m_CarIndex 		= CAR_SPECS.GetCurrentCarIndex();	
			m_carType 		= CAR_SPECS.GetCarUnlockOrder(m_CarIndex);
            
            m_carCostume 	= CAR_CUSTOMIZATION.GetCarCostume(m_carType);
			
			m_carTarp.SetActive(false);
		}
		
		// UpdateItems fills the key lists before the state switch, because lock checks in
		// SyncSelectionState index them. The switch then builds the car through ChangeCar or the
		// matching Change* method.
		UpdateItems();
		SyncSelectionState(initialState); 
		
        if(RRInput.AnyActiveController())
        {
            FindNextNav();
        }
	}
	
	private void ResetColors()
	{
        Debug.Log("ResetColors");
		// Body and wheel colours are reloaded from the saved costume, leaving the previewed parts
		// in place.
		m_carCostume.wheelColor = CAR_CUSTOMIZATION.GetCarCostume(m_carType).wheelColor;
		m_carCostume.bodyColor  = CAR_CUSTOMIZATION.GetCarCostume(m_carType).bodyColor;
		
		SetWheelColor(m_carCostume.wheelColor);
		SetCarBodyColor(m_carCostume.bodyColor);
	}
	
	private void SyncLockState()
	{
		// Purchase is shown and Continue hidden while anything is locked, the lock overlay follows
		// the same rule, and the upgrade button appears only for an owned car.
		m_PurchaseGO.BroadcastMessage("Hide",!IsLocked() && !IsColorLocked(), SendMessageOptions.DontRequireReceiver);
		m_ContinueGO.BroadcastMessage("Hide",IsLocked() || IsColorLocked()	, SendMessageOptions.DontRequireReceiver);
		m_LockObject.BroadcastMessage("Hide",!IsLocked() && !IsColorLocked()		, SendMessageOptions.DontRequireReceiver);
		m_upgrade.gameObject.SetActive(!UNLOCKING.IsLocked((eItemKeys)(1+m_CarIndex)));
	}
	
	private void SyncTabState(eVehicleSelectionState state)
	{
		// Sets the toggle for the given state OFF; any state not named, spoiler included, falls to
		// the spoiler button.
		if( state == eVehicleSelectionState.VehicleSelection)
		{
			m_VehicleBTN.SetToggleState("OFF");
		}
		else if(state == eVehicleSelectionState.StageSelection)
		{
			m_StageBTN.SetToggleState("OFF");
		}
		else if(state == eVehicleSelectionState.WheelSelection)
		{
			m_WheelBTN.SetToggleState("OFF");
		}
		else if(state == eVehicleSelectionState.WindowTintSelection)
		{
			m_WindowBTN.SetToggleState("OFF");
		}
		else
		{
			m_SpoilerBTN.SetToggleState("OFF");
		}
	}
	
	
	private void SyncSelectionState(eVehicleSelectionState state)
	{
		// Setting the previous state back to normal
		if( IsLocked() || IsColorLocked() )
		{
			if( PendingInfo.isPending == false)
			{
				m_carCostume = CAR_CUSTOMIZATION.GetCarCostume(m_carType);
				ChangeCar(true);
				ResetColors();
				SyncLockState();
			}
		}
		
		// Camera mode keeps the tab toggles and m_CurrentState as they were; the CameraShots case
		// below sets the state itself.
		if( state != eVehicleSelectionState.CameraShots )
		{
			m_CurrentState = state;
			
			// Syncing the Buttons
			m_VehicleBTN.SetToggleState(   ( state == eVehicleSelectionState.VehicleSelection		)?"ON":"OFF");
			m_StageBTN.SetToggleState(     ( state == eVehicleSelectionState.StageSelection			)?"ON":"OFF");
			m_WheelBTN.SetToggleState(     ( state == eVehicleSelectionState.WheelSelection			)?"ON":"OFF");
			m_WindowBTN.SetToggleState(    ( state == eVehicleSelectionState.WindowTintSelection	)?"ON":"OFF");
			m_SpoilerBTN.SetToggleState(   ( state == eVehicleSelectionState.SpoilerSelection		)?"ON":"OFF");
			
		}
		
		switch(state)
		{
			case eVehicleSelectionState.VehicleSelection:
				SwitchToVehicleSelection();
				m_titleText.Text = Language.Get("text_select_vehicle");
				break;
			case eVehicleSelectionState.StageSelection:
				 
				SwitchToStageSelection();
				m_titleText.Text = Language.Get("text_stage_selection");
				break;
			case eVehicleSelectionState.WheelSelection:
				SwitchToWheelSelection();
				m_titleText.Text = Language.Get("text_wheel_selection");
				break;
			case eVehicleSelectionState.WindowTintSelection:
				SwitchToWindowSelection();
				m_titleText.Text = Language.Get("text_window_tint_selection");
				break;
			case eVehicleSelectionState.SpoilerSelection:
				SwitchToSpoilerSelection();
				m_titleText.Text = Language.Get("text_spoiler_selection");
				break;
			case eVehicleSelectionState.CameraShots:	
				
				// Stores the tab before the state becomes CameraShots so PlayMainUIWideInAnimation
				// can return to it.
				m_lastStateToRestore = m_CurrentState;
				
				PlayCameraWideInAnimation();
				m_CurrentState = eVehicleSelectionState.CameraShots;
				break;
		}
		
		m_IsFirstPass = false;
		
		// PendingInfo is consumed by the first state switch, so later switches revert unbought
		// previews again.
		PendingInfo.isPending = false;
	}
	
	private void PlayCameraWideInAnimation()
	{
		// Unblocks the input that OnCamera blocked, then swaps the main layers for the camera
		// layer with the share popup hidden.
		UIManager.instance.blockInput = false;
		
		m_commonGO.SetActive(false);
		m_ButtonLayerGO.SetActive(false);
		m_cameraLayer.BroadcastMessage("Hide",false, SendMessageOptions.DontRequireReceiver);
		GameObject sharePopup = m_cameraLayer.transform.FindChild("UISharePopup").gameObject;
		sharePopup.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
			
		m_captureCarName.Text = CAR_SPECS.GetCarNameByIndex(m_carType).ToUpper();
		
		// The share button is removed when this car has no saved screenshot yet; CapturePhoto
		// shows it again after a capture.
		try 
		{
			string path = Application.persistentDataPath+"/"+m_carType.ToString()+".png";
			if(!System.IO.File.Exists(path))
			{
				sharePopup.SendMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
				m_cameraLayer.transform.FindChild("UIShareBtn").gameObject.SetActive(false);
			}
		} 
		catch (System.Exception e) 
		{
			Debug.Log(e.Message);
		}

		
		if(RRInput.AnyActiveController())
		{
			FindNextNav();	
		}
	}
	
	private void PlayMainUIWideInAnimation()
	{
		UIManager.instance.blockInput = false;
		
		m_cameraLayer.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
		m_commonGO.SetActive(true);
		m_ButtonLayerGO.SetActive(true);
		
		m_IsFirstPass = false;
		// Re-entering the saved tab runs SyncSelectionState and its SwitchTo* method again, which
		// refreshes the model and texts.
		SyncSelectionState(m_lastStateToRestore); 
		
		if(RRInput.AnyActiveController())
		{
			FindNextNav();	
		}
	}
	
	private void PlayWindInForCapture()
	{
        // The logo is made visible so it appears in the screenshot, and the banner is closed.
        m_screenShotDMOLogo.SetActive(true);
        m_screenShotDMOLogo.GetComponent<Renderer>().enabled = true;
		
		CloseBannerAd();
		
		if(RRInput.AnyActiveController())
		{
			ItemDeselect();
		}
		
		
		// freezInput stops rotation and camera updates, and the camera-layer buttons are hidden so
		// they are not captured.
		freezInput = true;
		
		UIManager.instance.blockInput = true;
        
		GameObject buttonBack		= m_cameraLayer.transform.FindChild("UIBackButton").gameObject;
		buttonBack.SetActive(false);
		
		GameObject buttonShare		= m_cameraLayer.transform.FindChild("UIShareBtn").gameObject;
		buttonShare.SetActive(false);
		
		GameObject buttonCapture	= m_cameraLayer.transform.FindChild("UICaptureBtn").gameObject;
		buttonCapture.SetActive(false);
		
		StartCoroutine(CapturePhoto());
	}
	
	private IEnumerator CapturePhoto()
	{
		// Waits a second for the UI changes to settle, then for the end of the frame, before
		// capturing.
		yield return new WaitForSeconds(1);
		yield return new WaitForEndOfFrame();
		

		// The relative file name is written by Application.CaptureScreenshot; on mobile it ends up
		// under persistentDataPath, which is the path polled below.
		Application.CaptureScreenshot(m_carType.ToString()+".png");
		
		string path = Application.persistentDataPath+"/"+m_carType.ToString()+".png";
		int frame = 0;
		// Polls up to 300 frames for the file to appear, about 5 seconds at 60 frames per second,
		// then continues either way.
		while(!System.IO.File.Exists(path) && frame < 300)
		{

			yield return null;
			frame++;
		}

		// After Capturing
		yield return new WaitForSeconds(2); 
		// Copies the saved image into the device gallery under the car type name, then plays the
		// shutter sound and flash effect.
		Prime31.EtceteraAndroid.saveImageToGallery(Application.persistentDataPath+"/"+m_carType.ToString()+".png", m_carType.ToString());
		PlaySoundById(UISound.CAMERA_SHOT);
		Instantiate(Resources.Load("Prefabs/UI/Effects/CAM_CAPTURE_960"));
		
		yield return new WaitForSeconds(3);
		
		// Wait and Bring back to Normal 
		PopUpController.INSTANCE.ShowInfoPopup( Language.Get("text_snapshot"),
											   	Language.Get("text_image_added"), 
												this, 
												"OnCaptureInfoDone",  
												false);
		
		// Shows the share button, which PlayCameraWideInAnimation may have removed, now that a
		// file exists.
		GameObject buttonShare		= m_cameraLayer.transform.FindChild("UIShareBtn").gameObject;
		buttonShare.BroadcastMessage("Hide",false, SendMessageOptions.DontRequireReceiver);
		PlayWindOutFromCapture();
		
	
		// Input freeze ends only after the whole capture sequence, roughly 6 seconds plus the
		// polling time.
		freezInput = false;
	}

    private void PlayWindOutFromCapture()
	{
		// Restores the ad state, the camera-layer buttons and the input that PlayWindInForCapture
		// took away.
		SyncAdVisibility();

        GameObject buttonBack		= m_cameraLayer.transform.FindChild("UIBackButton").gameObject;
		buttonBack.SetActive(true);
		
		GameObject buttonShare		= m_cameraLayer.transform.FindChild("UIShareBtn").gameObject;
		buttonShare.SetActive(true);
		
		GameObject buttonCapture	= m_cameraLayer.transform.FindChild("UICaptureBtn").gameObject;
		buttonCapture.SetActive(true);
        
		UIManager.instance.ClearInputLock();
        
        if (RRMediation.RRMediationController.IsVaild())
        {
            m_screenShotDMOLogo.SetActive(false);
            ShowBannerAd();
        }
	}
    
	private void OnCaptureInfoDone()
	{
		if(RRInput.AnyActiveController())
		{
			FindNextNav();	
		}
	}

	private void SwitchToVehicleSelection()
	{
		GameObject temp;
		temp = m_ContinueGO;
		
		// Slide-in: each element is moved xOffSet off to one side and tweened back to local x 0.
		if( m_IsFirstPass )
		{
			
			// Moving It  
			m_BackGO.transform.localPosition = new Vector3(-xOffSet,
															m_BackGO.transform.localPosition.y,
															m_BackGO.transform.localPosition.z);
			iTween.MoveTo(m_BackGO, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
		
			// Continue Panel UP
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Sliding the StatsPanel
			temp = m_panelsGO;
			 
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Camera Panel
			temp = m_cameraGO;
			
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Color Panel
			temp = m_colorGO;
			
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Upgrade
			temp = m_upgradeGO;
			
			temp.transform.localPosition = new Vector3(xOffSet,
													   temp.transform.localPosition.y,
													   temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
		
		}
		
		// The vehicle tab cycles through every car type.
		m_totalItem 		= (int)eCarType.qty;
		
		// Depending on the situation, we might change these two
		ChangeCar(false);
		
		if( RRInput.AnyActiveController() )
		{
			PushNavBy(m_VehicleBTN.gameObject);
		}
		
		// Colour button rule for the vehicle tab, applied after ChangeCar has updated lock state.
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit));
	}
	
	private void UpdateItems()
	{
		// Reloads the costume from saved data unless a shop-return preview is being restored, then
		// copies its part indices into the index fields.
		m_carType 			= CAR_SPECS.GetCarUnlockOrder(m_CarIndex);
		
		if(!PendingInfo.isPending)
		{
			m_carCostume 		= CAR_CUSTOMIZATION.GetCarCostume(m_carType);
		}
		
		// Sync State
		m_WindowIndex 		= m_carCostume.windowColor;	
		m_WheelIndex 		= m_carCostume.wheel;			
		m_SpoilerIndex 		= m_carCostume.spoiler;		 
		m_StageIndex 		= m_carCostume.bodyKit;		
		
		// Spoiler keys are four consecutive values from 127 + 4 × car index; car index 2 gives
		// 135, 136, 137 and 138.
		m_SpoilerItemList[0] = (eItemKeys)(127 + 4*m_CarIndex);
		m_SpoilerItemList[1] = (eItemKeys)((int)m_SpoilerItemList[0]+1);
		m_SpoilerItemList[2] = (eItemKeys)((int)m_SpoilerItemList[0]+2);
		m_SpoilerItemList[3] = (eItemKeys)((int)m_SpoilerItemList[0]+3);
		
		// Stage 0 is the car's own key (1 + index); stages 1 to 3 are consecutive from 22 + 3 ×
		// index. Car index 2 gives 3, 28, 29 and 30.
		eItemKeys tempKey	 = (eItemKeys)(22 + 3*m_CarIndex);
		m_StageItemList[0] 	 = (eItemKeys)( 1 + m_CarIndex);
		m_StageItemList[1] 	 = tempKey;
		m_StageItemList[2] 	 = (eItemKeys)((int)tempKey+1);
		m_StageItemList[3] 	 = (eItemKeys)((int)tempKey+2);
	}
	
	private void SwitchToStageSelection()
	{
		// On the basic stage the previous index is set equal, so ChangeCarStage does not rebuild a
		// car that already exists.
		if(m_StageIndex== (int)eCarStage.CARSTAGE_BASIC)
		{
			m_PrevStageIndex = m_StageIndex;
		}
		
		// The stage tab cycles through every eCarStage value.
		m_totalItem = (int)eCarStage.qty;		
		
		AnimateUI(IsLocked());
		
		ChangeCarStage();
		
		if(RRInput.AnyActiveController())
		{
			PushNavBy(m_StageBTN.gameObject);	
		}
		SyncLockState();
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit));
	}
	
	private void SwitchToWheelSelection()
	{
		// The wheel tab has GetWheelCount() plus one entries, so 8 wheels give indices 0 to 8.
		m_totalItem = CAR_CUSTOMIZATION.GetWheelCount()+1;
		
		AnimateUI(IsLocked());
		
		ChangeWheel();
		
		if(RRInput.AnyActiveController())
		{
			PushNavBy(m_WheelBTN.gameObject);	
		}
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsWheelColorChangeable(m_selectedItem));
	}
	
	private void SwitchToWindowSelection()
	{
		// The window tab cycles through the shared tint colours.
		m_totalItem = WINDOW_SPECS.GetWindowColorCount();
		
		AnimateUI(IsLocked());
		
		ChangeWindowTint();
		
		if(RRInput.AnyActiveController())
		{
			PushNavBy(m_WindowBTN.gameObject);	
		}
		m_colorbtn.Hide(true);
	}
	
	private void SwitchToSpoilerSelection()
	{
		// Spoiler index is reloaded from the costume on entry, discarding any earlier unapplied
		// step.
		m_SpoilerIndex = (int)m_carCostume.spoiler;
		m_totalItem = (int)eCarSpoiler.qty;
		
		AnimateUI(IsLocked());
		
		ChangeSpoiler();
		
		if(RRInput.AnyActiveController())
		{
			PushNavBy(m_SpoilerBTN.gameObject);	
		}
		m_colorbtn.Hide(true);
	}
	
	private void AnimateUI(bool isLocked)
	{
		GameObject temp;
		
		// Shows Purchase when something is locked and Continue otherwise; the slide-in below
		// applies to whichever is shown.
		if(IsLocked())
		{
			temp = m_PurchaseGO;
			
			m_PurchaseGO.BroadcastMessage("Hide",false, SendMessageOptions.DontRequireReceiver);
			m_ContinueGO.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
		}
		else 
		{
			temp = m_ContinueGO;
			
			m_PurchaseGO.BroadcastMessage("Hide",true, SendMessageOptions.DontRequireReceiver);
			m_ContinueGO.BroadcastMessage("Hide",false, SendMessageOptions.DontRequireReceiver);
		}
		
		if( m_IsFirstPass )
		{
			
			// Moving It  
			m_BackGO.transform.localPosition = new Vector3(-xOffSet,
															m_BackGO.transform.localPosition.y,
															m_BackGO.transform.localPosition.z);
			iTween.MoveTo(m_BackGO, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
		
			// Continue Panel UP
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Sliding the StatsPanel
			temp = m_panelsGO;
			
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Camera Panel
			temp = m_cameraGO;
		
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Color Panel
			temp = m_colorGO;
		
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));
			
			// Upgrade Panel
			temp = m_upgradeGO;
		
			temp.transform.localPosition = new Vector3(xOffSet,
														temp.transform.localPosition.y,
														temp.transform.localPosition.z);
			iTween.MoveTo(temp, iTween.Hash("x", 0, "islocal", true, "time", simulationTime,"easeType", "linear"));	
		}
	}
	
	private void PrevVehicleSelection()
	{
		// Steps back with wrap-around: index 0 of 10 becomes (0 - 1 + 10) % 10 = 9.
		m_CarIndex = (m_CarIndex - 1 + m_totalItem)%m_totalItem;

        
        // In the lite app the last car is skipped: stepping back onto it moves one further, so 0
        // goes to 8 when there are 10 cars.
        if (CONST.APP_TYPE == eAppType.lite)
        {
            if (m_CarIndex == m_totalItem - 1)
                m_CarIndex = m_totalItem - 2;
        }
        
		m_carType = CAR_SPECS.GetCarUnlockOrder(m_CarIndex);
		m_carCostume		= CAR_CUSTOMIZATION.GetCarCostume(m_carType);
		
		ChangeCar(false);
	}
	
	private void NextVehicleSelection()
	{
		m_CarIndex = (m_CarIndex + 1)%m_totalItem;

        // In the lite app stepping forward onto the last car wraps to 0, so 8 goes to 0 when there
        // are 10 cars.
        if (CONST.APP_TYPE == eAppType.lite)
        {
            if (m_CarIndex == m_totalItem - 1)
                m_CarIndex = 0;
        }
        
		m_carType = CAR_SPECS.GetCarUnlockOrder(m_CarIndex);
		m_carCostume		= CAR_CUSTOMIZATION.GetCarCostume(m_carType);
		
		ChangeCar(false);
	}
	
	private void CreateNewCar()
	{
		GameObject temp = null;
		
		// The previous model pair is destroyed before a new one is built, so only one car and one
		// mirror exist at a time.
		if(m_CurrentCarGO != null)
		{
			Destroy(m_CurrentCarGO);
			Destroy(m_CurrentCarGOFlip);
			
			
			m_CurrentCarGO		= null;
			m_CurrentCarGOFlip	= null;
		}
		
		// Model built from the car type and the working costume, so body kit, wheel and spoiler
		// choices appear in it.
		m_CurrentCarGO 		= CAR_SPECS.CreateShowRoomCar(m_carType, m_carCostume);
		
		
		// Headlight children must exist on every showroom car; UpdateLensflares follows them.
		m_headlightL = m_CurrentCarGO.transform.FindChild("headlight_L").gameObject;
		m_headlightR = m_CurrentCarGO.transform.FindChild("headlight_R").gameObject;
		
		UpdateLensflares();
		CAR_SPECS.AddLensFlareCollider(m_CurrentCarGO);
		
		// The mirror is cloned after the flare collider is added, so it carries one too. Its light
		// objects are then switched off.
		m_CurrentCarGOFlip	= Instantiate(m_CurrentCarGO);
		
		temp				= m_CurrentCarGOFlip.transform.FindChild("headbeams").gameObject;
		temp.SetActive(false);
		
		temp				= m_CurrentCarGOFlip.transform.FindChild("brakelights").gameObject;
		temp.SetActive(false);
		
		temp				= m_CurrentCarGOFlip.transform.FindChild("headlights").gameObject;
		temp.SetActive(false);
		
		temp				= m_CurrentCarGOFlip.transform.FindChild("reverselights").gameObject;
		temp.SetActive(false);
		
		temp				= m_CurrentCarGOFlip.transform.FindChild("headlight_L").gameObject;
		temp.SetActive(false);
		
		temp				= m_CurrentCarGOFlip.transform.FindChild("headlight_R").gameObject;
		temp.SetActive(false);
			

		
		// The holder is set to identity while the cars are parented so they attach with no extra
		// rotation. Afterwards only the holder's yaw is restored, dropping any pitch or roll.
		Vector3 holderAngles			= m_carHolder.transform.eulerAngles;
		m_carHolder.transform.rotation = Quaternion.identity;
		
		
		m_CurrentCarGO.transform.parent 	= m_carHolder.transform;
		
		m_CurrentCarGOFlip.transform.parent = m_carHolder.transform;
		// Negative y scale mirrors the clone vertically under the car.
		m_CurrentCarGOFlip.transform.localScale = new Vector3(1, -1, 1);
		
		m_carHolder.transform.rotation = Quaternion.Euler(0,holderAngles.y,0);
		
		// Frees the assets of the destroyed models.
		Resources.UnloadUnusedAssets();
		
		Debug.Log(PendingInfo.isPending);
		// A new model with a locked colour falls back to the saved colours, unless a shop-return
		// preview is being restored.
		if( IsCarColorLocked() || IsWheelColorLocked()  )
		{
			if( PendingInfo.isPending == false)
			{
				ResetColors();

			}
		}

	}

	private void OnPreloadDone()
	{
		// Applies the car index to the camera component once two preloads have finished.
		if(++preloadCount >= 2)
		{
			m_3dCamFov.CurrentIndex = m_CarIndex;		
		}
		
	}

	private void ChangeCar(bool isForced)
	{
		// The model is rebuilt only when the car index changed or a rebuild is forced, for example
		// by SyncSelectionState after reverting a preview.
		if( m_CarIndex != m_PrevCarIndex || isForced ) 
		{
			m_PrevCarIndex = m_CarIndex;
            
			CreateNewCar();
			
			Debug.Log("Car Changed to -> "+m_CarIndex + " local State: "+IsLocked());
            
			// Key lists and part indices are refreshed for the new car after it is built.
			UpdateItems();
		}
		
		// On the vehicle tab the purchasable item is the car itself.
		m_selectedItem = (eItemKeys)(1 + m_CarIndex);
		
		if( !IsLocked() )
		{
			// Only an owned car becomes the player's current car.
			GameManager.Instance.Player.SetCurrentCarIndex(m_CarIndex);
		}
	
		SyncLockState();
		SyncStatsBar(); 
		
		if(!IsLocked())
		{
			
			m_carTarp.SetActive(false);
			// Do the Net UI Text Update
			m_itemNameText.Text = CAR_SPECS.GetCarNameByIndex(m_carType).ToUpper();
			
			m_carInfoText.Hide(false);
			m_itemPriceText.Hide(true);
			m_carInfoText.Text = Language.Get("text_available");
			
			// Localytics Track Current Vehicle
			Dictionary<string, string> provider =  new Dictionary<string, string>();
			provider.Add( eLocalyticsKey.Vehicle_Used.ToString(), CAR_SPECS.GetCarNameByIndex(m_carType).ToUpper());
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Vehicle.ToString(), provider);
		}
		else
		{
			m_itemNameText.Text = CAR_SPECS.GetCarNameByIndex(m_carType).ToUpper();
			
			// A locked vulture is shown under the tarp with "locked" text and headlights off, and
			// no price is shown.
			if(m_carType == eCarType.car_vulture)
			{
				m_carTarp.SetActive(true);
				m_carInfoText.Hide(false);
				m_itemPriceText.Hide(true);
				m_carInfoText.Text = Language.Get("text_locked");
				 
				GameObject temp		= m_CurrentCarGO.transform.FindChild("headlight_L").gameObject;
				temp.SetActive(false);
					
				temp				= m_CurrentCarGO.transform.FindChild("headlight_R").gameObject;
				temp.SetActive(false);
			}
			else
			{
				// Other locked cars show their price from UpdateSelectedItemCost.
				UpdateSelectedItemCost();
				
				m_carTarp.SetActive(false);
				m_carInfoText.Hide(true);
				m_itemPriceText.Hide(false);
				m_itemPriceText.Text = "$"+m_selectedItemCost.ToString("N0");	
			}
		}
		
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit));
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
   	}
	
	
	// Stage Related 
	private void PrevStageSelection()
	{
		m_StageIndex = (m_StageIndex - 1 + m_totalItem)%m_totalItem;
		ChangeCarStage();
	}
	
	private void NextStageSelection()
	{
		m_StageIndex = (m_StageIndex + 1)%m_totalItem;
		ChangeCarStage();
	}
	
	private void ChangeCarStage()
	{
		GameObject temp = null;
		
		// A change of body kit needs a rebuilt model, because CreateNewCar builds from the costume
		// and the kit is written into it first.
		if(m_CurrentCarGO == null || m_StageIndex != m_PrevStageIndex)
		{
			// When no model existed yet, the stats are filled first.
			if( m_CurrentCarGO == null)
			{
				SyncStatsBar();
			}
				
			m_PrevStageIndex	= m_StageIndex;
			m_carCostume.bodyKit= m_StageIndex;
			
			CreateNewCar();
			
			Debug.Log("Car Stage Changed to -> "+m_StageIndex);
		}
		
		m_selectedItem = m_StageItemList[m_StageIndex];
		 
		 
		// Trigger The Display Mode
		if( !IsLocked())
		{
			// The new body kit is saved only when nothing previewed is locked.
			CAR_CUSTOMIZATION.SetCarCostumePart(m_carType, eCostumePart.BodyKit.ToString(), m_StageIndex);
		}
		
		m_itemNameText.Text = UNLOCKING.GetStageName(m_StageIndex);

		SyncLockState();
		
		if(!IsLocked())
		{
			m_carInfoText.Hide(false);
			m_itemPriceText.Hide(true);
			m_carInfoText.Text = Language.Get("text_available");
			
			Dictionary<string, string> provider =  new Dictionary<string, string>();
			provider.Add( eLocalyticsKey.FavoriteVehicleBodyKit.ToString(), 
						  UNLOCKING.GetStageName(m_StageIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_carType], provider);
	  
			
			Dictionary<string, string> provider1 =  new Dictionary<string, string>();
			provider1.Add( eLocalyticsKey.FavoriteVehicleBodyKit.ToString(), 
						   UNLOCKING.GetStageName(m_StageIndex)); 				   
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Customization.ToString(), provider1);
		}
		else
		{
			m_carInfoText.Hide(true);
			m_itemPriceText.Hide(false);
			
			// Stage 0 never shows a price, because buying it means buying the car.
			if(m_StageIndex == 0)
			{
				m_itemPriceText.Hide(true);
			}
			m_itemPriceText.Text = "$"+UNLOCKING.STAGE_PRICE[m_carType][m_StageIndex].ToString("N0");
		}
		
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsCarColorChangeable(m_carType, (eCarStage)m_carCostume.bodyKit));
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}

	
	// Wheel Related
	private void PrevWheelSelection()
	{
		m_WheelIndex = (m_WheelIndex - 1 + m_totalItem)%m_totalItem;
		ChangeWheel();
	}
	
	private void NextWheelSelection()
	{
		m_WheelIndex = (m_WheelIndex + 1)%m_totalItem;
		ChangeWheel();
	}
	
	private void ChangeWheel()
	{
		// Wheels, tints and spoilers need an existing model, so one is built if none exists.
		if(m_CurrentCarGO == null)
		{	
			CreateNewCar();
			SyncStatsBar();
		}
			
		// New wheels are applied by shader on both models without rebuilding.
		if( m_WheelIndex != m_PrevWheelIndex)	 
		{
			m_PrevWheelIndex 	= m_WheelIndex;	
			m_carCostume.wheel	= m_WheelIndex;
			
			WHEEL_SPECS.ApplyWheelShader(m_CurrentCarGO, m_carType, true, m_carCostume);
			WHEEL_SPECS.ApplyWheelShader(m_CurrentCarGOFlip, m_carType, true, m_carCostume);
			
			Debug.Log("Changed Wheel Index -> "+m_WheelIndex);
		}
		
		m_selectedItem = (eItemKeys)(85 + m_WheelIndex);
		
		 
		m_colorbtn.Hide(IsLocked() || !CAR_SPECS.IsWheelColorChangeable(m_selectedItem));
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
		
		// Trigger The Display Mode
		if( !IsLocked() )
		{
			CAR_CUSTOMIZATION.SetCarCostumePart(m_carType,eCostumePart.Wheel.ToString(), m_WheelIndex);
		}
		
		// Each wheel has its own saved colour, loaded on every change unless a shop-return preview
		// is being restored.
		if(!PendingInfo.isPending)
		{
			m_carCostume.wheelColor	= CAR_CUSTOMIZATION.GetWheelColor(m_carType, m_WheelIndex)	;  
		}
		
		SetWheelColor(m_carCostume.wheelColor);
		SyncLockState();
		
		m_itemNameText.Text = UNLOCKING.GetWheelName(m_WheelIndex);
		
		
		// "Available" is shown only when neither the wheel nor anything else is locked.
		if(!IsLocked() && !IsWheelLocked())
		{
			m_carInfoText.Hide(false);
			m_itemPriceText.Hide(true);
			m_carInfoText.Text = Language.Get("text_available");
			
			Dictionary<string, string> provider =  new Dictionary<string, string>();
			provider.Add( eLocalyticsKey.FavoriteVehicleWheel.ToString(), 
						  UNLOCKING.GetWheelName(m_WheelIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_carType], provider);
			
			Dictionary<string, string> provider1 =  new Dictionary<string, string>();
			provider1.Add( eLocalyticsKey.FavoriteVehicleWheel.ToString(), 
						   UNLOCKING.GetWheelName(m_WheelIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Customization.ToString(), provider1);
		}
		else
		{
			m_carInfoText.Hide(true);
			m_itemPriceText.Hide(false);
			m_itemPriceText.Text = "$"+UNLOCKING.WHEEL_PRICE[m_selectedItem].ToString("N0");
			
			// When the wheel is owned but something else is locked, the wheel price is hidden.
			if(!IsWheelLocked())
			{
				m_itemPriceText.Hide(true);
			}
		}
	}
	
	// Window Tint Related 
	private void PrevWindowSelection()
	{
		m_WindowIndex = (m_WindowIndex - 1 + m_totalItem)%m_totalItem;
		ChangeWindowTint();
	}
	
	private void NextWindowSelection()
	{
		m_WindowIndex = (m_WindowIndex + 1)%m_totalItem;
		ChangeWindowTint();
	}
	
	private void ChangeWindowTint()
	{
		if(m_CurrentCarGO == null)
		{
			CreateNewCar(); 
			SyncStatsBar();
		}
		if( m_WindowIndex != m_PrevWindowIndex)	 
		{
			Color[] m_WindowColorArray = WINDOW_SPECS.GetWindowColors();
			
			// Indices past the end of the colour table are reset to 0.
			if(m_WindowIndex >= m_WindowColorArray.Length)
				m_WindowIndex = 0;
			
			Color targetColor = m_WindowColorArray[m_WindowIndex];
			
			
			m_PrevWindowIndex 				= m_WindowIndex;
			m_carCostume.windowColor 		= m_WindowIndex;
			
			// Tint is initialized on the main model, then the "window" mask colour is set on both
			// models.
			CAR_CUSTOMIZATION.CustomizeCarWindowInit(ref m_CurrentCarGO, m_WindowIndex, true);
			
			CAR_CUSTOMIZATION.CustomizeMaskColor(ref m_CurrentCarGO, 	  targetColor, "window" );
			CAR_CUSTOMIZATION.CustomizeMaskColor(ref m_CurrentCarGOFlip,  targetColor, "window" );
			
			Debug.Log("Changed WindowTint Index -> "+m_WindowIndex);
		}
		
		// Trigger The Display Mode
		if( !IsLocked())
		{
			CAR_CUSTOMIZATION.SetCarCostumePart(m_carType, eCostumePart.WindowTint.ToString(), m_WindowIndex);
		}
		
		SyncLockState();
		
		if(!IsLocked())
		{
			m_itemNameText.Text = UNLOCKING.GetWindowName(m_WindowIndex);
			m_carInfoText.Hide(false);
			m_itemPriceText.Hide(true);
			m_carInfoText.Text = Language.Get("text_available");
			
			Dictionary<string, string> provider =  new Dictionary<string, string>();
			provider.Add( eLocalyticsKey.FavoriteVehicleWindowTint.ToString(), 
						  UNLOCKING.GetWindowName(m_WindowIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_carType], provider);
			
			
			Dictionary<string, string> provider1 =  new Dictionary<string, string>();
			provider1.Add( eLocalyticsKey.FavoriteVehicleWindowTint.ToString(), 
						   UNLOCKING.GetWindowName(m_WindowIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Customization.ToString(), provider1);
		}
		else
		{
			m_itemNameText.Text = UNLOCKING.GetWindowName(m_WindowIndex);
			m_carInfoText.Hide(true);
			m_itemPriceText.Hide(false);
			
			// Tint 0 never shows a price.
			if(m_WindowIndex == 0)
			{
				m_itemPriceText.Hide(true);
			}
			m_itemPriceText.Text = "$"+UNLOCKING.WINDOWCOLOR_PRICE.ToString("N0");
		}
		
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}
	
	// Spoiler Related
	private void PrevSpoilerSelection()
	{
		m_SpoilerIndex = (m_SpoilerIndex - 1 + m_totalItem)%m_totalItem;
		ChangeSpoiler();
	}
	
	private void NextSpoilerSelection()
	{
		m_SpoilerIndex = (m_SpoilerIndex + 1)%m_totalItem;
		ChangeSpoiler();
	}
	private void ChangeSpoiler()
	{
		
		if(m_CurrentCarGO == null)
		{
			CreateNewCar();
			SyncStatsBar();
		} 
		
		if( m_SpoilerIndex != m_PrevSpoilerIndex)	 
		{
			m_PrevSpoilerIndex 		= m_SpoilerIndex;
			m_carCostume.spoiler	= m_SpoilerIndex;
			
			// Spoiler geometry is changed in place on the main model.
			CAR_CUSTOMIZATION.CustomizeCarSpoiler( ref m_CurrentCarGO, m_carType, m_SpoilerIndex, true);

			Debug.Log("Changed SpoilerIndex -> "+m_SpoilerIndex);
		}
		
		m_selectedItem = m_SpoilerItemList[m_SpoilerIndex];
		
		// Trigger The Display Mode
		if( !IsLocked())
		{
			CAR_CUSTOMIZATION.SetCarCostumePart(m_carType, eCostumePart.SpoilerKit.ToString(), m_SpoilerIndex);
		}
		
		SyncLockState();
		
		
		if(!IsLocked())
		{
			m_itemNameText.Text = UNLOCKING.GetSpoilerName(m_carType, m_SpoilerIndex);
			
			m_carInfoText.Hide(false);
			m_itemPriceText.Hide(true);
			
			// Spoiler 0 is shown as "no spoiler" with an empty info line.
			if(m_SpoilerIndex == 0)
			{
				m_itemNameText.Text = Language.Get("text_no_spoiler");
				m_carInfoText.Text = string.Empty;
			}
			else
			{
				m_carInfoText.Text = Language.Get("text_available");
			}
			
			Dictionary<string, string> provider =  new Dictionary<string, string>();
			provider.Add( eLocalyticsKey.FavoriteVehicleSpoiler.ToString(), 
						  UNLOCKING.GetSpoilerName(m_carType, m_SpoilerIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_carType], provider);
			
			
			Dictionary<string, string> provider1 =  new Dictionary<string, string>();
			provider1.Add( eLocalyticsKey.FavoriteVehicleSpoiler.ToString(), 
						   UNLOCKING.GetSpoilerName(m_carType, m_SpoilerIndex)); 
			RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Customization.ToString(), provider1);
		}
		else
		{
			m_itemNameText.Text = UNLOCKING.GetSpoilerName(m_carType, m_SpoilerIndex);
			m_carInfoText.Hide(true);
			m_itemPriceText.Hide(false);
			
			if(m_SpoilerIndex == 0)
			{
				m_itemPriceText.Hide(true);
			}
			m_itemPriceText.Text = "$"+UNLOCKING.SPOILER_PRICE[m_carType][m_SpoilerIndex].ToString("N0");
		}
		
		m_camerabtn.gameObject.SetActive(!IsLocked() && m_hasCameraBtn);
	}

	// miscellaneous
	private void UpdateTextValue(GameObject go, string attibText, string valueText)
	{
		SpriteText tempTxt 	= null;
		// Each text root needs ATTRIB and VALUE children holding SpriteText components.
		tempTxt 			= go.transform.FindChild("ATTRIB").gameObject.GetComponent<SpriteText>(); 
		tempTxt.Text		= attibText ;
		tempTxt 			= go.transform.FindChild("VALUE").gameObject.GetComponent<SpriteText>(); 
		tempTxt.Text		= valueText ;
	}
	
	private void SyncStatsBar()
	{
		PlayerProfile profile = GameManager.Instance.Player;
		
		CarStats carMax = CAR_SPECS.GetCarMaxStats(m_carType);
		
		float accel				= profile.GetCarCurrentValue(m_carType, eUpgradeType.Acceleration);
		float brake				= profile.GetCarCurrentValue(m_carType, eUpgradeType.Braking);
		float handle			= profile.GetCarCurrentValue(m_carType, eUpgradeType.Handling);
		float speed				= profile.GetCarCurrentValue(m_carType, eUpgradeType.TopSpeed);
		
		// Acceleration and top speed maxima include a per-car offset from the profile; braking and
		// handling use the plain car maximum.
		UpdateBar(m_accelBars, m_accelTextRoot, 	accel,  	carMax.MaxAcceleration + profile.GetUpgradeTypeSettingOffset(m_carType, eUpgradeType.Acceleration)	);
		UpdateBar(m_brakeBars, m_brakeTextRoot, 	brake,  	carMax.MaxBrake																			);
		UpdateBar(m_handleBars, m_handleTextRoot, 	handle, 	carMax.MaxHandling																		);
		UpdateBar(m_speedBars, m_speedTextRoot, 	speed,  	carMax.MaxTopSpeed + profile.GetUpgradeTypeSettingOffset(m_carType, eUpgradeType.TopSpeed)				);
		
		
		// Percent of maximum, rounded. Acceleration 45 against a maximum of 50 plus an offset of
		// 10 shows 75%.
		UpdateTextValue(m_panelsGO.transform.FindChild("ACCEL/TEXT").gameObject,
						Language.Get("stat_accel"),  
						Mathf.RoundToInt(100.0f * (accel/(carMax.MaxAcceleration + profile.GetUpgradeTypeSettingOffset(m_carType, eUpgradeType.Acceleration)))).ToString()+"%"); 
		
		UpdateTextValue(m_panelsGO.transform.FindChild("BRAKE/TEXT").gameObject,
						Language.Get("stat_brake"), 
						Mathf.RoundToInt(100.0f * (brake/carMax.MaxBrake)).ToString()+"%");
		
		UpdateTextValue(m_panelsGO.transform.FindChild("HANDLING/TEXT").gameObject,
						Language.Get("stat_handle"), 
						Mathf.RoundToInt(100.0f * (handle/carMax.MaxHandling)).ToString()+"%");
		
		UpdateTextValue(m_panelsGO.transform.FindChild("SPEED/TEXT").gameObject,
						Language.Get("stat_top_speed"), 
						Mathf.RoundToInt(100.0f * (speed/(carMax.MaxTopSpeed + profile.GetUpgradeTypeSettingOffset(m_carType, eUpgradeType.TopSpeed)))).ToString()+"%");
					
	}
	
	private void UpdateBar(UIButton[] bars, GameObject textRoot,float currentValue, float maxValue)
	{
		// The car-max bar is cut at the maximum and the main bar at the current value; the preview
		// bar is hidden.
		bars[(int)eUIBarType.UI_BAR_CARMAX].TruncateRight(  maxValue  	);
		bars[(int)eUIBarType.UI_BAR_PREVIEW].Hide(true );
		bars[(int)eUIBarType.UI_BAR_MAIN].TruncateRight(    currentValue  );
	}
	
	/***************************************************************************************************************/
	// Touch Section
	
	private enum eMouseState
	{
		/// <summary>
		/// Tracks the primary mouse button as a per-frame state.
		/// </summary>
		None,
		Down,
		Move,
		Up,
		qty
	}
	
	
	eMouseState m_mouseState = eMouseState.None;
	public override void Update ()
	{
		if(!isInit)
			return;
        
        if(freezInput)
        {
            return;
        }
		
		// Down lasts one frame, then becomes Move until release; Up lasts one frame, then becomes
		// None unless pressed again.
		switch(m_mouseState)
		{
			case eMouseState.Down:
				if(Input.GetMouseButtonUp(0))
				{
					m_mouseState = eMouseState.Up;
				}
				else
				{
					m_mouseState = eMouseState.Move;
				}
				break;
				
			case eMouseState.Move:
				if(Input.GetMouseButtonUp(0))
				{
					m_mouseState = eMouseState.Up;
				}
				break;
				
			case eMouseState.Up:
				if(Input.GetMouseButtonDown(0))
				{
					m_mouseState = eMouseState.Down;
				}
				else
				{
					m_mouseState = eMouseState.None;
				}
				break;
				
			case eMouseState.None:
				if(Input.GetMouseButtonDown(0))
				{
					m_mouseState = eMouseState.Down;
				}
				break;
		}
		
		
		// Manual Rotation Checking Blocking
		if( swipeInitialized && 
            !PopUpController.INSTANCE.IsPopupActive(false) && !m_IsPopupActive)
		{ 
			// Swipes are handled only after UpdateSwipeZone has run and while no popup is open.
			for(int i = 0; i < Input.touches.Length; i++)
			{
				Touch touch = Input.touches[i];
            
				
				if(m_swipeZone.Contains(touch.position))
				{   
					if(touch.phase == TouchPhase.Began  )
						
					{
						// A touch starting in the zone but outside both arrow rects disables the
						// arrows so the swipe cannot press them, and cancels any pending return to
						// the idle spin.
						if( !m_rightBtnRect.Contains(touch.position) && 
						    !m_leftBtnRect.Contains(touch.position) )
						{
							CancelInvoke("UseFingerValue");
							m_leftBtn.controlIsEnabled = false;
							m_rightBtn.controlIsEnabled = false;
						} 
						
					}
					else if(touch.phase == TouchPhase.Moved ) 
						  
					{
						// Moves of 2 pixels or less are ignored.
						if( touch.deltaPosition.magnitude > 2f )
						{
							// && binds tighter than ||, so the swipe applies when the touch is
							// outside both arrows, or when both arrows are already disabled.
							if( !m_rightBtnRect.Contains(touch.position) && !m_leftBtnRect.Contains(touch.position) || 
						    !m_leftBtn.controlIsEnabled && !m_rightBtn.controlIsEnabled)
							{
							
								usingUserFinger = true;
								
								// Locks UI input for the length of the swipe; release or leaving
								// the zone clears it.
								UIManager.instance.LockInput();
						 
						 		

								fingerXdiff = touch.deltaPosition.x;
								fingerYdiff = touch.deltaPosition.y;
							

								// Clamps the per-frame delta, so 10 pixels right becomes 4, and 5
								// pixels up becomes 2.
								fingerXdiff = Mathf.Clamp(fingerXdiff, -SWIPE_DELTA_X, SWIPE_DELTA_X);
								fingerYdiff = Mathf.Clamp(fingerYdiff, -SWIPE_DELTA_Y, SWIPE_DELTA_Y);

								// SmoothDamp then eases the clamped delta toward 0, with a
								// smoothing time of deltaTime times the swipe speed.
								fingerXdiff = Mathf.SmoothDamp(fingerXdiff, 0, ref dumpSpeedX, Time.deltaTime * SWIPE_HORI_SPEED);
								fingerYdiff = Mathf.SmoothDamp(fingerYdiff, 0, ref dumpSpeedY, Time.deltaTime * SWIPE_VERT_SPEED);

								m_leftBtn.controlIsEnabled = false;
								m_rightBtn.controlIsEnabled = false;
							}
						}
					}
					else if( touch.phase == TouchPhase.Ended ||
							 touch.phase == TouchPhase.Canceled
						    )
					{
								
						// After release the swipe keeps control for 3 seconds while LateUpdate
						// decays the deltas; UseFingerValue then returns to the idle spin.
						Invoke("UseFingerValue", 3);

							UIManager.instance.ClearInputLock();
							
							m_leftBtn.controlIsEnabled = true;
							m_rightBtn.controlIsEnabled = true;
					}
				}
				else
				{
					// A touch outside the zone ends swipe control at once and re-enables the
					// arrows.
					usingUserFinger = false;
					UIManager.instance.ClearInputLock();
				
					m_leftBtn.controlIsEnabled 	= true;
					m_rightBtn.controlIsEnabled = true;
				}
			}
		}
	}
	
	private void UseFingerValue()
	{
		// Scheduled 3 seconds after a swipe ends.
		usingUserFinger = false;
		UIManager.instance.ClearInputLock();
	}
	
	public override void OnScreenResize ()
	{
		
		// Swipe and button rects are in screen space, so they are rebuilt before the base reacts
		// to a resize.
		UpdateSwipeZone();
		
		base.OnScreenResize ();
		
	}
	
	private void UpdateSwipeZone()
	{
		// Get Both Btn
		UIButton leftBtn = m_ButtonLayerGO.transform.FindChild("UIMainLeftArrowBtn").gameObject.GetComponent<UIButton>();
		UIButton rightBtn = m_ButtonLayerGO.transform.FindChild("UIMainRightArrowBtn").gameObject.GetComponent<UIButton>();
		
		UIButton bg = prefabGO.transform.FindChild("UICommonLayer/UILocaked").gameObject.GetComponent<UIButton>();
			
		 
		// Zone width spans from the left arrow's top-left to the right arrow's bottom-right plus
		// two arrow widths. Its height is four times the lock background, and it is centred half
		// an arrow width left of that background.
		float width = Mathf.Abs(leftBtn.TopLeft.x - rightBtn.BottomRight.x) + m_leftBtn.width*2;
		float height = bg.height*4;
		
		
		m_swipeZoneNormal							= GameUtil.CreateRectAroundUIShape( bg.GetCenterPoint() - new Vector3(m_leftBtn.width/2,0,0), width, height, 1, 1, UIManager.instance.uiCameras[0].camera) ;
		m_swipeZone					                = m_swipeZoneNormal;
		m_swipeZoneNWide		  					= m_swipeZoneNormal;
		// The camera-mode zone is the same rect with double the width.
		m_swipeZoneNWide.width  	  				*= 2;
		
		// Button rects are built with the same helper using 2 and 2 where the zone uses 1 and 1.
		m_leftBtnRect =  GameUtil.CreateRectAroundUIShape( m_leftBtn.GetCenterPoint(), m_leftBtn.width , m_leftBtn.height, 2, 2, UIManager.instance.uiCameras[0].camera) ;
		m_rightBtnRect =  GameUtil.CreateRectAroundUIShape( m_rightBtn.GetCenterPoint(), m_rightBtn.width , m_rightBtn.height, 2, 2, UIManager.instance.uiCameras[0].camera) ;

	}
	
	bool swipeInitialized = false;
    public void LateUpdate()
	{
		if(!isInit)
			return;
        
        if(freezInput)
        {
            return;
        }
		
        // Manual Rotation Checking Blocking
        if(!swipeInitialized )
		{
			// Assume left right btn will be used at the same time
			UIButton leftBtn  = m_ButtonLayerGO.transform.FindChild("UIMainLeftArrowBtn").gameObject.GetComponent<UIButton>();
			// Until the two arrows report different centres their layout is not ready, so the zone
			// is built on the first frame they differ. Update ignores touches until then.
			UIButton rightBtn = m_ButtonLayerGO.transform.FindChild("UIMainRightArrowBtn").gameObject.GetComponent<UIButton>();
			
			if(leftBtn.GetCenterPoint() != rightBtn.GetCenterPoint() )
			{
				UpdateSwipeZone();
				swipeInitialized = true;
			}
		}
			
		// Finger deltas decay each frame: at SMOOTHING 2 and 0.016 s per frame, 3.2% of the
		// remaining delta is removed.
		fingerXdiff 	= Mathf.Lerp(fingerXdiff, 0, Time.deltaTime * SMOOTHING_X);
		fingerYdiff 	= Mathf.Lerp(fingerYdiff, 0, Time.deltaTime * SMOOTHING_Y);
		
		if(!usingUserFinger)
		{
			// The car idles in a spin except on the wheel and spoiler tabs, which hold their
			// tweened angle, and in camera mode.
			switch(m_CurrentState)
			{
				case eVehicleSelectionState.WheelSelection:
				case eVehicleSelectionState.SpoilerSelection:
				case eVehicleSelectionState.CameraShots:	break;
				
				default: 									m_carHolder.transform.Rotate(Vector3.up, 	Time.deltaTime * ROTATION_SPEED);
															break;
			}
		}
		else
		{
			// Swipe yaw turns the holder and pitch tilts the camera: a rightward swipe turns the
			// car the opposite way, and an upward swipe lowers the pitch.
			m_carHolder.transform.Rotate(Vector3.up, -fingerXdiff);
			m_camYAngle -= fingerYdiff;
		}
		
		// Pitch is clamped to 0..30 degrees every frame, whatever sets it.
		m_camYAngle = Mathf.Clamp(m_camYAngle, CAM_MIN_Y_ANGLE, CAM_MAX_Y_ANGLE);
		Quaternion rotation = Quaternion.Euler(m_camYAngle, 0, 0);
			
		// Orbit position is the offset (x, y, -z) rotated by the pitch and added to the holder. At
		// pitch 0 with offset (1.3, 1, 15), the camera sits 1.3 right, 1 up and 15 back from the
		// holder.
		Vector3 position = rotation * new Vector3(CAM_X_OFFSET, CAM_Y_OFFSET, -CAM_Z_OFFSET) + m_camLookAt.position;
		// The camera never yaws; the holder turns the car instead.
		m_3dCamGO.transform.rotation = rotation;
		m_3dCamGO.transform.position = position;
		
		UpdateLensflares();
	}
	
	void UpdateLensflares()
	{
		// Does nothing until Initialize has created both flares.
		if(m_lensflareL && m_lensflareR)
		{
			// A locked vulture shows no flares.
			if(m_carType == eCarType.car_vulture && IsCarLocked())
			{
				m_lensflareL.SetActive(false);
				m_lensflareR.SetActive(false);
			}
			else if(m_headlightL && m_headlightR)
			{
				// Flares are turned on and snapped to the current headlight positions while both
				// headlight objects exist.
				m_lensflareL.SetActive(true);
				m_lensflareR.SetActive(true);
				
				m_lensflareL.transform.position	= m_headlightL.transform.position;
				m_lensflareR.transform.position	= m_headlightR.transform.position;
			}
		}
	}
   
}
