/*
 * Shows one leaderboard at a time, either from locally stored scores or from a server, chosen by a
 * wrapping index over per-track boards, a best-combo board and a career board. Initialize finds
 * the prefab's child objects, wires the buttons and gamepad navigation, fills the column titles,
 * then picks the local or world view through SyncSelectionState. That call leads through
 * SwitchToLocalLB or SwitchToWorldLB to SyncLB, and then to ShowLocalLB or ShowOnlineLB. The local
 * path fills rows at once through PopulateLocalLB; the online path sends a server job, schedules
 * TimeOut, and fills rows in Callback through PopulateLB only when the reply's job id matches the
 * last request. currentIndex, m_CurrentState, m_lastJobId and the static hadError are the state
 * the handlers share; hadError makes the next Initialize open on the world view.
 */
using UnityEngine;
using System.Collections;
using RRPlugin;
using P31RestKit;

public class RRLeaderboardsController : UIBase {

    /// <summary>
    /// Identifier that GetLBID returns for the best-combo board; SwitchToGameCenterLB passes it to
    /// the game network's ShowLeaderboard.
    /// </summary>
    public static string LB_BEST_COMBO_ID
    {
        get
        {
            return "CgkIn8OnudcVEAIQSg";
        }
    }

    /// <summary>
    /// Identifier that GetLBID returns for the career board, used the same way as the best-combo
    /// identifier.
    /// </summary>
    public static string LB_CAREER_ID
    {
        get
        {
            return "CgkIn8OnudcVEAIQPQ";
        }
    }

    /// <summary>
    /// The career board sits one past the best-combo board, which sits right after the last track;
    /// with 12 tracks, tracks use 0–11, best combo 12 and career 13.
    /// </summary>
    public static int LB_CAREER_INDEX
    {
        get
        {
            return TRACKS.GetNbTracks() + 1;
        }
    }

    /// <summary>
    /// Equals the track count, so it is the first index past the track boards; GetLBID compares
    /// against it after ruling out track indexes.
    /// </summary>
    public static int LB_BEST_COMBO_INDEX
    {
        get
        {
            return TRACKS.GetNbTracks();
        }
    }

    /// <summary>
    /// Layer roots resolved from prefabGO in Initialize; every later FindChild lookup starts from
    /// one of them, so they must be set before any Config method runs.
    /// </summary>
    private GameObject m_ButtonLayerGO = null;
    private GameObject m_TextLayerGO = null;
    private GameObject m_ScoreLayerGO = null;
    private GameObject m_BotBarGO = null;

    // Net/Local Layer References ------------------------------------------------------------------
    private GameObject m_OnlineLBInfoGO = null;
    /// <summary>
    /// Both info groups are children of the score layer; ConfigLBInfo reads their ATTRIB, VALUE_T
    /// and VALUE_MM labels.
    /// </summary>
    private GameObject m_WorldRankInfoGO = null;

    /// <summary>
    /// Parent of the six column headers and of the UIRows list that holds the numbered row objects.
    /// </summary>
    private GameObject m_LBPanelLayerGO = null;


    #region Instance

    /// <summary>
    /// prefabName is assigned before base.Awake so the value is already in place when the base
    /// class runs.
    /// </summary>
    public override void Awake()
    {
        prefabName = "LEADERBOARDS";
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Order matters here: layer roots must be found before the Config methods use them, and
    /// ConfigLBInfo must cache its SpriteText fields before SyncSelectionState, whose SyncLB writes
    /// to them.
    /// </summary>
    public override void Initialize()
    {
        Debug.Log("override -> Initialize");

        base.Initialize();

        m_player = GameManager.Instance.Player;

        m_ButtonLayerGO = prefabGO.transform.FindChild("UIButtonLayer").gameObject;
        m_ScoreLayerGO = prefabGO.transform.FindChild("UIScoreLayer").gameObject;
        m_TextLayerGO = prefabGO.transform.FindChild("UICommonLayer/UITextLayer").gameObject;
        m_BotBarGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar").gameObject;

        m_OnlineLBInfoGO = m_ScoreLayerGO.transform.FindChild("_OnlineLBInfo").gameObject;
        m_WorldRankInfoGO = m_ScoreLayerGO.transform.FindChild("_WorldRankInfo").gameObject;

        m_LBPanelLayerGO = m_ScoreLayerGO.transform.FindChild("UILBPanelLayer").gameObject;

        // The requested start board is consumed once and reset to 0, so a later opening starts at
        // the first board unless another screen sets the index again.
        currentIndex = GAME_SETTINGS.LBDefaultIndex;
        GAME_SETTINGS.LBDefaultIndex = 0;

        ConfigProfile();
        ConfigButtons();
        ConfigLBInfo();

        // hadError is static, so a failed fetch or timeout on an earlier visit forces the world
        // view here even when the default mode is local.
        if (hadError || GAME_SETTINGS.LBDefaultMode == eLBType.online)
        {
            SyncSelectionState(eLeaderboardState.WorldLB);
        }
        else
        {
            SyncSelectionState(eLeaderboardState.LocalLB);
        }

        // Gamepad focus is placed only when a controller is active; touch users get no highlighted
        // item.
        if (RRInput.AnyActiveController())
            FindNextNav();

        // The title text is hidden when mediation is implemented on a non-TV device.
        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV)
        {
            prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.SetActive(false);
        }
    }


