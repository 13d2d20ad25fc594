/*
 * Runs the main menu screen. Initialize links each menu button to a handler by method name and
 * builds a directional navigation graph for controllers. It may also spawn a 3D road scene with
 * the player's car, and it queues startup popups that run one after another through NextPopup.
 * Picking career, tournament, multiplayer or practice sets the play mode and starts a car
 * selection animation. Update then ramps engine RPM, wheel spin and tire smoke until LoadCarSelect
 * runs, either by Invoke or on a key press. Input callbacks are bound in OnEnableImpl and unbound
 * in OnDisableImpl.
 */
using UnityEngine;
using RRPlugin;
using System.Collections.Generic;

public class RRMainMenuController : UIBase
{
    /// <summary>
    /// Showroom car built by CreateMainMenuCar; it stays null when the 3D car is disabled, so the
    /// code that uses it is reached only with the 3D scene active.
    /// </summary>
    private GameObject m_mainMenuCar;
    /// <summary>
    /// World position recorded right after the car is placed under car_ROOT;
    /// DoCarSelectionAnimation compares the car's current position against it.
    /// </summary>
    private Vector3 m_carOrigin = Vector3.zero;
    private Transform m_uiBackground;
    private CarSoundController m_carSoundController;
    private ParticleSystem m_tireSmoke;

    //drift car settings
    private float m_minRPM = 4000, m_maxRPM = 6500, m_rpmOffset = 110, m_loadOffset = 6.9f;

    /// <summary>
    /// One spinner per wheel, indexed by the eCarWheel values 0 to 3 and filled in
    /// CreateMainMenuCar; SetAutoRotateSpeed writes to every entry, so it is only called once they
    /// exist.
    /// </summary>
    private AutoRotate[] m_autoRotates = new AutoRotate[4];
    private string latest_app_version = string.Empty;
    private float m_volume;
    /// <summary>
    /// Time.time when the selection animation started; zero means idle, and Update uses that to
    /// choose between ramping and holding the engine at minimum RPM.
    /// </summary>
    private float m_carSelectTime;
    /// <summary>
    /// Twice the clip length, because the clip plays at half speed, plus one extra second.
    /// </summary>
    private float m_carSelectTimeLength;
    /// <summary>
    /// Makes DoCarSelectionAnimation a one-shot, so a second mode button press cannot restart the
    /// animation or queue another load.
    /// </summary>
    private bool m_didCarSelectionAnimation;
    /// <summary>
    /// Cleared on low-end devices with a flat background or when the road prefab is missing; Update
    /// then does nothing after the multitouch check, and mode buttons go straight to car select.
    /// </summary>
    private bool m_3dCarEnabled = true;
    /// <summary>
    /// Filled by OnMore before the confirm popup, because OpenURL is invoked by name with no
    /// arguments and reads it from here.
    /// </summary>
    private string url = string.Empty;
    private SpriteText m_musicText;
    /// <summary>
    /// Kept so OnQueueComplete can give it initial controller focus.
    /// </summary>
    private GameObject _careerBtn;

