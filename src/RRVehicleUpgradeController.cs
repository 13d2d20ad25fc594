/*
 * Runs the upgrade screen for the currently selected car: a tuning tab with four sliders, three
 * tabs of 4x4 stage grids (engine, drivetrain, handling), stat bars, a dyno spec popup and a
 * purchase confirmation popup, all usable by touch or controller. Initialize looks up every widget
 * by hierarchy path and wires callbacks and the navigation graph through the Config methods;
 * InitialSimulation then picks the opening tab and draws the bars. A stage click derives the
 * upgrade and stage from its parent object names and checks lock, purchase and cash state. It then
 * writes a preview into UPGRADES.TEMP_UPGRADE and opens the popup, and OnUpgradeConfirm or
 * OnUpgradeCancel either commit that preview or flush it. The handlers share m_currentState,
 * CurrentUpgrade/CurrentStage and the isUpgrading and popup flags, and the static
 * lastSelectedState carries the open tab across a trip to the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using RRPlugin;
using RRMediation;

public partial class RRVehicleUpgradeController : UIBase 
{
    GameObject m_textLayer;   // UICommonLayer/UITextLayer
    GameObject m_commonLayer; // UICommonLayer
    GameObject m_panelsGO;    // UIStatsPanel
                              
    GameObject m_tuningPanel;     // UITuningPanel   
    GameObject m_enginePanel;     // UIEnginePanel
    GameObject m_drivePanel;      // UIDrivetrainPanel
    GameObject m_handlingPanel;   // UIHandlingPanel

    /// <summary>
    /// Indexed [row][stage]: the row is the upgrade object in panel order (1_ to 4_) and the stage
    /// is STAGE_1 to STAGE_4, both minus one. Initialize allocates the inner arrays,
    /// ConfigStageButton fills them with the STAGE button objects, and ConfigPanels then uses some
    /// of those cells as navigation targets.
    /// </summary>
    GameObject[][] engineStagesGO = new GameObject[4][];
    GameObject[][] drivetrainStagesGO = new GameObject[4][];
    GameObject[][] handlingStagesGO = new GameObject[4][];

    GameObject m_buttonLayer;     //UIButtonLayer
    GameObject m_PopupPanel;      //UIPopupPanel
    GameObject m_DynoPopupLayerGO; // UIDynoPopup

    GameObject m_BackBtn;
    GameObject m_DynoPopCloseBtn;
    GameObject m_freeEXP;

    /// <summary>
    /// Which tab is showing; only SyncUpgradeState assigns it. The stage handlers, ShowPopup,
    /// OnUnlockAll and OnUnlockAllConfirm branch on it, and OnGetMoreCash copies it into
    /// lastSelectedState.
    /// </summary>
    eVehicleUpgradeState m_currentState = eVehicleUpgradeState.None;
    UIStateToggleBtn m_tuningBTN;
    UIStateToggleBtn m_engineBTN;
    UIStateToggleBtn m_driveBTN;
    UIStateToggleBtn m_handlingBTN;

    UIButton m_leftBTN;
    UIButton m_rightBTN;

    /// <summary>
    /// Gates the slide-in in AnimateUI. SyncUpgradeState clears it after every tab switch, so only
    /// a switch made while it is still true animates.
    /// </summary>
    bool m_isFirstPass;
    /// <summary>
    /// While true, CanChangeState returns false and the tab handlers show the locked popup instead
    /// of switching.
    /// </summary>
    bool m_isLocked;
    /// <summary>
    /// True from OnDynoPopup until 0.1 s after OnDynoClose. While set, slider changes are rejected
    /// and OnBack closes the dyno instead of leaving the screen.
    /// </summary>
    bool m_isDynoActive;
    /// <summary>
    /// True while the purchase popup opened by ShowPopup is showing. While it is set, OnBack
    /// cancels the purchase and OnGamePadOpen leaves focus alone.
    /// </summary>
    bool m_isPurchasePopupActive;
    /// <summary>
    /// Set by ShowPopup and cleared by OnUpgradeConfirm, OnUpgradeCancel and OnDynoClose. While it
    /// is true, OnBack refuses to leave the screen and plays the locked sound.
    /// </summary>
    bool localPopupIsActive;

    eCarType m_currentCar;

    eUpgrade m_currentUpgrade;
    eUpgradeStage m_currentStage;

    /// <summary>
    /// Position in the unlock order, taken from CAR_SPECS.GetCurrentCarIndex. m_currentCar is
    /// derived from it, and every spec, purchase and analytics lookup here uses m_currentCar.
    /// </summary>
    int m_carIndex;

    UIButton m_unlockAll;
    UIButton m_dynoBtn;

    // Panel xOffset 
    float xOffSet = 20f;
    /// <summary>
    /// Duration in seconds of the iTween slide-ins in AnimateUI.
    /// </summary>
    float simulationTime = 1f;

    GameObject m_accelTextRoot;
    /// <summary>
    /// Set by ConfigStats and redrawn by SyncStatsBar through UpdateBar; the brake, handling and
    /// speed arrays follow the same layout.
    /// </summary>
    UIButton[] m_accelBars = new UIButton[4];

    GameObject m_brakeTextRoot;
    UIButton[] m_brakeBars = new UIButton[4];

    GameObject m_handleTextRoot;
    UIButton[] m_handleBars = new UIButton[4];

    GameObject m_speedTextRoot;
    UIButton[] m_speedBars = new UIButton[4];

    SpriteText m_carNameText;

    SpriteText m_titleText;
    SpriteText m_popupCost;
    SpriteText m_upgradeText;

    PlayerProfile m_player;

    /// <summary>
    /// Controller focus saved by OnPopupOpen so that OnPopupDone can restore it.
    /// </summary>
    UIButtonNavigation m_lastSelectedNav;
    GameObject m_lastSelectedGo;

    UISlider m_accelSlider;
    UISlider m_suspeSlider;
    UISlider m_steerSlider;
    UISlider m_weightSlider;

    /// <summary>
    /// Static, so it outlives this screen instance. OnGetMoreCash stores the open tab before
    /// loading the shop, and InitialSimulation reopens that tab once and then resets it to None.
    /// </summary>
    static eVehicleUpgradeState lastSelectedState = eVehicleUpgradeState.None;

    /// <summary>
    /// Set when a stage purchase popup opens and cleared by confirm or cancel. While it is true,
    /// every stage click handler ignores input, which keeps CurrentUpgrade and CurrentStage fixed
    /// until OnUpgradeConfirm reads them.
    /// </summary>
    bool isUpgrading = false;

    public override void Awake()
    {
        // Assigned before base.Awake runs, so any use of prefabName by the base class during Awake
        // sees this value.
        prefabName = "PERFMODS";
        base.Awake();
    }

	public override void Start() 
    {
        base.Start();
        // start: set music
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);
        // Music starts and the banner is requested only after the base Start has run.
        ShowBannerAd();
	}

    public override void Initialize()
    {
        Debug.Log("override -> Initialize");
        base.Initialize();

        // The inner stage arrays must exist before ConfigPanels runs. ConfigStageButton writes
        // into them, and ConfigPanels reads engineStagesGO[3][3] and its siblings for the free-EXP
        // navigation.
        for (int i = 0; i < 4; i++)
        {
            engineStagesGO[i] = new GameObject[4];
            drivetrainStagesGO[i] = new GameObject[4];
            handlingStagesGO[i] = new GameObject[4];
        }

        m_player = GameManager.Instance.Player;
        // common
        m_textLayer = prefabGO.transform.FindChild("UICommonLayer/UITextLayer").gameObject;
        m_commonLayer = prefabGO.transform.FindChild("UICommonLayer").gameObject;
        m_panelsGO = prefabGO.transform.FindChild("UIStatsPanel").gameObject;
        // panels
        m_tuningPanel = prefabGO.transform.FindChild("UITuningPanel").gameObject;
        
        m_enginePanel = prefabGO.transform.FindChild("UIEnginePanel").gameObject;
        m_drivePanel = prefabGO.transform.FindChild("UIDrivetrainPanel").gameObject;
        m_handlingPanel = prefabGO.transform.FindChild("UIHandlingPanel").gameObject;

        // layers
        m_buttonLayer = prefabGO.transform.FindChild("UIButtonLayer").gameObject;        
        m_DynoPopupLayerGO = prefabGO.transform.FindChild("UIDynoPopup").gameObject;
        // popup
        m_PopupPanel = prefabGO.transform.FindChild("UIPopupPanel").gameObject;

        GameObject targetGO = m_PopupPanel.transform.FindChild("UIPopupBG").gameObject;
        if (targetGO)
        {
            // Both background shades are stretched 100 times in x and y, while z stays at 1.
            targetGO.transform.localScale = new Vector3(100f, 100f, 1);
        }
        targetGO = m_DynoPopupLayerGO.transform.FindChild("UIDynoBGShade").gameObject;
        if (targetGO)
        {
            targetGO.transform.localScale = new Vector3(100f, 100f, 1);
        }

        // The car is resolved from its unlock-order index before any Config method runs, because
        // slider defaults, dyno data and stat bars all read m_currentCar.
        m_carIndex = CAR_SPECS.GetCurrentCarIndex();     
        m_currentCar = CAR_SPECS.GetCarUnlockOrder(m_carIndex);
        Debug.Log("Upgrading Car: " + m_currentCar + " Index: " + m_carIndex);
		
        // Init
        ConfigProfile();
        // Order matters. ConfigProfile sets m_titleText, and ConfigButtons creates the tab, back,
        // free-EXP, dyno and unlock-all references that ConfigPanels links into the navigation
        // graph. ConfigStats grabs the bars that InitialSimulation draws, and ConfigPopup wires
        // the Yes/No buttons that ShowPopup focuses.
        ConfigButtons();        
		ConfigPanels();
		ConfigStats();		
		ConfigPopup();

        // Runs after all the Config calls because it switches tabs and redraws stats using
        // everything they found.
        InitialSimulation();

        // The upgrade tip is shown only once: the flag is set to 1 before the popup opens, so
        // later visits skip it.
        if(GAME_SETTINGS.ShowUpgradeTip==0)
        {
            GAME_SETTINGS.ShowUpgradeTip = 1;
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tip_title"), Language.Get("text_upgrade_tip_body"), this);            
        }
        // Relies on m_titleText, which ConfigProfile stored above.
        SyncAdVisibility();
    }
    
    // Hackfix for the case where we get a banner size add but don't have room for the title
    private void SyncAdVisibility()
    {
        // The title is deactivated only when the mediation plugin is implemented and the device is
        // not a TV; otherwise its state is left alone.
        if(RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV)
        {
            m_titleText.gameObject.SetActive(false);
        }
    }

    protected override RRMediation.eSceneAdSize GetBannerTypeForScene()
    {
        // A resolution text of "960" selects the 728x90 banner; any other value falls back to
        // 320x50.
        if(CONST.GetResolutionText(UIType.UIInvalid)=="960")
        {
            return RRMediation.eSceneAdSize.BANNER_TYPE_728x90;   
        }
        return RRMediation.eSceneAdSize.BANNER_TYPE_320x50; //320 x 50
    }

    private void OnPopupDone()
    {
        // Focus is restored only for controller users. The saved item is reused only if its object
        // still exists and is active in the hierarchy; otherwise focus goes to the tab button of
        // the current state.
        if (RRInput.AnyActiveController())
        {
            if (m_lastSelectedNav != null && m_lastSelectedNav.owner != null && m_lastSelectedNav.owner.activeInHierarchy)
            {
                SetNavBy(m_lastSelectedNav.owner);
            }
            else
            {
                FindPanelTab();
            }
        }
    }

    private void FindPanelTab()
    {
        // Maps m_currentState to its tab button. The final else also catches HandlingUpgrade and
        // None, so with no state set, focus lands on the handling tab.
        if (m_currentState == eVehicleUpgradeState.TuningUpgrade)
        {
            SetNavBy(m_tuningBTN.gameObject);
        }
        else if (m_currentState == eVehicleUpgradeState.EngineUpgrade)
        {
            SetNavBy(m_engineBTN.gameObject);
        }
        else if (m_currentState == eVehicleUpgradeState.DriveTrainUpgrade)
        {
            SetNavBy(m_driveBTN.gameObject);
        }
        else
        {
            SetNavBy(m_handlingBTN.gameObject);
        }
    }

    private void OnPopupOpen()
    {
        // Saves the focused item before deselecting it, so OnPopupDone can return to it when the
        // popup closes.
        m_lastSelectedNav = currentNav;
        ItemDeselect();
    }

    protected override void OnEnableImpl()
    {
        // Every subscription here has a matching removal in OnDisableImpl. Adding one without the
        // other would leave a disabled screen reacting to static popup, input or ad events.
        PopUpController.onPopupDone += OnPopupDone;
        PopUpController.onPopupOpen += OnPopupOpen;

        // OK presses go to OnItemSelect, while both the device back key and the cancel input go to
        // OnBack.
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindDeviceBackEvent(OnBack);

        RRInput.Instance.BindCancelEvent(OnBack);

        // Ad events are attached only when the mediation controller exists at enable time.
        // OnDisableImpl applies the same null check when detaching them.
        if (RRMediationController.INSTANCE != null)
        {
            RRMediationController.INSTANCE.rewardReceivedEvent += HandleUserReward;
            RRMediationController.INSTANCE.videoAdReadyEevent += HandleVideoAdReady;
            RRMediationController.INSTANCE.videoAdRequestFailedEevent += HandleVideoAdFailed;
            RRMediationController.INSTANCE.offerRequestFinishedEevent += HandleOfferWallFinished;
            RRMediationController.INSTANCE.offerRequestFailedEevent += HandleOfferWallFailed;
            RRMediationController.INSTANCE.videoAdRequestCancelledEvent += MediationController_videoAdRequestCancelledEvent;
        }
    }

    protected override void OnDisableImpl()
    {
        PopUpController.onPopupDone -= OnPopupDone;
        PopUpController.onPopupOpen -= OnPopupOpen;

        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);

        RRInput.Instance.UnbindCancelEvent(OnBack);

        if (RRMediationController.INSTANCE != null)
        {
            RRMediationController.INSTANCE.rewardReceivedEvent -= HandleUserReward;
            RRMediationController.INSTANCE.videoAdReadyEevent -= HandleVideoAdReady;
            RRMediationController.INSTANCE.videoAdRequestFailedEevent -= HandleVideoAdFailed;
            RRMediationController.INSTANCE.offerRequestFinishedEevent -= HandleOfferWallFinished;
            RRMediationController.INSTANCE.offerRequestFailedEevent -= HandleOfferWallFailed;
            RRMediationController.INSTANCE.videoAdRequestCancelledEvent -= MediationController_videoAdRequestCancelledEvent;
        }
    }

    private void OnItemSelect()
    {
        // OK presses are acted on only when the current focus is usable and navigation is allowed.
        // Sliders ignore OK entirely, because their value changes with Left and Right in
        // OnChangeNavigation.
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            UISlider sliderTarget = currentNav.owner.GetComponent<UISlider>();
            if (sliderTarget == null)
            {
                // Any focused object whose name contains "stage", in any case, is treated as a
                // grid cell. A synthetic RELEASE pointer event is built because the stage handlers
                // accept only TAP or RELEASE; they then read the button's parent and grandparent
                // names. In the tuning state no handler matches, so nothing happens.
                if (currentNav.owner.name.ToLower().Contains("stage"))
                {
                    POINTER_INFO info = new POINTER_INFO();
                    info.targetObj = currentNav.owner.GetComponent<UIButton>();
                    info.evt = POINTER_INFO.INPUT_EVENT.RELEASE;

                    if (m_currentState == eVehicleUpgradeState.EngineUpgrade)
                    {
                        OnEngineStageClick(ref info);
                    }
                    else if (m_currentState == eVehicleUpgradeState.DriveTrainUpgrade)
                    {
                        OnDrivetrainStageClick(ref info);
                    }
                    else if (m_currentState == eVehicleUpgradeState.HandlingUpgrade)
                    {
                        OnHandlingStageClick(ref info);
                    }
                }
                else
                {
                    // Other items run their navigation callback by name through SendMessage, for
                    // example "OnUnlockAll" for the unlock-all button or "OnTuningUpgrade" for the
                    // tuning tab.
                    SendMessage(currentNav.callBack);
                }
            }
        }
    }

    protected override void OnGamePadOpen()
    {
        // Acts only when there are navigation entries, navigation is allowed and no purchase popup
        // is open. If the current focus cannot be used, focus moves to the tab button of the
        // current state.
        if (navButtonList.Count > 0 && CanBeActiveNav() && !m_isPurchasePopupActive)
        {
            if (CanUseCaurrentNav == false)
            {
                FindPanelTab();
            }
        }
        Debug.Log(navButtonList.Count);
    }

    private void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        // Navigation needs usable focus, permission to navigate and at least one registered entry;
        // otherwise the input is dropped.
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            if (navButtonList.Count > 0)
            {
                UIButtonNavigation otherNav = GetNavigationObject(currentNav.owner, direction);
                // Moving Up onto any of the engine, drivetrain or handling tab buttons always
                // lands on the tab for the current state, not on whichever tab the entry named.
                // Example: from a stage cell in the drivetrain grid, whose Up list holds all three
                // tabs, Up goes to m_driveBTN.
                if (otherNav != null && (otherNav.callBack == "OnEngineUpgrade" || otherNav.callBack == "OnDrivetrainUpgrade" || otherNav.callBack == "OnHandlingUpgrade") && direction == RRInput.eInputNavigation.Up)
                {
                    SetUIControlState(currentNav.owner, false);
                    if (m_currentState == eVehicleUpgradeState.EngineUpgrade)
                    {
                        SetNavBy(m_engineBTN.gameObject);
                    }
                    else if (m_currentState == eVehicleUpgradeState.DriveTrainUpgrade)
                    {
                        SetNavBy(m_driveBTN.gameObject);
                    }
                    else
                    {
                        SetNavBy(m_handlingBTN.gameObject);
                    }
                }else
                {
                UISlider sliderObj = currentNav.owner.GetComponent<UISlider>();
                // On a slider, Left and Right change the value by 0.1 through a
                // ChangeSliderValueBy message instead of moving focus; Up and Down still move
                // focus.
                if (sliderObj && (direction == RRInput.eInputNavigation.Left || direction == RRInput.eInputNavigation.Right)) //temporary fix for slider navigation
                {
                    if(direction == RRInput.eInputNavigation.Left)
                    {
                       sliderObj.gameObject.SendMessage("ChangeSliderValueBy", -0.1f,SendMessageOptions.DontRequireReceiver);
                    }else
                    {
                        sliderObj.gameObject.SendMessage("ChangeSliderValueBy", 0.1f,SendMessageOptions.DontRequireReceiver);
                    }
                    
                }else if (otherNav != null)
                {
                    // Before focus leaves, the old item returns to its idle look. Toggles whose
                    // callback contains "switchto" are turned OFF, a slider's knob (the child
                    // named "<owner> - Knob") goes back to NORMAL, and other items are
                    // unhighlighted.
                    UIStateToggleBtn toggleBtn = currentNav.owner.GetComponent<UIStateToggleBtn>();
                    UISlider slider = currentNav.owner.GetComponent<UISlider>();
                    if (toggleBtn){
                        Debug.Log(currentNav.callBack);
                        if(currentNav.callBack.ToLower().Contains("switchto")){
                            toggleBtn.SetToggleState("OFF");
                        }
                    }else if (slider)
                    {
                        GameObject knob = currentNav.owner.transform.Find(currentNav.owner.name + " - Knob").gameObject;
                        knob.GetComponent<UIScrollKnob>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
                    }else{
                        SetUIControlState(currentNav.owner, false);
                    }

                    currentNav = otherNav;

                    // The new item is highlighted in the matching way. Moving from one toggle to
                    // another toggle whose callback lacks "switchto" also selects it at once
                    // through OnItemSelect. The tab callbacks such as "OnEngineUpgrade" fall into
                    // this case, so moving left or right along the tab row switches tabs.
                    UIStateToggleBtn newToggleBtn = currentNav.owner.GetComponent<UIStateToggleBtn>();
                    UISlider newslider = currentNav.owner.GetComponent<UISlider>();
                    if (newToggleBtn)
                    {
                        Debug.Log(currentNav.callBack);
                        if(currentNav.callBack.ToLower().Contains("switchto")){
                            newToggleBtn.SetToggleState("ON");
                        }else if (toggleBtn)//Fix to remove OnItemClick on toggle forwarding
                        {
                            OnItemSelect();
                        }

                    }
                    else if (newslider)
                    {
                        GameObject knob = currentNav.owner.transform.Find(currentNav.owner.name + " - Knob").gameObject;
                        knob.GetComponent<UIScrollKnob>().SetControlState(UIButton.CONTROL_STATE.OVER);
                    }
                    else{
                        SetUIControlState(currentNav.owner, true);
                    }
                }
                else
                {
                    // No neighbour in that direction: focus stays where it is and the attempt is
                    // only logged.
                    print("OnChangeNavigation -> " + direction.ToString() + " no Nav!" + currentNav.owner.name);
                }
                
                }
            }
        }
    }

    protected override void ConfigProfile()
    {        
        GameObject go = null;
        SpriteText sText = null;

		// cash
        go = m_textLayer.transform.FindChild("PROFILE_INFO/UITextCashValue").gameObject;
        sText = go.GetComponent<SpriteText>();
        // Cash uses the "N0" format, so 1234567 shows as 1,234,567 under an English culture; the
        // separator follows the current culture. OnUpgradeConfirm and OnUnlockAllConfirm call this
        // method again to refresh the cash after spending.
        sText.Text = GameManager.Instance.Player.Money.ToString("N0");

		//name
        go = m_textLayer.transform.FindChild("PROFILE_INFO/UITextNameValue").gameObject;
        sText = go.GetComponent<SpriteText>();
        sText.Text = GameManager.Instance.Player.Name;

        // Only the reference is stored here. SyncUpgradeState writes the tab title into it, and
        // SyncAdVisibility may hide it.
        m_titleText = m_textLayer.transform.FindChild("UITitleText").gameObject.GetComponent<SpriteText>();
    }

	// Button Layer
    private void ConfigButtons()
    {
        GameObject go = null;
        UIButton btn = null;

        // LayerButton
        go = m_commonLayer.transform.FindChild("UIBotBar/UILeftArrowBtn").gameObject;
        m_leftBTN=go.GetComponent<UIButton>();
		m_leftBTN.scriptWithMethodToInvoke = this;
        m_leftBTN.methodToInvoke = "OnBack";

        m_BackBtn = go;

		go = m_commonLayer.transform.FindChild("UIBotBar/UIRightArrowBtn").gameObject;
        m_rightBTN = go.GetComponent<UIButton>();
		m_rightBTN.scriptWithMethodToInvoke = this;
        m_rightBTN.methodToInvoke = "OnContinue";
		// The right arrow is wired to OnContinue but hidden immediately.
		m_rightBTN.Hide(true);

        go = m_buttonLayer.transform.FindChild("UITuningBtn").gameObject;
        m_tuningBTN = go.GetComponent<UIStateToggleBtn>();
        m_tuningBTN.scriptWithMethodToInvoke = this;
        // Each tab button calls its switch method by name. OnChangeNavigation checks the same
        // three names to recognise tab targets, so renaming one would break that check.
        m_tuningBTN.methodToInvoke = "OnTuningUpgrade";

        go = m_buttonLayer.transform.FindChild("UIEngineBtn").gameObject;
        m_engineBTN = go.GetComponent<UIStateToggleBtn>();
        m_engineBTN.scriptWithMethodToInvoke = this;
        m_engineBTN.methodToInvoke = "OnEngineUpgrade";

        go = m_buttonLayer.transform.FindChild("UIDrivetrainBtn").gameObject;
        m_driveBTN = go.GetComponent<UIStateToggleBtn>();
        m_driveBTN.scriptWithMethodToInvoke = this;
        m_driveBTN.methodToInvoke = "OnDrivetrainUpgrade";

        go = m_buttonLayer.transform.FindChild("UIHandlingBtn").gameObject;
        m_handlingBTN = go.GetComponent<UIStateToggleBtn>();
        m_handlingBTN.scriptWithMethodToInvoke = this;
        m_handlingBTN.methodToInvoke = "OnHandlingUpgrade";

        //Free Exp Btn
        go = m_buttonLayer.transform.FindChild("UIFreeExpBtn").gameObject;
        btn = go.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnFreeEXP";

        // The free-EXP button stays active only when a mediation controller exists, is implemented
        // and supports rewards; otherwise it is deactivated. Either way it is kept in m_freeEXP,
        // which the navigation links refer to.
        if(RRMediationController.INSTANCE == null || !RRMediationController.INSTANCE.IsImplemented() || !RRPlugins.GetInstance().MediationController.HasRewardSupport()){
            go.SetActive(false);
        }
        
        m_freeEXP = go;

        //Dyno
        if(RRMediationController.INSTANCE == null || !RRMediationController.INSTANCE.IsImplemented())
        {
            m_dynoBtn = ConfigButton(m_commonLayer.transform, "UIDynoBtnFree", "OnDynoPopup").GetComponent<UIButton>();
            RRUtils.TrySetChildActive(m_commonLayer,"UIDynoBtn",false);
            // ussing the free btns
            m_unlockAll = ConfigButton(m_commonLayer.transform, "UIUnlockAllBtnFree", "OnUnlockAll").GetComponent<UIButton>();
            RRUtils.TrySetChildActive(m_commonLayer,"UIUnlockAllBtn",false);            
        }else
        {
            m_dynoBtn = ConfigButton(m_commonLayer.transform, "UIDynoBtn", "OnDynoPopup").GetComponent<UIButton>();
            RRUtils.TrySetChildActive(m_commonLayer,"UIDynoBtnFree",false);
            m_unlockAll = ConfigButton(m_commonLayer.transform, "UIUnlockAllBtn", "OnUnlockAll").GetComponent<UIButton>();
            RRUtils.TrySetChildActive(m_commonLayer,"UIUnlockAllBtnFree",false);
        }


        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UIDynoCloseBtn").gameObject;
        btn = go.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnDynoClose";
        // The dyno close button gets a doubled touch scale in x and y.
        btn.touchScaleFactor = new Vector3(2,2,1);

        m_DynoPopCloseBtn = go;

        // The whole dyno layer is also a button calling OnDynoClose, so a tap anywhere on it
        // closes the dyno popup.
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer").gameObject;
        btn = go.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnDynoClose";
    }

	// Panels
    private void ConfigPanels()
    {
        // Common
        GameObject go = null;
        UISliderExtention slider = null;
        SpriteText text = null;
        UIButton button = null;

        // Tuning Panel
        GameObject steer_reset = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset0Btn").gameObject;
        // The reset buttons are fetched before the tab links below, because Down from the tuning
        // tab points at the steering reset.
        GameObject accel_reset = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset1Btn").gameObject;
        GameObject suspe_reset = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset2Btn").gameObject;
        
        // Holds the UIWeightDistributionSlider object, which becomes one of the back button's Up
        // targets.
        GameObject steerSliderGO = m_tuningPanel.transform.FindChild("UIWeightDistributionSlider").gameObject;
        //Engine Panel
        GameObject engine_eST1 = m_enginePanel.transform.FindChild("1_AIR_INTAKE/STAGE_4/STAGE").gameObject;
        //Drivetrain Panel
        GameObject drive_eST1 = m_drivePanel.transform.FindChild("1_CLUTCH/STAGE_4/STAGE").gameObject;
        //Handling Panel
        GameObject hand_eST1 = m_handlingPanel.transform.FindChild("1_TIRES/STAGE_4/STAGE").gameObject;

        // These cells are navigation targets from outside the grids. The _eST1 objects are row 1,
        // stage 4 (Down from each tab); the _eST2 objects are row 4, stage 4 (Left from
        // unlock-all); and the _eST3 objects are row 4, stage 1 (Up from the back button).
        GameObject engine_eST2 = m_enginePanel.transform.FindChild("4_ENGINE_OIL/STAGE_4/STAGE").gameObject;
        GameObject drive_eST2 = m_drivePanel.transform.FindChild("4_DRIVESHAFT/STAGE_4/STAGE").gameObject;
        GameObject hand_eST2 = m_handlingPanel.transform.FindChild("4_WEIGTH/STAGE_4/STAGE").gameObject;

        GameObject engine_eST3 = m_enginePanel.transform.FindChild("4_ENGINE_OIL/STAGE_1/STAGE").gameObject;
        GameObject drive_eST3 = m_drivePanel.transform.FindChild("4_DRIVESHAFT/STAGE_1/STAGE").gameObject;
        GameObject hand_eST3 = m_handlingPanel.transform.FindChild("4_WEIGTH/STAGE_1/STAGE").gameObject;

        // AddNavButton takes the owner, then the left, right, up and down candidate arrays, then
        // the callback name that OnItemSelect sends. Tabs chain left to right. Down from tuning
        // reaches the steering reset, and Down from each upgrade tab lists that panel's first-row
        // stage 4 cell plus unlock-all.
        AddNavButton(m_tuningBTN.gameObject, null, new GameObject[]{m_engineBTN.gameObject}, null, new GameObject[]{steer_reset}, "OnTuningUpgrade", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_engineBTN.gameObject, new GameObject[]{m_tuningBTN.gameObject}, new GameObject[]{m_driveBTN.gameObject}, null, new GameObject[] { engine_eST1, m_unlockAll.gameObject}, "OnEngineUpgrade", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_driveBTN.gameObject, new GameObject[]{m_engineBTN.gameObject}, new GameObject[] { m_handlingBTN.gameObject }, null, new GameObject[] { drive_eST1, m_unlockAll.gameObject }, "OnDrivetrainUpgrade", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_handlingBTN.gameObject, new GameObject[]{m_driveBTN.gameObject}, null, null, new GameObject[] { hand_eST1, m_unlockAll.gameObject }, "OnHandlingUpgrade", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        //Engine panel
        GameObject airintakeGO = m_enginePanel.transform.FindChild("1_AIR_INTAKE").gameObject;
        GameObject exhaustGO = m_enginePanel.transform.FindChild("2_EXHAUST").gameObject;
        GameObject ecuGO = m_enginePanel.transform.FindChild("3_ECU_MODULE").gameObject;
        GameObject edittiveGO = m_enginePanel.transform.FindChild("4_ENGINE_OIL").gameObject;
        // Each call wires all sixteen STAGE buttons of one panel to the given pointer handler,
        // stores them in its 4x4 array and links them into a grid. The last argument is the
        // callback name, but OnItemSelect routes stage cells by their name instead.
        ConfigStageButton(airintakeGO, exhaustGO, ecuGO, edittiveGO, new EZInputDelegate(OnEngineStageClick), engineStagesGO, "OnEngineStageClick");
        //Drivetrain panel
        GameObject clutchGO = m_drivePanel.transform.FindChild("1_CLUTCH").gameObject;
        GameObject lube = m_drivePanel.transform.FindChild("2_LUBRICANTS").gameObject;
        GameObject transGO = m_drivePanel.transform.FindChild("3_TRANSMISSION").gameObject;
        GameObject driGO = m_drivePanel.transform.FindChild("4_DRIVESHAFT").gameObject;
        ConfigStageButton(clutchGO, lube, transGO, driGO, new EZInputDelegate(OnDrivetrainStageClick), drivetrainStagesGO, "OnDrivetrainStageClick");
        //Handling panel
        GameObject tiresGO = m_handlingPanel.transform.FindChild("1_TIRES").gameObject;
        GameObject suspGO = m_handlingPanel.transform.FindChild("2_SUSPENSIONS").gameObject;
        GameObject brakGO = m_handlingPanel.transform.FindChild("3_BRAKE").gameObject;
        GameObject weigGO = m_handlingPanel.transform.FindChild("4_WEIGTH").gameObject;
        ConfigStageButton(tiresGO, suspGO, brakGO, weigGO, new EZInputDelegate(OnHandlingStageClick), handlingStagesGO, "OnHandlingStageClick");
        //Setting up the sliders callbacks
        go = m_tuningPanel.transform.FindChild("UIAccelerationSlider").gameObject;
        // Slider callbacks are method names invoked on this script: a sound on press and a commit
        // on release. Only the acceleration slider also gets a live update while dragging, so only
        // its bar follows the knob in real time.
        slider = go.GetComponent<UISliderExtention>();
        slider.ScriptTocall = this;
        slider.CallbackOnBegan = "OnSliderBegan";
        slider.CallbackOnRelease = "OnAccelValueChange";
        slider.CallbackOnMove = "OnAccelValueMove";
        // Each slider's defaultValue comes from the car's stored setting for that slider.
        slider.Slider.defaultValue = CAR_SPECS.GetAcceleration(m_currentCar);
        m_accelSlider = go.GetComponent<UISlider>();

        go = m_tuningPanel.transform.FindChild("UISuspensionAdjustmentSlider").gameObject;
        slider = go.GetComponent<UISliderExtention>();
        slider.ScriptTocall = this;
        slider.CallbackOnBegan = "OnSliderBegan";
        slider.CallbackOnRelease = "OnSuspensionValueChange";
        slider.Slider.defaultValue = CAR_SPECS.GetSuspensionAdjustment(m_currentCar);
        m_suspeSlider = go.GetComponent<UISlider>();

        go = m_tuningPanel.transform.FindChild("UISteeringSensitivitySlider").gameObject;
        slider = go.GetComponent<UISliderExtention>();
        slider.ScriptTocall = this;
        slider.CallbackOnBegan = "OnSliderBegan";
        slider.CallbackOnRelease = "OnSteeringValueChange";
        slider.Slider.defaultValue = CAR_SPECS.GetSteeringSensitivity(m_currentCar);
        m_steerSlider = go.GetComponent<UISlider>();

        go = m_tuningPanel.transform.FindChild("UIWeightDistributionSlider").gameObject;
        slider = go.GetComponent<UISliderExtention>();
        slider.ScriptTocall = this;
        slider.CallbackOnBegan = "OnSliderBegan";
        slider.CallbackOnRelease = "OnWeightValueChange";
        slider.Slider.defaultValue = CAR_SPECS.GetWeigthDistribution(m_currentCar);
        m_weightSlider = go.GetComponent<UISlider>();
        //Setting up localized strings
        go = m_tuningPanel.transform.FindChild("UITuningDecorationLayer/1_STEERING/UITitle").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = Language.Get("tuning_upgrades_steering_sens");

        go = m_tuningPanel.transform.FindChild("UITuningDecorationLayer/2_ACCELERATION/UITitle").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = Language.Get("tuning_upgrades_accelaration");

        go = m_tuningPanel.transform.FindChild("UITuningDecorationLayer/3_SUSPENSION/UITitle").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = Language.Get("tuning_upgrades_suspension");

        go = m_tuningPanel.transform.FindChild("UITuningDecorationLayer/4_WEIGHT_DIST/UITitle").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = Language.Get("tuning_upgrades_distribution");

        // Reset buttons 0 to 3 map to steering, acceleration, suspension and weight; each handler
        // stores 0.5 for its setting.
        go = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset0Btn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnSteeringReset";

        go = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset1Btn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnAccelReset";

        go = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset2Btn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnSuspensionReset";

        go = m_tuningPanel.transform.FindChild("UITuningButtonsLayer/UIReset3Btn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnWeightReset";

        GameObject weight_reset = go;
        //Rears The Navigation with the correct objects created
        AddNavButton(m_BackBtn, null, new GameObject[] { weight_reset.gameObject, m_freeEXP, m_dynoBtn.gameObject }, new GameObject[] { steerSliderGO, engine_eST3, drive_eST3, hand_eST3 }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_unlockAll.gameObject, new GameObject[] { engine_eST2, drive_eST2, hand_eST2 }, null, new GameObject[] { m_engineBTN.gameObject, m_driveBTN.gameObject, m_handlingBTN.gameObject }, new GameObject[] { m_freeEXP, m_BackBtn }, "OnUnlockAll", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_dynoBtn.gameObject, new GameObject[] {weight_reset.gameObject }, null, new GameObject[] { m_tuningBTN.gameObject }, new GameObject[] { m_freeEXP, m_BackBtn }, "OnDynoPopup", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_DynoPopCloseBtn, null, null, null, null, "OnDynoClose", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // The sliders form a vertical column, steering at the top and weight at the bottom, each
        // with its reset button to the Right. The reset buttons form a parallel column one step
        // further right.
        AddNavButton(m_weightSlider.gameObject, null, new GameObject[] { weight_reset.gameObject }, new GameObject[] { m_suspeSlider.gameObject }, new GameObject[] { m_BackBtn }, "OnWeightValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_suspeSlider.gameObject, null, new GameObject[] { suspe_reset }, new GameObject[] { m_accelSlider.gameObject }, new GameObject[] { m_weightSlider.gameObject }, "OnSuspensionValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_accelSlider.gameObject, null, new GameObject[] { accel_reset }, new GameObject[] { m_steerSlider.gameObject }, new GameObject[] { m_suspeSlider.gameObject }, "OnAccelValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_steerSlider.gameObject, null, new GameObject[] { steer_reset }, new GameObject[] { m_tuningBTN.gameObject }, new GameObject[] { m_accelSlider.gameObject }, "OnSteeringValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(steer_reset, new GameObject[] { m_steerSlider.gameObject }, new GameObject[] { m_dynoBtn.gameObject, m_freeEXP }, new GameObject[] { m_tuningBTN.gameObject }, new GameObject[] { accel_reset }, "OnSteeringReset", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(accel_reset, new GameObject[] { m_accelSlider.gameObject }, new GameObject[] { m_dynoBtn.gameObject, m_freeEXP }, new GameObject[] { steer_reset }, new GameObject[] { suspe_reset }, "OnAccelReset", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(suspe_reset, new GameObject[] { m_suspeSlider.gameObject }, new GameObject[] { m_dynoBtn.gameObject, m_freeEXP }, new GameObject[] { accel_reset }, new GameObject[] { weight_reset.gameObject }, "OnSuspensionReset", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(weight_reset, new GameObject[] { m_weightSlider.gameObject }, new GameObject[] { m_dynoBtn.gameObject, m_freeEXP }, new GameObject[] { suspe_reset }, new GameObject[] { m_BackBtn }, "OnWeightReset", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // Reads engineStagesGO[3][3] and the other two bottom-right cells, which are filled only
        // because the ConfigStageButton calls above have already run. Moved before them, this line
        // would link to null entries.
        AddNavButton(m_freeEXP, new GameObject[] { weight_reset, engineStagesGO[3][3], drivetrainStagesGO[3][3], handlingStagesGO[3][3] }, null, new GameObject[] { m_unlockAll.gameObject, m_dynoBtn.gameObject }, new GameObject[] { m_BackBtn }, "OnFreeEXP", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    /// <summary>
    /// Expects StagesGO to be an allocated 4x4 array despite its null default, and each upgrade
    /// object to have STAGE_1/STAGE through STAGE_4/STAGE children carrying UIButton. Row 0's Up
    /// targets are the three upgrade tab buttons, whichever panel is being configured.
    /// </summary>
    private void ConfigStageButton(GameObject upgrade1GO, GameObject upgrade2GO, GameObject upgrade3GO, GameObject upgrade4GO, EZInputDelegate delgate, GameObject[][] StagesGO = null, string callback = null)
    {
        //Engine Button
        UIButton btnST = upgrade1GO.transform.FindChild("STAGE_1/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[0][0] = btnST.gameObject;
        btnST = upgrade1GO.transform.FindChild("STAGE_2/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[0][1] = btnST.gameObject;
        btnST = upgrade1GO.transform.FindChild("STAGE_3/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[0][2] = btnST.gameObject;
        btnST = upgrade1GO.transform.FindChild("STAGE_4/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[0][3] = btnST.gameObject;
        btnST = upgrade2GO.transform.FindChild("STAGE_1/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[1][0] = btnST.gameObject;
        btnST = upgrade2GO.transform.FindChild("STAGE_2/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[1][1] = btnST.gameObject;
        btnST = upgrade2GO.transform.FindChild("STAGE_3/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[1][2] = btnST.gameObject;
        btnST = upgrade2GO.transform.FindChild("STAGE_4/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[1][3] = btnST.gameObject;
        btnST = upgrade3GO.transform.FindChild("STAGE_1/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[2][0] = btnST.gameObject;
        btnST = upgrade3GO.transform.FindChild("STAGE_2/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[2][1] = btnST.gameObject;
        btnST = upgrade3GO.transform.FindChild("STAGE_3/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[2][2] = btnST.gameObject;
        btnST = upgrade3GO.transform.FindChild("STAGE_4/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[2][3] = btnST.gameObject;
        btnST = upgrade4GO.transform.FindChild("STAGE_1/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[3][0] = btnST.gameObject;
        btnST = upgrade4GO.transform.FindChild("STAGE_2/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[3][1] = btnST.gameObject;
        btnST = upgrade4GO.transform.FindChild("STAGE_3/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[3][2] = btnST.gameObject;
        btnST = upgrade4GO.transform.FindChild("STAGE_4/STAGE").gameObject.GetComponent<UIButton>();
        btnST.AddInputDelegate(delgate);
        StagesGO[3][3] = btnST.gameObject;

        //Rear Engine Navigation
        AddNavButton(StagesGO[0][0], null, new GameObject[] { StagesGO[0][1] }, new GameObject[] { m_engineBTN.gameObject, m_driveBTN.gameObject, m_handlingBTN.gameObject }, new GameObject[] { StagesGO[1][0] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[0][1], new GameObject[] { StagesGO[0][0] }, new GameObject[] { StagesGO[0][2] }, new GameObject[] { m_engineBTN.gameObject, m_driveBTN.gameObject, m_handlingBTN.gameObject }, new GameObject[] { StagesGO[1][1] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[0][2], new GameObject[] { StagesGO[0][1] }, new GameObject[] { StagesGO[0][3] }, new GameObject[] { m_engineBTN.gameObject, m_driveBTN.gameObject, m_handlingBTN.gameObject }, new GameObject[] { StagesGO[1][2] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[0][3], new GameObject[] { StagesGO[0][2] }, new GameObject[] { m_unlockAll.gameObject, m_freeEXP }, new GameObject[] { m_engineBTN.gameObject, m_driveBTN.gameObject, m_handlingBTN.gameObject }, new GameObject[] { StagesGO[1][3] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(StagesGO[1][0], null, new GameObject[] { StagesGO[1][1] }, new GameObject[] { StagesGO[0][0] }, new GameObject[] { StagesGO[2][0] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[1][1], new GameObject[] { StagesGO[1][0] }, new GameObject[] { StagesGO[1][2] }, new GameObject[] { StagesGO[0][1] }, new GameObject[] { StagesGO[2][1] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[1][2], new GameObject[] { StagesGO[1][1] }, new GameObject[] { StagesGO[1][3] }, new GameObject[] { StagesGO[0][2] }, new GameObject[] { StagesGO[2][2] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[1][3], new GameObject[] { StagesGO[1][2] }, new GameObject[] { m_unlockAll.gameObject, m_freeEXP }, new GameObject[] { StagesGO[0][3] }, new GameObject[] { StagesGO[2][3] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(StagesGO[2][0], null, new GameObject[] { StagesGO[2][1] }, new GameObject[] { StagesGO[1][0] }, new GameObject[] { StagesGO[3][0] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[2][1], new GameObject[] { StagesGO[2][0] }, new GameObject[] { StagesGO[2][2] }, new GameObject[] { StagesGO[1][1] }, new GameObject[] { StagesGO[3][1] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[2][2], new GameObject[] { StagesGO[2][1] }, new GameObject[] { StagesGO[2][3] }, new GameObject[] { StagesGO[1][2] }, new GameObject[] { StagesGO[3][2] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[2][3], new GameObject[] { StagesGO[2][2] }, new GameObject[] { m_unlockAll.gameObject, m_freeEXP }, new GameObject[] { StagesGO[1][3] }, new GameObject[] { StagesGO[3][3] }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(StagesGO[3][0], null, new GameObject[] { StagesGO[3][1] }, new GameObject[] { StagesGO[2][0] }, new GameObject[] { m_BackBtn }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[3][1], new GameObject[] { StagesGO[3][0] }, new GameObject[] { StagesGO[3][2] }, new GameObject[] { StagesGO[2][1] }, new GameObject[] { m_BackBtn }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[3][2], new GameObject[] { StagesGO[3][1] }, new GameObject[] { StagesGO[3][3] }, new GameObject[] { StagesGO[2][2] }, new GameObject[] { m_BackBtn }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(StagesGO[3][3], new GameObject[] { StagesGO[3][2] }, new GameObject[] { m_unlockAll.gameObject, m_freeEXP }, new GameObject[] { StagesGO[2][3] }, new GameObject[] { m_BackBtn }, callback, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

	// Stats
    private void ConfigStats()
    {
        // Accel
        m_accelBars[0] = m_panelsGO.transform.FindChild("ACCEL/EMPTY").gameObject.GetComponent<UIButton>();
        // Slots 0 to 3 of each bar array hold EMPTY, CARMAX, PREVIEW and FULL. UpdateBar indexes
        // them through eUIBarType, so this slot order must agree with that enum's values.
        m_accelBars[1] = m_panelsGO.transform.FindChild("ACCEL/CARMAX").gameObject.GetComponent<UIButton>();
        m_accelBars[2] = m_panelsGO.transform.FindChild("ACCEL/PREVIEW").gameObject.GetComponent<UIButton>();
        m_accelBars[3] = m_panelsGO.transform.FindChild("ACCEL/FULL").gameObject.GetComponent<UIButton>();

        // Brake
        m_brakeBars[0] = m_panelsGO.transform.FindChild("BRAKE/EMPTY").gameObject.GetComponent<UIButton>();
        m_brakeBars[1] = m_panelsGO.transform.FindChild("BRAKE/CARMAX").gameObject.GetComponent<UIButton>();
        m_brakeBars[2] = m_panelsGO.transform.FindChild("BRAKE/PREVIEW").gameObject.GetComponent<UIButton>();
        m_brakeBars[3] = m_panelsGO.transform.FindChild("BRAKE/FULL").gameObject.GetComponent<UIButton>();

        // Handle
        m_handleBars[0] = m_panelsGO.transform.FindChild("HANDLING/EMPTY").gameObject.GetComponent<UIButton>();
        m_handleBars[1] = m_panelsGO.transform.FindChild("HANDLING/CARMAX").gameObject.GetComponent<UIButton>();
        m_handleBars[2] = m_panelsGO.transform.FindChild("HANDLING/PREVIEW").gameObject.GetComponent<UIButton>();
        m_handleBars[3] = m_panelsGO.transform.FindChild("HANDLING/FULL").gameObject.GetComponent<UIButton>();

        // Speed
        m_speedBars[0] = m_panelsGO.transform.FindChild("SPEED/EMPTY").gameObject.GetComponent<UIButton>();
        m_speedBars[1] = m_panelsGO.transform.FindChild("SPEED/CARMAX").gameObject.GetComponent<UIButton>();
        m_speedBars[2] = m_panelsGO.transform.FindChild("SPEED/PREVIEW").gameObject.GetComponent<UIButton>();
        m_speedBars[3] = m_panelsGO.transform.FindChild("SPEED/FULL").gameObject.GetComponent<UIButton>();

        // Each TEXT root holds ATTRIB and VALUE children. SyncStatsBar looks up the same paths
        // again when filling them through UpdateTextValue.
        m_accelTextRoot = m_panelsGO.transform.FindChild("ACCEL/TEXT").gameObject;
        m_brakeTextRoot = m_panelsGO.transform.FindChild("BRAKE/TEXT").gameObject;
        m_handleTextRoot = m_panelsGO.transform.FindChild("HANDLING/TEXT").gameObject;
        m_speedTextRoot = m_panelsGO.transform.FindChild("SPEED/TEXT").gameObject;

        // Set once in InitialSimulation from the car's display name.
        m_carNameText = m_panelsGO.transform.FindChild("UICarName").gameObject.GetComponent<SpriteText>();
    }

	// Popup
    private void ConfigPopup()
    {
        GameObject go = null;
        UIButton btn = null;

        // The popup's stat-gain line and price line, which ShowPopup rewrites for each purchase.
        go = m_PopupPanel.transform.FindChild("UITextLayer/UITextAccel").gameObject;
        m_upgradeText = go.GetComponent<SpriteText>();

        go = m_PopupPanel.transform.FindChild("UITextLayer/UITextPrice").gameObject;
        m_popupCost = go.GetComponent<SpriteText>();

        go = m_PopupPanel.transform.FindChild("UIButtonLayer/UINoBtn").gameObject;
        btn = go.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnUpgradeCancel";

        GameObject no = go;

        go = m_PopupPanel.transform.FindChild("UIButtonLayer/UIYesBtn").gameObject;
        btn = go.GetComponent<UIButton>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnUpgradeConfirm";

        GameObject yes = go;

        // No and Yes link only to each other, left and right, with no Up or Down entries.
        AddNavButton(no, null, new GameObject[] { yes }, null, null, "OnUpgradeCancel", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(yes, new GameObject[] { no }, null, null, null, "OnUpgradeConfirm", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    #region Events
    // DYNO CAR POPUP
    void OnDynoPopup()
    {
        bool activeCar = false;
        
        // Fills the dyno popup from the car's sDynoSpec: ten labelled rows, the car name, and the
        // graph child named exactly like m_currentCar's enum value.
        PlaySoundById(UISound.EXTRA_SOUND);

        GameObject go = null;
        SpriteText text = null;

        sDynoSpec data = CAR_SPECS.GetCarDynoSpec(m_currentCar);

        // Broadcasting Hide with false unhides every child of the popup before the rows are
        // filled.
        m_DynoPopupLayerGO.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
        // 1 BODY
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/1_BODY").gameObject;
        UpdateTextValue(go, Language.Get("dyno_body_style"), data.BodyStyle);

        // 2 LAYOUT
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/2_LAYOUT").gameObject;
        UpdateTextValue(go, Language.Get("dyno_layout"), data.Layout);

        // 3 ENGINE TYPE
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/3_ENGINE_TYPE").gameObject;
        UpdateTextValue(go, Language.Get("dyno_engine"), data.Engine);

        // 4 TRANSMITION 
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/4_TRANS").gameObject;
        UpdateTextValue(go, Language.Get("dyno_transmision"), data.Transmission);

        // 5 WHEEL BASE
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/5_WHEEL").gameObject;
        UpdateTextValue(go, Language.Get("dyno_wheel_base"), data.WheelBase);

        // 6 LENGTH
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/6_LENGTH").gameObject;
        UpdateTextValue(go, Language.Get("dyno_length"), data.Length);
        // 7 WIDTH
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/7_WEIDTH").gameObject;
        UpdateTextValue(go, Language.Get("dyno_width"), data.Width);
        // 8 HEIGHT
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/8_HEIGHT").gameObject;
        UpdateTextValue(go, Language.Get("dyno_height"), data.Heigth);
        // 9 CURB WEIGHT
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/9_CURB").gameObject;
        UpdateTextValue(go, Language.Get("dyno_curb_weight"), data.CurbWeight);
        // 10 ENGINE SPEC
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/10_ENGINE_SPEC").gameObject;
        UpdateTextValue(go, Language.Get("dyno_engine_spec"), data.EngineSpec);

        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UIDynoGraph").gameObject;
        // All graphs are hidden first, then only the child whose name equals
        // m_currentCar.ToString() is shown. A car with no matching child makes FindChild return
        // null, so the .gameObject access throws.
        go.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        go = go.transform.FindChild(m_currentCar.ToString()).gameObject;

        // The shown graph is itself a button that closes the popup.
        UIButton closeBtn = go.GetComponent<UIButton>();

        closeBtn.Hide(false);
        closeBtn.scriptWithMethodToInvoke = this;
        closeBtn.methodToInvoke = "OnDynoClose";

        // 13 CAR NAME
        go = m_DynoPopupLayerGO.transform.FindChild("UIDynoLayer/UITextLayer/UICarNameText").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = data.Name;

        m_isDynoActive = true;

        // With a controller, focus is pushed onto the close button, and the PopNav in OnDynoClose
        // returns it. Without one, the close button is only remembered.
        if (RRInput.AnyActiveController())
        {
            PushNavBy(m_DynoPopCloseBtn);
        }
        else
        {
            m_lastSelectedGo = m_DynoPopCloseBtn;
        }
    }

    // DYNO CAR POPUP -> OFF
    void OnDynoClose()
    {
        localPopupIsActive = false;
        PlaySoundById(UISound.OVERLAY_CLOSE);
        m_DynoPopupLayerGO.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        // m_isDynoActive is cleared 0.1 s later by ActiveSliderInput rather than now. Slider
        // events arriving in that window are still rejected by CanChangeSliderValue and snap back
        // to the stored value.
        Invoke("ActiveSliderInput", 0.1f);

        if (RRInput.AnyActiveController())
        {
            // Pops the entry pushed by OnDynoPopup; for controller users, the two must stay
            // paired.
            PopNav();
        }
    }

    void ActiveSliderInput()
    {
        // Target of the delayed Invoke in OnDynoClose, called by name.
        m_isDynoActive = false;
    }

    void OnUnlockAll()
    {
        PlaySoundById(UISound.EXTRA_SOUND);

        // Spending down to exactly zero is allowed: if the price were 5000 and the player had
        // 5000, the confirm popup would open. The message key follows the current tab, and any
        // state other than engine or drivetrain uses the handling text.
        if ((m_player.Money - UNLOCKING.UNLOCK_ALL_PRICE) >= 0)
        {
            string message = string.Empty;

            if (m_currentState == eVehicleUpgradeState.EngineUpgrade)
            {
                message = "text_unlock_all_perfromance";
            }
            else if (m_currentState == eVehicleUpgradeState.DriveTrainUpgrade)
            {
                message = "text_unlock_all_drivetrain";
            }
            else
            {
                message = "text_unlock_all_handling";
            }

            // Yes runs OnUnlockAllConfirm and No runs OnUnlockCancel, both by name on this script.
            PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_confirm_purchase"),
                                                    Language.Get(message),
                                                    this,
                                                    "OnUnlockAllConfirm",
                                                    "OnUnlockCancel",
                                                    UNLOCKING.UNLOCK_ALL_PRICE,
                                                    true,
                                                    true);
        }
        else
        {
			// When cash is short, the purchase popup offers OnGetMoreCash, which loads the shop.
			PopUpController.INSTANCE.ShowPurchasePopup(this, "OnGetMoreCash", "OnGoToShopNo", UNLOCKING.UNLOCK_ALL_PRICE);
        }
    }

    void OnAccelReset()
    {
        PlaySoundById(UISound.EXTRA_SOUND);

        // Each reset stores 0.5 in CAR_SPECS and moves its slider to match. Only the acceleration
        // handlers refresh the stat bars, so this is the only reset that calls SyncStatsBar.
        CAR_SPECS.SetAcceleration(m_currentCar, 0.5f);
        SyncStatsBar();

        m_tuningPanel.transform.FindChild("UIAccelerationSlider").gameObject.GetComponent<UISliderExtention>().Slider.Value = 0.5f;
    }

    void OnSteeringReset()
    {
        PlaySoundById(UISound.EXTRA_SOUND);

        CAR_SPECS.SetSteeringSensitivity(m_currentCar, 0.5f);

        m_tuningPanel.transform.FindChild("UISteeringSensitivitySlider").gameObject.GetComponent<UISliderExtention>().Slider.Value = 0.5f;
    }

    void OnSuspensionReset()
    {
        PlaySoundById(UISound.EXTRA_SOUND);

        CAR_SPECS.SetSuspensionAdjustment(m_currentCar, 0.5f);

        m_tuningPanel.transform.FindChild("UISuspensionAdjustmentSlider").gameObject.GetComponent<UISliderExtention>().Slider.Value = 0.5f;
    }

    void OnWeightReset()
    {
        PlaySoundById(UISound.EXTRA_SOUND);

        CAR_SPECS.SetWeigthDistribution(m_currentCar, 0.5f);

        m_tuningPanel.transform.FindChild("UIWeightDistributionSlider").gameObject.GetComponent<UISliderExtention>().Slider.Value = 0.5f;
    }

    bool CanChangeSliderValue()
    {
        // Slider input is refused while any popup or the dyno is open. Each value handler then
        // writes the stored value back into its slider, undoing the drag.
        if (PopUpController.INSTANCE.IsPopupActive(false) || m_isDynoActive)
        {
            return false;
        }

        return true;
    }

    void OnSliderBegan(float value)
    {
        PlaySoundById(UISound.SLIDER_CHANGE);
    }

    void OnAccelValueChange(float value)
    {
        // On release, the value is stored and the bars redrawn. A tuning analytics event is then
        // logged under the car's analytics key, with VehicleGearRatioUsed as the tuning attribute.
        if (CanChangeSliderValue())
        {
            CAR_SPECS.SetAcceleration(m_currentCar, value);
            SyncStatsBar();

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add(eLocalyticsKey.VehicleTunning.ToString(), eLocalyticsKey.VehicleGearRatioUsed.ToString());
            RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_currentCar], attributes);
        }
        else
        {
            m_accelSlider.Value = CAR_SPECS.GetAcceleration(m_currentCar);
        }
    }

    void OnAccelValueMove(float value)
    {
        // Called during a drag. It stores the value and redraws like the release handler but logs
        // no analytics, so a drag produces a single event, on release.
        if (CanChangeSliderValue())
        {
            CAR_SPECS.SetAcceleration(m_currentCar, value);
            SyncStatsBar();
        }
        else
        {
            m_accelSlider.Value = CAR_SPECS.GetAcceleration(m_currentCar);
        }
    }

    void OnSuspensionValueChange(float value)
    {
        // Suspension, steering and weight follow the acceleration pattern with their own CAR_SPECS
        // setter and analytics attribute, but they do not redraw the stat bars.
        if (CanChangeSliderValue())
        {
            CAR_SPECS.SetSuspensionAdjustment(m_currentCar, value);

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add(eLocalyticsKey.VehicleTunning.ToString(), eLocalyticsKey.VehicleSuspensionUsed.ToString());
            RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_currentCar], attributes);
        }
        else
        {
            m_suspeSlider.Value = CAR_SPECS.GetSuspensionAdjustment(m_currentCar);
        }
    }

    void OnSteeringValueChange(float value)
    {
        if (CanChangeSliderValue())
        {
            CAR_SPECS.SetSteeringSensitivity(m_currentCar, value);

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add(eLocalyticsKey.VehicleTunning.ToString(), eLocalyticsKey.VehicleSteeringUsed.ToString());
            RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_currentCar], attributes);
        }
        else
        {
            m_steerSlider.Value = CAR_SPECS.GetSteeringSensitivity(m_currentCar);
        }
    }

    void OnWeightValueChange(float value)
    {
        if (CanChangeSliderValue())
        {
            CAR_SPECS.SetWeigthDistribution(m_currentCar, value);

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add(eLocalyticsKey.VehicleTunning.ToString(), eLocalyticsKey.VehicleWeightDsitributionUsed.ToString());
            RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_currentCar], attributes);
        }
        else
        {
            m_weightSlider.Value = CAR_SPECS.GetWeigthDistribution(m_currentCar);
        }
    }

    void OnEngineStageClick(ref POINTER_INFO ptr)
    {
        // Acts only on TAP or RELEASE, and only while no purchase is in progress and no global
        // popup is open, so a second tap during the confirmation popup is ignored.
        if ((ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) && isUpgrading == false && PopUpController.INSTANCE.IsPopupActive(false)==false)
        {
            Debug.Log("Clicked Btn: " + ptr.targetObj.name);

            // The button's parent gives the stage and its grandparent gives the upgrade. Example:
            // a button under "2_EXHAUST/STAGE_3" yields stage 3 from "STAGE_3" and upgrade 2 from
            // "2_EXHAUST", giving Exhaust at Stage3. Names without a number in those positions
            // make int.Parse throw.
            Transform stnTransform = ptr.targetObj.transform.parent;
            Transform upgTransform = stnTransform.parent;

            string stn = stnTransform.name;
            string upg = upgTransform.name;
            int stage = int.Parse(stn.Split('_')[1]);
            int upgrade = int.Parse(upg.Split('_')[0]);

            // Numbers outside 1 to 4 match no case and leave CurrentUpgrade or CurrentStage at
            // whatever the previous click set.
            switch (upgrade)
            {
                case 1:// Air
                    CurrentUpgrade = eUpgrade.AirFilter;
                    break;
                case 2:// Exhaust
                    CurrentUpgrade = eUpgrade.Exhaust;
                    break;
                case 3:// ECU
                    CurrentUpgrade = eUpgrade.ECU;
                    break;
                case 4:// Oil
                    CurrentUpgrade = eUpgrade.EngineOil;
                    break;
            }

            switch (stage)
            {
                case 1:// 1
                    CurrentStage = eUpgradeStage.Stage1;
                    break;
                case 2:// 2
                    CurrentStage = eUpgradeStage.Stage2;
                    break;
                case 3:// 3
                    CurrentStage = eUpgradeStage.Stage3;
                    break;
                case 4:// 4
                    CurrentStage = eUpgradeStage.Stage4;
                    break;
            }

            // A stage counts as open when UNLOCKING does not lock it, or when the player bought
            // unlock-all for that upgrade on this car.
            bool isLocked = UNLOCKING.IsLocked(CurrentUpgrade, CurrentStage);
            bool upgradePurchased = m_player.IsUpgradeStagePurchased(m_currentCar, CurrentUpgrade, CurrentStage);
            bool stagePurchasable = m_player.IsUpgradeStagePurchasable(m_currentCar, CurrentUpgrade, CurrentStage);
            bool allUnlocked = m_player.IsUpgradeAllUnlocked(m_currentCar, CurrentUpgrade);

            if (!isLocked || allUnlocked)
            {
                // For an open stage not yet bought, there are three outcomes. If the
                // previous-stage requirement is met and cash covers the cost, the preview and
                // popup are shown; if cash is short, the purchase popup is shown. If the stage is
                // not yet purchasable, a tip asks the player to buy the previous stage.
                if (upgradePurchased == false)
                {
                    if (stagePurchasable)
                    {
                        int cost = UPGRADES.GetUpgradePrice(CurrentUpgrade, CurrentStage);

                        // Same zero-floor rule as unlock-all: cash equal to the cost is enough.
                        if ((m_player.Money - cost) >= 0)
                        {
                            isUpgrading = true;
                            eUpgradeType type = UPGRADES.GetUpgradeType(CurrentUpgrade);

                            // The preview for this stage goes into the shared TEMP_UPGRADE slot of
                            // its stat type, which SyncStatsBar draws as the PREVIEW bar. Both
                            // OnUpgradeConfirm and OnUpgradeCancel flush it.
                            UPGRADES.TEMP_UPGRADE[(int)type] = m_player.GetPreviewUpgradeStage(m_currentCar, CurrentUpgrade, CurrentStage);

                            SyncStatsBar();
                            PlaySoundById(UISound.POPUP_APPEAR);

                            // The gain shown is this stage's value minus that of the stage value
                            // one below. Example: if Stage3 were worth 12 and Stage2 8, the popup
                            // would read "+4" followed by the stat name.
                            ShowPopup(m_currentState,
                                        CurrentUpgrade,
                                        CurrentStage,
                                        type,
                                        UPGRADES.GetUpgradeValue(CurrentUpgrade, CurrentStage) - UPGRADES.GetUpgradeValue(CurrentUpgrade, (eUpgradeStage)((int)CurrentStage - 1)),
                                        cost);
                        }
                        else
                        {
                            PlaySoundById(UISound.POPUP_APPEAR);
                            PopUpController.INSTANCE.ShowPurchasePopup(this, "OnGetMoreCash", "OnGoToShopNo", cost);
                        }
                    }
                    else
                    {
                        if (RRInput.AnyActiveController() && CanUseCaurrentNav)
                        {
                            // For controller users, the focused cell is remembered before the info
                            // popup opens.
                            m_lastSelectedGo = currentNav.owner;
                        }

                        PlaySoundById(UISound.LOCKED_UPGRADE);
                        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tips"), Language.Get("text_upgrade_purchase_previous"),this);
                    }

                    // Returning here keeps the open, not-yet-bought cases out of the final block
                    // below.
                    return;
                }
            }

            // Reached when the stage is already bought, locked or not, or when it is locked, not
            // bought and has no unlock-all. A bought stage only plays the install sound; anything
            // else shows the locked popup.
            if (upgradePurchased == true)
            {
                PlaySoundById(UISound.INSTALL_UPGRADE);
            }
            else
            {
                if (RRInput.AnyActiveController() && CanUseCaurrentNav)
                {
                    m_lastSelectedGo = currentNav.owner;
                }

                PlaySoundById(UISound.LOCKED_UPGRADE);
                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_locked"), Language.Get("text_upgrade_locked"),this);
            }
        }
    }

    void OnDrivetrainStageClick(ref POINTER_INFO ptr)
    {
        // Same flow as OnEngineStageClick; only the mapping from row number to eUpgrade differs,
        // here Clutch, Lubricants, Transmission and Flywheel for rows 1 to 4.
        if ((ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) && isUpgrading == false && PopUpController.INSTANCE.IsPopupActive(false)==false)
        {
            Debug.Log("Clicked Btn: " + ptr.targetObj.name);

            Transform stnTransform = ptr.targetObj.transform.parent;
            Transform upgTransform = stnTransform.parent;

            string stn = stnTransform.name;
            string upg = upgTransform.name;
            int stage = int.Parse(stn.Split('_')[1]);
            int upgrade = int.Parse(upg.Split('_')[0]);

            switch (upgrade)
            {
                case 1:// CLUTCH
                    CurrentUpgrade = eUpgrade.Clutch;
                    break;
                case 2:// Lubricants
                    CurrentUpgrade = eUpgrade.Lubricants;
                    break;
                case 3:// TransMission
                    CurrentUpgrade = eUpgrade.Transmission;
                    break;
                case 4:// driveSHAFT
                    // The 4_DRIVESHAFT row maps to Flywheel, the same pairing
                    // UpdateDriveTrainPanel uses. The two mappings must stay in step, or the grid
                    // would show one upgrade's state while selling another.
                    CurrentUpgrade = eUpgrade.Flywheel;
                    break;
            }

            switch (stage)
            {
                case 1:// 1
                    CurrentStage = eUpgradeStage.Stage1;
                    break;
                case 2:// 2
                    CurrentStage = eUpgradeStage.Stage2;
                    break;
                case 3:// 3
                    CurrentStage = eUpgradeStage.Stage3;
                    break;
                case 4:// 4
                    CurrentStage = eUpgradeStage.Stage4;
                    break;
            }

            bool isLocked = UNLOCKING.IsLocked(CurrentUpgrade, CurrentStage);
            bool upgradePurchased = m_player.IsUpgradeStagePurchased(m_currentCar, CurrentUpgrade, CurrentStage);
            bool stagePurchasable = m_player.IsUpgradeStagePurchasable(m_currentCar, CurrentUpgrade, CurrentStage);
            bool allUnlocked = m_player.IsUpgradeAllUnlocked(m_currentCar, CurrentUpgrade);

            if (!isLocked || allUnlocked)
            {
                if (upgradePurchased == false)
                {
                    if (stagePurchasable)
                    {
                        int cost = UPGRADES.GetUpgradePrice(CurrentUpgrade, CurrentStage);

                        if ((m_player.Money - cost) >= 0)
                        {
                            isUpgrading = true;
                            eUpgradeType type = UPGRADES.GetUpgradeType(CurrentUpgrade);

                            UPGRADES.TEMP_UPGRADE[(int)type] = m_player.GetPreviewUpgradeStage(m_currentCar, CurrentUpgrade, CurrentStage);

                            SyncStatsBar();
                            PlaySoundById(UISound.POPUP_APPEAR);

                            ShowPopup(m_currentState,
                                        CurrentUpgrade,
                                        CurrentStage,
                                        type,
                                        UPGRADES.GetUpgradeValue(CurrentUpgrade, CurrentStage) - UPGRADES.GetUpgradeValue(CurrentUpgrade, (eUpgradeStage)((int)CurrentStage - 1)),
                                        cost);
                        }
                        else
                        {
                            PlaySoundById(UISound.POPUP_APPEAR);
                            PopUpController.INSTANCE.ShowPurchasePopup(this, "OnGetMoreCash", "OnGoToShopNo", cost);
                        }
                    }
                    else
                    {
                        if (RRInput.AnyActiveController() && CanUseCaurrentNav)
                        {
                            m_lastSelectedGo = currentNav.owner;
                        }

                        PlaySoundById(UISound.LOCKED_UPGRADE);
                        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tips"), Language.Get("text_upgrade_purchase_previous"),this);
                    }

                    return;
                }
            }

            if (upgradePurchased == true)
            {
                PlaySoundById(UISound.INSTALL_UPGRADE);
            }
            else
            {
                if (RRInput.AnyActiveController() && CanUseCaurrentNav)
                {
                    m_lastSelectedGo = currentNav.owner;
                }

                PlaySoundById(UISound.LOCKED_UPGRADE);
                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_locked"), Language.Get("text_upgrade_locked"),this);
            }
        }
    }

    void OnHandlingStageClick(ref POINTER_INFO ptr)
    {
        // Same flow again, with rows 1 to 4 mapped to Tires, Suspension, Handbrake and
        // WeightReduction.
        if ((ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) && isUpgrading == false && PopUpController.INSTANCE.IsPopupActive(false)==false)
        {
            Debug.Log("Clicked Btn: " + ptr.targetObj.name);

            Transform stnTransform = ptr.targetObj.transform.parent;
            Transform upgTransform = stnTransform.parent;

            string stn = stnTransform.name;
            string upg = upgTransform.name;
            int stage = int.Parse(stn.Split('_')[1]);
            int upgrade = int.Parse(upg.Split('_')[0]);

            switch (upgrade)
            {
                case 1:// Tires
                    CurrentUpgrade = eUpgrade.Tires;
                    break;
                case 2:// Suspension
                    CurrentUpgrade = eUpgrade.Suspension;
                    break;
                case 3:// Brake
                    // 3_BRAKE maps to Handbrake, matching UpdateHandlingPanel.
                    CurrentUpgrade = eUpgrade.Handbrake;
                    break;
                case 4:// Weight
                    CurrentUpgrade = eUpgrade.WeightReduction;
                    break;
            }

            switch (stage)
            {
                case 1:// 1
                    CurrentStage = eUpgradeStage.Stage1;
                    break;
                case 2:// 2
                    CurrentStage = eUpgradeStage.Stage2;
                    break;
                case 3:// 3
                    CurrentStage = eUpgradeStage.Stage3;
                    break;
                case 4:// 4
                    CurrentStage = eUpgradeStage.Stage4;
                    break;
            }

            bool isLocked = UNLOCKING.IsLocked(CurrentUpgrade, CurrentStage);
            bool upgradePurchased = m_player.IsUpgradeStagePurchased(m_currentCar, CurrentUpgrade, CurrentStage);
            bool stagePurchasable = m_player.IsUpgradeStagePurchasable(m_currentCar, CurrentUpgrade, CurrentStage);
            bool allUnlocked = m_player.IsUpgradeAllUnlocked(m_currentCar, CurrentUpgrade);

            if (!isLocked || allUnlocked)
            {
                if (upgradePurchased == false)
                {
                    if (stagePurchasable)
                    {
                        int cost = UPGRADES.GetUpgradePrice(CurrentUpgrade, CurrentStage);

                        if ((m_player.Money - cost) >= 0)
                        {
                            isUpgrading = true;
                            eUpgradeType type = UPGRADES.GetUpgradeType(CurrentUpgrade);

                            UPGRADES.TEMP_UPGRADE[(int)type] = m_player.GetPreviewUpgradeStage(m_currentCar, CurrentUpgrade, CurrentStage);

                            SyncStatsBar();
                            PlaySoundById(UISound.POPUP_APPEAR);

                            ShowPopup(m_currentState,
                                        CurrentUpgrade,
                                        CurrentStage,
                                        type,
                                        UPGRADES.GetUpgradeValue(CurrentUpgrade, CurrentStage) - UPGRADES.GetUpgradeValue(CurrentUpgrade, (eUpgradeStage)((int)CurrentStage - 1)),
                                        cost);
                        }
                        else
                        {
                            PlaySoundById(UISound.POPUP_APPEAR);
                            PopUpController.INSTANCE.ShowPurchasePopup(this, "OnGetMoreCash", "OnGoToShopNo", cost);
                        }
                    }
                    else
                    {
                        if (RRInput.AnyActiveController() && CanUseCaurrentNav)
                        {
                            m_lastSelectedGo = currentNav.owner;
                        }

                        PlaySoundById(UISound.LOCKED_UPGRADE);
                        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tips"), Language.Get("text_upgrade_purchase_previous"),this);
                    }

                    return;
                }
            }

            if (upgradePurchased == true)
            {
                PlaySoundById(UISound.INSTALL_UPGRADE);
            }
            else
            {
                if (RRInput.AnyActiveController() && CanUseCaurrentNav)
                {
                    m_lastSelectedGo = currentNav.owner;
                }

                PlaySoundById(UISound.LOCKED_UPGRADE);
                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_locked"), Language.Get("text_upgrade_locked"),this);
            }
        }
    }

    /// <summary>
    /// The price is rounded for display only; OnUpgradeConfirm charges the price it looks up again
    /// from CurrentUpgrade and CurrentStage.
    /// </summary>
    void ShowPopup(eVehicleUpgradeState state, eUpgrade upgrade, eUpgradeStage stage, eUpgradeType type, int amnt, float price)
    {
        string text = string.Empty;
        // The stat label follows the upgrade's type. A type outside the four cases leaves the
        // label empty, so the line reads just "+4 ".
        switch (type)
        {
            case eUpgradeType.Acceleration:
                text = Language.Get("stat_accel");
                break;
            case eUpgradeType.Braking:
                text = Language.Get("stat_brake");
                break;
            case eUpgradeType.Handling:
                text = Language.Get("stat_handle");
                break;
            case eUpgradeType.TopSpeed:
                text = Language.Get("stat_top_speed");
                break;
        }

        // Example: a cost of 1500 shows as "$1500", and a gain of 4 on acceleration as "+4" plus
        // the localized accel label.
        m_popupCost.Text = "$" + Mathf.Round(price);
        m_upgradeText.Text = "+" + amnt + " " + text;

        m_PopupPanel.SetActive(true);

        // All three category icon groups are hidden, then one toggle is shown by a path built from
        // lower-cased enum names. EngineUpgrade with AirFilter, for instance, gives
        // "UIPurchaseItem/engineupgrade/airfilter", and the toggle state is set to a name such as
        // "stage3". Renaming an enum value or prefab child breaks this lookup.
        GameObject go = m_PopupPanel.transform.FindChild("UIPurchaseItem/drivetrainupgrade").gameObject;
        go.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        go = m_PopupPanel.transform.FindChild("UIPurchaseItem/engineupgrade").gameObject;
        go.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        go = m_PopupPanel.transform.FindChild("UIPurchaseItem/handlingupgrade").gameObject;
        go.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        go = m_PopupPanel.transform.FindChild("UIPurchaseItem/" + state.ToString().ToLower() + "/" + upgrade.ToString().ToLower()).gameObject;
        UIStateToggleBtn tog = go.GetComponent<UIStateToggleBtn>();
        tog.Hide(false);
        // The icon is display-only, so its control is disabled.
        tog.controlIsEnabled = false;
        tog.SetToggleState(stage.ToString().ToLower());

        // Controller focus is pushed onto No, and OnUpgradeConfirm or OnUpgradeCancel pops it
        // again.
        if (RRInput.AnyActiveController())
        {
            PushNavBy(m_PopupPanel.transform.FindChild("UIButtonLayer/UINoBtn").gameObject);
        }
        else
        {
            m_lastSelectedGo = m_PopupPanel.transform.FindChild("UIButtonLayer/UINoBtn").gameObject;
        }
        localPopupIsActive = true;
        m_isPurchasePopupActive = true;
    }

    void OnUpgradeConfirm()
    {
        // Commits the pending stage from CurrentUpgrade and CurrentStage, which the click handler
        // set and isUpgrading kept fixed.
        localPopupIsActive = false;
        m_isPurchasePopupActive = false;
        PlaySoundById(UISound.PURCHASE_CONFIRM);
        m_PopupPanel.SetActive(false);

        int cost = UPGRADES.GetUpgradePrice(CurrentUpgrade, CurrentStage);

        // The preview is flushed and the stage recorded before SyncStatsBar runs, so the bars show
        // the new current value with no preview on top.
        UPGRADES.FlushTempUpgrade();

        m_player.SetUpgradeStagePurchased(m_currentCar, CurrentUpgrade, CurrentStage);

        // The cost is deducted and the profile saved straight away, and ConfigProfile then
        // rewrites the cash text. Example: 3000 cash and a 1200 stage leave 1800.
        m_player.Money -= cost;
        m_player.SaveProfile();
        ConfigProfile();
        SyncStatsBar();

        isUpgrading = false;
        Debug.Log("Upgrade : " + CurrentUpgrade + " Stage: " + CurrentStage);
        // Only the visible grid is refreshed, which updates its stage labels and the unlock-all
        // button.
        switch (m_currentState)
        {
            case eVehicleUpgradeState.EngineUpgrade:
                UpdateEnginePanel();
                break;
            case eVehicleUpgradeState.DriveTrainUpgrade:
                UpdateDriveTrainPanel();
                break;
            case eVehicleUpgradeState.HandlingUpgrade:
                UpdateHandlingPanel();
                break;
        }
        // Two analytics events record the purchase as upgrade name mapped to stage name, one under
        // the car's key and one under Favorite_Upgrade.
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add(CurrentUpgrade.ToString(), CurrentStage.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.CAR_ANALYTICS_KEY[m_currentCar], attributes);

        //* 4th Item - For the unpurchased item, when the item is bought, send a message with the following info- itemname, level
        Dictionary<string, string> attributes2 = new Dictionary<string, string>();
        attributes2.Add(CurrentUpgrade.ToString(), CurrentStage.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Upgrade.ToString(), attributes2);

        if (RRInput.AnyActiveController())
        {
            // Pairs with the PushNavBy in ShowPopup.
            PopNav();
        }
    }

    void OnUpgradeCancel()
    {
        // Discards the preview and redraws the bars so the PREVIEW bar falls back to the current
        // value, then allows stage clicks again.
        localPopupIsActive = false;
        m_isPurchasePopupActive = false;
        PlaySoundById(UISound.BACK_SOUND);
        m_PopupPanel.SetActive(false);
        
        UPGRADES.FlushTempUpgrade();
        SyncStatsBar();
        isUpgrading = false;

        if (RRInput.AnyActiveController())
        {
            PopNav();
        }
    }

    void OnUnlockAllConfirm()
    {
        PlaySoundById(UISound.PURCHASE_CONFIRM);

        // Buys unlock-all for the current tab's four upgrades on this car. min is the first
        // eUpgrade value of the tab: 0 for engine, 4 for drivetrain, 8 otherwise. The loop covers
        // min to min+3, so it relies on each category's four upgrades being consecutive in
        // eUpgrade.
        int min = 0;

        if (m_currentState == eVehicleUpgradeState.EngineUpgrade)
        {
            min = 0;
        }
        else if (m_currentState == eVehicleUpgradeState.DriveTrainUpgrade)
        {
            min = 4;
        }
        else
        {
            min = 8;
        }

        eUpgrade upgrade = (eUpgrade)min;
        eUpgradeCategory category = UPGRADES.GetUpgradeCategory(upgrade);
        // The per-category purchase count is raised by one and then read back.
        m_player.SetUnlockAllCount(category, m_player.GetUnlockAllCount(category) + 1);
        int totalCount = m_player.GetUnlockAllCount(category);

        bool unlock5 = false;
        // unlock5 is set only on exactly the 20th purchase in the lite build, or the 21st
        // otherwise; every other count, including later ones, leaves it false.
        if (CONST.APP_TYPE == eAppType.lite)
        {
            if (totalCount == 20)
            {                
                unlock5 = true;
            }
        }
        else
        {
            if (totalCount == 21)
            {
                unlock5 = true;
            }
        }

        Debug.Log("Total Unlock Count: " + totalCount + " Category: " + category);

        for (int i = min; i < (min + 4); i++)
        {
            eUpgrade up = (eUpgrade)i;

            m_player.SetUpgradeAllUnlocked(m_currentCar, up, true);

            // With unlock5, UNLOCKING.UnlockUpgrade is also called for stage values 0 through 4 of
            // each upgrade. That call takes no car, unlike SetUpgradeAllUnlocked above.
            if (unlock5)
            {
                for (int j = 0;j<5;j++) // unlock 5 stage 1-5
                {
                    eUpgradeStage st = (eUpgradeStage)j;
                    UNLOCKING.UnlockUpgrade(up, st);
                }
                
            }
        }

        // Cash was checked in OnUnlockAll before the popup opened; here the price is simply
        // deducted and the profile saved.
        m_player.Money -= UNLOCKING.UNLOCK_ALL_PRICE;
        m_player.SaveProfile();
        ConfigProfile();
        SyncStatsBar();

        // Refreshing the grid hides the unlock-all button, because every stage of the four
        // upgrades now counts as unlocked in UpgradeStageSync.
        switch (m_currentState)
        {
            case eVehicleUpgradeState.EngineUpgrade:
                UpdateEnginePanel();
                break;
            case eVehicleUpgradeState.DriveTrainUpgrade:
                UpdateDriveTrainPanel();
                break;
            case eVehicleUpgradeState.HandlingUpgrade:
                UpdateHandlingPanel();
                break;
        }
    }
    #endregion

    /// <summary>
    /// Plain accessors over m_currentUpgrade and m_currentStage. The stage click handlers write
    /// them, and OnUpgradeConfirm reads them back.
    /// </summary>
    eUpgrade CurrentUpgrade
    {
        get
        {
            return m_currentUpgrade;
        }
        set
        {
            m_currentUpgrade = value;
        }
    }

    eUpgradeStage CurrentStage
    {
        get
        {
            return m_currentStage;
        }
        set
        {
            m_currentStage = value;
        }
    }

    void OnBack()
    {
        // Back is resolved in priority order. A global popup is cancelled, or marked done when it
        // has no type; then the purchase popup is cancelled, then the dyno is closed.
        if (PopUpController.INSTANCE.IsPopupActive(false))
        {
            if (PopUpController.INSTANCE.currentPopUp != PopupType.NoPopUp)
            {
                PopUpController.INSTANCE.OnCancel();
            }
            else
            {
                PopUpController.INSTANCE.OnDone();
            }

            return;
        }

        if (m_isPurchasePopupActive)
        {
            OnUpgradeCancel();
            return;
        }

        if (m_isDynoActive)
        {
            OnDynoClose();
            return;
        }

        // With nothing open, the vehicle select screen loads. If localPopupIsActive is still set,
        // the screen stays and the locked sound plays.
        if (PopUpController.INSTANCE.IsPopupActive(false)==false && localPopupIsActive==false)
        {
            PlaySoundById(UISound.BACK_SOUND);
            StartCoroutine(LoadLevelByName(eGameState.gamestate_select_vehicle));
        }
        else
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
    }

    // TABS CONTROL

    // Switch To Tuning Upgrade
    void OnTuningUpgrade()
    {
        // Clicking a tab switches to it when CanChangeState allows; otherwise a locked popup is
        // shown and that tab's toggle is forced OFF. Clicking the already active tab sets its
        // toggle back to ON. The three other tab handlers below work the same way.
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eVehicleUpgradeState.TuningUpgrade)
        {
            if (CanChangeState())
            {
                SyncUpgradeState(eVehicleUpgradeState.TuningUpgrade);
                return;
            }

            PopUpController.INSTANCE.ShowInfoPopup(TEMP_TEXT.LOCKED, TEMP_TEXT.LOCKED_ITEM,this);
            SyncTabState(eVehicleUpgradeState.TuningUpgrade);
        }
        else
        {
            m_tuningBTN.SetToggleState("ON");
        }
    }

    // Switch To Engine Upgrade
    void OnEngineUpgrade()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eVehicleUpgradeState.EngineUpgrade)
        {
            if (CanChangeState())
            {
                SyncUpgradeState(eVehicleUpgradeState.EngineUpgrade);
                return;
            }

            PopUpController.INSTANCE.ShowInfoPopup(TEMP_TEXT.LOCKED, TEMP_TEXT.LOCKED_ITEM);
            SyncTabState(eVehicleUpgradeState.EngineUpgrade);
        }
        else
        {
            m_engineBTN.SetToggleState("ON");
        }
    }

    // Switch To Drive Train  
    void OnDrivetrainUpgrade()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eVehicleUpgradeState.DriveTrainUpgrade)
        {
            if (CanChangeState())
            {
                SyncUpgradeState(eVehicleUpgradeState.DriveTrainUpgrade);
                return;
            }

            PopUpController.INSTANCE.ShowInfoPopup(TEMP_TEXT.LOCKED, TEMP_TEXT.LOCKED_ITEM);
            SyncTabState(eVehicleUpgradeState.DriveTrainUpgrade);
        }
        else
        {
            m_driveBTN.SetToggleState("ON");
        }
    }

    // Switch To Handling Upgrade
    void OnHandlingUpgrade()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eVehicleUpgradeState.HandlingUpgrade)
        {
            if (CanChangeState())
            {
                SyncUpgradeState(eVehicleUpgradeState.HandlingUpgrade);
                return;
            }

            PopUpController.INSTANCE.ShowInfoPopup(TEMP_TEXT.LOCKED, TEMP_TEXT.LOCKED_ITEM);
            SyncTabState(eVehicleUpgradeState.HandlingUpgrade);
        }
        else
        {
            m_handlingBTN.SetToggleState("ON");
        }
    }

    void OnGetMoreCash()
    {
        PlaySoundById(UISound.EXTRA_SOUND);
        // Saves the open tab in the static lastSelectedState so InitialSimulation reopens it when
        // the player comes back from the shop.
        lastSelectedState = m_currentState;
        StartCoroutine(LoadLevelByName(eGameState.gamestate_shop));
    }

    void OnGetCashCancel()
    {

    }

	void OnUnlockCancel()
	{
        // After No on unlock-all, controller focus returns to the unlock-all button.
        if (RRInput.AnyActiveController())
        {
		    SetNavBy(m_unlockAll.gameObject);
        }
	}

    void InitialSimulation()
    {
        // Resets the screen before it is first shown: the dyno is hidden, the purchase popup
        // turned off, and any preview left in the shared TEMP_UPGRADE flushed so the bars start
        // without one.
        m_DynoPopupLayerGO.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_PopupPanel.SetActive(false);
        UPGRADES.FlushTempUpgrade();
        // Opens tuning by default, or the tab saved before a shop trip. Resetting the saved value
        // to None means it is used once and the next visit starts on tuning.
        if (lastSelectedState == eVehicleUpgradeState.None)
        {
           SyncUpgradeState(eVehicleUpgradeState.TuningUpgrade);
        }else
        {
           SyncUpgradeState(lastSelectedState);
            lastSelectedState = eVehicleUpgradeState.None;
        }
        
        SyncStatsBar();
        m_carNameText.Text = CAR_SPECS.GetCarNameByIndex(m_currentCar);
        // With a controller attached, initial focus is placed through OnGamePadOpen.
        if (RRInput.AnyActiveController())
        {
            OnGamePadOpen();
        }
    }

    bool CanChangeState()
    {
        // Returns false only while m_isLocked is set.
        if (m_isLocked)
        {
            return false;
        }

        return true;
    }

    void SyncTabState(eVehicleUpgradeState state)
    {
        // Turns the given tab's toggle OFF after a refused switch. Any state other than tuning,
        // engine or drivetrain falls through to the handling tab.
        if (state == eVehicleUpgradeState.TuningUpgrade)
        {
            m_tuningBTN.SetToggleState("OFF");
        }
        else if (state == eVehicleUpgradeState.EngineUpgrade)
        {
            m_engineBTN.SetToggleState("OFF");
        }
        else if (state == eVehicleUpgradeState.DriveTrainUpgrade)
        {
            m_driveBTN.SetToggleState("OFF");
        }
        else
        {
            m_handlingBTN.SetToggleState("OFF");
        }
    }

    void SyncUpgradeState(eVehicleUpgradeState state)
    {
        // Leaves only the chosen tab's toggle ON, shows the dyno button only on tuning, switches
        // the panel and title, and records m_currentState. Unlock-all is turned off for tuning;
        // for the other tabs, the Update…Panel call inside the SwitchTo method decides its
        // visibility. A state outside the four cases changes nothing except clearing
        // m_isFirstPass.
        switch (state)
        {
            case eVehicleUpgradeState.TuningUpgrade:
                m_tuningBTN.SetToggleState("ON");
                m_engineBTN.SetToggleState("OFF");
                m_driveBTN.SetToggleState("OFF");
                m_handlingBTN.SetToggleState("OFF");
				m_unlockAll.gameObject.SetActive(false);
                m_dynoBtn.gameObject.SetActive(true);
                SwitchToTuningUpgrade();
                m_currentState = eVehicleUpgradeState.TuningUpgrade;
                m_titleText.Text = Language.Get("tuning_upgrades");
                break;
            case eVehicleUpgradeState.EngineUpgrade:
                m_tuningBTN.SetToggleState("OFF");
                m_engineBTN.SetToggleState("ON");
                m_driveBTN.SetToggleState("OFF");
                m_handlingBTN.SetToggleState("OFF");
                m_dynoBtn.gameObject.SetActive(false);
                SwitchToEngineUpgrade();
                m_currentState = eVehicleUpgradeState.EngineUpgrade;
                m_titleText.Text = Language.Get("engine_upgrades");


                // The three grid tabs share one unlock tip flag, so the tip appears only on the
                // first grid tab ever opened.
                if (GAME_SETTINGS.ShowUnlockTip == 0)
                {
                    GAME_SETTINGS.ShowUnlockTip = 1;
                    PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tip_title"), Language.Get("text_upgrade_tip_unlock"),this);
                }

                break;
            case eVehicleUpgradeState.DriveTrainUpgrade:
                m_tuningBTN.SetToggleState("OFF");
                m_engineBTN.SetToggleState("OFF");
                m_driveBTN.SetToggleState("ON");
                m_handlingBTN.SetToggleState("OFF");
                m_dynoBtn.gameObject.SetActive(false);
                SwitchToDriveTrainUpgrade();
                m_currentState = eVehicleUpgradeState.DriveTrainUpgrade;
                m_titleText.Text = Language.Get("drivetrain_upgrades");

                if (GAME_SETTINGS.ShowUnlockTip == 0)
                {
                    GAME_SETTINGS.ShowUnlockTip = 1;
                    PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tip_title"), Language.Get("text_upgrade_tip_unlock"),this);
                }

                break;
            case eVehicleUpgradeState.HandlingUpgrade:
                m_tuningBTN.SetToggleState("OFF");
                m_engineBTN.SetToggleState("OFF");
                m_driveBTN.SetToggleState("OFF");
                m_handlingBTN.SetToggleState("ON");
                m_dynoBtn.gameObject.SetActive(false);
                SwitchToHandlingUpgrade();
                m_currentState = eVehicleUpgradeState.HandlingUpgrade;
                m_titleText.Text = Language.Get("handling_upgrades");

                if (GAME_SETTINGS.ShowUnlockTip == 0)
                {
                    GAME_SETTINGS.ShowUnlockTip = 1;
                    PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tip_title"), Language.Get("text_upgrade_tip_unlock"),this);
                }

                break;
        }

        m_isFirstPass = false;
    }

    private void SwitchToTuningUpgrade()
    {
        // The tuning panel is toggled with SetActive, while the three grids are shown and hidden
        // by broadcasting Hide to their children; the other SwitchTo methods deactivate the tuning
        // panel the same way.
        m_tuningPanel.SetActive(true);
        m_enginePanel.BroadcastMessage("Hide", true,SendMessageOptions.DontRequireReceiver);
        m_drivePanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_handlingPanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        // Every UIButtonExtention in the tuning panel is sent SetNormal, so each starts in its
        // normal state.
        UIButtonExtention[] btns = m_tuningPanel.GetComponentsInChildren<UIButtonExtention>();
        foreach(UIButtonExtention btn in btns)
        {
            btn.SendMessage("SetNormal", SendMessageOptions.DontRequireReceiver);
        }

        AnimateUI();
    }

    private void SwitchToEngineUpgrade()
    {
        m_tuningPanel.SetActive(false);
        m_enginePanel.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
        m_drivePanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_handlingPanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        UpdateEnginePanel();
        AnimateUI();
    }

    private void UpdateEnginePanel()
    {
        // Redraws the four engine rows and totals how many of their 16 stages count as unlocked.
        // Unlock-all stays visible unless all 16 do; for example, 15 unlocked cells keep it shown.
        int unlockedStageCount = 0;
        GameObject stageGO;
        stageGO = m_enginePanel.transform.FindChild("1_AIR_INTAKE").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.AirFilter);

        stageGO = m_enginePanel.transform.FindChild("2_EXHAUST").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Exhaust);

        stageGO = m_enginePanel.transform.FindChild("3_ECU_MODULE").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.ECU);

        stageGO = m_enginePanel.transform.FindChild("4_ENGINE_OIL").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.EngineOil);

        m_unlockAll.gameObject.SetActive(unlockedStageCount!=16);
    }

    private void SwitchToDriveTrainUpgrade()
    {
        m_tuningPanel.SetActive(false);
        m_enginePanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_drivePanel.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
        m_handlingPanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        UpdateDriveTrainPanel();
        AnimateUI();
    }

    private void UpdateDriveTrainPanel()
    {
        // Same as UpdateEnginePanel for the drivetrain rows, with 4_DRIVESHAFT read as Flywheel.
        int unlockedStageCount = 0;
        GameObject stageGO;
        stageGO = m_drivePanel.transform.FindChild("1_CLUTCH").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Clutch);

        stageGO = m_drivePanel.transform.FindChild("2_LUBRICANTS").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Lubricants);

        stageGO = m_drivePanel.transform.FindChild("3_TRANSMISSION").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Transmission);

        stageGO = m_drivePanel.transform.FindChild("4_DRIVESHAFT").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Flywheel);

        m_unlockAll.gameObject.SetActive(unlockedStageCount!=16);
    }

    private void SwitchToHandlingUpgrade()
    {
        m_tuningPanel.SetActive(false);
        m_enginePanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_drivePanel.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_handlingPanel.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
        UpdateHandlingPanel();
        AnimateUI();
    }

    private void UpdateHandlingPanel()
    {
        // Same as UpdateEnginePanel for the handling rows, with 3_BRAKE read as Handbrake.
        int unlockedStageCount = 0;
        GameObject stageGO;
        stageGO = m_handlingPanel.transform.FindChild("1_TIRES").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Tires);

        stageGO = m_handlingPanel.transform.FindChild("2_SUSPENSIONS").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Suspension);

        stageGO = m_handlingPanel.transform.FindChild("3_BRAKE").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.Handbrake);

        stageGO = m_handlingPanel.transform.FindChild("4_WEIGTH").gameObject;
        unlockedStageCount += UpgradeStageSync(stageGO, eUpgrade.WeightReduction);

        m_unlockAll.gameObject.SetActive(unlockedStageCount!=16);
    }

    private void AnimateUI()
    {
        // When m_isFirstPass is set, the left arrow is placed at x -20 and the right arrow and
        // stats panel at x +20. All three then slide to local x 0 over simulationTime seconds with
        // linear easing.
        if (m_isFirstPass)
        {
            // Left Arrow
            m_leftBTN.transform.localPosition = new Vector3(-xOffSet, m_leftBTN.transform.localPosition.y, m_leftBTN.transform.localPosition.z);
            iTween.MoveTo(m_leftBTN.gameObject, iTween.Hash("x", 0, "islocal", true, "time", simulationTime, "easeType", "linear"));

            //Right Arrow
            m_rightBTN.transform.localPosition = new Vector3(xOffSet, m_rightBTN.transform.localPosition.y, m_rightBTN.transform.localPosition.z);
            iTween.MoveTo(m_rightBTN.gameObject, iTween.Hash("x", 0, "islocal", true, "time", simulationTime, "easeType", "linear"));

            // Panels
            m_panelsGO.transform.localPosition = new Vector3(xOffSet, m_panelsGO.transform.localPosition.y, m_panelsGO.transform.localPosition.z);
            iTween.MoveTo(m_panelsGO, iTween.Hash("x", 0, "islocal", true, "time", simulationTime, "easeType", "linear"));
        }
    }

    private int UpgradeStageSync(GameObject panelGO, eUpgrade upgrade)
    {
        SpriteText txt;
        GameObject go; 
        // Updates the four cells of one upgrade row and returns how many count as unlocked. Stage
        // values are the loop index 1 to 4 cast to eUpgradeStage.
        int unlockedStageCount = 0;
        for (int i = 1; i < 5; i++)
        {
            go = panelGO.transform.FindChild("STAGE_" + i).gameObject;
            bool hideLockedText = false;
            bool install = false;
            bool purchase = false;
            Color c = Color.white;
            eUpgradeStage st = (eUpgradeStage)i;
            bool isLocked = UNLOCKING.IsLocked(upgrade, st);
            bool upgradePurchased = m_player.IsUpgradeStagePurchased(m_currentCar, upgrade, st);
            bool stagePurchasable = m_player.IsUpgradeStagePurchasable(m_currentCar, upgrade, st);
            bool allUnlocked = m_player.IsUpgradeAllUnlocked(m_currentCar, upgrade);
            float textAlpha = 1f;

            // Locked display means locked, not bought and no unlock-all: the cell is grey, LOCKED
            // shows, INSTALLED and PURCHASE hide, and the cell is not counted. The flags name what
            // gets hidden, so true for install or purchase hides that label.
            if (isLocked && !upgradePurchased && !allUnlocked)
            {
                c = Color.gray;
                hideLockedText = false;
                install = true;
                purchase = true;
            }
            else
            {
                // A bought stage shows INSTALLED; a stage not yet purchasable shows PURCHASE at
                // alpha 0.3; a purchasable stage shows PURCHASE at full alpha. All three count as
                // unlocked, so a bought stage counts even if UNLOCKING still locks it.
                if (upgradePurchased)
                {
                    hideLockedText = true;
                    install = false;
                    purchase = true;
                }
                else if (!stagePurchasable)
                {
                    hideLockedText = true;
                    install = true;
                    purchase = false;
                    textAlpha = 0.3f;
                }
                else
                {
                    hideLockedText = true;
                    install = true;
                    purchase = false;
                    textAlpha = 1f;
                }

                unlockedStageCount++;
            }

            txt = go.transform.FindChild("STAGE_ID").gameObject.GetComponent<SpriteText>();
            // The font is refreshed before the localized stage label is set, and the text colour
            // goes through the TextMesh when one is attached.
            AutoFont font = txt.transform.GetComponent<AutoFont>();
            if(font)
            {
                font.RefreshFont();
            }
            txt.Text = Language.Get("text_stage" + i);
            TextMesh tmp = txt.transform.GetComponent<TextMesh>();
            if (tmp)
            {
                tmp.color = c;
            }

            // The STAGE button is tinted with the same colour, white or grey.
            UIButton b = go.transform.FindChild("STAGE").gameObject.GetComponent<UIButton>();
            b.SetColor(c);

            txt = go.transform.FindChild("UITextLayer/INSTALLED").gameObject.GetComponent<SpriteText>();
            txt.Text = Language.Get("text_installed").ToUpper();
            txt.Hide(install);

            txt = go.transform.FindChild("UITextLayer/LOCKED").gameObject.GetComponent<SpriteText>();
            txt.Text = Language.Get("text_locked").ToUpper();
            txt.Hide(hideLockedText);

            txt = go.transform.FindChild("UITextLayer/PURCHASE").gameObject.GetComponent<SpriteText>();
            txt.Text = Language.Get("text_purchase").ToUpper();
            txt.Hide(purchase);
            // The PURCHASE alpha is applied through RRTextController, which must be on that
            // object; otherwise GetComponent returns null and this call throws.
            txt.transform.GetComponent<RRTextController>().SetColor(new Color(1f, 1f, 1f, textAlpha));
        }

        return unlockedStageCount;
    }

    private void SyncStatsBar()
    {
        // Draws all four stat bars and percentage labels from the player's current values, the
        // shared TEMP_UPGRADE preview and the car's maximum stats.
        PlayerProfile player = GameManager.Instance.Player;
        CarStats maxStats = CAR_SPECS.GetCarMaxStats(m_currentCar);
        
        float currentAccel = player.GetCarCurrentValue(m_currentCar, eUpgradeType.Acceleration);
        float currentBrake = player.GetCarCurrentValue(m_currentCar, eUpgradeType.Braking);
        float currentHandle = player.GetCarCurrentValue(m_currentCar, eUpgradeType.Handling);
        float currentSpeed = player.GetCarCurrentValue(m_currentCar, eUpgradeType.TopSpeed);

        float previewAccel = UPGRADES.TEMP_UPGRADE[(int)eUpgradeType.Acceleration];
        float previewBrake = UPGRADES.TEMP_UPGRADE[(int)eUpgradeType.Braking];
        float previewHandle = UPGRADES.TEMP_UPGRADE[(int)eUpgradeType.Handling];
        float previewSpeed = UPGRADES.TEMP_UPGRADE[(int)eUpgradeType.TopSpeed];

        // The acceleration and top speed maxima include the player's setting offset for this car;
        // brake and handling use the raw maximum.
        UpdateBar(m_accelBars, m_accelTextRoot, currentAccel, previewAccel, maxStats.MaxAcceleration + player.GetUpgradeTypeSettingOffset(m_currentCar, eUpgradeType.Acceleration));
        UpdateBar(m_brakeBars, m_brakeTextRoot, currentBrake, previewBrake, maxStats.MaxBrake);
        UpdateBar(m_handleBars, m_handleTextRoot, currentHandle, previewHandle, maxStats.MaxHandling);
        UpdateBar(m_speedBars, m_speedTextRoot, currentSpeed, previewSpeed, maxStats.MaxTopSpeed + player.GetUpgradeTypeSettingOffset(m_currentCar, eUpgradeType.TopSpeed));

        // The percentage uses the current value only, never the preview. Example: a current
        // acceleration of 30 with a maximum of 40 and an offset of 10 gives 30/50 = 0.6, shown as
        // "60%".
        UpdateTextValue(m_panelsGO.transform.FindChild("ACCEL/TEXT").gameObject, Language.Get("stat_accel"), Mathf.RoundToInt(100 * (currentAccel / (maxStats.MaxAcceleration + player.GetUpgradeTypeSettingOffset(m_currentCar, eUpgradeType.Acceleration)))).ToString() + "%");
        UpdateTextValue(m_panelsGO.transform.FindChild("BRAKE/TEXT").gameObject, Language.Get("stat_brake"), Mathf.RoundToInt(100 * (currentBrake / maxStats.MaxBrake)).ToString() + "%");
        UpdateTextValue(m_panelsGO.transform.FindChild("HANDLING/TEXT").gameObject, Language.Get("stat_handle"), Mathf.RoundToInt(100 * (currentHandle / maxStats.MaxHandling)).ToString() + "%");
        UpdateTextValue(m_panelsGO.transform.FindChild("SPEED/TEXT").gameObject, Language.Get("stat_top_speed"), Mathf.RoundToInt(100 * (currentSpeed / (maxStats.MaxTopSpeed + player.GetUpgradeTypeSettingOffset(m_currentCar, eUpgradeType.TopSpeed)))).ToString() + "%");
    }

    private void UpdateBar(UIButton[] bars, GameObject textRoot, float currentValue, float addOnValue, float maxValue)
    {
        // CARMAX is cut at the maximum, PREVIEW at current plus preview, and the main bar at
        // current; EMPTY and FULL keep their prefab state.
        bars[(int)eUIBarType.UI_BAR_CARMAX].TruncateRight(maxValue);
        bars[(int)eUIBarType.UI_BAR_PREVIEW].TruncateRight(currentValue + addOnValue);
        bars[(int)eUIBarType.UI_BAR_MAIN].TruncateRight(currentValue);
    }

    private void UpdateTextValue(GameObject go, string attibText, string valueText)
    {
        // Expects go to have ATTRIB and VALUE children carrying SpriteText; used for both stat
        // labels and dyno rows.
        SpriteText sptxt = go.transform.FindChild("ATTRIB").gameObject.GetComponent<SpriteText>();
        sptxt.Text = attibText;

        sptxt = go.transform.FindChild("VALUE").gameObject.GetComponent<SpriteText>();
        sptxt.Text = valueText;
    }
}    