    #endregion

    #region Events/Actions
    
    /// <summary>
    /// Binds five input handlers; OnDisableImpl unbinds the same five, and OnBack serves both the
    /// cancel button and the device back key.
    /// </summary>
    protected override void OnEnableImpl()
    {
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindCancelEvent(OnBack);
        RRInput.Instance.BindDeviceBackEvent(OnBack);
    }

    /// <summary>
    /// Detaches the pending server job's callback first, so a reply that arrives after the screen
    /// is disabled does not reach Callback.
    /// </summary>
    protected override void OnDisableImpl()
    {
        if (m_lastJob != null)
        {
            m_lastJob.RemoveCallBack();
            m_lastJob = null;
        }

        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindCancelEvent(OnBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);

    }
    
    #endregion

    
    #region UI

	/// <summary>
	/// Id of the latest leaderboard request; Callback compares each reply against it so replies to
	/// earlier index changes are ignored.
	/// </summary>
	int m_lastJobId; 
	ServerJob m_lastJob;
    
    /// <summary>
    /// Board on screen, kept in 0..MAX_STAGE-1 by the arrow handlers: below 12 is a track, 12 is
    /// best combo, anything above is career.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// With MAX_STAGE at 14, the indexes are 0–11 for tracks, 12 for best combo and 13 for career.
    /// </summary>
    private const int BEST_COMBO_LB_INDEX = 12;
    private int MAX_STAGE = 14;

    /// <summary>
    /// Stays None until the first SyncLB completes; the arrow handlers read it to decide between a
    /// server fetch and a local list.
    /// </summary>
    private eLeaderboardState m_CurrentState = eLeaderboardState.None;

    private UIStateToggleBtn m_LocalBTN;
    private UIStateToggleBtn m_WorldBTN;
    /// <summary>
    /// The toggle button objects, kept as navigation targets for PushNavBy and SetNavBy.
    /// </summary>
    private GameObject m_lbLocalBtnSearch;
    private GameObject m__lbWorldBtnSearch;

    private SpriteText lbInfoTitle;
    private SpriteText lbInfoText_T;
    private SpriteText lbInfoText_MM;

    private SpriteText rankInfoTitle;
    private SpriteText rankInfoText_T;
    private SpriteText rankInfoText_MM;

    private SpriteText lbHighScoreClm;

    private PlayerProfile m_player;

    /// <summary>
    /// Rank string taken from the server's "rank" field; PopulateLB treats "0" or an empty string
    /// as not ranked.
    /// </summary>
    private string userRank = string.Empty;

    private GameObject listGO;

    /// <summary>
    /// Static, so it survives this screen being destroyed; set by a failed reply or TimeOut,
    /// cleared by any reply with text.
    /// </summary>
    private static bool hadError = false;

    /* profile info */
    protected override void ConfigProfile()
    {
        GameObject childGO = null;
        SpriteText VAL_Script = null;

        // Money is formatted with N0, giving group separators and no decimals, for example 1234567
        // becomes 1,234,567 in an English culture.
        childGO = m_TextLayerGO.transform.FindChild("PROFILE_INFO/UITextCashValue").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = GameManager.Instance.Player.Money.ToString("N0");

        childGO = m_TextLayerGO.transform.FindChild("PROFILE_INFO/UITextNameValue").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = GameManager.Instance.Player.Name;
    }