    public RRMainMenuController()
    {
    }
    public override void  Awake()
    {
        // The name is assigned before base.Awake runs, so it is already in place for the base
        // class's Awake.
        prefabName = "MAIN_MENU";
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        // The banner is closed only when the mediation controller reports it is implemented.
        if (RRPlugins.GetInstance().MediationController.IsImplemented())
            RRPlugins.GetInstance().MediationController.CloseBannerAd();
        // Hides the activity indicator on arrival; OnStartTutorial turns it back on for five
        // seconds before loading the tutorial level.
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
        Debug.Log("Network State: "+Application.internetReachability);
    }
    public override void Update()
    {
        // Runs every frame, even with the 3D car off, so multitouch is forced off whenever
        // something re-enables it.
        if(UIManager.instance != null && UIManager.instance.isMultitouchEnabled)
        {
            Debug.Log("Still multiTouchEnabled");
            UIManager.instance.isMultitouchEnabled = false;
        }
        if (!m_3dCarEnabled)
            return;
        // A nonzero start time means the selection animation is playing.
        if (m_carSelectTime != 0)
        {
            // t runs from 0 to 1 over the animation and ft = t² eases in; at t = 0.5, ft = 0.25,
            // so RPM = 0.25·6500 + 0.75·4000 = 4625.
            float t = (Time.time - m_carSelectTime) / m_carSelectTimeLength;
            float ft = t * t;

            if (m_carSoundController != null)
            {
                m_carSoundController.UpdateMotor(ft * m_maxRPM + (1f - ft) * m_minRPM, m_rpmOffset, m_loadOffset);
                // The volume multiplier peaks mid-animation: t = 0 gives 0.2, t = 0.5 gives 1.2,
                // and t = 1 gives 0.2 again.
                m_carSoundController.VolumeEngineMult = 1 - Mathf.Abs(t * 2 - 1) + .2f;
            }

            // Wheel speed moves linearly from 0.06 at t = 0, the idle speed set in
            // CreateMainMenuCar so there is no jump, to 0.4 at t = 1.
            SetAutoRotateSpeed(t * .4f + (1f - t) * .06f);

            // Smoke alpha is ft·2, so it is fully opaque once ft reaches 0.5, which is about t =
            // 0.71.
            if (m_tireSmoke != null)
                m_tireSmoke.startColor = new Color(1f, 1f, 1f, ft * 2f);

            // Any key or controller input skips the rest of the animation; the queued Invoke is
            // cancelled first so LoadCarSelect is not also called by the timer.
            if ((RRInput.Instance.CurrentController != null && RRInput.Instance.CurrentController.HasKeyActivity()) || Input.anyKey)
            {
                CancelInvoke("LoadCarSelect");
                LoadCarSelect();
            }
        }
        else
        {
            // While idle, the engine holds minimum RPM with its volume multiplier at zero, so it
            // stays silent.
            if (m_carSoundController != null)
            {
                m_carSoundController.UpdateMotor(m_minRPM, m_rpmOffset, m_loadOffset);
                m_carSoundController.VolumeEngineMult = 0;
            }
        }
    }


    /// <summary>
    /// Static, so it survives leaving and re-entering the menu within the same run, and the default
    /// name is assigned at most once per process.
    /// </summary>
    private static bool hasShownNamePopup = false;

