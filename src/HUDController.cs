/*
 * Drives the in-game racing HUD as a single instance that chooses a device- and
 * resolution-specific prefab in Awake, builds a separate pause menu from one of three asset
 * sources, and then wires texts, buttons and input components onto the loaded prefab in
 * Initialize. Initialize reads the PauseMenuController from pauseMenu, so the pause menu must
 * exist before it runs. Each frame, Update reads the game state from GameController to forward
 * gamepad input to the player car, tick the race timer and animate the replay record icon. Pause
 * requests from focus loss, the back key or the pad are only flagged by DoPause and acted on by
 * PauseGame in a later Update. Cinematic and replay views hide HUD parts by moving them 2000 units
 * along x instead of deactivating them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using RRPlugin;

public class HUDController : UIBase
{
    /// <summary>
    /// Seconds of real time between blinks of the replay record icon. UpdateReplayIcon multiplies
    /// it by Time.timeScale.
    /// </summary>
    private const float replayDeltaTime = 1.0f;
	
    private GameObject cinematicGO;
    private GameObject pauseMenu;
    /// <summary>
    /// Created in Initialize from prefabGO. Collision, wrong-way, off-track, time-up and finish
    /// events are passed straight to it.
    /// </summary>
    public ComboController m_comboContoller;

    DamageController damageController;

    //CarAngleIndicator
    private Transform carAngleIndicator;
    private UIButton carAngleButton;
    /// <summary>
    /// Set once UpdateAngleMeter has disabled the angle button's collider, so that step runs only
    /// on the first call that finds a collider.
    /// </summary>
    private bool angleIsDestroyed = false;

    //HUD_TEXT
    private SpriteText speedText;
    private SpriteText speedBonusText;
    private SpriteText timerText;
    private SpriteText progressText;
    private SpriteText opponentText;
    private SpriteText opponentTotalScoreText;
    private GameObject hudTextsGO;

    //HUD_REPLAY
    private bool replayPingPong = false;
    private GameObject replayGO;
    private GameObject achievementGO;
    private GameObject m_leftHelpGo;
    private GameObject m_rightHelpGo;
    private GameObject m_achievementLayer;
    private Transform replayText;

    private UIButton replayRecordBtn = null;
    private UIButton replayRecordOffBtn = null;

    /// <summary>
    /// Scaled time gathered since the last blink toggle. It is reset to 0 on each toggle.
    /// </summary>
    private float replayTime = 0.0f;

    //UI Edit Mode
    UIEditModeHandler editModeHandler;

    //Pause Menu
    PauseMenuController pauseMenuController;


    //temp
    private carController playerRef;
    private Timer timerRef;

    /// <summary>
    /// Countdown step. CountDownGame shows steps 3 down to 0 and starts the game once the value
    /// drops below zero. Initialize sets it to -1 when the skip-countdown cheat is on.
    /// </summary>
    int countDownIndex = 3;

    /// <summary>
    /// Stays false until UpdatePauseRect has run. Update calls UpdatePauseRect lazily until then.
    /// </summary>
    bool pauseTouchAreaInit = false;
    UIButton pauseBG;
    UIButton leftBG;
    UIButton rightBG;
    UIStateToggleBtn mpkpTB;
    private Rect m_pauseRect;
    GameObject m_hudMusic;
    GameObject m_previewMusic;
    /// <summary>
    /// Holds the streaming download while CreatePauseMenuFromStreaming waits on it. It is disposed
    /// and nulled once the menu is built.
    /// </summary>
    WWW www;
    private MusicBarController m_hudMusicBar;
    private MusicBarController m_prevMusicBar;
    /// <summary>
    /// Deferred pause request. DoPause sets it, and PauseGame clears it at its end, so one request
    /// leads to one PauseGame call.
    /// </summary>
    private bool bDoPause = false;
    /// <summary>
    /// Value returned by PausedFrameCount.
    /// </summary>
    private int m_frameNum = 0;

    private static Dictionary<string, int> cm = null;

    //Used for exit route
    private int ReverseHandled = -1;
    /// <summary>
    /// 1 while the throttle button is held. Reset to -1 after the single deceleration call on
    /// release.
    /// </summary>
    private int ThrottleHandled = -1;
    #region AWAKE

    public HUDController() : base()
	{
		
	}
	
    /// <summary>
    /// The instance that claimed the slot first in Awake. Later HUDControllers destroy themselves.
    /// </summary>
    private static HUDController instance = null;

	/// <summary>
	/// Picks the HUD prefab before base.Awake loads it. For example, resolution "1024" on a
	/// FastDevice_Large device sets forcedPrefabName to "INGAMEHUD_1024_LOW" plus the language
	/// suffix. Resolution "1136", or a device class not listed under its case, leaves
	/// forcedPrefabName untouched.
	/// </summary>
	public override void Awake()
	{		
		loadingDelay = 0.5f;
		prefabName = "INGAMEHUD";
		switch(CONST.GetResolutionText(UIType.UIInvalid))
		{
		case "480": //No 480 Specific HUD since we're using the 960 pixel res instead
		case "960": //No 960 Specific HUD
			if(CONST.DEVICE_CLASS == eDeviceClassDMO.MediumDevice || CONST.DEVICE_CLASS == eDeviceClassDMO.FastDevice)
				forcedPrefabName ="INGAMEHUD_960_LOW" + GAME_SETTINGS.IngamePrefabLanguageSuffix;
			break;
		case "1024":
			if(CONST.DEVICE_CLASS == eDeviceClassDMO.FastDevice_Large)
				forcedPrefabName ="INGAMEHUD_1024_LOW" + GAME_SETTINGS.IngamePrefabLanguageSuffix;
			break;
		case "1136":
			break;
		case "827":
		case "1280":
			if(CONST.DEVICE_CLASS == eDeviceClassDMO.WP8LowDevice || CONST.DEVICE_CLASS == eDeviceClassDMO.WP8HighDevice ||
			   CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidMediDevice || CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidSlowDevice || 
			   CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidFastDevice)
				forcedPrefabName = "INGAMEHUD_1280_LOW" + GAME_SETTINGS.IngamePrefabLanguageSuffix;
			else if(CONST.DEVICE_CLASS == eDeviceClassDMO.MetroDevice)
				forcedPrefabName = "INGAMEHUD_1280_TABLET" + GAME_SETTINGS.IngamePrefabLanguageSuffix;
			else if(CONST.DEVICE_CLASS == eDeviceClassDMO.MetroRTDevice || CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidSlowLargeDevice || CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidMediLargeDevice || 
			        CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidFastLargeDevice)
				forcedPrefabName = "INGAMEHUD_1280_TABLET_LOW" + GAME_SETTINGS.IngamePrefabLanguageSuffix;
			break;
		}
				
        // A second HUDController destroys its GameObject and returns before it builds a pause menu
        // or calls base.Awake. The first instance stays reachable through GetInstance.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(base.gameObject);
            return;
        }


		// The pause menu source follows CONST.UI_LOADER_TYPE. The streaming case runs as a
		// coroutine, so pauseMenu is assigned only after the download finishes, not within this
		// Awake.
		switch (CONST.UI_LOADER_TYPE)
		{
			case eUIResourceLoader.ResourcesDirectory:
		    CreatePauseMenuFromResources();
			break;

		case eUIResourceLoader.StreamingDirectory:
			StartCoroutine (CreatePauseMenuFromStreaming());
			break;

		case eUIResourceLoader.LocalAssetBundleDirectory:
			CreatePauseMenuFromLocalAssetBundle();
			break;
		}	
		
		// call super's awake to load child prefab
		base.Awake();
		
	}

    #endregion AWAKE


    #region PAUSEMENU CREATION


    /*
	 * Pause Menu Creation Area
	 */



    // Create Pause menu from resources directory
    private void CreatePauseMenuFromResources()
    {

        // The name is the base path, then "HUD_PAUSE_MENU_", then the resolution text, then the
        // language suffix.
        string pauseMenuPrefabName = CONST.UI_PREFAB_BASE_RESOURCES_PATH + "HUD_PAUSE_MENU_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;

        // If the resolution-specific prefab is missing, Instantiate of a null asset throws. The
        // catch then retries with the retina-class name, and a failure there is not caught.
        try
        {
            pauseMenu = Instantiate(Resources.Load(pauseMenuPrefabName)) as GameObject;
        }
        catch (Exception e)
        {

            Debug.LogWarning("Exception when creating resource:[" + pauseMenuPrefabName + "]\nException:" + e.Message + "\nTrying to load 960 asset...");

            pauseMenuPrefabName = CONST.GetPrefabNameComplete(UIType.UIRetina, "HUD_PAUSE_MENU");

            Debug.Log(pauseMenuPrefabName);

            pauseMenu = Instantiate(Resources.Load(pauseMenuPrefabName)) as GameObject;
        }


        // Scales the menu by the screen's width and height ratios so it matches the scaled HUD.
        pauseMenu.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1.0f);
		
    }


    // Create Pause menu from local asset bundle
    private void CreatePauseMenuFromLocalAssetBundle()
    {

        string pauseMenuPrefabName = CONST.UI_PREFAB_BASE_LOCAL_PATH + "HUD_PAUSE_MENU_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
	
		string pauseMenuPrefabNameComplete = pauseMenuPrefabName + ".unity3d";

        // The bundle file is the same name with ".unity3d" appended, read synchronously from the
        // local path.
        AssetBundle asset = AssetBundle.LoadFromFile(pauseMenuPrefabNameComplete);

		pauseMenu = Instantiate(	asset.mainAsset ) as GameObject;

		// Unload(false) frees the bundle itself but keeps the objects already instantiated from
		// it, so the menu survives.
		asset.Unload(false);

        pauseMenu.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1.0f);

    }

    // Create Pause menu from StreamingAssets directory    
    private IEnumerator CreatePauseMenuFromStreaming()
    {
       
		string assetPath = CONST.UI_PREFAB_BASE_STREAMING_PATH + "HUD_PAUSE_MENU_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
	
		string file = assetPath + ".unity3d";

		www = new WWW(file);
		// Suspends the coroutine until the download completes. The bundle is read only after that.
		yield return www;
		
		pauseMenu = Instantiate ( www.assetBundle.mainAsset ) as GameObject ;
		
		www.assetBundle.Unload(false);

		// Disposing and clearing the field drops the downloaded data once the menu has been
		// instantiated.
		www.Dispose();
		www = null;
		pauseMenu.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1.0f);

        

    }

    #endregion PauseMenu Creation

    /// <summary>
    /// Returns null until the first Awake has run.
    /// </summary>
    public static HUDController GetInstance()
    {
        return instance;
    }

    public ComboController ComboController
    {
        get
        {
            return m_comboContoller;
        }
    }

    /// <summary>
    /// Turns on multitouch so steering and pedals can be pressed together. The HUD opens in
    /// cinematic view until the countdown starts.
    /// </summary>
    public override void Start()
    {
        //Since this is now in Start, update UIs has to be refreshed to the correct scaling.
		base.Start();
        UIManager.instance.isMultitouchEnabled = true;
		ChangeCinematicView(true);
    }

	/// <summary>
	/// After the base class resizes the HUD, the pause touch area is refreshed as well.
	/// </summary>
	public override void OnScreenResize()
	{	
		// Resize HUD
		base.OnScreenResize();
		
        //among of things that need to be updated
        UpdatePauseRect();
	}

	/// <summary>
	/// Reactivates the music bar, which ShowHUD switches off, then shows the given text on it.
	/// </summary>
	public void ShowHUDMusicBar(string text)
	{
		m_hudMusic.SetActive(true);
		m_hudMusicBar.UpdateMusicText(text);
		m_hudMusicBar.ShowText();
	}

	public MusicBarController PreviewMusicBar
	{
		get{ return m_prevMusicBar; }
	}
    /// <summary>
    /// Finds every HUD child by name under prefabGO. Most lookups are not null-checked, so a
    /// missing child throws here. Only the replay record buttons and TEXT_SPEEDBONUS are optional.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        m_comboContoller = new ComboController(prefabGO);

        replayGO = GameUtil.FindChildByName(prefabGO, "HUD_HIGHLIGHTS_TOPBAR");
        replayText = replayGO.transform.FindChild("TEXT_REPLAY");
        hudTextsGO = GameUtil.FindChildByName(prefabGO, "HUD_TEXTS");
        cinematicGO = GameUtil.FindChildByName(prefabGO, "HUD_CINEMATIC");

        pauseBG = GameUtil.FindChildByName(prefabGO, "HUD_PAUSE_BG").GetComponent<UIButton>();

        leftBG = GameUtil.FindChildByName(prefabGO, "HUD_LEFT_BG").GetComponent<UIButton>();

        rightBG = GameUtil.FindChildByName(prefabGO, "HUD_RIGHT_BG").GetComponent<UIButton>();

        mpkpTB = GameUtil.FindChildByName(prefabGO, "HUD_MPH_KPH").GetComponent<UIStateToggleBtn>();

        // achievement
        achievementGO = GameUtil.FindChildByName(prefabGO, "ACHIEVEMENT");

        m_achievementLayer = achievementGO.transform.FindChild("UIAchievementLayer").gameObject;

        // music
        m_hudMusic = prefabGO.transform.FindChild("HUD_MUSIC").gameObject;
        // Music bars are attached at runtime, one for the in-race bar and one for the cinematic
        // preview.
        m_hudMusicBar = m_hudMusic.AddComponent<MusicBarController>();

        // music cinematic
        m_previewMusic = cinematicGO.transform.FindChild("PREVIEW_MUSIC").gameObject;
        m_prevMusicBar = m_previewMusic.AddComponent<MusicBarController>();

        // replay recordign status images
        Transform rb = replayGO.transform.FindChild("HUD_REPLAY_RECORD");
        if(rb != null)
        {
            replayRecordBtn = rb.GetComponent<UIButton>();
        }

        rb = replayGO.transform.FindChild("HUD_REPLAY_RECORD_OFF");
        if(rb != null)
        {
            replayRecordOffBtn = rb.GetComponent<UIButton>();
        }

        // The unit toggle only displays the unit from GAME_SETTINGS. Disabling the control stops
        // the player from switching it here.
        if(GAME_SETTINGS.UnitType == eSpeedUnit.kph)
        {
            mpkpTB.SetToggleState("kph");
        }else
        {
            mpkpTB.SetToggleState("mph");
        }
        mpkpTB.controlIsEnabled = false;

        // Speedo
        speedText = (SpriteText)GameUtil.FindChildByName(hudTextsGO, "TEXT_SPEED").GetComponent("SpriteText");
        GameObject speedBonusGO = GameUtil.FindChildByName(hudTextsGO, "TEXT_SPEEDBONUS");
        if(speedBonusGO != null)
        {
            speedBonusText = (SpriteText)speedBonusGO.GetComponent("SpriteText");
        }else
        {
            Debug.LogWarning("Missing TEXT_SPEEDBONUS in prefab " + prefabGO.name, prefabGO);
        }

        // Timer / Score
        timerText = (SpriteText)GameUtil.FindChildByName(hudTextsGO, "TEXT_TIMER").GetComponent("SpriteText");
        progressText = (SpriteText)GameUtil.FindChildByName(hudTextsGO, "TEXT_PROGRESS").GetComponent("SpriteText");
        // Shows "0%" until the race reports progress.
        ProgressPercent = 0;

        // Opponent
        opponentText = (SpriteText)GameUtil.FindChildByName(hudTextsGO, "TEXT_OPPONENT").GetComponent("SpriteText");

        // Opponent Score
        opponentTotalScoreText = (SpriteText)GameUtil.FindChildByName(hudTextsGO, "TEXT_TOTAL_SCORE_OPPONENT").GetComponent("SpriteText");
        opponentTotalScoreText.Text = "0";

        // Pause menu
        pauseMenuController = (PauseMenuController)pauseMenu.GetComponent("PauseMenuController");

        // Timer
        timerRef = timerText.gameObject.AddComponent(typeof(Timer)) as Timer;

        // Damage Controller
        damageController = prefabGO.AddComponent(typeof(DamageController)) as DamageController;

        // UI Edit Mode Handler
        editModeHandler = (UIEditModeHandler)prefabGO.AddComponent(typeof(UIEditModeHandler));
        editModeHandler.InitializeEditMode();

        // ResetUILayout is a one-shot request. It is cleared right after the hand layout is reset
        // so it runs once.
        if(GAME_SETTINGS.ResetUILayout == 1)
        {
            UIEditModeHandler.INSTANCE.ResetToDefaultHandPosition();
            GAME_SETTINGS.ResetUILayout = 0;
        }

        // Adds the touch input controllers. UpdateUIControllers later reaches them through their
        // static INSTANCE fields.
        prefabGO.AddComponent(typeof(HandbrakeController));
        prefabGO.AddComponent(typeof(SteeringWheelController));
        prefabGO.AddComponent(typeof(ThrottleController));
        prefabGO.AddComponent(typeof(PedalController));
        prefabGO.AddComponent(typeof(maskMapController));

        //CarAngleIndicator
        GameObject obj = GameUtil.FindChildByName(prefabGO, "HUD_CARANGLE_INDICATOR");
        carAngleButton = obj.GetComponentInChildren<UIButton>();
        carAngleIndicator = obj.transform.Find("INDICATOR");

        if(CHEATS.s_skipCountDown)
        {
            countDownIndex = -1;
        }else
        {
            countDownIndex = 3;
        }

        // Tapping the pause background calls PauseGame by name. The 1.5x touch scale enlarges its
        // hit area.
        pauseBG.scriptWithMethodToInvoke = this;
        pauseBG.methodToInvoke = "PauseGame";
        pauseBG.touchScaleFactor = new Vector3(1.5f, 1.5f, 1.0f);

        // On the two TV platforms checked here, the on-screen pause button is hidden.
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV())
            pauseBG.Hide(true);

        // The left and right help buttons both open the achievement layer. OnChangeHand and
        // ShowHUD decide which one is visible.
        UIButton btn = achievementGO.transform.Find("HelpBtnLeft").gameObject.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnAchievement";
        btn.touchScaleFactor = new Vector3(3.0f, 3.0f, 1.0f);
        m_leftHelpGo = btn.gameObject;
        btn = achievementGO.transform.Find("HelpBtnRight").gameObject.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnAchievement";
        btn.touchScaleFactor = new Vector3(3.0f, 3.0f, 1.0f);
        m_rightHelpGo = btn.gameObject;

        GameObject go = m_achievementLayer.transform.FindChild("UICloseBtn").gameObject;
        btn = go.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnAchievementClose";
        btn.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);

        // Tapping anywhere on the layer closes it, the same as its close button.
        btn = m_achievementLayer.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnAchievementClose";

        // Registers the close button for controller navigation, with OnAchievementClose as its
        // action.
        AddNavButton(go, null, null, null, null, "OnAchievementClose", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    public DamageController Damage
    {
        get
        {
            return damageController;
        }
    }

    public Timer Timer
    {
        get
        {
            return timerRef;
        }
    }

    public SpriteText TimerText
    {
        get
        {
            return timerText;
        }
    }

    public SpriteText ProgressText
    {
        get
        {
            return progressText;
        }
    }

    /// <summary>
    /// Write-only. For example, 42 shows "42%".
    /// </summary>
    public int ProgressPercent
    {
        set
        {
            this.progressText.Text = value + "%";
        }
    }

    public SpriteText OpponentScoreText
    {
        get
        {
            return opponentTotalScoreText;
        }
   }

   public GameObject ReplayUI
   {
       get
       {
           return replayGO;
       }
   }

   public GameObject CinematicGO
   {
       get
       {
           return cinematicGO;
       }
   }

    public void OnCollision()
    {
        m_comboContoller.OnCollision();
    }

    public void OnWrongWay(bool isActive)
    {
        m_comboContoller.OnWrongWay(isActive);
    }

    public void OnOffTrack()
    {
        m_comboContoller.OnOffTrack();
    }

    public void OnTimeUp()
    {
        m_comboContoller.OnTimeUp();
    }

    public void OnGameFinished()
    {
        m_comboContoller.OnGameFinished();
    }

    /// <summary>
    /// In practice mode, the help button goes on the side opposite the controls: a left HUD layout
    /// shows the right help button, and any other layout shows the left one. The achievement layer
    /// is also closed.
    /// </summary>
    public void OnChangeHand()
    {
        m_comboContoller.SyncHandChange();
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
        {
            Transform t = achievementGO.transform.Find("UIAchievementLayer");
            t.gameObject.SetActive(false);
            if(GAME_SETTINGS.HUDLayout == eHUDLayout.layout_left)
            {
                m_leftHelpGo.SetActive(false);
                m_rightHelpGo.SetActive(true);
            }else
            {
                m_leftHelpGo.SetActive(true);
                m_rightHelpGo.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works only while the race is running. It pauses the game through a GameController message,
    /// then fills one row per achievement. Rows are found as "UIAchievements/1", "UIAchievements/2"
    /// and so on.
    /// </summary>
    void OnAchievement()
    {
        if (GameController.GetInstance().GameCurrentState != GameState.GameRunning)
            return;

        PlaySoundById(UISound.NAVIGATION_SOUND);

        GameController.GetInstance().SendMessage("OnGamePause", new GameEvent(GameEvent.PAUSE_GAME));
        m_achievementLayer.SetActive(true);

        GameObject goAchievement;
        SpriteText desc;
        UIStateToggleBtn toggle;

        sTrackAchievementData data = TRACKS.GetTrackAchievement(CONST.TRACK_TYPE);
        for(int i = 0;i < ACHIEVEMENT.ACHIEVEMENTS_PER_TRACK;++i)
        {
            goAchievement = m_achievementLayer.transform.FindChild("UIAchievements/" + (i+1).ToString()).gameObject;
            desc = goAchievement.transform.FindChild("DESC").gameObject.GetComponent<SpriteText>();
            toggle = goAchievement.transform.FindChild("TOGGLE").gameObject.GetComponent<UIStateToggleBtn>();
            toggle.controlIsEnabled = false;
            // Only indices 0 to 4 get text. Any further rows keep their prefab text but still get
            // their toggle set.
            switch(i)
            {
                case 0:
                    desc.Text = Language.Get("achievement1_text");
                    break;
                case 1:
                    desc.Text = Language.Get("achievement2_text");
                    break;
                case 2:
                    // The third row formats its time limit through GetFormatedTimeForAchievement.
                    // The fourth and fifth rows insert the raw drift length and combo values.
                    desc.Text = string.Format(Language.Get("achievement3_text"), GameUtil.GetFormatedTimeForAchievement(data.m_dataList[(int)eAchievementType.underXmin]));
                    break;
                case 3:
                    desc.Text = string.Format(Language.Get("achievement4_text"), data.m_dataList[(int)eAchievementType.driftLen]);
                    break;
                case 4:
                    desc.Text = string.Format(Language.Get("achievement5_text"), data.m_dataList[(int)eAchievementType.minCombo]);
                    break;
            }

            // The toggle is display-only and shows ON or OFF from the stored completion state for
            // the current track.
            toggle.SetToggleState(ACHIEVEMENT.IsDone(CONST.TRACK_TYPE, i) ? "ON" : "OFF");
        }
        // With a pad connected, focus moves to a navigable item so the layer can be closed without
        // touch.
        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }
        
    }

    /// <summary>
    /// Reverses OnAchievement: clears pad selection, hides the layer and resumes the game through
    /// GameController.
    /// </summary>
    void OnAchievementClose()
    {
        if (RRInput.AnyActiveController())
        {
            ItemDeselect();
        }

        PlaySoundById(UISound.BACK_SOUND);
        m_achievementLayer.SetActive(false);
        GameController.GetInstance().SendMessage("OnGameResume", new GameEvent(GameEvent.RESUME_GAME));
    }

    /// <summary>
    /// Hides a child by adding 2000 to its world x and shows it by subtracting 2000. The threshold
    /// of 1000 makes repeated calls harmless. Hiding a child at x=0 moves it to 2000, and hiding it
    /// again does nothing because 2000 is not below 1000. This assumes visible children sit below
    /// x=1000.
    /// </summary>
    void ChangeChildVisibility(GameObject parent, string childName, bool isVisible)
    {
        Transform tf = parent.transform.FindChild(childName);
        if (tf)
        {
            GameObject childGO = tf.gameObject;

            if (childGO != null)
            {
                if (childGO.transform.position.x > 1000 && isVisible)
                {
                    childGO.transform.position -= Vector3.right * 2000; // showing
                }
                else if (childGO.transform.position.x < 1000 && !isVisible)
                {
                    childGO.transform.position += Vector3.right * 2000; // hiding            
                }
            }
            else
            {
                Debug.LogWarning("Cannot find child named " + childName, parent);
            }
        }
        else
        {
            Debug.LogWarning("Cannot find child transform named " + childName, parent);
        }
    }

    /// <summary>
    /// Unlike ChangeChildVisibility, this deactivates the child outright. A missing child is
    /// ignored without a warning.
    /// </summary>
    void SetChildActive(GameObject parent, string childName, bool isActive)
    {
        GameObject childGO = GameUtil.FindChildByName(parent, childName);
        Transform tf = parent.transform.FindChild(childName);
        if (tf)
        {
            GameObject child = tf.gameObject;
            if (child != null)
            {
                child.SetActive(isActive);
            }
        }
    }


    /// <summary>
    /// Cinematic mode shows only HUD_CINEMATIC and hides every gameplay element; false does the
    /// reverse.
    /// </summary>
    public void ChangeCinematicView(bool isCinematic)
    {
        ChangeChildVisibility(prefabGO, "HUD_BG", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_CARANGLE_INDICATOR", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_CINEMATIC", isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_DAMAGEBAR", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_EBRAKE", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_GASPEDAL", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_GASPEDAL_REVERSE_ARROW", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_HIGHLIGHTS_TOPBAR", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_LOCATORS", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_MINIMAP", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_STEERING", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_TEXTS", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_THROTTLEBAR_A", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_THROTTLEBAR_B", !isCinematic);
        ChangeChildVisibility(prefabGO, "HUD_MUSIC", !isCinematic);
        ChangeChildVisibility(prefabGO, "ACHIEVEMENT", !isCinematic);
    }

    /// <summary>
    /// Replay mode hides the driving controls and shows the highlights top bar. It also activates
    /// the replay group whether isReplay is true or false.
    /// </summary>
    public void ChangeReplayView(bool isReplay)
    {
        ChangeChildVisibility(prefabGO, "HUD_BG", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_CARANGLE_INDICATOR", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_DAMAGEBAR", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_EBRAKE", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_GASPEDAL", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_GASPEDAL_REVERSE_ARROW", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_HIGHLIGHTS_TOPBAR", isReplay);
        ChangeChildVisibility(prefabGO, "HUD_LOCATORS", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_MINIMAP", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_STEERING", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_TEXTS", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_THROTTLEBAR_A", !isReplay);
        ChangeChildVisibility(prefabGO, "HUD_THROTTLEBAR_B", !isReplay);
        ChangeChildVisibility(prefabGO, "ACHIEVEMENT", !isReplay);

        replayGO.SetActive(true);
        SetChildActive(replayGO, "HUD_REPLAY_SPONSOR", true);
        SetChildActive(replayGO, "TEXT_REPLAY", true);

        if(replayRecordBtn != null)
        {
			// Move Text Object
			if(QUALITY_SPECS.HasKamcord())
			{
				// Places the replay text to the right of the record button: its x is the button's
				// centre x plus a third of its width plus the button's world x. y and z stay
				// unchanged.
				replayText.position = new Vector3(( replayRecordBtn.GetCenterPoint() + ( Vector3.right * replayRecordBtn.width / 3 ) ).x + replayRecordBtn.transform.position.x, replayText.position.y, replayText.position.z);
				replayRecordBtn.gameObject.SetActive(true);
				// replayGO was just activated, so the record button is normally active in the
				// hierarchy and the off icon starts hidden. UpdateReplayIcon then alternates them.
				replayRecordOffBtn.gameObject.SetActive(!replayRecordBtn.gameObject.activeInHierarchy);
            }
			else
			{
				replayRecordBtn.gameObject.SetActive(false);
				replayRecordOffBtn.gameObject.SetActive(false);
			}
        }

        // When ad mediation is available in replay, the top bar is pushed off screen again and a
        // banner ad is shown instead.
        if (isReplay && RRMediation.RRMediationController.IsVaild())
        {
            ChangeChildVisibility(prefabGO, "HUD_HIGHLIGHTS_TOPBAR", false);
            ShowBannerAd();
        }
    }

    /// <summary>
    /// The cinematic group is destroyed, not hidden, before the countdown begins.
    /// </summary>
    public void StartCountDown()
    {
        Destroy(cinematicGO);
        CountDownGame();
    }

    /// <summary>
    /// Makes the HUD visible and resets per-race parts: the music bar, tire-mark image and
    /// achievement layer are hidden. The replay bar shows only in the replay state.
    /// </summary>
    public void ShowHUD()
    {
        prefabGO.SetActive(true);
        m_hudMusic.SetActive(false);
        m_comboContoller.ImgTireMark.SetActive(false);
        replayGO.SetActive(GameController.GetInstance().GameCurrentState == GameState.GameReplay);
        m_achievementLayer.SetActive(false);

        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
        {
            if (GAME_SETTINGS.HUDLayout == eHUDLayout.layout_left)
            {
                m_leftHelpGo.SetActive(false);
                m_rightHelpGo.SetActive(true);
            }else
            {
                m_leftHelpGo.SetActive(true);
                m_rightHelpGo.SetActive(false);
            }
        }else
        {
            m_leftHelpGo.SetActive(false);
            m_rightHelpGo.SetActive(false);
        }

        // Keeps the pause menu's visibility in step with whether the game is currently paused.
        if (pauseMenuController && pauseMenuController.m_pauseRoot)
            pauseMenuController.SetVisible(GameController.GetInstance().GameCurrentState == GameState.GamePaused);

        // Opponent texts show when an AI car exists. Multiplayer and tournament then force them
        // on, and only multiplayer fills in the remote player's name.
        opponentText.gameObject.SetActive(GameController.GetInstance().GetAI() != null);
        opponentTotalScoreText.gameObject.SetActive(GameController.GetInstance().GetAI() != null);

        if (GameManager.Instance != null)
        {
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer 
                || GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
            {
                opponentText.gameObject.SetActive(true);
                opponentTotalScoreText.gameObject.SetActive(true);
                
                if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
                    opponentText.Text = ConnectionManager.INSTANCE.RemotePlayerName;
            }
        }

        // Resets the angle needle to 0. The first call also disables the indicator button's
        // collider.
        UpdateAngleMeter(0.0f);

        // Practice has no timer (Update never ticks it in practice), so the timer icon is hidden.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
        {
            // Remove timer icon
            GameObject goTimer = (prefabGO.transform.FindChild("HUD_BG/HUD_TIME_ICON")).gameObject;
            goTimer.SetActive(false);
        }
    }

    public void HideHUD()
    {
        prefabGO.SetActive(false);
    }

    /// <summary>
    /// Runs every 2 seconds through Invoke. Starting from 3, it shows "count_down3", "count_down2"
    /// and "count_down1" with the countdown prefab, then "count_down0" with the go prefab. The
    /// index falls to -1, and the next call sends OnGameStart about 8 seconds after the first step.
    /// With the skip cheat, the index is already -1 and the game starts at once.
    /// </summary>
    void CountDownGame()
    {
        if (countDownIndex < 0)
        {
            // The drift text is set back to the combo label and hidden, since the countdown
            // borrowed it.
            m_comboContoller.TxtDrift.Text = Language.Get("current_combo");
            m_comboContoller.TxtDrift.gameObject.SetActive(false);
            GameController.GetInstance().SendMessage("OnGameStart", new GameEvent(GameEvent.START_GAME));
        }
        else
        {
			if(countDownIndex == 0)
			{
				Instantiate (Resources.Load("Prefabs/InGame/goPrefab"));
			}
			else
			{
				Instantiate(Resources.Load("Prefabs/InGame/countDownPrefab"));
			}
			m_comboContoller.TxtDrift.gameObject.SetActive(true);
	        string txt = "count_down" + countDownIndex;
	        m_comboContoller.TxtDrift.Text = Language.Get(txt);
	        countDownIndex--;
	        Invoke("CountDownGame", 2.0f);
        }
    }

    #region EVENT LISTENERS

    /// <summary>
    /// Takes the player car when the game starts and hands it to the combo controller.
    /// </summary>
    void OnGameStart(DMEvent evt)
    {
        playerRef = GameController.GetInstance().GetPlayer();
        m_comboContoller.Car = playerRef;
    }
  
    void OnGameEnd(DMEvent evt)
    {
    }

    /// <summary>
    /// Closes both the achievement layer and the pause menu on any resume.
    /// </summary>
    void OnGameResume(DMEvent evt)
    {
        if (m_achievementLayer != null)
        {
            m_achievementLayer.SetActive(false);
        }

        pauseMenuController.SetVisible(false);
    }

    #endregion EVENT LISTENERS


    #region UPDATE (MAIN LOOP)
    /// <summary>
    /// Does nothing until the base class has initialised. If the player car is not yet known, the
    /// frame is spent fetching it. After that, per-state work runs, and then any pending pause
    /// request is served.
    /// </summary>
    public override void Update()
    {
        if (!isInit)
            return;

        base.Update();

        if (GameController.GetInstance() == null)
            return;

        if (playerRef == null)
        {
            playerRef = GameController.GetInstance().GetPlayer();
            m_comboContoller.Car = playerRef;
            return;
        }
        GameState state = GameController.GetInstance().GameCurrentState;

        if (state == GameState.GameCountDownFade)
        {
            CheckXperiaInput();
        }
        else if (state == GameState.GameRunning)
        {
            CheckXperiaInput();

            // While running, the timer ticks in every mode except practice. In the countdown and
            // finished states, it ticks only in multiplayer.
            if (GameManager.Instance.PlayMode != ePlayMode.playmode_practice)
                timerRef.doUpdate();
        }
        else if (state == GameState.GamePaused)
        {
            // In the paused state, the pad pause key toggles back through the same deferred
            // DoPause path.
            if (RRInput.Instance.GetKeyUp(RRInput.eKey.Action4))
            {
                DoPause();
            }
        }
        else if (state == GameState.GameCountDownStart || state == GameState.GameCountDown)
        {
            CheckXperiaInput();
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
            {
                timerRef.doUpdate();
            }
        }
        else if (state == GameState.GameFinished)
        {
            CheckXperiaInput();
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
            {
                timerRef.doUpdate();
            }
        }
        else if (state == GameState.GameReplay || state == GameState.GameEnding)
        {
            if(QUALITY_SPECS.HasKamcord())
                UpdateReplayIcon();
        }

        // Sets up the pause area once on the first frame that reaches here.
        if (!pauseTouchAreaInit)
            UpdatePauseRect();

        // A flagged pause request takes priority over the on-screen pause check.
        if (bDoPause)
        {
            PauseGame();
        }
        else if(GameController.GetInstance() && GameController.GetInstance().GameCurrentState == GameState.GameRunning)
        {
            if(IsPauseMenuPressed())
            {
                PauseGame();
            }
        }
    }

    /// <summary>
    /// Blinks the record icon roughly once per real second. deltaTime is scaled, so the threshold
    /// is scaled too. At timeScale 0.5, the threshold is 0.5 scaled seconds, which is 1 real
    /// second. A timeScale of 0 freezes the blink.
    /// </summary>
    void UpdateReplayIcon()
    {
        if(Time.timeScale == 0)
            return;

        replayTime += Time.deltaTime;
        if (replayTime > (replayDeltaTime * Time.timeScale))
        {
            replayTime = 0;
            replayPingPong = !replayPingPong;
        }

        replayRecordBtn.gameObject.SetActive(replayPingPong);
        replayRecordOffBtn.gameObject.SetActive(!replayPingPong);
    }

    /// <summary>
    /// Yes-callback of the tutorial exit popup. It mutes the car, doubles the time scale and loads
    /// the scene stored in CONST.TUTORIAL_LOADED_BY.
    /// </summary>
    void OnQuitTutorial()
    {
        playerRef.carSounds.SetMute(true);
        Time.timeScale = 2;
		
		string prevScene = CONST.TUTORIAL_LOADED_BY;
        StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(prevScene));
    }

    /// <summary>
    /// No-callback of the tutorial exit popup. It resumes the game through GameController.
    /// </summary>
    void OnTutorialNotQuit()
    {
        PlaySoundById(UISound.SELECTION_SOUND);
        GameController.GetInstance().SendMessage("OnGameResume", new GameEvent(GameEvent.RESUME_GAME));
    }

    /// <summary>
    /// Losing app focus during a race requests a pause. The request is served on a later Update.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        if (!isFocused && GameController.GetInstance() != null && GameController.GetInstance().GameCurrentState == GameState.GameRunning)
        {
            DoPause();
        }
    }

    /// <summary>
    /// Bound to the device back event and the pad pause key. It does nothing in multiplayer, where
    /// pausing is not allowed, and otherwise only sets the flag that Update passes to PauseGame.
    /// </summary>
    public void DoPause()
    {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            return;
        }

        bDoPause = true;
    }

	/// <summary>
	/// Same as the running branch of PauseGame, but immediate: it does not check the game state or
	/// clear bDoPause. Tutorial shows the exit popup, other modes show the pause menu, and
	/// multiplayer only plays the sound.
	/// </summary>
	public void PauseGameByScreenOverlay()
	{
        // play sound when pause game
        PlaySoundById(UISound.EXTRA_SOUND);

		bool isController = true;
		if(GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
		{
			isController = false;
		}
		
		Debug.Log("PauseGame---->2");
		if (isController)
		{
			if(GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
            {
                PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_warning"), Language.Get("text_exit_tutorial_popup"), this,  
                                                        "OnQuitTutorial", "OnTutorialNotQuit", 0, false, false);
            }
			else
			{
				pauseMenuController.SetVisible(true);
				pauseMenuController.OnPause();
			}
			
			GameController.GetInstance().OnGamePause(new GameEvent(GameEvent.PAUSE_GAME));
		}
	}
	
    /// <summary>
    /// Toggles pause. A running game is paused (tutorial shows the exit popup instead of the menu).
    /// A paused game first closes an active popup, and resumes only if no popup is open and the
    /// mode is not tutorial. In any other state, only a tutorial popup is closed.
    /// </summary>
    void PauseGame()
    {
        Debug.Log("PauseGame---->1");
        if (GameController.GetInstance().GameCurrentState == GameState.GameRunning)
        {
            // play sound when pause game
            PlaySoundById(UISound.EXTRA_SOUND);

            bool isController = true;
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
            {
                isController = false;
            }
            Debug.Log("PauseGame---->2");
            if (isController)
            {
                if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
                {
                    PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_warning"), Language.Get("text_exit_tutorial_popup"), this,
                                                            "OnQuitTutorial", "OnTutorialNotQuit", 0, false, false);
                }
                else
                {
                    pauseMenuController.SetVisible(true);
                    pauseMenuController.OnPause();
                }

                GameController.GetInstance().OnGamePause(new GameEvent(GameEvent.PAUSE_GAME));
            }
        }
        else if (GameController.GetInstance().GameCurrentState == GameState.GamePaused)
        {
            Debug.Log("PauseGame---->3");
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
            {
                // In tutorial the pause is just the popup, so without one nothing happens here.
                if (PopUpController.INSTANCE.IsPopupActive(false))
                {
                    PopUpController.INSTANCE.OnBack();
                }
            }

            else if (PopUpController.INSTANCE.IsPopupActive(false))
            {
                PopUpController.INSTANCE.OnBack();
            }
            else
            {
                ResumeGame();
            }
        }
        /**
         * added to make sure that even if GameCurrentState was something different then Running or Paused,
         * the PauseMenu would close if User used keys and Pause/Quit popup was active
         */
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
        {
            if (PopUpController.INSTANCE.IsPopupActive(false))
            {
                PopUpController.INSTANCE.OnBack();
            }
        }

        // Clearing the flag in all branches keeps one request from toggling pause twice.
        bDoPause = false;
    }

    /// <summary>
    /// Bound to the select event. It switches the camera only while the race runs.
    /// </summary>
    void OnCameraChange()
    {
        if (GameController.GetInstance() != null && GameController.GetInstance().GameCurrentState == GameState.GameRunning)
            pauseMenuController.ChangeCameraMode();
    }

    /// <summary>
    /// Acts only when paused. An open popup blocks resuming: tutorial resumes through
    /// OnTutorialNotQuit, and other modes play the locked sound and stay paused.
    /// </summary>
    void ResumeGame()
    {
        if (GameController.GetInstance().GameCurrentState == GameState.GamePaused)
        {
            if (PopUpController.INSTANCE && PopUpController.INSTANCE.IsPopupActive(false))
            {
                if (GameManager.Instance.PlayMode == ePlayMode.playmode_tutorial)
                {
                    OnTutorialNotQuit();
                }
                else
                {
                    PlaySoundById(UISound.LOCKED_UPGRADE);
                }
            }
            else
            {
                pauseMenuController.OnResume();
            }
            
        }
    }

    #endregion UPDATE


    #region EXTERNAL API

    /// <summary>
    /// Switches to the bonus text at 65 mph or more, with the threshold converted through MileToKm
    /// when kph is used. For example, in mph, 70 shows on the bonus text and 64 on the normal text.
    /// If the prefab has no bonus text, debug builds prefix the speed with "@ ".
    /// </summary>
    public void SetSpeedo(int speed)
    {
        int bonusThrshld = 65;
        if (GAME_SETTINGS.UnitType == eSpeedUnit.kph)
        {
            bonusThrshld = (int)GameUtil.MileToKm(65);
        }
        
        if(speedBonusText != null)
        {
            if (speed < bonusThrshld)
            {
                speedText.Text = speed.ToString();
                speedText.gameObject.SetActive(true);
                speedBonusText.gameObject.SetActive(false);
            }
            else
            {
                speedBonusText.Text = speed.ToString();
                speedBonusText.gameObject.SetActive(true);
                speedText.gameObject.SetActive(false);
            }
        }else if(Debug.isDebugBuild)
        {
            speedText.Text = "@ " + speed.ToString();
        }else
        {
            speedText.Text = speed.ToString();
        }
    }

    /// <summary>
    /// Rotates the indicator's parent about z by the angle in degrees. The button's collider is
    /// disabled the first time it is found, and the flag stops later calls from repeating that.
    /// </summary>
    public void UpdateAngleMeter(float angle)
    {
        carAngleIndicator.parent.localEulerAngles = new Vector3(0, 0, angle);
        carAngleButton.CalcSize();
        if (!angleIsDestroyed && carAngleButton && carAngleButton.GetComponent<Collider>())
        {
            carAngleButton.GetComponent<Collider>().enabled = false;
            angleIsDestroyed = true;
        }
    }


    /// <summary>
    /// Reads pad input only when a controller is active. A held Action0 gives full throttle every
    /// frame, and its release sends one deceleration call. A held Action2 reverses at -0.5, and its
    /// release sends one stop call. The Action3 camera switch is checked even without a controller.
    /// </summary>
    void CheckXperiaInput()
    {
        if (RRInput.AnyActiveController())
        {
            if (RRInput.Instance.GetKeyUp(RRInput.eKey.Action4))
            {
                 DoPause();
            }

			if (RRInput.Instance.GetKey(RRInput.eKey.Action0))
			{
				ThrottleHandled = 1;
				HandleThrottleAccelaration();
				
			}
            else
            {
				// ThrottleHandled is -1 after the first released frame, so the coasting call is
				// not repeated each frame.
				if(ThrottleHandled != -1) //Don't continously call function
				{
                HandleThrottleDecelaration();
				ThrottleHandled = -1;
				}
            }

			if (RRInput.Instance.GetKey(RRInput.eKey.Action2))
			{
				ReverseHandled = 1;
				HandleReverse();
			}
			else if(ReverseHandled == 1)
			{
				HandleStopReverse();
				
				ReverseHandled = 0;
			}
        }

		
		if (RRInput.Instance.GetKeyUp(RRInput.eKey.Action3) && GameController.GetInstance().GameCurrentState == GameState.GameRunning)
		{
			pauseMenuController.ChangeCameraMode();
		}
    }

    void HandleThrottleAccelaration(float dm)
    {
        playerRef.UpdateMotor(dm, false);
    }

	/// <summary>
	/// Full throttle. The second argument is false, as opposed to the true used when releasing in
	/// HandleThrottleDecelaration.
	/// </summary>
	void HandleThrottleAccelaration()
    {
        playerRef.UpdateMotor(1, false);
    }
	void HandleThrottleDecelaration()
    {
        playerRef.UpdateMotor(0, true);
    }

	/// <summary>
	/// Reverses at half strength, -0.5. HandleStopReverse sends 0 with the release flag.
	/// </summary>
	public void HandleReverse()
	{
		playerRef.UpdateReverseMotor(-0.5f, false);
	}

	public void HandleStopReverse()
	{
		playerRef.UpdateReverseMotor(0f, true);
	}

    void HandleSteerInput(float value)
    {
        GameController.GetInstance().GetPlayer().SetHorizontal(value);        
    }

    void ClearTouch(Touch touch)
    {
    }

    /// <summary>
    /// Refreshes the touch rects of only the controllers that the current control and steering
    /// settings use. It relies on the components added in Initialize.
    /// </summary>
    public void UpdateUIControllers()
    {
        HandbrakeController.INSTANCE.updateRect();
        if(GAME_SETTINGS.ControlType == eControlType.pedal)
        {
            PedalController.INSTANCE.updateRect();
        }else
        {
            ThrottleController.INSTANCE.updateRect();
        }

        if (GAME_SETTINGS.SteeringType == eSteeringType.virtual_wheel)
        {
            SteeringWheelController.INSTANCE.updateRect();
        }

        UpdatePauseRect();
    }

    /// <summary>
    /// In multiplayer the pause button is deactivated, since DoPause ignores pausing there anyway.
    /// </summary>
    public void UpdatePauseRect()
    {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
        {
            pauseBG.gameObject.SetActive(false);
        }

        pauseTouchAreaInit = true;
    }

    public int PausedFrameCount()
    {
        return m_frameNum;
    }

	/// <summary>
	/// The select and back bindings are added on enable and removed on disable, so a disabled HUD
	/// does not receive camera or pause events.
	/// </summary>
	protected override void OnEnableImpl()
	{
		RRInput.Instance.BindSelectEvent(OnCameraChange);
		RRInput.Instance.BindDeviceBackEvent(DoPause);
	}
	
	protected override void OnDisableImpl()
	{
		RRInput.Instance.UnbindSelectEvent(OnCameraChange);
		RRInput.Instance.UnbindDeviceBackEvent(DoPause);
	}

    bool IsPauseMenuPressed()
    {

        return false;
    }

    #endregion EXTERNAL API
}