    /* init buttons */
    private void ConfigButtons()
    {
        // Each button is given this script and the method name its UI component invokes; the same
        // names are later passed to AddNavButton, where OnItemSelect sends them with SendMessage,
        // so they must match the handler methods below.
        GameObject childGO = null;
        UIButton UIBtnScript = null;
        UIStateToggleBtn UIStateToggleScript = null;

        // LocalBTN
        childGO = m_ButtonLayerGO.transform.FindChild("UILocalBtn").gameObject;
        UIStateToggleScript = childGO.GetComponent<UIStateToggleBtn>();
        UIStateToggleScript.scriptWithMethodToInvoke = this;
        UIStateToggleScript.methodToInvoke = "OnLocalLB";
        m_LocalBTN = UIStateToggleScript;
        GameObject localLbBtn = childGO;
        m_lbLocalBtnSearch = childGO;
        // WorldBTN
        childGO = m_ButtonLayerGO.transform.FindChild("UIWorldBtn").gameObject;
        UIStateToggleScript = childGO.GetComponent<UIStateToggleBtn>();
        UIStateToggleScript.scriptWithMethodToInvoke = this;
        UIStateToggleScript.methodToInvoke = "OnWorldLB";
        m_WorldBTN = UIStateToggleScript;
        GameObject worldLbBtn = childGO;
        m__lbWorldBtnSearch = childGO;
        // GameCircleBtn
        childGO = m_ButtonLayerGO.transform.FindChild("UIGameCircleBtn").gameObject;
        // The GameCircle button is turned off and gets no navigation entry.
        childGO.SetActive(false);
        // GameCenterBtn
        childGO = m_ButtonLayerGO.transform.FindChild("UIGameCenterBtn").gameObject;
        UIBtnScript = childGO.GetComponent<UIButton>();
        UIBtnScript.scriptWithMethodToInvoke = this;
        UIBtnScript.methodToInvoke = "OnGameCenterLB";
        GameObject gameCenterButtonLb = childGO;

        // OnLeftSelection
        childGO = m_ButtonLayerGO.transform.FindChild("UIMainLeftArrowBtn").gameObject;
        UIBtnScript = childGO.GetComponent<UIButton>();
        UIBtnScript.scriptWithMethodToInvoke = this;
        UIBtnScript.methodToInvoke = "OnLeftSelection";
        UIBtnScript.touchScaleFactor = new Vector3(3f, 3f, 1);
        GameObject arrowLeftBtnLb = childGO;

        // OnRightSelection
        childGO = m_ButtonLayerGO.transform.FindChild("UIMainRightArrowBtn").gameObject;
        UIBtnScript = childGO.GetComponent<UIButton>();
        UIBtnScript.scriptWithMethodToInvoke = this;
        UIBtnScript.methodToInvoke = "OnRightSelection";
        UIBtnScript.touchScaleFactor = new Vector3(3f, 3f, 1);
        GameObject arrowRightBtnLb = childGO;

        // Back BotBar
        childGO = m_BotBarGO.transform.FindChild("UILeftArrowBtn").gameObject;
        UIBtnScript = childGO.GetComponent<UIButton>();
        UIBtnScript.scriptWithMethodToInvoke = this;
        UIBtnScript.methodToInvoke = "OnBack";
        GameObject backButton = childGO;

        // Okay BotBar
        childGO = m_BotBarGO.transform.FindChild("UIRightArrowBtn").gameObject;
        UIBtnScript = childGO.GetComponent<UIButton>();
        UIBtnScript.scriptWithMethodToInvoke = this;
        UIBtnScript.methodToInvoke = "OnContinue";
        GameObject okayButton = childGO;

        /*setup nav buttons*/
        AddNavButton(
            okayButton,
            new GameObject[] { backButton },
            null,
            new GameObject[] { arrowRightBtnLb },
            null,
            "OnContinue",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        AddNavButton(
            backButton,
            null,
            new GameObject[] { null, okayButton },
            new GameObject[] { arrowLeftBtnLb },
            null,
            "OnBack",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        AddNavButton(
            arrowLeftBtnLb,
            null,
            new GameObject[] { arrowRightBtnLb },
            new GameObject[] { worldLbBtn, localLbBtn },
            new GameObject[] { backButton },
            "OnLeftSelection",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        AddNavButton(
            arrowRightBtnLb,
            new GameObject[] { arrowLeftBtnLb },
            null,
            new GameObject[] { worldLbBtn, localLbBtn },
            new GameObject[] { okayButton, backButton },
            "OnRightSelection",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        AddNavButton(
            localLbBtn,
            null,
            new GameObject[] { worldLbBtn, gameCenterButtonLb },
            null,
            new GameObject[] { arrowRightBtnLb },
            "OnLocalLB",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        AddNavButton(
            worldLbBtn,
            new GameObject[] { localLbBtn },
            new GameObject[] { gameCenterButtonLb },
            null,
            new GameObject[] { arrowRightBtnLb },
            "OnWorldLB",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        AddNavButton(
            gameCenterButtonLb,
            new GameObject[] { worldLbBtn, localLbBtn },
            null,
            null,
            new GameObject[] { arrowRightBtnLb },
            "OnGameCenterLB",
            NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);

        // UIBtnScript still holds the last button assigned, the bottom bar's UIRightArrowBtn wired
        // to OnContinue, so that button is the one hidden.
        UIBtnScript.Hide(true);
    }

    #endregion

    #region Actions

    /// <summary>
    /// The base close behaviour runs only when the focused item is not a toggle button; on a toggle
    /// the gamepad close input is ignored.
    /// </summary>
    protected override void OnGamePadClose()
    {
        if (CanUseCaurrentNav)
        {
            UIStateToggleBtn ctrl = currentNav.owner.GetComponent<UIStateToggleBtn>();
            if (ctrl == null)
            {
                base.OnGamePadClose();
            }
        }
    }

    /// <summary>
    /// Confirm sends the focused item's callback name as a Unity message to this object, which
    /// invokes the handler method of that name.
    /// </summary>
    private void OnItemSelect()
    {
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            SendMessage(currentNav.callBack);
        }
    }

    private void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            if (navButtonList.Count > 0)
            {
                // From either arrow, Down goes to the toggle that matches the current board
                // source, not to the first candidate in the arrows' neighbour list, which always
                // names the world toggle first.
                if (currentNav.callBack == "OnLeftSelection" ||
                    currentNav.callBack == "OnRightSelection")
                {
                    if (direction == RRInput.eInputNavigation.Down)
                    {
                        SetUIControlState(currentNav.owner, false);

                        if (m_CurrentState == eLeaderboardState.LocalLB)
                        {
                            SetNavBy(m_lbLocalBtnSearch);
                        }
                        else
                        {
                            SetNavBy(m__lbWorldBtnSearch);
                        }
                        return;
                    }
                }

                UIButtonNavigation childNav = GetNavigationObject(currentNav.owner, direction);

                if (childNav != null)
                {
                    // Toggle buttons are never unhighlighted on leaving, since their ON/OFF state
                    // shows the selected source; other controls lose their highlight.
                    UIStateToggleBtn previousToggleButton = currentNav.owner.GetComponent<UIStateToggleBtn>();
                    if (previousToggleButton)
                    {
                    }
                    else
                        SetUIControlState(currentNav.owner, false);

                    currentNav = childNav;

                    // Moving from one toggle straight to another fires OnItemSelect on the new
                    // one, so stepping between local and world with the stick switches the board;
                    // arriving at a toggle from elsewhere only moves focus.
                    UIStateToggleBtn newToggleButton = currentNav.owner.GetComponent<UIStateToggleBtn>();
                    if (newToggleButton)
                    {
                        if (previousToggleButton)
                            OnItemSelect();
                    }
                    else
                        SetUIControlState(currentNav.owner, true);
                }
                else
                {
                    // No neighbour in that direction: focus stays where it is and the move is only
                    // logged.
                    print("OnChangeNavigation -> " + direction + " no Nav!");
                }

            }
        }
    }

    /// <summary>
    /// Caches the info and rank SpriteText fields that SyncLB, UpdateTitle and both populate
    /// methods write to, sets localized column headers, and hides every row; DontRequireReceiver
    /// lets children without a Hide method be skipped without an error.
    /// </summary>
    private void ConfigLBInfo()
    {
        GameObject childGO = null;
        SpriteText VAL_Script = null;

        /* SPRITE TEXT - ONLINE - Info 'Position' */
        childGO = m_OnlineLBInfoGO.transform.FindChild("ATTRIB").gameObject;
        lbInfoTitle = childGO.GetComponent<SpriteText>();
        lbInfoTitle.Text = Language.Get("online_leaderboards").ToUpper();

        childGO = m_OnlineLBInfoGO.transform.FindChild("VALUE_T").gameObject;
        lbInfoText_T = childGO.GetComponent<SpriteText>();
        lbInfoText_T.Text = " ";

        childGO = m_OnlineLBInfoGO.transform.FindChild("VALUE_MM").gameObject;
        lbInfoText_MM = childGO.GetComponent<SpriteText>();
        lbInfoText_MM.Text = " ";

        /* SPRITE TEXT - RANK - Info 'Rank' */
        childGO = m_WorldRankInfoGO.transform.FindChild("ATTRIB").gameObject;
        rankInfoTitle = childGO.GetComponent<SpriteText>();
        rankInfoTitle.Text = Language.Get("world_rank").ToUpper();

        childGO = m_WorldRankInfoGO.transform.FindChild("VALUE_T").gameObject;
        rankInfoText_T = childGO.GetComponent<SpriteText>();
        rankInfoText_T.Text = string.Empty;

        childGO = m_WorldRankInfoGO.transform.FindChild("VALUE_MM").gameObject;
        rankInfoText_MM = childGO.GetComponent<SpriteText>();
        rankInfoText_MM.Text = string.Empty;

        /* SPRITE TEXT - LB_COLUMNS  - Panel  - These need localized */
        /* SET title to Rank */
        childGO = m_LBPanelLayerGO.transform.FindChild("1_UIRankText").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = Language.Get("lb_clm_rank").ToUpper();
        /* SET title to NAME */
        childGO = m_LBPanelLayerGO.transform.FindChild("2_UINameText").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = Language.Get("lb_clm_name").ToUpper();
        /* SET title to carModel */
        childGO = m_LBPanelLayerGO.transform.FindChild("3_UICarModelText").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = Language.Get("lb_clm_car_model").ToUpper();
        /* SET title to time */
        childGO = m_LBPanelLayerGO.transform.FindChild("4_UITimeText").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = Language.Get("lb_clm_time").ToUpper();
        /* SET title to HighScore */
        childGO = m_LBPanelLayerGO.transform.FindChild("5_UIHighScoreText").gameObject;
        lbHighScoreClm = childGO.GetComponent<SpriteText>();
        lbHighScoreClm.Text = Language.Get("lb_clm_high_score").ToUpper();
        /* SET title to DATE */
        childGO = m_LBPanelLayerGO.transform.FindChild("6_UIDateText").gameObject;
        VAL_Script = childGO.GetComponent<SpriteText>();
        VAL_Script.Text = Language.Get("lb_clm_date").ToUpper();

        listGO = m_LBPanelLayerGO.transform.FindChild("UIRows").gameObject;
        listGO.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// With a popup open, back closes it instead of leaving: an info popup is closed with OnDone,
    /// any other kind with OnCancel.
    /// </summary>
    private void OnBack()
    {
        if (PopUpController.INSTANCE.IsPopupActive(false))
        {
            if (PopUpController.INSTANCE.currentPopUp == PopupType.InfoPopup)
            {
                PopUpController.INSTANCE.OnDone();
            }
            else
            {
                PopUpController.INSTANCE.OnCancel();
            }
        }
        else
        {
            if (!PopUpController.INSTANCE.IsPopupActive(false))
            {
                PlaySoundById(UISound.BACK_SOUND);

                // Returns to the scene stored under the previous-scene key, falling back to the
                // currently loaded level when the key is absent.
                string prevSceneName = PlayerPrefs.GetString(CONST.KEY_PREV_SCENE, Application.loadedLevelName);
                StartCoroutine(LoadLevelByName(prevSceneName));
            }
            else
            {
                PlaySoundById(UISound.LOCKED_UPGRADE);
            }
        }
    }

    private void OnContinue()
    {
        PlaySoundById(UISound.SELECTION_SOUND);

        // Continue always goes to the course selection state, wherever the player came from.
        StartCoroutine(LoadLevelByName(eGameState.gamestate_select_course));
    }

    /// <summary>
    /// LockUI shows the activity view; the local path hides it again at the end of PopulateLocalLB,
    /// the world path in Callback or TimeOut.
    /// </summary>
    private void OnLocalLB()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        LockUI();
        SyncSelectionState(eLeaderboardState.LocalLB);
    }

    private void OnWorldLB()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        LockUI();
        SyncSelectionState(eLeaderboardState.WorldLB);
    }

    /// <summary>
    /// Unlike the local and world buttons, this does not change m_CurrentState or the rows; it only
    /// opens the platform leaderboard or a login.
    /// </summary>
    private void OnGameCenterLB()
    {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        SwitchToGameCenterLB();
    }

    /* Offsets */
    private void OnLeftSelection()
    {
        PlaySoundById(UISound.CHANGE_SELECTION);

        // Adding MAX_STAGE keeps the dividend non-negative because C#'s % keeps the sign of the
        // dividend: from 0, (0 - 1 + 14) % 14 = 13, wrapping to the career board.
        currentIndex = ((currentIndex - 1) + MAX_STAGE) % MAX_STAGE;
        print("currentIndex: " + currentIndex);

        // The same source is kept while paging: a world board refetches from the server, any other
        // state reloads local scores.
        if (m_CurrentState == eLeaderboardState.WorldLB)
        {
            ShowOnlineLB();
        }
        else
        {
            ShowLocalLB();
        }
    }

    private void OnRightSelection()
    {
        PlaySoundById(UISound.CHANGE_SELECTION);

        // From 13, (13 + 1) % 14 = 0, wrapping from career back to the first track.
        currentIndex = (currentIndex + 1) % MAX_STAGE;
        print("currentIndex: " + currentIndex);
        if (m_CurrentState == eLeaderboardState.WorldLB)
        {
            ShowOnlineLB();
        }
        else
        {
            ShowLocalLB();
        }
    }

    /* Toggle up for the state */
    private void SyncSelectionState(eLeaderboardState state)
    {
        // Only LocalLB and WorldLB are handled; any other state leaves the toggles and board
        // unchanged.
        switch (state)
        {
            case eLeaderboardState.LocalLB: m_LocalBTN.SetToggleState("ON");
                m_WorldBTN.SetToggleState("OFF");
                SwitchToLocalLB();
                break;
            case eLeaderboardState.WorldLB: m_LocalBTN.SetToggleState("OFF");
                m_WorldBTN.SetToggleState("ON");
                SwitchToWorldLB();
                break;
        }
    }

    /// <summary>
    /// Fills rows from the server payload, where each entry is a dictionary whose "score" is a
    /// numeric string; a missing or non-numeric score throws, and Callback's try block catches and
    /// logs it. Entries with a score of zero or less take no row, so rows stay packed and the shown
    /// rank is the position among shown entries, capped at 15 rows named "1" to "15".
    /// </summary>
    private void PopulateLB(System.Collections.IList lbDataList)
    {
        GameObject itemGO = null;
        GameObject textRankGO = null;
        GameObject textNameGO = null;
        GameObject textCarModelGO = null;
        GameObject textTimeGO = null;
        GameObject textHighScoreGO = null;
        GameObject textDateGO = null;

        int limit = 15;
        int i = 0;
        foreach (IDictionary entry in lbDataList)
        {
            long val = long.Parse(entry["score"] as string);
            if (val > 0)
            {
                itemGO = listGO.transform.FindChild((i + 1).ToString()).gameObject;
                itemGO.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);

                textRankGO = itemGO.transform.FindChild("1_RANK").gameObject;
                textNameGO = itemGO.transform.FindChild("2_NAME").gameObject;
                textCarModelGO = itemGO.transform.FindChild("3_CAR_MODEL").gameObject;
                textTimeGO = itemGO.transform.FindChild("4_TIME").gameObject;
                textHighScoreGO = itemGO.transform.FindChild("5_HIGH_SCORE").gameObject;
                textDateGO = itemGO.transform.FindChild("6_DATE").gameObject;

                SpriteText SpriteTextField = null;

                SpriteTextField = (SpriteText)textRankGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = (i + 1).ToString();
                SpriteTextField = (SpriteText)textNameGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = (string)entry["name"];
                // Names longer than 12 characters are cut to their first 12.
                if (SpriteTextField.Text.Length > 12)
                {
                    SpriteTextField.Text = ((string)entry["name"]).Substring(0, 12);
                }
                SpriteTextField = (SpriteText)textCarModelGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = (string)entry["car_model"];
                SpriteTextField = (SpriteText)textTimeGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = entry["time"].ToString();
                SpriteTextField = (SpriteText)textHighScoreGO.GetComponent(typeof(SpriteText));
                // The trailing space is appended to every score text, matching PopulateLocalLB.
                SpriteTextField.Text = val.ToString("N0") + " ";
                SpriteTextField = (SpriteText)textDateGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = entry["date"].ToString();

                i++;
                if (i >= limit)
                    break;
            }
        }

        UpdateTitle();

        // A rank of "0" or empty shows the localized not-ranked text in the T label; otherwise the
        // rank number goes to the MM label and the T label is hidden.
        if (userRank == "0" || userRank == string.Empty)
        {
            rankInfoText_T.Text = Language.Get("not_ranked").ToUpper();
            rankInfoText_T.Hide(false);
            rankInfoText_MM.Hide(true);
        }
        else
        {
            rankInfoText_MM.Text = userRank;
            rankInfoText_T.Hide(true);
            rankInfoText_MM.Hide(false);
        }
    }

    /// <summary>
    /// Unlike PopulateLB, the list is capped at 15 before the loop, and a zero-score entry still
    /// uses up its index, leaving its row hidden, so every rank label equals the entry's position
    /// in the list.
    /// </summary>
    private void PopulateLocalLB(ArrayList list)
    {
        GameObject itemGO = null;
        GameObject textRankGO = null;
        GameObject textNameGO = null;
        GameObject textCarModelGO = null;
        GameObject textTimeGO = null;
        GameObject textHighScoreGO = null;
        GameObject textDateGO = null;

        // The rank is searched over the whole list, so it can exceed 15 even though only 15 rows
        // are drawn.
        int userRank = GetLocalRank(list);
        int length = list.Count;
        length = length > 15 ? 15 : length;
        Debug.Log("Length: " + length);
        for (int i = 0; i < length; i++)
        {
            RecordTemplate entry = (RecordTemplate)list[i];
            if (entry.score > 0)
            {
                itemGO = listGO.transform.FindChild((i + 1).ToString()).gameObject;
                itemGO.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);

                textRankGO = itemGO.transform.FindChild("1_RANK").gameObject;
                textNameGO = itemGO.transform.FindChild("2_NAME").gameObject;
                textCarModelGO = itemGO.transform.FindChild("3_CAR_MODEL").gameObject;
                textTimeGO = itemGO.transform.FindChild("4_TIME").gameObject;
                textHighScoreGO = itemGO.transform.FindChild("5_HIGH_SCORE").gameObject;
                textDateGO = itemGO.transform.FindChild("6_DATE").gameObject;

                SpriteText SpriteTextField = null;

                SpriteTextField = (SpriteText)textRankGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = (i + 1).ToString();

                SpriteTextField = (SpriteText)textNameGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = entry.name;

                SpriteTextField = (SpriteText)textCarModelGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = entry.car_model;

                SpriteTextField = (SpriteText)textTimeGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = GameUtil.GetFormatedTimeForLB(entry.time);

                SpriteTextField = (SpriteText)textHighScoreGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = entry.score.ToString("N0") + " ";

                SpriteTextField = (SpriteText)textDateGO.GetComponent(typeof(SpriteText));
                SpriteTextField.Text = entry.date;
            }
        }

        UpdateTitle();

        if (userRank == 0)
        {
            rankInfoText_T.Text = Language.Get("not_ranked");
            rankInfoText_T.Hide(false);
            rankInfoText_MM.Hide(true);
        }
        else
        {
            rankInfoText_MM.Text = userRank + "";
            rankInfoText_T.Hide(true);
            rankInfoText_MM.Hide(false);
        }

        // Closes the activity view opened by LockUI; on the first sync from Initialize nothing was
        // locked, and this call simply hides it.
        UnlockUI();
    }