    public override void Initialize()
    {
        base.Initialize();

        GameObject btn = null;
        UIButton button = null;

        // These fixed prefab paths must exist; FindChild returns null for a missing child, and
        // reading gameObject from it then throws.
        btn = prefabGO.transform.FindChild("UIButtonLayer/UICareerBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        // Buttons call their handler by method name on this component, so renaming a handler also
        // means updating its string here and in the matching AddNavButton callback.
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnCareer";
        _careerBtn = btn;

        GameObject btnExit = null;
        GameObject btnGameCenter = null;

        // This button is always hidden and gets no callback.
        btn = prefabGO.transform.FindChild("UIButtonLayer/UIGameCircleBtn").gameObject;
        btn.SetActive(false);

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIGameCenterBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnGameCenter";
        btnGameCenter = btn;
        

        btn = null;
        // Unlike the other buttons, Exit uses a tolerant helper; if the child is absent, btnExit
        // stays null and the navigation calls below still receive it.
        Transform exitTransform = GameUtil.TrySetButtonCallback(prefabGO.transform,"UIButtonLayer/UIExitBtn", this, "OnExitGame");
        if (exitTransform)
        btn = exitTransform.gameObject;

        btnExit = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIGetCashBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnGetCash";
        GameObject btnGetCash = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UILeaderboardsBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnLeaderBoard";
        GameObject btnLeaderboard = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIMoreRRBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnMore";
        GameObject btnMore = btn;
        
        // On the TV platforms checked here the More button is hidden, but it remains in the
        // navigation links below.
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV())
        {
            btnMore.SetActive(false);
        }

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIMultiplayerBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnMultiplayer";
        // Lite builds relabel the multiplayer button as an upgrade button; purchaseSuccessful
        // restores the multiplayer label after the full version is bought.
        if (CONST.APP_TYPE == eAppType.lite)
        {
            UIButtonExtention multPlayerButton = btn.GetComponent<UIButtonExtention>();
            multPlayerButton.SetTextByForce(Language.Get("mainmenu_upgrade_button"));
        }
        GameObject btnMultiplayer = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIOptionsBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnOptionManu";
        GameObject btnOption = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIPracticeBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnPractice";
        GameObject btnPractice = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UITournamentBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnTournament";
        GameObject btnTournament = btn;

        btn = prefabGO.transform.FindChild("UIButtonLayer/UIBonusBtn").gameObject;
        button = btn.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnBonus";
        GameObject btnEtra = btn;

        // The Amazon mobile button is switched off here.
        RRUtils.TrySetChildActive(prefabGO.transform.FindChild("UIButtonLayer").gameObject, "UIAmazonMobileBtn", false);

        UISoundController.Instance.PlayUIMusic(false);
         
        // Each call links a button to neighbor arrays for the directions, in AddNavButton's
        // parameter order, plus the callback name that OnItemSelect sends; each callback matches
        // that button's methodToInvoke string.
        AddNavButton(_careerBtn, new GameObject[] { btnGetCash }, null, null, new GameObject[] {btnTournament}, "OnCareer");
		AddNavButton(btnTournament, new GameObject[] { btnGetCash }, null, new GameObject[] { _careerBtn }, new GameObject[]{btnMultiplayer}, "OnTournament");
		AddNavButton(btnMultiplayer, new GameObject[] { btnGetCash },null,new GameObject[]{btnTournament},new GameObject[]{btnPractice},"OnMultiplayer");
		AddNavButton(btnPractice, new GameObject[] { btnGetCash }, null, new GameObject[] { btnMultiplayer }, new GameObject[] { btnExit, btnGameCenter, btnLeaderboard }, "OnPractice");
        AddNavButton(btnGameCenter, new GameObject[] { btnExit,btnMore }, new GameObject[] { btnLeaderboard }, new GameObject[] { btnPractice }, null, "OnGameCenter");
        AddNavButton(btnExit, new GameObject[] { btnMore }, new GameObject[] { btnGameCenter, btnLeaderboard }, new GameObject[] { btnPractice }, null, "OnExitGame");
        AddNavButton(btnGetCash, null, new GameObject[] { btnPractice }, null, new GameObject[] { btnMore }, "OnGetCash");
        AddNavButton(btnMore, null, new GameObject[] { btnExit, btnGameCenter, btnLeaderboard }, new GameObject[] { btnGetCash, btnPractice }, null, "OnMore");
        AddNavButton(btnLeaderboard, new GameObject[] { btnGameCenter,btnExit,btnMore }, new GameObject[] { btnOption }, new GameObject[] { btnPractice }, null, "OnLeaderBoard");
        AddNavButton(btnOption, new GameObject[] { btnLeaderboard }, new GameObject[] { btnEtra }, new GameObject[] { btnPractice }, null, "OnOptionManu");
        AddNavButton(btnEtra, new GameObject[] { btnOption }, null, new GameObject[] { btnPractice }, null, "OnBonus");
        
        Transform lowResBG = prefabGO.transform.FindChild("UILowresback");
        // The 3D car is dropped only when the device is in one of these classes and a
        // low-resolution background exists to show instead.
        if (CONST.DEVICE_CLASS == eDeviceClassDMO.Unknown || CONST.DEVICE_CLASS == eDeviceClassDMO.AndroidSlowDevice || CONST.DEVICE_CLASS == eDeviceClassDMO.WP8LowDevice)
        {
            //Low resolution background
            if (lowResBG != null)
                m_3dCarEnabled = false;
        }

        if (m_3dCarEnabled)
        {
            // With the 3D scene in use, the flat fallback background is hidden.
            if (lowResBG)
                lowResBG.gameObject.SetActive(false);

            // The road scene is loaded from Resources; if it is missing, the menu falls back to
            // having no 3D car.
            GameObject pLevel = Resources.Load("Prefabs/UI/Effects/road_mainmenu") as GameObject;
            if (pLevel)
            {
                btn = Instantiate(pLevel);
                // Both calls look up scene objects by name with GameObject.Find, so they run after
                // the road prefab is instantiated.
                Update3DBackground();
                CreateMainMenuCar();
                if (RREtcetera.IsAmazonFireTV())
                {
                    // On this TV platform the car's shadow child is switched off.
                    GameUtil.FindChildByName(m_mainMenuCar, "car_shadow").gameObject.SetActive(false);
                }
            }
            else
            {
                m_3dCarEnabled = false;
            }
        }

        btn = prefabGO.transform.FindChild("UICamera").gameObject;
        // The UI camera's orthographic size is divided by CONST.DELTA_RATIO; a ratio of 2 halves
        // the visible height.
        btn.GetComponent<Camera>().orthographicSize /= CONST.DELTA_RATIO;

        m_musicText = prefabGO.transform.FindChild("UICommonLayer/UIMusic/MusicText").GetComponent<SpriteText>();
        m_musicText.Text = Language.Get("music_ui_music_song");

        // Popups run in the order tutorial prompt, name entry, daily reward, pending reward. Each
        // check either shows a popup whose callback leads back into the queue, or calls NextPopup
        // itself. NextPopup starts the chain, and OnQueueComplete follows the last entry.
        m_popupQueue.Enqueue(CheckShowTutorial);
        m_popupQueue.Enqueue(CheckPlayerName);
        m_popupQueue.Enqueue(CheckShowDailyRewardPopup);
        m_popupQueue.Enqueue(CheckPendingReward);
        NextPopup();
    }

