/*
 * Runs the track-selection screen: it finds its layers inside the loaded prefab, connects each
 * button to a handler by method name, and shows the chosen track's lock state, medal, best score
 * and details. Initialize sets up the layers and buttons, and InitialSimulation then picks the
 * starting track. Arrows, swipes and purchases all end in SyncWithTrack, which rebuilds the view
 * from m_trackIndex and m_currentTrack. The medal-requirement and achievement popups live inside
 * this screen and are tracked by flags that OnBack, Update and OnGamePadOpen use to route input.
 * Gamepad focus moves over a graph registered with AddNavButton: opening a popup pushes its close
 * button onto it and closing pops it. Static fields keep the selected index across a trip to the
 * shop and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Members used here but not declared, such as prefabGO, isInit, currentNav, m_popupQueue and
/// LoadLevelByName, come from UIBase.
/// </summary>
public class RRTrackSelectionController : UIBase
{
    //prefab
    private GameObject m_commonLayer = null;
	/// <summary>
	/// Layer roots are looked up by child path in Initialize, and later FindChild calls start from
	/// one of them. If a prefab child is renamed, FindChild returns null and the following
	/// .gameObject access throws.
	/// </summary>
	private GameObject m_courseLayer = null;
	private GameObject m_pointReqPop = null;
    private GameObject m_uiInfoLayer = null;
    private GameObject m_buttonLayer = null;
	private GameObject m_achievementLayer = null;
    private GameObject m_levelLocked = null;
    
    //number of tracks
    private int m_totalTrack = 0;
    /// <summary>
    /// Position in the track unlock order, not an eTrack value. It stays within [0, m_totalTrack)
    /// because both arrow handlers wrap it, and TRACKS.GetTrackUnlockOrder turns it into
    /// m_currentTrack.
    /// </summary>
    private int m_trackIndex = 0;
    /// <summary>
    /// Kept in step with m_trackIndex. Every change of index is followed by GetTrackUnlockOrder (or
    /// a direct assignment for parking) and then SyncWithTrack.
    /// </summary>
    private eTrack m_currentTrack;
    /// <summary>
    /// Cached track data, refreshed by SyncWithTrack for the current track each time the selection
    /// changes.
    /// </summary>
    private sTrackSpec m_trackSpec;
	private sTrackAchievementData m_trackAchievement;
	private sTrackDiffSpec m_trackDiffSpec;
	/// <summary>
	/// SyncWithTrack uses this value minus one as an index into the medal text keys, so every value
	/// other than none must map to 0..2 after subtracting one.
	/// </summary>
	private eMedal m_medal;
	/// <summary>
	/// Read once in InitialSimulation from GAME_SETTINGS. The medal thresholds in SyncWithTrack and
	/// OnMedale use it.
	/// </summary>
	private eGameDifficulty m_currentDifficulty;

    /// <summary>
    /// Set by SyncWithTrack. It decides whether Continue or Purchase is shown, and OnContinue does
    /// nothing while it is true.
    /// </summary>
    private bool m_isLocked = false;

    /// <summary>
    /// Each flag is true while its popup is open. Update ignores swipes during that time, and
    /// OnBack closes whichever popup is open instead of leaving the screen.
    /// </summary>
    private bool m_isRequirementPopupActive = false;
	private bool m_isAchievementPopupActive = false;
	
	// Used to notify other functions that they do not need to check for the next nav.
	// Otherwise, it'll change the last selected nav which will freeze the UI when using the controller
	// as the next controller call will be disabled.
	private bool localPopupIsActive = false;

    /// <summary>
    /// SyncWithTrack shows exactly one of these two: Continue for an unlocked track and Purchase
    /// for a locked one.
    /// </summary>
    private UIButton m_continueBTN;
	private UIButton m_purchaseBTN;
	
	/// <summary>
	/// Static, so the value survives the scene change to the shop. OnGetCash stores the index and
	/// sets hasSelection; InitialSimulation restores the index once and clears the flag.
	/// </summary>
	private static int lastTrackIndex = 0;
	private static bool hasSelection = false;
    
    private float xOffSet = 20;
	private float simulationTime = 1.0f;

    /// <summary>
    /// Track indices visited in lite practice mode. The arrows step m_practiceIndex through these
    /// four entries, wrapping modulo 4, and copy the entry into m_trackIndex.
    /// </summary>
    private int[] m_litePracticeTracks = new int[4] { 12, 0, 1, 2 };
    private int m_practiceIndex = 0;
    
    /// <summary>
    /// The medal toggle and the best-result title, cached by ConfigInfoLayer and rewritten on every
    /// SyncWithTrack.
    /// </summary>
    SpriteText m_bestTitle;
    UIStateToggleBtn m_medaleTOGGLE;

    SpriteText m_detailTitle;
    /// <summary>
    /// Detail rows, each with ATTRIB and VALUE children, that UpdateTextValue fills for the current
    /// track.
    /// </summary>
    GameObject m_lengthGO;
    GameObject m_numOfCurveGO;
    GameObject m_difficultyGO;
    GameObject m_timeOfDryGO;
    GameObject m_altitudeGO;

    /// <summary>
    /// The LOCKED and UNLOCKED panels of the best-result area. SyncWithTrack activates exactly one
    /// of them.
    /// </summary>
    GameObject m_lockedGO = null;
    GameObject m_unLockedGO = null;

    /// <summary>
    /// Close buttons of the requirement and achievement popups. They are pushed as nav focus while
    /// a popup is open, or kept in m_lastSelectedGo for OnGamePadOpen.
    /// </summary>
    private GameObject m_requestSerachGo = null;
    private GameObject m_achievementSearchGo = null;
    // Track last item for popup focus restoration.
    private GameObject m_lastSelectedGo = null;

    /// <summary>
    /// Sets prefabName before base.Awake runs, so the base class already has the name when it
    /// starts.
    /// </summary>
    public override void Awake()
    {
        prefabName = "SELECT_COURSE";
        base.Awake();
    }
	
	public override void Start()
	{
		base.Start();
	    // Starts the menu music and the banner ad once the base Start has finished.
	    UISoundController.Instance.PlayUIMusic();
		ShowBannerAd();
	}

    /// <summary>
    /// The order matters. The layers must be found before the Config methods look up children
    /// inside them, and all Config methods must run before InitialSimulation, because SyncWithTrack
    /// uses m_continueBTN, m_lockedGO, m_medaleTOGGLE and the detail rows that they assign.
    /// </summary>
    public override void Initialize()
    {
        Debug.Log("override -> Initialize");

        base.Initialize();
        
        m_commonLayer = prefabGO.transform.FindChild("UICommonLayer").gameObject;
        m_courseLayer = prefabGO.transform.FindChild("UISelectCourseLayer").gameObject;
		m_pointReqPop = prefabGO.transform.FindChild("UIPointReqLayer").gameObject;
        m_uiInfoLayer = prefabGO.transform.FindChild("UIInfoLayer").gameObject;
        m_buttonLayer = prefabGO.transform.FindChild("UIButtonLayer").gameObject;
		m_achievementLayer = prefabGO.transform.FindChild("UIAchievementLayer").gameObject;
        m_levelLocked = prefabGO.transform.FindChild("UICommonLayer/UILevelLocaked").gameObject;

        ConfigProfile();
        ConfigButtons();
        ConfigInfoLayer();
        ConfigMisc();

        // A track index left by another part of the game becomes the current index and is then
        // cleared, so it is applied only once. InitialSimulation reads it back through
        // GetCurrentTrackIndex unless a shop return or practice mode takes priority.
        if(TRACKS.HasAnyUnlockedTrack())
        {
            TRACKS.SetCurrentTrackIndex(TRACKS.GetUnlockedTrackIndex());
            TRACKS.CleanUnlockedTrackIndex();
        }

        InitialSimulation();

		// When mediation is implemented and the build is not a TV build, the title text is hidden.
		if(RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV)
			m_commonLayer.transform.FindChild("UITextLayer/UITitleText").gameObject.SetActive(false);

        // Queued checks run one after another. Each calls NextPopup when it has nothing to show,
        // and OnQueueComplete runs after the last one.
        m_popupQueue.Enqueue(CheckShowTrackTip);
		m_popupQueue.Enqueue(CheckPendingReward);
        NextPopup();
    }

    /// <summary>
    /// The first time, this sets ShowTrackTip to 1 and shows the tip, naming itself as the callback
    /// for when the popup closes. On that second call the setting is 1, so it takes the else branch
    /// and moves the queue on with NextPopup.
    /// </summary>
    private void CheckShowTrackTip()
    {
        if (GAME_SETTINGS.ShowTrackTip == 0)
        {
            ItemDeselect();
            GAME_SETTINGS.ShowTrackTip = 1;
            PopUpController.INSTANCE.ShowInfoPopup
            (
                Language.Get("text_tip_title"),
                Language.Get("text_unlock_track_tip"),
                this,
                "CheckShowTrackTip"
            );
        }
        else
        {
            NextPopup();
        }
    }

    /// <summary>
    /// Runs after every queued popup has been handled.
    /// </summary>
    protected override void OnQueueComplete()
    {
        OnPopupDone();
    }

    void OnPopupDone()
    {
        // Focus is moved to a nav item only when a controller is active. Touch users get no
        // highlighted button.
        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }
    }

    /// <summary>
    /// Writes the player's cash and name into the header. N0 adds group separators with no
    /// decimals; in English cultures 1234567 becomes "1,234,567". OnConfirm calls this again after
    /// money is spent.
    /// </summary>
    protected override void ConfigProfile()
    {
        GameObject go = null;
        SpriteText st = null;

        go = m_commonLayer.transform.FindChild("UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
        st = go.GetComponent<SpriteText>();
        st.Text = GameManager.Instance.Player.Money.ToString("N0");

        go = m_commonLayer.transform.FindChild("UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
        st = go.GetComponent<SpriteText>();
        st.Text = GameManager.Instance.Player.Name;
    }

    /// <summary>
    /// Each button calls a handler by the name stored in methodToInvoke, so these strings must
    /// match the handler names in this class exactly. The nav entries at the end register the same
    /// names as controller callbacks.
    /// </summary>
    private void ConfigButtons()
    {
        GameObject go = null;
        UIButton b = null;

        go = m_buttonLayer.transform.FindChild("UIAchievementsBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnAchievement";
        // Practice mode hides the achievements, leaderboard and medals buttons.
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
            b.Hide(true);
        GameObject OnAchievementBtn = go;

        go = m_buttonLayer.transform.FindChild("UILeaderboardsBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnLeaderBoard";
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
            b.Hide(true);
        GameObject OnLeaderBoardBtn = go;
        
        go = m_buttonLayer.transform.FindChild("UIMedalsBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnMedale";
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
            b.Hide(true);
        GameObject OnMedaleBtn = go;
        
        go = m_buttonLayer.transform.FindChild("UIMainLeftArrowBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnPrevSelection";
        // Both arrow buttons get a touch scale of 3 in x and y.
        b.touchScaleFactor = new Vector3(3.0f, 3.0f, 1.0f);
        // Kept for the swipe logic: LateUpdate measures the two arrows and Update switches them
        // off during a swipe.
        m_leftBtn = b;
        GameObject OnPrevSelectionBtn = go;
        
        go = m_buttonLayer.transform.FindChild("UIMainRightArrowBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnNextSelection";
        b.touchScaleFactor = new Vector3(3.0f, 3.0f, 1.0f);
        m_rightBtn = b;
        GameObject OnNextSelectionBtn= go;
        
        go = m_uiInfoLayer.transform.FindChild("UIBestResult/UNLOCKED/UIRequirementsBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnRequirement";
        GameObject OnRequirementBtn = go;
        
        go = m_uiInfoLayer.transform.FindChild("UIBestResult/LOCKED/UIGetCashBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnGetCash";
        GameObject OnGetCashBtn = go;
        
        go = m_commonLayer.transform.FindChild("UIBotBar/UILeftArrowBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnBack";
        GameObject OnBackBtn = go;

        go = m_commonLayer.transform.FindChild("UIBotBar/UIRightArrowBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnContinue";
		m_continueBTN = b;
        GameObject OnContinueBtn = go;
        
        go = m_commonLayer.transform.FindChild("UIBotBar/UIPurchaseBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnPurchase";
		m_purchaseBTN = b;
        GameObject OnPurchaseBtn = go;
        
        go = m_buttonLayer.transform.FindChild("UIFreeExpBtn").gameObject;
        b = go.GetComponent<UIButton>();
        b.scriptWithMethodToInvoke = this;
        b.methodToInvoke = "OnFreeEXP";

        //hide freeEXP btn if it is not implemented
        if(RRMediation.RRMediationController.INSTANCE == null || !RRMediation.RRMediationController.INSTANCE.IsImplemented() || !RRPlugin.RRPlugins.GetInstance().MediationController.HasRewardSupport())
            go.SetActive(false);

        GameObject OnFreeExpBtn = go;

        // AddNavButton takes the button, then its neighbours read as left, right, up and down; for
        // example, Back lists Continue/Purchase on its right and the previous arrow above it.
        // Lists name alternatives because only one of each pair is visible at a time, such as
        // Continue or Purchase, and UNLOCKED's Requirements or LOCKED's GetCash.
        AddNavButton(OnContinueBtn, new GameObject[] { OnBackBtn }, null, new GameObject[] { OnRequirementBtn, OnGetCashBtn, OnNextSelectionBtn }, null, "OnContinue",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnPurchaseBtn, new GameObject[] { OnBackBtn }, null, new GameObject[] { OnRequirementBtn, OnGetCashBtn, OnNextSelectionBtn }, null, "OnPurchase",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnBackBtn, null, new GameObject[] { OnContinueBtn, OnPurchaseBtn }, new GameObject[] { OnPrevSelectionBtn }, null, "OnBack", 
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnPrevSelectionBtn, null, new GameObject[] { OnNextSelectionBtn }, new GameObject[] { OnAchievementBtn }, new GameObject[] { OnBackBtn }, "OnPrevSelection", 
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // Moving down from the next arrow has five candidates, covering whichever of FreeExp,
        // Requirements, GetCash, Continue and Purchase is visible for the current lock state and
        // build.
        AddNavButton(OnNextSelectionBtn, new GameObject[] { OnPrevSelectionBtn }, null, new GameObject[] { OnAchievementBtn }, new GameObject[] { OnFreeExpBtn, OnRequirementBtn, OnGetCashBtn, OnContinueBtn, OnPurchaseBtn }, "OnNextSelection",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnRequirementBtn, new GameObject[] { OnFreeExpBtn }, null, new GameObject[] { OnNextSelectionBtn }, new GameObject[] { OnContinueBtn, OnPurchaseBtn }, "OnRequirement",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnGetCashBtn, null, null, new GameObject[] { OnNextSelectionBtn }, new GameObject[] { OnPurchaseBtn, OnContinueBtn }, "OnGetCash",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnAchievementBtn, null, new GameObject[] { OnMedaleBtn }, null, new GameObject[] { OnNextSelectionBtn }, "OnAchievement",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnMedaleBtn, new GameObject[] { OnAchievementBtn }, new GameObject[] { OnLeaderBoardBtn }, null, new GameObject[] { OnNextSelectionBtn }, "OnMedale",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnLeaderBoardBtn, new GameObject[] { OnMedaleBtn }, null, null, new GameObject[] { OnNextSelectionBtn }, "OnLeaderBoard",
                     NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(OnFreeExpBtn,  new GameObject[] { OnBackBtn }, new GameObject[] { OnRequirementBtn }, new GameObject[] { OnNextSelectionBtn }, new GameObject[] { OnContinueBtn, OnPurchaseBtn }, "OnFreeEXP",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    /// <summary>
    /// Caches the info-layer widgets that SyncWithTrack updates. The details title is set here only
    /// once, not for each track.
    /// </summary>
    private void ConfigInfoLayer()
    {
        GameObject go = null;

        go = m_uiInfoLayer.transform.FindChild("UIBestResult/UNLOCKED/UI_MEDAL/UIMedals").gameObject;
        m_medaleTOGGLE = go.GetComponent<UIStateToggleBtn>();

        go = m_uiInfoLayer.transform.FindChild("UIBestResult/UITitleText").gameObject;
        m_bestTitle = go.GetComponent<SpriteText>();

        go = m_uiInfoLayer.transform.FindChild("UIDetails/UITitleText").gameObject;
        m_detailTitle = go.GetComponent<SpriteText>();
        m_detailTitle.Text = Language.Get("selectcourse_details").ToUpper();

        m_lockedGO = m_uiInfoLayer.transform.FindChild("UIBestResult/LOCKED").gameObject;
        m_unLockedGO = m_uiInfoLayer.transform.FindChild("UIBestResult/UNLOCKED").gameObject;

        m_lengthGO = m_uiInfoLayer.transform.FindChild("UIDetails/UITextLayer/1_LENGTH").gameObject;
        m_numOfCurveGO = m_uiInfoLayer.transform.FindChild("UIDetails/UITextLayer/2_NUMBER_OF").gameObject;
        m_difficultyGO = m_uiInfoLayer.transform.FindChild("UIDetails/UITextLayer/3_DIFFICULTY").gameObject;
        m_timeOfDryGO = m_uiInfoLayer.transform.FindChild("UIDetails/UITextLayer/4_DRY_TIME").gameObject;
        m_altitudeGO = m_uiInfoLayer.transform.FindChild("UIDetails/UITextLayer/5_ALTITUDE").gameObject;
    }

    /// <summary>
    /// Each popup closes either from its close button or from the UIButton on the popup layer
    /// itself, since both point to the same close handler.
    /// </summary>
    private void ConfigMisc()
    {		
		GameObject go = m_achievementLayer.transform.FindChild("UICloseBtn").gameObject;
		UIButton b = go.GetComponent<UIButton>();
		b.scriptWithMethodToInvoke = this;
		b.methodToInvoke = "OnAchievementClose";
		b.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);	
		GameObject OnAchievementCloseBtn = go;
        m_achievementSearchGo = go;

		b = m_achievementLayer.GetComponent<UIButton>();
		b.scriptWithMethodToInvoke = this;
		b.methodToInvoke = "OnAchievementClose";

		go = m_pointReqPop.transform.FindChild("UICloseBtn").gameObject;
		b = go.GetComponent<UIButton>();
		b.scriptWithMethodToInvoke = this;
		b.methodToInvoke = "OnpointReqClose";
		b.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);
		GameObject OnpointReqCloseBtn = go;
        m_requestSerachGo = go;

		b = m_pointReqPop.GetComponent<UIButton>();
		b.scriptWithMethodToInvoke = this;
		b.methodToInvoke = "OnpointReqClose";

        // These close buttons have no neighbours, so while one is the pushed nav item the
        // controller cannot move focus out of the open popup.
        AddNavButton(OnAchievementCloseBtn, null, null, null, null, "OnAchievementClose", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(OnpointReqCloseBtn, null, null, null, null, "OnpointReqClose", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    /// <summary>
    /// Bound to both the cancel and device-back inputs. It handles, in order: a PopUpController
    /// popup (an info popup is confirmed, any other is cancelled), then the requirement popup, then
    /// the achievement popup. Only when none of these is open does it return to vehicle selection.
    /// </summary>
    private void OnBack()
    {
        if (PopUpController.INSTANCE.IsPopupActive())
        {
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
        else if(m_isRequirementPopupActive)
        {
            OnpointReqClose();
        }
        else if(m_isAchievementPopupActive)
        {
            OnAchievementClose();
        }
        else if(!PopUpController.INSTANCE.IsPopupActive() && !localPopupIsActive) 
        {
            PlaySoundById(UISound.BACK_SOUND);
            StartCoroutine(LoadLevelByName(eGameState.gamestate_select_vehicle));
        }
        else
		{
			// Reached when no popup flag is set but localPopupIsActive is still true; it plays the
			// locked sound and does nothing else.
			PlaySoundById(UISound.LOCKED_UPGRADE);
		}
    }

    /// <summary>
    /// The selection sound plays even on a locked track, but nothing else happens then. For an
    /// unlocked track it fills the CONST globals for track, car and body-kit stage, resets SESSION
    /// and marks it valid, then loads the track's scene.
    /// </summary>
    private void OnContinue()
    {
        PlaySoundById(UISound.SELECTION_SOUND);
        if(!m_isLocked)
        {
            CONST.TRACK_TYPE = m_currentTrack;

            CONST.CAR_TYPE = GameManager.Instance.Player.GetCurrentCar();
            // The car costume's bodyKit number is cast directly to eCarStage.
            CONST.CAR_STAGE = (eCarStage)CAR_CUSTOMIZATION.GetCarCostume(CONST.CAR_TYPE).bodyKit;

            SESSION.Reset();
            SESSION.VALID = true;
            StartCoroutine(LoadLevelByName(TRACKS.GetSceneNameFromTrack(CONST.TRACK_TYPE)));
        }
    }

    /// <summary>
    /// Fills rows named "1" to ACHIEVEMENTS_PER_TRACK under UIAchievements; for example, i = 2
    /// looks up "UIAchievements/3". The switch sets text only for i from 0 to 4. Rows 2 to 4 insert
    /// track-specific targets from m_dataList, indexed by eAchievementType cast to int.
    /// </summary>
    private void OnAchievement()
    {
		// Set before anything else so that OnGamePadOpen, if a controller connects while the popup
		// is open, focuses the popup's close button instead of the screen.
		localPopupIsActive = true;
        PlaySoundById(UISound.NAVIGATION_SOUND);
        m_achievementLayer.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
		m_trackAchievement = TRACKS.GetTrackAchievement(m_currentTrack);

        m_isAchievementPopupActive = true;
		GameObject go = null;
        for(int i = 0; i < ACHIEVEMENT.ACHIEVEMENTS_PER_TRACK; i++)
        {
			go = m_achievementLayer.transform.FindChild("UIAchievements/" + (i + 1).ToString()).gameObject;
			
			SpriteText desc = go.transform.FindChild("DESC").gameObject.GetComponent<SpriteText>();
			UIStateToggleBtn toggle = go.transform.FindChild("TOGGLE").gameObject.GetComponent<UIStateToggleBtn>();
			
			// Disabled so the toggle only shows done or not done and cannot be clicked.
			toggle.controlIsEnabled = false;
			switch(i)
			{
				case 0:
					desc.Text = Language.Get("achievement1_text");
					break;
					
				case 1:
					desc.Text = Language.Get("achievement2_text");
					break;
					
				case 2:
					desc.Text = string.Format(Language.Get("achievement3_text"), GameUtil.GetFormatedTimeForAchievement(m_trackAchievement.m_dataList[(int)eAchievementType.underXmin]));
					break;
					
				case 3:
					desc.Text = string.Format(Language.Get("achievement4_text"), m_trackAchievement.m_dataList[(int)eAchievementType.driftLen]);
					break;
					
				case 4:
					desc.Text = string.Format(Language.Get("achievement5_text"), m_trackAchievement.m_dataList[(int)eAchievementType.minCombo]);
					break;
			}
			
			toggle.SetToggleState(ACHIEVEMENT.IsDone(m_currentTrack, i) ? "ON":"OFF");
        }

        // With a controller, the close button is pushed as nav focus. Without one, it is
        // remembered so that OnGamePadOpen can focus it if a controller appears later.
        if (RRInput.AnyActiveController())
        {
            PushNavBy(m_achievementSearchGo);
        }
        else
        {
            m_lastSelectedGo = m_achievementSearchGo;
        }
    }

    /// <summary>
    /// Reverses OnAchievement: it clears both flags, hides the layer, and with a controller pops
    /// the nav item that OnAchievement pushed.
    /// </summary>
    private void OnAchievementClose()
    {
		localPopupIsActive = false;
        PlaySoundById(UISound.BACK_SOUND);
        m_isAchievementPopupActive = false;
        m_achievementLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        if (RRInput.AnyActiveController())
        {
            PopNav(); // remove the achievememnt search btn.
        }
    }

    private void OnLeaderBoard()
    {
        // Passes the unlock-order index, not the eTrack value.
        OnLeaderboard(m_trackIndex);
    }

	/// <summary>
	/// Opens the medal-requirement popup and sets m_isRequirementPopupActive. It shows gold, silver
	/// and bronze point thresholds for the current track at the difficulty read in
	/// InitialSimulation. Focus is handled the same way as in OnAchievement.
	/// </summary>
	private void OnMedale()
	{
		localPopupIsActive = true;
        PlaySoundById(UISound.NAVIGATION_SOUND);
        m_isRequirementPopupActive = true;
        m_pointReqPop.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);

		m_trackDiffSpec = TRACKS.GetTrackDiffSpec(m_currentTrack, m_currentDifficulty);

        GameObject go = m_pointReqPop.transform.FindChild("UITextLayer/1_GOLD").gameObject;
        UpdateTextValue(go, Language.Get("selectcourse_gold_medal"), m_trackDiffSpec.m_goldCupPts.ToString() + " " + Language.Get("text_pts").ToUpper());

        go = m_pointReqPop.transform.FindChild("UITextLayer/2_SILVER").gameObject;
        UpdateTextValue(go, Language.Get("selectcourse_silver_medal"), m_trackDiffSpec.m_silverCupPts.ToString() + " " + Language.Get("text_pts").ToUpper());

        go = m_pointReqPop.transform.FindChild("UITextLayer/3_BRONZE").gameObject;
        UpdateTextValue(go, Language.Get("selectcourse_bronze_medal"), m_trackDiffSpec.m_bronzeCupPts.ToString() + " " + Language.Get("text_pts").ToUpper());

        if (RRInput.AnyActiveController())
        {
            PushNavBy(m_requestSerachGo);
        }
        else
        {
            m_lastSelectedGo = m_requestSerachGo;
        }
	}

	/// <summary>
	/// Mirrors OnMedale: it clears the flags, hides the popup, and with a controller pops the close
	/// button's nav item.
	/// </summary>
	private void OnpointReqClose()
	{
		localPopupIsActive = false;
        PlaySoundById(UISound.BACK_SOUND);
        m_isRequirementPopupActive = false;
		m_pointReqPop.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        if (RRInput.AnyActiveController())
        {
            PopNav(); // remove the requirement search btn.
        }
	}
	
    /// <summary>
    /// Adding m_totalTrack keeps the left side non-negative, because C# % keeps the sign of the
    /// dividend. With 13 tracks, index 0 becomes (0 - 1 + 13) % 13 = 12. A zero m_totalTrack would
    /// throw DivideByZeroException.
    /// </summary>
    private void OnPrevSelection()
    {
        PlaySoundById(UISound.CHANGE_SELECTION);
        m_trackIndex = (m_trackIndex - 1 + m_totalTrack) % m_totalTrack;

        // In lite builds outside practice, stepping back from 0 lands on the last index and is
        // redirected to 2, so together with OnNextSelection the selection cycles through 0, 1 and
        // 2. In lite practice the wrapped index is replaced by an entry from m_litePracticeTracks.
        if(CONST.APP_TYPE == eAppType.lite)
        {
            if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
            {
                m_practiceIndex = (m_practiceIndex - 1 + 4) % 4;
                m_trackIndex = m_litePracticeTracks[m_practiceIndex];
            }
            else if(m_trackIndex == m_totalTrack - 1)
            {
                m_trackIndex = 2;
            }
        }
        
        m_currentTrack = TRACKS.GetTrackUnlockOrder(m_trackIndex);
        SyncWithTrack();
    }
    
    /// <summary>
    /// Wraps forward; with 13 tracks, 12 becomes 0.
    /// </summary>
    private void OnNextSelection()
    {
        PlaySoundById(UISound.CHANGE_SELECTION);
        m_trackIndex = (m_trackIndex + 1) % m_totalTrack;
        
        if(CONST.APP_TYPE == eAppType.lite)
        {
            if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
            {
                m_practiceIndex = (m_practiceIndex + 1) % 4;
                m_trackIndex = m_litePracticeTracks[m_practiceIndex];
            }
            else if(m_trackIndex == 3)
            {
                m_trackIndex = 0;
            }
        }
        
        m_currentTrack = TRACKS.GetTrackUnlockOrder(m_trackIndex);
        SyncWithTrack();
    }

    /// <summary>
    /// Plays its own sound and then opens the same popup as the medals button, which plays a second
    /// sound.
    /// </summary>
    private void OnRequirement()
    {
        PlaySoundById(UISound.EXTRA_SOUND);
		OnMedale();
    }

    /// <summary>
    /// Also used as the popup callback from OnPurchase when the player cannot afford the track. It
    /// saves the index in the statics so InitialSimulation reselects this track when the screen
    /// loads again after the shop.
    /// </summary>
    private void OnGetCash()
    {
        PlaySoundById(UISound.EXTRA_SOUND);
		hasSelection = true;
		lastTrackIndex = m_trackIndex;
        StartCoroutine(LoadLevelByName(eGameState.gamestate_shop));
    }
	
	/// <summary>
	/// The price is looked up by eTrack. Money equal to the price is enough: 5000 - 5000 = 0 passes
	/// the check. With 13 tracks, separatorIndex is 9, so indices 9 to 12 get the buy-circuit text
	/// and lower indices get the speed-pass text. Both texts lead to OnConfirm.
	/// </summary>
	private void OnPurchase()
	{
		PlaySoundById(UISound.EXTRA_SOUND);
		int price = UNLOCKING.TRACK_PRICE[m_currentTrack];
		if(GameManager.Instance.Player.Money - price >= 0)
		{
			int separatorIndex = (TRACKS.GetNbTracks() - 4);
			if(m_trackIndex >= separatorIndex)
				PopUpController.INSTANCE.ShowYesNoPopup(
                    Language.Get("pause_confirm"), 
                    Language.Get("text_buy_circuit"), 
                    this, "OnConfirm", null, price, true);
			else
				PopUpController.INSTANCE.ShowYesNoPopup(
                    Language.Get("text_speed_pass"), 
                    Language.Get("text_speed_pass_body"), 
                    this, "OnConfirm", null, price, true);
		}
		else
		{
			PopUpController.INSTANCE.ShowPurchasePopup(this, "OnGetCash", "OnGoToShopNo", price);
		}
	}
	
	/// <summary>
	/// Runs as the yes-callback of OnPurchase and reads the price again from the current track.
	/// UnlockTrack must come before SyncWithTrack so that IsTrackLocked reports the new state.
	/// ConfigProfile then refreshes the cash label after the money is deducted.
	/// </summary>
	private void OnConfirm()
	{
		PlaySoundById(UISound.PURCHASE_CONFIRM);
        int price = UNLOCKING.TRACK_PRICE[m_currentTrack];
		TRACKS.UnlockTrack(m_trackIndex);
		GameManager.Instance.Player.Money -= price;
		ConfigProfile();	
		SyncWithTrack();

        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }
	}

    /// <summary>
    /// Hides the locked overlay and both popups, sets the track count, and chooses the starting
    /// track. A return from the shop comes first, then practice mode (last index and parking), then
    /// the saved current index. After that it reads the difficulty and builds the view.
    /// </summary>
    private void InitialSimulation()
	{
		GameObject go = null;
        m_levelLocked.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        m_pointReqPop.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
		m_achievementLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

		if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
		{
            //HACK for unity client to play practise track
			m_totalTrack = 13;
		}
		else
		{
			m_totalTrack = TRACKS.GetNbTracks();
		}

        if (hasSelection)
        {
            hasSelection = false;
            m_trackIndex = lastTrackIndex;
            m_currentTrack = TRACKS.GetTrackUnlockOrder(m_trackIndex);
        }
        else if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
        {
			// With m_totalTrack set to 13 this is index 12. The track is set to parking directly,
			// not looked up through GetTrackUnlockOrder.
			m_trackIndex = m_totalTrack - 1;
			m_currentTrack = eTrack.parking;
		}
		else
		{
			m_trackIndex = TRACKS.GetCurrentTrackIndex();
	        m_currentTrack = TRACKS.GetTrackUnlockOrder(m_trackIndex);
		}

        m_currentDifficulty = GAME_SETTINGS.GameDifficulty;
		SyncWithTrack();

        // With no local popup open at this point, OnGamePadOpen passes on to the base behaviour.
        if (RRInput.AnyActiveController())
        {
            OnGamePadOpen();
        }
    }

    /// <summary>
    /// The single refresh path for the selected track. It reloads medal, spec, difficulty spec and
    /// achievement data, decides the lock state, switches the locked or unlocked panels and
    /// buttons, fills the detail rows, and shows the matching course name, flag and preview image.
    /// </summary>
    private void SyncWithTrack()
    {
        GameObject go = null;
        SpriteText st = null;
        UIStateToggleBtn b = null;
        
        m_medal = SCORE.GetMedalByTrack(m_currentTrack);
        m_trackSpec = TRACKS.GetTrackSpec(m_currentTrack);
		m_trackDiffSpec = TRACKS.GetTrackDiffSpec(m_currentTrack, m_currentDifficulty);
		m_trackAchievement = TRACKS.GetTrackAchievement(m_currentTrack);
        m_isLocked = TRACKS.IsTrackLocked(m_trackIndex);
		
		// A locked track with four or more completed achievements is treated as unlocked, and the
		// unlock is saved through TRACKS.UnlockTrack.
		if(m_isLocked)
        {
			int achievementCount = ACHIEVEMENT.GetAchievementCount(m_currentTrack);
			if(achievementCount >= 4 && TRACKS.IsTrackLocked(m_trackIndex))
			{
				m_isLocked = false;
				TRACKS.UnlockTrack(m_trackIndex);
				Debug.Log("Due to unlock bug, forcing to Unlock it!");
			}
		}

        // The parking track is always playable in practice mode, whatever TRACKS reports.
        if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice && m_currentTrack == eTrack.parking)
            m_isLocked = false;

        if(m_isLocked)
        {
            m_continueBTN.Hide(true);
            m_purchaseBTN.Hide(false);
            
            m_lockedGO.SetActive(true);
            m_unLockedGO.SetActive(false);
            
            go = m_lockedGO.transform.FindChild("UIGetCashBtn").gameObject;
            st = m_lockedGO.transform.FindChild("UIInfoText").gameObject.GetComponent<SpriteText>();

            GameObject costTextGO = m_lockedGO.transform.FindChild("UITextCost").gameObject;

            // Uses the same split as OnPurchase: the last four positions in the unlock order use
            // the premium unlock text.
            int separatorIndex = (TRACKS.GetNbTracks() - 4);

            if(m_trackIndex >= separatorIndex)
            {
                // Shown only when the player cannot afford the track. The price gets group
                // separators and a "$" prefix before it goes into the localized format; for
                // example, 20000 becomes "$20,000".
                if(GameManager.Instance.Player.Money - UNLOCKING.TRACK_PRICE[m_currentTrack] < 0)
                {
                    go.SetActive(false);
                    costTextGO.SetActive(true);
                    costTextGO.GetComponent<SpriteText>().Text = String.Format(Language.Get("underground_premium_track_cost"), "$" + UNLOCKING.TRACK_PRICE[m_currentTrack].ToString("N0"));
                }
                else
                {
                    go.SetActive(false);
                    costTextGO.SetActive(false);
                }

                st.Text = Language.Get("text_track_unlock_info2").ToUpper();
            }
            else
            {
                go.SetActive(false);
                costTextGO.SetActive(false);
                st.Text = Language.Get("text_track_unlock_info1").ToUpper();
            }

            m_bestTitle.Text = Language.Get("text_locked").ToUpper();
        }
        else
        {
            // An analytics event with the track name is logged every time an unlocked track is
            // shown, including while the player browses with the arrows.
            var eventParams = new Dictionary<string, string>();
            eventParams.Add(eLocalyticsKey.TrackUsed.ToString(), TRACKS.GetTrackName(m_currentTrack).ToUpper());
            RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.FavoriteTrack.ToString(), eventParams);

            m_continueBTN.Hide(false);
            m_purchaseBTN.Hide(true);
            
            m_lockedGO.SetActive(false);
            m_unLockedGO.SetActive(true);
            
            GameObject medal = m_unLockedGO.transform.FindChild("UI_MEDAL").gameObject;
            GameObject notMedal = m_unLockedGO.transform.FindChild("UI_NOT_MEDAL").gameObject;

            // With no medal, the panel shows one of three things: the parking label in practice,
            // "not qualified" with the best score when the score is above zero, or "never
            // completed" otherwise.
            if(m_medal == eMedal.none)
            {
                medal.SetActive(false);
                notMedal.SetActive(true);

                if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice && m_currentTrack == eTrack.parking)
                {
                    st = notMedal.transform.FindChild("UIPracticeText").gameObject.GetComponent<SpriteText>();
                    st.Text = Language.Get("text_parking_lot").ToUpper();
                    notMedal.transform.FindChild("UIinfoText").gameObject.SetActive(false);
                    notMedal.transform.FindChild("UIPTSText").gameObject.SetActive(false);
                    st.gameObject.SetActive(true);
                }
                else
                {
                    long score = SCORE.GetBestScoreByTrack(m_currentTrack);
                    // A score of zero or less counts as no score.
                    if (score > 0)
                    {
                        notMedal.transform.FindChild("UIinfoText").gameObject.SetActive(true);
                        st = notMedal.transform.FindChild("UIinfoText").gameObject.GetComponent<SpriteText>();
                        st.Text = Language.Get("text_not_qualified").ToUpper();
                        st = notMedal.transform.FindChild("UIPTSText").gameObject.GetComponent<SpriteText>();
                        st.Text = SCORE.GetBestScoreByTrack(m_currentTrack) + " " + Language.Get("text_pts");
                        st.gameObject.SetActive(true);
                    }
                    else
                    {
                        notMedal.transform.FindChild("UIinfoText").gameObject.SetActive(true);
                        st = notMedal.transform.FindChild("UIinfoText").gameObject.GetComponent<SpriteText>();
                        st.Text = Language.Get("text_never_completed").ToUpper();
                        st = notMedal.transform.FindChild("UIPTSText").gameObject.GetComponent<SpriteText>();
                        st.Text = Language.Get("text_no_score_available").ToUpper();
                        st.gameObject.SetActive(true);
                    }
                    notMedal.transform.FindChild("UIPracticeText").gameObject.SetActive(false);
                }
            }
            else 
            {
                notMedal.SetActive(false);
                medal.SetActive(true);
                
                m_medaleTOGGLE.Hide(false);
                // The toggle's state is chosen by the medal's enum name in upper case, so the
                // toggle must have states named to match.
                m_medaleTOGGLE.SetToggleState(m_medal.ToString().ToUpper());
                m_medaleTOGGLE.controlIsEnabled = false;

                // Indexed by the medal value minus one. A value of 3 picks the gold key, and a
                // value of 1 picks bronze.
                string[] MedalStrings = new string[3]{"selectcourse_bronze_medal","selectcourse_silver_medal","selectcourse_gold_medal"};

                st = medal.transform.FindChild("UIMedalText").gameObject.GetComponent<SpriteText>();
                st.Text = Language.Get(MedalStrings[((int)m_medal) - 1]);

                st = medal.transform.FindChild("UIPTSText").gameObject.GetComponent<SpriteText>();
                st.Text = SCORE.GetBestScoreByTrack(m_currentTrack) + " " + Language.Get("text_pts");
                st.Hide(false);
            }
            
            // Practice mode hides the requirements button and uses the practice title.
            if(GameManager.Instance.PlayMode == ePlayMode.playmode_practice)
            {
                m_unLockedGO.transform.FindChild("UIRequirementsBtn").gameObject.SetActive(false);
                m_bestTitle.Text = Language.Get("practice").ToUpper();
            }
            else
            {
                m_bestTitle.Text = Language.Get("selectcourse_best_result").ToUpper();
            }
        }

        // For kph the stored length is shown in kilometres; otherwise it is converted with
        // KmToMile. Altitude does not convert but picks the separately stored metre or feet value.
        if (GAME_SETTINGS.UnitType == eSpeedUnit.kph)
        {
            UpdateTextValue(m_lengthGO, Language.Get("detail_length"), m_trackSpec.m_length.ToString() + " " + Language.Get("detail_length_kilometers"));
        }
        else
        {
            UpdateTextValue(m_lengthGO, Language.Get("detail_length"), GameUtil.KmToMile(m_trackSpec.m_length).ToString() + " " + Language.Get("detail_length_miles"));
        }
		UpdateTextValue(m_numOfCurveGO, Language.Get("detail_num_of_curves"), m_trackSpec.m_curveCount.ToString());
		// The difficulty and daytime enum names are used directly as localization keys.
		UpdateTextValue(m_difficultyGO, Language.Get("detail_difficulty"), Language.Get(m_trackSpec.m_difficulty.ToString()));
        UpdateTextValue(m_timeOfDryGO, Language.Get("detail_time_of_dry"), Language.Get(m_trackSpec.m_dayTime.ToString()));
        if (GAME_SETTINGS.UnitType == eSpeedUnit.kph) 
        {
            UpdateTextValue(m_altitudeGO, Language.Get("detail_altitude"), m_trackSpec.m_altitudeMETER.ToString() + " " + Language.Get("mesure_meter"));
        }
        else
        {
            UpdateTextValue(m_altitudeGO, Language.Get("detail_altitude"), m_trackSpec.m_altitudeFEET.ToString() + " " + Language.Get("mesure_feet"));
        }

        st = m_courseLayer.transform.FindChild("UICourseName").gameObject.GetComponent<SpriteText>();
        b = m_courseLayer.transform.FindChild("UICountryFlag").gameObject.GetComponent<UIStateToggleBtn>();

        // All preview images are hidden first. Then the one child whose name equals the track's
        // scene name in upper case is shown, so each track needs an image child with that name.
        go = m_courseLayer.transform.FindChild("UIImageLayer").gameObject;
        go.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        string goName = TRACKS.GetSceneNameFromTrack(m_currentTrack).ToUpper();
        
        st.Text = TRACKS.GetTrackName(m_currentTrack, true).ToUpper();
        b.SetToggleState(m_trackSpec.m_country.ToString().ToUpper());
        go.transform.FindChild(goName).gameObject.SendMessage("Hide", false, SendMessageOptions.DontRequireReceiver);

        // Unlocked tracks other than parking are saved as the current index, so the screen reopens
        // on them. A locked track shows the lock overlay instead.
        if (!m_isLocked)
        {
            m_levelLocked.SendMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
            if(m_currentTrack != eTrack.parking)
                TRACKS.SetCurrentTrackIndex(m_trackIndex);
            }
        else
        {
            m_levelLocked.SendMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Fills the ATTRIB and VALUE children of a detail row; both children must exist.
    /// </summary>
    private void UpdateTextValue(GameObject go, string attibText, string valueText)
    {
        SpriteText st = null;

        st = go.transform.FindChild("ATTRIB").gameObject.GetComponent<SpriteText>();
        st.Text = attibText;

        st = go.transform.FindChild("VALUE").gameObject.GetComponent<SpriteText>();
        st.Text = valueText;
    }
    
	#region Swiping
    UIButton m_leftBtn;
    UIButton m_rightBtn;

    /// <summary>
    /// A screen-space rectangle, compared against touch.position in Update.
    /// </summary>
    private Rect m_swipeZone;
    /// <summary>
    /// Stays false until LateUpdate sees the arrows laid out and builds the rectangles; Update
    /// ignores touches until then.
    /// </summary>
    bool swipeInitialized = false;
    // The respective locations of the left and right buttons.
    // These are needed to make sure we do not perform a swipe action when the user is
    // attempting to press the prev/next button.
    private Rect m_leftBtnRect;
    private Rect m_rightBtnRect;
	#endregion

    /// <summary>
    /// Handles swipes only when no popup is open. A touch that begins inside the zone but away from
    /// the arrows switches the arrows off. When it ends, movement beyond SHORT_SWIPE_LEN selects
    /// the previous track for a rightward (positive x) swipe and the next track otherwise. Unity's
    /// deltaPosition is the movement since the last frame, so only the final frame's movement is
    /// measured.
    /// </summary>
    public override void Update()
    {
        if (!isInit)
        {
            return;
        }

        if (swipeInitialized && !PopUpController.INSTANCE.IsPopupActive() && !m_isRequirementPopupActive && !m_isAchievementPopupActive)
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch touch = Input.touches[i];

                if (m_swipeZone.Contains(touch.position))
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        // not pressing the next/prev buttons
                        if(!(m_rightBtnRect.Contains(touch.position) || m_leftBtnRect.Contains(touch.position)))
                        {
                            // Turn off other input controls while swiping
                            m_leftBtn.controlIsEnabled = false;
                            m_rightBtn.controlIsEnabled = false;
                        }
                    }
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        if (touch.deltaPosition.magnitude > CONST.SHORT_SWIPE_LEN)
                        {
                            // The swipe counts if it ends away from the arrows, or if the arrows
                            // were switched off, which means it began away from them. A swipe that
                            // started in open space and ends over an arrow still changes the
                            // track.
                            if(!(m_rightBtnRect.Contains(touch.position) || m_leftBtnRect.Contains(touch.position)) ||
                                !(m_leftBtn.controlIsEnabled || m_rightBtn.controlIsEnabled))
                            {
                                if (touch.deltaPosition.x > 0)
                                {
                                    OnPrevSelection();
                                }
                                else
                                {
                                    OnNextSelection();
                                }
                            }
                        }
                        
                        // The arrows are switched back on after every ended or cancelled touch in
                        // the zone, and for any touch outside it.
                        m_leftBtn.controlIsEnabled = true;
                        m_rightBtn.controlIsEnabled = true;
                    }
                }
                else // if user is not within the valid region on screen, don't register touches
                {
                    m_leftBtn.controlIsEnabled = true;
                    m_rightBtn.controlIsEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Waits until the two arrows have different centre points, taken as a sign that the layout is
    /// done, and then builds the rectangles once. The zone width is the span from the left arrow's
    /// top-left to the right arrow's bottom-right plus two arrow widths. Its height is four times
    /// the lock overlay's height, centred on the overlay and shifted left by half an arrow width.
    /// </summary>
    public void LateUpdate()
    {
        if (!isInit)
        {
            return;
        }

        if(!swipeInitialized)
        {
            // Only configure swipes if the buttons are no longer in the same position, meaning the UI
            // is already up.
            if(m_leftBtn.GetCenterPoint() != m_rightBtn.GetCenterPoint())
            {
                UIButton lockedBtn = m_levelLocked.GetComponent<UIButton>();
                float width = Mathf.Abs(m_leftBtn.TopLeft.x - m_rightBtn.BottomRight.x) + (m_leftBtn.width * 2.0f);
                float height = lockedBtn.height * 4.0f;
                
                m_swipeZone = GameUtil.CreateRectAroundUIShape(lockedBtn.GetCenterPoint() - new Vector3(m_leftBtn.width / 2.0f,0.0f,0.0f),
                                                               width,
                                                               height,
                                                               1.0f,
                                                               1.0f,
                                                               UIManager.instance.uiCameras[0].camera);

                // Build rectangles around the next/prev buttons.
                m_leftBtnRect = GameUtil.CreateRectAroundUIShape(m_leftBtn.GetCenterPoint(),
                                                                 m_leftBtn.width,
                                                                 m_leftBtn.height,
                                                                 2.0f,
                                                                 2.0f,
                                                                 UIManager.instance.uiCameras[0].camera);
                                     
                m_rightBtnRect = GameUtil.CreateRectAroundUIShape(m_rightBtn.GetCenterPoint(),
                                                                  m_rightBtn.width,
                                                                  m_rightBtn.height,
                                                                  2.0f,
                                                                  2.0f,
                                                                  UIManager.instance.uiCameras[0].camera);

                swipeInitialized = true;
            }
        }
    }
    
    #region Input Controls
    /// <summary>
    /// Binds the controller and back inputs to this screen's handlers. Mediation events are
    /// subscribed only if the mediation controller exists at this point.
    /// </summary>
    protected override void OnEnableImpl()
    {
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindCancelEvent(OnBack);
        RRInput.Instance.BindDeviceBackEvent(OnBack);

        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent += HandleUserReward;

            RRMediation.RRMediationController.INSTANCE.videoAdReadyEevent += HandleVideoAdReady;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent += HandleVideoAdFailed;

            RRMediation.RRMediationController.INSTANCE.offerRequestFinishedEevent += HandleOfferWallFinished;
            RRMediation.RRMediationController.INSTANCE.offerRequestFailedEevent += HandleOfferWallFailed;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent += MediationController_videoAdRequestCancelledEvent;
        }    
    }
    /// <summary>
    /// Removes exactly the bindings that OnEnableImpl added, checks the mediation controller in the
    /// same way, and also cleans up PopUpController.
    /// </summary>
    protected override void OnDisableImpl()
    {
        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindCancelEvent(OnBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);
        PopUpController.INSTANCE.Cleanup();

        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent -= HandleUserReward;

            RRMediation.RRMediationController.INSTANCE.videoAdReadyEevent -= HandleVideoAdReady;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent -= HandleVideoAdFailed;

            RRMediation.RRMediationController.INSTANCE.offerRequestFinishedEevent -= HandleOfferWallFinished;
            RRMediation.RRMediationController.INSTANCE.offerRequestFailedEevent -= HandleOfferWallFailed;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent -= MediationController_videoAdRequestCancelledEvent;
        }
    }

    /// <summary>
    /// While one of this screen's popups is open, focus goes to the remembered close button instead
    /// of the screen's default nav.
    /// </summary>
    protected override void OnGamePadOpen()
    {
        if (localPopupIsActive)
        {
            SetNavBy(m_lastSelectedGo);
        }
        else
        {
            base.OnGamePadOpen();
        }
    }
    
    /// <summary>
    /// Calls, by SendMessage, the callback name registered for the focused button in AddNavButton.
    /// </summary>
    void OnItemSelect()
    {
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            SendMessage(currentNav.callBack);
        }
    }

    /// <summary>
    /// Looks up the neighbour of the focused button in the given direction. If one exists, the old
    /// button is un-highlighted unless it is a toggle, and the new one is highlighted unless it is
    /// a toggle. When moving from one toggle to another, the new toggle's callback runs at once. If
    /// there is no neighbour, only a log line is written.
    /// </summary>
    void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        if (CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0)
        {
            UIButtonNavigation uiNav = GetNavigationObject(currentNav.owner, direction);
            if (uiNav != null)
            {
                // Turn off UIButton untoggle if we actually have anything to switch to.
                UIStateToggleBtn currentToggleBtn = currentNav.owner.GetComponent<UIStateToggleBtn>();
                if (!currentToggleBtn)
                {
                    SetUIControlState(currentNav.owner, false);
                }
                
                currentNav = uiNav;
                UIStateToggleBtn toggleBtn = currentNav.owner.GetComponent<UIStateToggleBtn>();
                if (toggleBtn)
                {
                    if (currentToggleBtn)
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
                Debug.Log("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
            }
        }
    }
    #endregion
}