    /// <summary>
    /// After loading the board, gamepad focus is moved to the local toggle so the highlight matches
    /// the active source.
    /// </summary>
    private void SwitchToLocalLB()
    {
        SyncLB(eLeaderboardState.LocalLB);

        if (RRInput.AnyActiveController())
        {
            PushNavBy(m_lbLocalBtnSearch);
        }
    }

    private void SwitchToWorldLB()
    {
        SyncLB(eLeaderboardState.WorldLB);

        if (RRInput.AnyActiveController())
        {
            PushNavBy(m__lbWorldBtnSearch);
        }
    }

    /// <summary>
    /// An authenticated player sees the native leaderboard for the current index through GetGCID;
    /// otherwise the login flow is started instead.
    /// </summary>
    private void SwitchToGameCenterLB()
    {
        PlaySoundById(UISound.SELECTION_SOUND);
        if (RRPlugin.RRPlugins.GetInstance().GameNetwork.IsAuthenticated())
        {
            RRPlugin.RRPlugins.GetInstance().GameNetwork.ShowLeaderboard(GetGCID());
        }
        else
        {
            OnGameGameNetworkLogin();
        }
    }

    private bool wasBtnCliecked = false;

    private void ResetNativepopup()
    {
    }

    /// <summary>
    /// Clears the click flag and drops any pending ResetNativepopup invoke when the flag was set.
    /// </summary>
    private void playerFailedToAuthenticate(string error)
    {
        if (wasBtnCliecked)
        {
            wasBtnCliecked = false;
            CancelInvoke("ResetNativepopup");
        }
    }