    void CheckShowDailyRewardPopup()
    {
        // A false result means nothing was shown, so the queue advances at once; otherwise this
        // method's own name is passed as the popup's callback.
        if (!DailyRewardController.TryShowDailyRewardPopup(this, "CheckShowDailyRewardPopup"))
        {
            NextPopup();
        }
    }

    void CheckShowTutorial()
    {
        // Zero means the tutorial was never offered. The flag is set to 1 before showing the
        // prompt, so declining calls CheckShowTutorial again, which now sees 1 and advances the
        // queue.
        if (GAME_SETTINGS.ShowTutorial == 0)
        {
            GAME_SETTINGS.ShowTutorial = 1;
            PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_tutorial_title"), Language.Get("text_tutorial_body"), this, "OnStartTutorial",
                "CheckShowTutorial", 0, false, true);
        }
        else
        {
            NextPopup();
        }
    }

    void CheckPlayerName()
    {
        // A run count of exactly 1 marks the first launch; the static flag prevents reassigning
        // the default name when the menu is opened again in that run.
        if (PlayerPrefsExt.GetInt(CONST.KEY_APP_RUN_COUNT, 0) == 1 && !hasShownNamePopup)
        {
            // app is run for 1st run, always set the default name
            GameManager.Instance.Player.Name = PlayerProfile.GetDefaultPlayerName();
            hasShownNamePopup = true;
        }

        // The stored flag is set before the name is checked, so the profile prompt is considered
        // only once, whether or not it is shown.
        if (!GAME_SETTINGS.HasShownCreateProfilePopup)
        {
            GAME_SETTINGS.HasShownCreateProfilePopup = true;
            if (!PlayerProfile.IsValidPlayerName(GameManager.Instance.Player.Name))
            {
                // The input component is created on this object before GetPlayerName, which
                // configures and shows it.
                m_inputController = gameObject.AddComponent<UIInputController>();
                GetPlayerName();
            }
            else
            {
                NextPopup();
            }
        }
        else
        {
            NextPopup();
        }
    }

    UIInputController m_inputController;
    /// <summary>
    /// Also called by name from the invalid-name info popup, reusing the same m_inputController, so
    /// the name prompt repeats until it gets a valid name or is cancelled.
    /// </summary>
    void GetPlayerName()
    {
        PlaySoundById(UISound.POPUP_APPEAR);
        m_inputController.descText = Language.Get("profile_enter_name");
        m_inputController.titleText = Language.Get("profile_name_title");

        // A current name is pre-filled only when it passes validation; otherwise the field starts
        // blank.
        if (PlayerProfile.IsValidPlayerName(GameManager.Instance.Player.Name))
            m_inputController.defaultText = GameManager.Instance.Player.Name;
        else
            m_inputController.defaultText = string.Empty;

        m_inputController.scriptToInvoke = this;
        m_inputController.cancelMethod = "OnNameEditCancel";
        m_inputController.confirmMethod = "OnNameEditConfirm";
        // Entry is capped at 12 characters.
        m_inputController.characterLimit = 12;
        m_inputController.anchor = SpriteText.Anchor_Pos.Middle_Center;
        m_inputController.ShowInputHandler(Language.Get("cancel"), Language.Get("confirm"));
    }

    void OnNameEditCancel()
    {
        NextPopup();
    }

    void OnNameEditConfirm(string name)
    {
        // The name is cleaned first; validity is tested on its trimmed uppercase form, but the
        // cleaned name is stored as it is. On failure, the info popup routes back to GetPlayerName
        // and the queue does not advance.
        name = GameUtil.ValidateName(name);
        if (string.IsNullOrEmpty(name) || !PlayerProfile.IsValidPlayerName(name.Trim().ToUpper()))
        {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("profile_name_title"), Language.Get("text_not_valid_name"), this, "GetPlayerName");
        }
        else
        {
            GameManager.Instance.Player.Name = name;
            // The profile is configured with the new name before the queue moves on.
            ConfigProfile();

            NextPopup();
        }
    }

    protected override void OnQueueComplete()
    {
        // Initial focus is set only when a controller is active; the career button is preferred,
        // with FindNextNav as the fallback.
        if (RRInput.AnyActiveController())
        {
            if (_careerBtn != null)
                SetNavBy(_careerBtn);
            else
                FindNextNav();
        }
    }

    void OnOpenAmazon()
    {

        PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OnAmazonMobile", null, null);
    }

    void OnAmazonMobile()
    {
    }
    void OnStartTutorial()
    {
        RRPlugin.RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 5f);
        // Marks the main menu as the tutorial's origin and switches to tutorial play mode; the
        // level name is "tutorial" plus the current quality suffix.
        TutorialController.LOADED_FROM = CONST.MAIN_MENU;
        GameManager.Instance.PlayMode = ePlayMode.playmode_tutorial;
        string track = "tutorial";
        track += QUALITY_SPECS.GetTrackQualitySuffix();

        Application.LoadLevel(track);
    }

    public override void OnScreenResize()
    {
        base.OnScreenResize();
    }

    /// <summary>
    /// Writes the same speed to all four wheels.
    /// </summary>
    void SetAutoRotateSpeed(float speed)
    {
	    foreach(AutoRotate rotate in m_autoRotates)
            rotate.m_rotationSpeed = speed;
    }

    // check the current screen ratio and activate that specific background,
    // deActivate all others
    void Update3DBackground()
    {
        // Exact float comparisons: 960×640 gives exactly 1.5, and 1024×768 and 1136×640 round to
        // the same floats as 4f/3f and 1.775f. Every other ratio, such as 1280×720 at about 1.778,
        // falls through to BG_1280.
        float ratio = (float)Screen.width / Screen.height;

        // Each background is optional; only those present in the scene are toggled.
        if (GameObject.Find("BG_960") != null)
            GameObject.Find("BG_960").SetActive((ratio == (3.0f / 2.0f)));
        if (GameObject.Find("BG_1024") != null)
            GameObject.Find("BG_1024").SetActive((ratio == (4.0f / 3.0f)));
        if (GameObject.Find("BG_1136") != null)
            GameObject.Find("BG_1136").SetActive((ratio == 1.775f));
        if (GameObject.Find("BG_1280") != null)
            GameObject.Find("BG_1280").SetActive((ratio != (3.0f / 2.0f) && ratio != (4.0f / 3.0f) && ratio != 1.775f));
    }
    private void CreateMainMenuCar()
    {

        /* to simulate stock car condition */
        eCarType player_car;
        // A player without a car is shown a stock car with a fixed costume and color index 16.
        CarCostume player_costume = new CarCostume();
        int carCostumeMenuIndex = 0;
        
		if (!GameManager.Instance.Player.GetHasCar())
		{
			player_car 			 = eCarType.car_tomahawk_600gt;
            player_costume.bodyKit = 0;
            player_costume.spoiler = 1;
            player_costume.wheel = 10;
            player_costume.windowColor = 0;
			carCostumeMenuIndex 	 = 16;
		}
		else //proper costume
		{
            // Also writes the current car into the global CONST.CAR_TYPE.
            CONST.CAR_TYPE = GameManager.Instance.Player.GetCurrentCar();
            player_car = CONST.CAR_TYPE;
            player_costume = CAR_CUSTOMIZATION.GetCarCostume(player_car);
            carCostumeMenuIndex = CAR_CUSTOMIZATION.GetPlayerCarColorIndex(CONST.CAR_TYPE);
		}
        
        m_mainMenuCar = CAR_SPECS.CreateShowRoomCar(player_car, player_costume, true, carCostumeMenuIndex);
        
        GameObject carCol = m_mainMenuCar.transform.FindChild("car_col").gameObject;
		
        carCol.layer = 11;

        MeshCollider meshCollider = carCol.AddComponent<MeshCollider>();

        // Loops the four eCarWheel values to attach a spinner to each wheel, matching the array
        // size.
        for (int i = 0; i < 4; i++)
        {
            GameObject w = GameUtil.FindChildByName(m_mainMenuCar, CAR_SPECS.GetWheelName((eCarWheel)i));
            m_autoRotates[i] = w.AddComponent<AutoRotate>();
        }

        // Starts the wheels at the idle speed, which equals Update's speed at t = 0.
        SetAutoRotateSpeed(.06f);

        GameObject roadObj = GameObject.Find("car_ROOT");
        m_mainMenuCar.transform.parent = roadObj.transform;
        // Centers the car on car_ROOT along x while keeping its local y and z.
        m_mainMenuCar.transform.localPosition = new Vector3(0, m_mainMenuCar.transform.localPosition.y, m_mainMenuCar.transform.localPosition.z);

        // Captured after positioning, so it is the reference point for DoCarSelectionAnimation.
        m_carOrigin = m_mainMenuCar.transform.position;

        m_carSoundController = CAR_SPECS.SetupSound(ref m_mainMenuCar, eCarDriver.ai);
        m_carSoundController.Init(CAR_SPECS.GetCarSpecs(player_car).CarSoundType, true);
        // Starts with engine volume at zero; Update's idle branch keeps it there until a selection
        // starts.
        m_carSoundController.VolumeEngineMult = 0;
        m_carSoundController.SetMute(false);
        m_carSoundController.SetDopplerEffect(0);

        m_tireSmoke = CAR_SPECS.SetupMainMenuParticles(ref m_mainMenuCar);
        // Smoke stays stopped until DoCarSelectionAnimation plays it.
        m_tireSmoke.Stop();
    }

    private void DoCarSelectionAnimation(string animationCallbackName)
    {
        // Later calls return immediately, even on the path without the 3D car.
        if (m_didCarSelectionAnimation)
            return;

        m_didCarSelectionAnimation = true;

        if (!m_3dCarEnabled)
        {
            LoadCarSelect();
            return;
        }

        GameObject roadObj = GameObject.Find("car_ROOT");
        // The animated object is the parent of car_ROOT.
        GameObject roadAnimationChild = roadObj.transform.parent.gameObject;

        roadAnimationChild.GetComponent<Animation>().Play("Selection_mainmenu");
        roadAnimationChild.GetComponent<Animation>().wrapMode = WrapMode.Once;
        // Half speed doubles the playback time. For a 2-second clip the animation plays for 4
        // seconds, and car select loads after 5.
        roadAnimationChild.GetComponent<Animation>()["Selection_mainmenu"].speed = .5f;
        m_carSelectTime = Time.time;
        m_carSelectTimeLength = roadAnimationChild.GetComponent<Animation>()["Selection_mainmenu"].length * 2;
        m_carSelectTimeLength += 1;

        // Range with ints excludes the upper bound, giving 0 to 49, so the tire start sound plays
        // about one time in 50.
        if (UnityEngine.Random.Range(0, 50) == 33)
            m_carSoundController.DoTireStart();

        if (m_tireSmoke != null)
        {
            m_tireSmoke.Play();
            // Smoke starts transparent, and Update fades it in using ft.
            m_tireSmoke.startColor = new Color(1f, 1f, 1f, 0f);
        }

        // The callback fires by name once the whole duration has passed, unless a key press in
        // Update triggers it earlier.
        Invoke(animationCallbackName, m_carSelectTimeLength);

        // Adds the car's world displacement since m_carOrigin to its local position; with no
        // displacement, nothing changes.
        m_mainMenuCar.transform.localPosition += m_mainMenuCar.transform.position - m_carOrigin;
    }

    private void OnMore()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(eLocalyticsKey.RatrodMoreUsed.ToString(), "Ratrod_more");
        
		RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.RatrodMoreChecked.ToString(),parameters);

        PlaySoundById(UISound.NAVIGATION_SOUND);

        // The URL is stored before the popup because its confirm action, OpenURL, takes no
        // arguments.
        url = RRCONST.RRPanelURL;
        PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenURL", null, null);
    }

    private void OnExitGame()
    {
        // The exit button doubles as back: with a popup open it closes that popup; otherwise it
        // asks for confirmation to quit.
        if (!PopUpController.INSTANCE.IsPopupActive())
        {
            PlaySoundById(UISound.SELECTION_SOUND);
            PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_do_you_want"), this, "OnExit", null, null);
        }
        else
        {
            PopUpController.INSTANCE.OnBack();
        }
    }

    private void OnExit()
    {
        // Quits by killing the current process directly.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    private void OpenURL()
    {
        Application.OpenURL(url);
    }

    private void OnBonus()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        StartCoroutine(LoadLevelByName(eGameState.gamestate_extra));
    }

    private void OnCareer()
    {
        // Blocks further UI input while the selection animation and level load run; it is not
        // cleared here.
        UIManager.instance.blockInput = true;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(eLocalyticsKey.DriftModesUsed.ToString(), "Career_Mode");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.FavoriteDriftMode.ToString(), parameters);
        PlaySoundById(UISound.SELECTION_SOUND);
        GameManager.Instance.PlayMode = ePlayMode.playmode_career;
        DoCarSelectionAnimation("LoadCarSelect");
    }

    private void LoadCarSelect()
    {
        // m_carSelectTime is reset only when a sound controller exists; without the 3D car it was
        // never set.
        if (m_carSoundController != null)
        {
            m_carSoundController.VolumeEngineMult = 0f;
            m_carSelectTime = 0;
        }

        StartCoroutine(LoadLevelByName(eGameState.gamestate_select_vehicle));
    }

    private void OnGameCenter()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        Debug.Log("OnGameCenter");
        // Shows achievements when signed in; otherwise starts the login flow.
        if (RRPlugins.GetInstance().GameNetwork.IsAuthenticated())
            RRPlugins.GetInstance().GameNetwork.ShowAchievements();
        else
            OnGameGameNetworkLogin();
    }

    private void OnGetCash()
    {
        PlaySoundById(UISound.EXTRA_SOUND);
        StartCoroutine(LoadLevelByName(eGameState.gamestate_shop));
    }

    private void OnLeaderBoard()
    {
        OnLeaderboard(RRLeaderboardsController.LB_CAREER_INDEX);
    }

    private void OnMultiplayer()
    {
        UIManager.instance.blockInput = true;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(eLocalyticsKey.DriftModesUsed.ToString(), "Multiplayer_Mode");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.FavoriteDriftMode.ToString(), parameters);
        PlaySoundById(UISound.SELECTION_SOUND);
        // Lite builds record the main menu level name in CONST.NEXT_LOADING and load the upgrade
        // screen instead of car select.
        if (CONST.APP_TYPE == eAppType.lite)
        {
            CONST.NEXT_LOADING = GameManager.GetLevelName(eGameState.gamestate_main_menu);
            StartCoroutine(LoadLevelByName(eGameState.gamestate_upgrade));
        }
        else
        {
            GameManager.Instance.PlayMode = ePlayMode.playmode_multiplayer;
            DoCarSelectionAnimation("LoadCarSelect");
        }
    }

    private void OnOptionManu()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        StartCoroutine(LoadLevelByName(eGameState.gamestate_game_options));
    }

    private void OnPractice()
    {
        UIManager.instance.blockInput = true;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(eLocalyticsKey.DriftModesUsed.ToString(), "Practice_Mode");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.FavoriteDriftMode.ToString(), parameters);
        PlaySoundById(UISound.SELECTION_SOUND);
        GameManager.Instance.PlayMode = ePlayMode.playmode_practice;
        DoCarSelectionAnimation("LoadCarSelect");
    }

    private void OnTournament()
    {
        UIManager.instance.blockInput = true;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(eLocalyticsKey.DriftModesUsed.ToString(), "Tournament_Mode");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.FavoriteDriftMode.ToString(), parameters);
        PlaySoundById(UISound.SELECTION_SOUND);
        GameManager.Instance.PlayMode = ePlayMode.playmode_tournament;
        // Tournament entry resets the stage to quarter-final, the loss count to zero and AI
        // costumes to off before car select.
        GAME_SETTINGS.TOURNAMENT_STAGE = eTournamentStage.quater_final;
        SESSION.STAT.TIMES_LOST = 0;
        CONST.AI_HAS_COSTUME = false;
        DoCarSelectionAnimation("LoadCarSelect");
    }

    protected override void OnEnableImpl()
    {
        // Every subscription here has a matching removal in OnDisableImpl; any new binding needs
        // one too.
        IAPController.purchaseItemDoneEvent += purchaseSuccessful;
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindCancelEvent(OnDeviceBack);
        RRInput.Instance.BindDeviceBackEvent(OnDeviceBack);
    }

    protected override void OnDisableImpl()
    {
        IAPController.purchaseItemDoneEvent -= purchaseSuccessful;
        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindCancelEvent(OnDeviceBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnDeviceBack);
    }

    private void purchaseSuccessful(string productIdentifier)
    {
        // Only the full version upgrade product triggers the relabel back to multiplayer and a
        // navigation refresh.
        if (productIdentifier == PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.full_version_upgrade).ProductKey)
        {
            GameObject btn = prefabGO.transform.FindChild("UIButtonLayer/UIMultiplayerBtn").gameObject;
            UIButtonExtention button = btn.GetComponent<UIButtonExtention>();
            button.SetTextByForce(Language.Get("multiplayer").ToUpper());
            if (RRInput.AnyActiveController())
                FindNextNav();
        }
    }

    void openAppStoreURL(string url)
    {
        Application.OpenURL(url);
    }

    void ResetNativepopup()
    {
        
    }

    bool wasBtnCliecked = false;
    void playerFailedToAuthenticate(string error)
    {
        if(wasBtnCliecked)
        {
            wasBtnCliecked = false;
            CancelInvoke("ResetNativepopup");
        }
    }

    /// <summary>
    /// Bound to both the device back event and the cancel event, so either behaves like the exit
    /// button.
    /// </summary>
    void OnDeviceBack()
    {
        OnExitGame();
    }

    void OnItemSelect()
    {
        // Sends the callback name stored with the focused navigation entry, which is the name
        // given to AddNavButton.
        if (this.CanUseCaurrentNav && CanBeActiveNav())
            SendMessage(currentNav.callBack);
    }

    void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            // Looks up the neighbor in the pressed direction; on a hit, the highlight moves off
            // the old button and onto the new one, and on a miss focus stays put.
            UIButtonNavigation nav = GetNavigationObject(currentNav.owner, direction);
            if (nav != null)
            {
                SetUIControlState(currentNav.owner, false);
                currentNav = nav;
                SetUIControlState(currentNav.owner, true);
            }
            else
            {
                Debug.Log("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // When the app resumes from pause, a version check is run.
        if (!pause)
        {
            RRPlugins.GetInstance().VersionCheck.CheckVersion(CONST.APP_PLATFORM, CONST.APP_VERSION_TYPE, KEYS.VERSION_URL_DEV);
        }
    }
}