    /// <summary>
    /// Both branches unhide all six info labels and set the titles for the mode before loading
    /// data; m_CurrentState is assigned only after the load call returns.
    /// </summary>
    private void SyncLB(eLeaderboardState state)
    {
        if (state == eLeaderboardState.WorldLB)
        {
            lbInfoTitle.Hide(false);
            lbInfoTitle.Text = Language.Get("online_leaderboards").ToUpper();
            lbInfoText_MM.Hide(false);
            lbInfoText_T.Hide(false);
            rankInfoTitle.Hide(false);
            rankInfoTitle.Text = Language.Get("world_rank").ToUpper();
            rankInfoText_MM.Hide(false);
            rankInfoText_T.Hide(false);

            ShowOnlineLB();
        }
        else
        {
            lbInfoTitle.Hide(false);
            lbInfoTitle.Text = Language.Get("local_leaderboards").ToUpper();
            lbInfoText_MM.Hide(false);
            lbInfoText_T.Hide(false);
            rankInfoTitle.Hide(false);
            rankInfoTitle.Text = Language.Get("best_rank").ToUpper();
            rankInfoText_MM.Hide(false);
            rankInfoText_T.Hide(false);

            ShowLocalLB();
        }
        m_CurrentState = state;
    }

    private void ShowOnlineLB()
    {
        SyncWithIndex();

        // Pull Data
        PullServerData();
    }

    /// <summary>
    /// Index below 12 reads that track's local scores, exactly 12 reads the combo list, and
    /// anything higher reads the career list.
    /// </summary>
    private void ShowLocalLB()
    {
        SyncWithIndex();

        ArrayList lbList = new ArrayList();
        if (currentIndex < BEST_COMBO_LB_INDEX)
        {
            lbList = SCORE.GetLocalTrackScore(currentIndex);
        }
        else if (currentIndex == BEST_COMBO_LB_INDEX)
        {
            lbList = SCORE.GetLocalTrackCombo();
        }
        else
        {
            lbList = SCORE.GetLocalTrackCareer();
        }

        PopulateLocalLB(lbList);
    }

    /// <summary>
    /// Clears the four info labels and hides every row before new data is drawn, so rows from a
    /// longer previous board do not stay visible.
    /// </summary>
    private void SyncWithIndex()
    {
        lbInfoText_T.Text = string.Empty;
        rankInfoText_T.Text = string.Empty;
        lbInfoText_MM.Text = string.Empty;
        rankInfoText_MM.Text = string.Empty;
        listGO.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// A track index is mapped through the unlock order to a track name shown in the MM label; best
    /// combo and career show fixed text in the T label, and career also renames the score column to
    /// total score.
    /// </summary>
    private void UpdateTitle()
    {
        if (currentIndex < BEST_COMBO_LB_INDEX)
        {
            lbInfoText_MM.Text = TRACKS.GetTrackName(TRACKS.GetTrackUnlockOrder(currentIndex), true).ToUpper();
            lbInfoText_MM.Hide(false);
            lbInfoText_T.Hide(true);
            lbHighScoreClm.Text = Language.Get("lb_clm_high_score").ToUpper();
        }
        else if (currentIndex == BEST_COMBO_LB_INDEX)
        {
            lbInfoText_T.Text = Language.Get("best_combo").ToUpper();
            lbInfoText_MM.Hide(true);
            lbInfoText_T.Hide(false);
            lbHighScoreClm.Text = Language.Get("lb_clm_high_score").ToUpper();
        }
        else
        {
            lbInfoText_T.Text = Language.Get("career_status").ToUpper();
            lbInfoText_MM.Hide(true);
            lbInfoText_T.Hide(false);
            lbHighScoreClm.Text = Language.Get("lb_clm_total_score").ToUpper();
        }
    }

    /// <summary>
    /// Maps a board index to a network leaderboard id: tracks go through the unlock order into
    /// UNLOCKING.GC_KEYS, the next two indexes give the combo and career ids, and any larger index
    /// returns an empty string.
    /// </summary>
    public static string GetLBID(int index)
    {
        string id = string.Empty;
        if (index < TRACKS.GetNbTracks())
        {
            id = UNLOCKING.GC_KEYS[TRACKS.GetTrackUnlockOrder(index)];
        }
        else if (index == LB_BEST_COMBO_INDEX)
        {
            id = LB_BEST_COMBO_ID;
        }
        else if (index == LB_CAREER_INDEX)
        {
            id = LB_CAREER_ID;
        }
        return id;
    }

    private string GetGCID()
    {
        return GetLBID(currentIndex);
    }

    /// <summary>
    /// Server track numbers are one-based, so index 0 requests track 1; combo and career requests
    /// carry only the player's name.
    /// </summary>
    private void PullServerData()
    {
        string getData = string.Empty;
        if (currentIndex < BEST_COMBO_LB_INDEX)		// Track
        {
            getData = SCORE.FormattedGetDataForTrack(m_player.Name, currentIndex + 1);
        }
        else if (currentIndex == BEST_COMBO_LB_INDEX)	// Combo
        {
            getData = SCORE.FormattedGetDataForCombo(m_player.Name);
        }
        else								// Career
        {
            getData = SCORE.FormattedGetDataForCareer(m_player.Name);
        }

        m_lastJob = ServerManager.INSTANCE.UpdateLeaderBoard(getData, Callback, KEYS.SCORE_URL_LIVE, "SCORE_AUTH_PLACEHOLDER", "SCORE_PASSWORD_PLACEHOLDER");
        // The id is stored so Callback can tell this reply from replies to earlier requests still
        // in flight.
        m_lastJobId = m_lastJob.JobId;
        
        // Cancelling first keeps a single pending timeout per request; the delay is
        // CONST.LB_TIME_OUT multiplied by Time.timeScale.
        CancelInvoke("TimeOut");
        Invoke("TimeOut", CONST.LB_TIME_OUT * Time.timeScale);
    }

    /// <summary>
    /// UnlockUI runs for every reply, but the timeout is cancelled only for the current job, so a
    /// stale reply cannot cancel the timer of a newer request.
    /// </summary>
    private void Callback(sServerResponse serverResp)
    {
        UnlockUI();
        if (m_lastJobId == serverResp.m_jobId)
            CancelInvoke("TimeOut");

        Debug.Log(serverResp.m_responseTime);

        WWW www = serverResp.m_requestedWWW;

        if (www != null && !string.IsNullOrEmpty(www.text))
        {
            // Any reply with text clears hadError, even one later ignored for a mismatched job id.
            hadError = false;
            string text = www.text;
            if (m_lastJobId == serverResp.m_jobId)
            {
                // The JSON object is expected to hold "rank" as a string and "payload" as a list;
                // a wrong type throws inside the try and is only logged, leaving the rows hidden.
                Hashtable hashTable = MiniJsonExtensions.hashtableFromJson(text);
                try
                {
                    if (hashTable != null)
                    {
                        userRank = (string)hashTable["rank"];
                        System.Collections.IList lbDataList = (System.Collections.IList)hashTable["payload"];
                        PopulateLB(lbDataList);
                        Debug.Log("userRank->" + userRank);
                    }
                    else
                    {
                        Debug.Log("Bad data and Hashtable is null!");
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.Log(ex.Message);
                }
            }
            else
                Debug.LogWarning("Job id is different! ignoring the response. LastJod Id: " + m_lastJobId + " Repsonsed Job Id: " + serverResp.m_jobId);
        }
        else
        {
            // An empty or missing reply marks the error and shows the warning popup, whose
            // OnPopupDone callback restores gamepad focus.
            hadError = true;
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"),
                                                Language.Get("text_cannt_submit_score"),
                                                this,
                                                "OnPopupDone",
                                                false);
            Debug.Log("ERROR:\n------------------\n" + (www != null ? www.error : string.Empty));
        }
    }

    /// <summary>
    /// Called by the info popup on close; focus is placed again only when a controller is active.
    /// </summary>
    private void OnPopupDone()
    {
        if (RRInput.AnyActiveController())
            FindNextNav();
    }

    /// <summary>
    /// Returns the one-based position of the first entry whose name equals the player's name, or 0
    /// when none matches; a player at list[2] gets rank 3.
    /// </summary>
    private int GetLocalRank(ArrayList list)
    {
        int rank = 0;
        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            RecordTemplate entry = (RecordTemplate)list[i];
            Debug.Log("index: " + i + ", length: " + length);
            if (entry.name == GameManager.Instance.Player.Name)
            {
                rank = i + 1;
                break;
            }
        }

        return rank;
    }

    /// <summary>
    /// The activity view is hidden before it is shown again with a 10f argument, so repeated clicks
    /// do not stack it.
    /// </summary>
    private void LockUI()
    {
        UnlockUI();
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 10f);
    }

    private void UnlockUI()
    {
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
    }

    /// <summary>
    /// Handles a reply that did not arrive in time: same warning popup as a failed reply, and
    /// hadError is set so the next Initialize opens the world view.
    /// </summary>
    private void TimeOut()
    {
        UnlockUI();
        hadError = true;
        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"),
                                               Language.Get("text_cannt_submit_score"),
                                               this,
                                               "OnPopupDone",
                                               false);
    }
    #endregion
}
