/*
 * Runs the post-race results screen. It fills the record and stats panels from SESSION data, rolls
 * up the time bonus and damage penalty, and credits cash. It then shows ads and either medal or
 * win/loss popups, and finally submits scores to local storage, a score server or the game
 * network. Control runs Initialize → startup popup queue → OnQueueComplete → InitialSimulation →
 * CalculateTotal → UpdateProfile (3 s later) → ShowAd → OnShowAdEnd → UpdateUserRecord. The popup
 * callbacks then lead through UnlockCareerItem or OnQueuedPopupDone to SyncRaceResult.
 * SESSION.VALID means the result is not yet credited; UpdateProfile clears it, and the continue,
 * car-select, main-menu and leaderboard handlers test it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RRPlugin;

/// <summary>
/// Members used here but not declared in this class, such as prefabGO, prefabName, m_popupQueue,
/// currentNav, AddNavButton, FindNextNav, SetNavBy, PlaySoundById and LoadLevelByName, are reached
/// through UIBase.
/// </summary>
public class RRRaceResultController : UIBase {
    /// <summary>
    /// Child UIPopupLayer of the prefab, which holds the medal and win/loss popup. It is hidden by
    /// broadcasting Hide(true) to all its children and shown by broadcasting Hide(false).
    /// </summary>
    private GameObject m_popupLayer;
    private SpriteText m_titleText;
    private SpriteText m_addonText;
    /// <summary>
    /// Set only in the career branch of UpdateUserRecord. When the score is under the bronze
    /// threshold it keeps its default value, and UserCareerCongrats and UnlockCareerItem both
    /// branch on it.
    /// </summary>
    private eMedal m_currentMedal;
    /// <summary>
    /// m_trackIndex and m_currentTrack are fixed in Initialize. They identify the raced track for
    /// unlocking, local score saving, leaderboard posting and the leaderboard button.
    /// </summary>
    private int m_trackIndex;
    private eTrack m_currentTrack;
    /// <summary>
    /// True while this screen's own popup should take OK and Back. That covers the startup popup
    /// queue, the medal or final-win popup and the name dialog. OnItemSelect and OnBack then call
    /// OnPopupClose, and OnPopupDone leaves focus alone.
    /// </summary>
    private bool localPopupIsActive;
    /// <summary>
    /// Name-entry dialog created in Awake. Its open and done events are treated like popup open and
    /// done, so focus is saved and restored around it.
    /// </summary>
    private UIInputController m_inputController;
    private bool m_userSharedFacebook;
    /// <summary>
    /// Cash amount returned by DailyRewardController.TryConsumeReward. UpdateProfile adds it to the
    /// race gain, and OnShowAdEnd shows the consumed-reward popup first when it is above zero.
    /// </summary>
    private int m_dailyRewardExp;
    /// <summary>
    /// Close button inside the popup layer. It is registered as a navigation item with no
    /// neighbours, so a gamepad user parked on it by SetNavBy can only close the popup.
    /// </summary>
    private GameObject _popupCloseSerachGO;
    private UIButton m_fbButton;
    private UIButton m_twButton;
    private UIButton m_emailButton;
    /// <summary>
    /// Focus saved by OnPopupOpen and restored by OnPopupDone. Handlers set it to null where focus
    /// should go to the first navigable item through FindNextNav instead.
    /// </summary>
    private UIButtonNavigation m_lastSelectedNav;
    /// <summary>
    /// Sound object returned by PlayRollingSound while CalculateTotal rolls the counters; it is
    /// destroyed when the loop ends.
    /// </summary>
    private GameObject rollongFX;
    private IEnumerator ShowCashGainCoroutine;
    /// <summary>
    /// Set by OnTryAgain after a tournament loss so OnContinue reloads the drift battle rather than
    /// checking for the congratulations stage.
    /// </summary>
    private bool m_battleModeTryAgain;
    /// <summary>
    /// True while a PopUpController popup opened by this screen is waiting for an answer.
    /// OnPopupDone will not restore focus while it is set, and each of those popups' callbacks
    /// clears it.
    /// </summary>
    private bool m_pendingPopup;
    private float xOffSet = 20f;
    private float simulationTime = 1f;
    /// <summary>
    /// CalculateTotal adds rollingSpeed to both counters on every step and waits 1/rollingSpeed
    /// seconds between steps: at 100, that is +100 every 0.01 s. Setting keepRolling to false ends
    /// the loop early, and the final values are still written.
    /// </summary>
    private bool keepRolling = true;
    private float rollingSpeed = 100f;
    private bool wasBtnCliecked = true;

    /// <summary>
    /// Sets the prefab name before base.Awake runs. It then builds a separate GameObject carrying
    /// the UIInputController, because the enable and disable handlers dereference m_inputController
    /// to hook its events.
    /// </summary>
    public override void Awake() {
        prefabName = "RACE_RESULTS";
        base.Awake();
        GameObject inputGO = new GameObject("INPUT_CONTROLLER");
        m_inputController = inputGO.AddComponent<UIInputController>();
    }

    public override void Start() {
        base.Start();
        // Music is restarted only when the sound controller instance tests true, so the screen
        // works without one.
        if (RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance) {
            RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);
        }
    }

    /// <summary>
    /// Prepares the screen and starts the startup popup queue. The result animation is not started
    /// here but from OnQueueComplete once the queue has finished.
    /// </summary>
    public override void Initialize() {
        Debug.Log("override -> Initialize");
        base.Initialize();
        // Tournament races take the track from CONST.TRACK_TYPE and derive the index from it.
        // Every other mode reads both from TRACKS' current selection.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            m_currentTrack = CONST.TRACK_TYPE;
            m_trackIndex = TRACKS.GetTrackIndex(m_currentTrack);
        }
        else {
            m_trackIndex = TRACKS.GetCurrentTrackIndex();
            m_currentTrack = TRACKS.GetCurrentTrack();
        }
        // m_popupLayer has to be assigned before ConfigButtons, which looks up the popup's close
        // button through it.
        m_popupLayer = prefabGO.transform.FindChild("UIPopupLayer").gameObject;
        // DontRequireReceiver lets children without a Hide method be skipped instead of logging an
        // error for each.
        m_popupLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        ConfigProfile();
        ConfigButtons();
        ConfigPanels();
        // In multiplayer the online connection is cleaned up as soon as the results open.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            OnlineConnectionManager.Cleanup();
        }
        // With ad mediation present and not on a TV device, the title text is deactivated.
        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV) {
            prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.SetActive(false);
        }
        // Only career, multiplayer, practice and tournament queue the daily-reward check and then
        // the pending-reward check, in that order. Other modes add nothing here before NextPopup
        // runs.
        switch (GameManager.Instance.PlayMode) {
            case ePlayMode.playmode_career:
            case ePlayMode.playmode_multiplayer:
            case ePlayMode.playmode_practice:
            case ePlayMode.playmode_tournament:
                m_popupQueue.Enqueue(CheckDailyReward);
                m_popupQueue.Enqueue(CheckPendingReward);
                break;
        }
        // Set before NextPopup so that OK or Back pressed during the startup popups goes to
        // OnPopupClose rather than to the screen's buttons.
        localPopupIsActive = true;
        NextPopup();
    }

    /// <summary>
    /// First entry of the startup queue. It consumes the daily reward and keeps the amount for
    /// UpdateProfile, refreshes the profile labels, then calls NextPopup itself to advance the
    /// queue.
    /// </summary>
    protected void CheckDailyReward() {
        m_dailyRewardExp = DailyRewardController.TryConsumeReward();
        ConfigProfile();
        NextPopup();
    }

    /// <summary>
    /// End of the startup phase: input is handed back to the screen's buttons and the result
    /// display begins.
    /// </summary>
    protected override void OnQueueComplete() {
        localPopupIsActive = false;
        InitialSimulation();
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisableImpl; keep the two lists in step,
    /// or a static event will keep calling this object after it is disabled. The input dialog's
    /// open event goes to OnPopupOpen, so focus is saved the same way as for popups. Mediation
    /// events are hooked only when mediation is implemented.
    /// </summary>
    protected override void OnEnableImpl() {
        PopUpController.onPopupDone += OnPopupDone;
        PopUpController.onPopupOpen += OnPopupOpen;
        m_inputController.onInputDone += OnInputDone;
        m_inputController.onInputOpen += OnPopupOpen;
        RRPlugin.RRTwitter.OnLoginSucceededEvent += twitterLogin;
        RRPlugin.RRTwitter.OnLoginFailedEvent += twitterLoginFailed;
        RRPlugin.RRTwitter.OnRequestDidFinishEvent += twitterPost;
        RRPlugin.RRTwitter.OnRequestDidFailEvent += twitterPostFailed;
        RRPlugin.RRMail.OnEmailSharedSucceededEvent += mailComposerFinished;
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindCancelEvent(OnBack);
        RRInput.Instance.BindDeviceBackEvent(OnBack);
        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented()) {
            RRPlugin.RRPlugins.GetInstance().MediationController.ShowBannerAd();
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent += HandleUserReward;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent += MediationController_videoAdRequestCancelledEvent;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent += OnLiteAdClosed;
            RRMediation.RRMediationController.INSTANCE.fullscreenAdRequestFailedEvent += OnLiteAdClosed;
            RRMediation.RRMediationController.INSTANCE.fullscreenAdClosedEvent += OnLiteAdClosed;
        }
        RRPlugin.RRRecorder.OnRecorderHideEvent += OnRecorderViewClosed;
    }

    /// <summary>
    /// Mirrors OnEnableImpl and also clears PopUpController. With mediation it resumes UI music,
    /// closes any full-screen ad and shows the banner again.
    /// </summary>
    protected override void OnDisableImpl() {
        PopUpController.INSTANCE.Cleanup();
        PopUpController.onPopupDone -= OnPopupDone;
        PopUpController.onPopupOpen -= OnPopupOpen;
        m_inputController.onInputDone -= OnInputDone;
        m_inputController.onInputOpen -= OnPopupOpen;
        RRPlugin.RRTwitter.OnLoginSucceededEvent -= twitterLogin;
        RRPlugin.RRTwitter.OnLoginFailedEvent -= twitterLoginFailed;
        RRPlugin.RRTwitter.OnRequestDidFinishEvent -= twitterPost;
        RRPlugin.RRTwitter.OnRequestDidFailEvent -= twitterPostFailed;
        RRPlugin.RRMail.OnEmailSharedSucceededEvent -= mailComposerFinished;
        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindCancelEvent(OnBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);
        if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented()) {
            RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);
            RRPlugin.RRPlugins.GetInstance().MediationController.CloseFullScreenAd();
            RRPlugin.RRPlugins.GetInstance().MediationController.ShowBannerAd();
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent -= HandleUserReward;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent -= MediationController_videoAdRequestCancelledEvent;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent -= OnLiteAdClosed;
            RRMediation.RRMediationController.INSTANCE.fullscreenAdRequestFailedEvent -= OnLiteAdClosed;
            RRMediation.RRMediationController.INSTANCE.fullscreenAdClosedEvent -= OnLiteAdClosed;
        }
        RRPlugin.RRRecorder.OnRecorderHideEvent -= OnRecorderViewClosed;
    }

    /// <summary>
    /// Shared handler for a failed video request, a failed full-screen request and a closed
    /// full-screen ad. It resumes the music that OnShowVideoAd or OnDontShowVideoAd paused or
    /// stopped and releases the video input lock. It then restores the banner and gives a gamepad
    /// focus if nothing holds it.
    /// </summary>
    void OnLiteAdClosed() {
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);
        ClearVideoInputLock();
        ShowBannerAd();
        if (RRInput.AnyActiveController() && currentNav == null) {
            FindNextNav();
        }
    }

    /// <summary>
    /// Tournament results show no banner; every other mode requests 320x50.
    /// </summary>
    protected override RRMediation.eSceneAdSize GetBannerTypeForScene() {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            return RRMediation.eSceneAdSize.None;
        }
        return RRMediation.eSceneAdSize.BANNER_TYPE_320x50;
    }

    protected override void OnGamePadOpen() {
        // The base gamepad handling is skipped while a PopUpController popup or the name dialog is
        // open.
        if (!PopUpController.INSTANCE.IsPopupActive(false) && !m_inputController.IsActive()) {
            base.OnGamePadOpen();
        }
    }

    /// <summary>
    /// OK handler. With the XAML override active the press is ignored, and with the local popup
    /// active OK closes it. Otherwise the focused item's callback string, one of the names passed
    /// to AddNavButton such as "OnContinue", is called through SendMessage. Renaming those methods
    /// therefore breaks gamepad selection without a compile error.
    /// </summary>
    void OnItemSelect() {
        if (UIManager.instance.m_isXamlOverride) {
            return;
        }
        if (localPopupIsActive) {
            OnPopupClose();
            return;
        }
        if (CanUseCaurrentNav && CanBeActiveNav()) {
            SendMessage(currentNav.callBack);
        }
    }

    /// <summary>
    /// Moves focus to the neighbour in the given direction, as recorded by AddNavButton. Nothing
    /// happens without a usable current item or when the list is empty.
    /// </summary>
    void OnChangeNavigation(RRInput.eInputNavigation direction) {
        if (CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0) {
            UIButtonNavigation nextNav = GetNavigationObject(currentNav.owner, direction);
            if (nextNav != null) {
                // A plain button loses its highlight when focus leaves it. A toggle button keeps
                // its state, because its state shows the toggle value rather than focus.
                UIStateToggleBtn prevToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
                if (prevToggle == null) {
                    SetUIControlState(currentNav.owner, false);
                }
                currentNav = nextNav;
                UIStateToggleBtn nextToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
                // Moving from one toggle onto another selects the new one at once. Moving from a
                // plain button onto a toggle leaves the toggle neither highlighted nor selected.
                // Moving onto a plain button only highlights it.
                if (nextToggle != null) {
                    if (prevToggle != null) {
                        OnItemSelect();
                    }
                }
                else {
                    SetUIControlState(currentNav.owner, true);
                }
            }
            else {
                MonoBehaviour.print("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
            }
        }
    }

    /// <summary>
    /// Called from Initialize, CheckDailyReward and OnNameEditConfirm, so it must stay repeatable:
    /// it only rewrites labels and hides two texts. Cash uses the "N0" format, which groups digits
    /// without decimals, e.g. 12345 → "12,345" in an en-US culture.
    /// </summary>
    protected override void ConfigProfile() {
        GameObject go = null;
        SpriteText text = null;
        go = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = GameManager.Instance.Player.Money.ToString("N0");
        go = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
        text = go.GetComponent<SpriteText>();
        text.Text = GameManager.Instance.Player.Name;
        m_titleText = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.GetComponent<SpriteText>();
        // Practice shows a summary title; all other modes show the race-result title.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            m_titleText.Text = Language.Get("text_summary");
        }
        else {
            m_titleText.Text = Language.Get("raceresult");
        }
        go = prefabGO.transform.FindChild("UIRecordsPanel/UITextShareInfo").gameObject;
        go.SetActive(false);
        // The "+gain" label is hidden here and shown again only by ShowCashGain while it runs.
        m_addonText = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITextAddup").gameObject.GetComponent<SpriteText>();
        m_addonText.Hide(true);
    }

    /// <summary>
    /// Binds each button to a method on this object by name, hides those that do not apply to the
    /// mode, then builds the gamepad navigation graph. Tournament hides car select, main menu and
    /// leaderboard; practice hides email, Facebook and Twitter. The left-arrow button is always
    /// hidden, which leaves Back to the cancel and device-back bindings.
    /// </summary>
    void ConfigButtons() {
        GameObject go = prefabGO.transform.FindChild("UIButtonLayer/UICarSelectBtn").gameObject;
        UIButton button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnCarSelection";
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            button.Hide(true);
        }
        GameObject carSelectGO = go;

        go = prefabGO.transform.FindChild("UIRecordsPanel/UIEmailBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnEmail";
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            button.Hide(true);
        }
        m_emailButton = button;
        // The email button is deactivated when mail sharing is disabled, and again further down
        // when RREtcetera reports either TV platform.
        if (!RRPlugin.PluginDatabase.Instance.MailEnabled) {
            go.SetActive(false);
        }
        // Email and Twitter get mirrored x offsets of -2.5 and +2.5.
        m_emailButton.SetOffset(new Vector3(-2.5f, 0f, 0f));
        GameObject emailGO = go;
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV()) {
            emailGO.SetActive(false);
        }

        go = prefabGO.transform.FindChild("UIRecordsPanel/UIFacebookBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnFacebook";
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            button.Hide(true);
        }
        m_fbButton = button;
        // The Facebook button is bound and kept in m_fbButton, but it is deactivated and does not
        // appear in the navigation graph.
        go.SetActive(false);

        go = prefabGO.transform.FindChild("UIButtonLayer/UIMainMenuBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnMainMenu";
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            button.Hide(true);
        }
        GameObject mainMenuGO = go;

        go = prefabGO.transform.FindChild("UIButtonLayer/UILBBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnLBSelection";
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            button.Hide(true);
        }
        GameObject leaderBoardGO = go;

        go = prefabGO.transform.FindChild("UIRecordsPanel/UITwitterBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnTwitter";
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            button.Hide(true);
        }
        m_twButton = button;
        if (!RRPlugin.PluginDatabase.Instance.TwitterEnabled) {
            go.SetActive(false);
        }
        GameObject twitterGO = go;
        m_twButton.SetOffset(new Vector3(2.5f, 0f, 0f));
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV()) {
            m_twButton.gameObject.SetActive(false);
        }

        // FindChild returns null when the child is absent, so the replay-share button is
        // deactivated only when the prefab has it.
        if (prefabGO.transform.FindChild("UIStatsPanel/UIShareReplayBtn") != null) {
            prefabGO.transform.FindChild("UIStatsPanel/UIShareReplayBtn").gameObject.SetActive(false);
        }

        go = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnBack";
        button.Hide(true);

        go = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
        button = go.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnContinue";
        GameObject continueGO = go;

        // The popup close button is found under m_popupLayer, which Initialize set before calling
        // this method.
        _popupCloseSerachGO = m_popupLayer.transform.FindChild("UICloseBtn").gameObject;

        // AddNavButton takes the button, four neighbour arrays, the method name OnItemSelect will
        // send, and two NavigationAction values. Email and Twitter name each other and both reach
        // main menu and Continue. Main menu, car select and leaderboard form a row that reaches
        // the share buttons and Continue. The popup close button has no neighbours.
        AddNavButton(_popupCloseSerachGO, null, null, null, null, "OnPopupClose", NavigationAction.HighLightItem,
            NavigationAction.HighLightItem);
        AddNavButton(continueGO, null, null, new GameObject[] { emailGO, twitterGO, mainMenuGO }, null, "OnContinue",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(emailGO, new GameObject[] { twitterGO }, null, new GameObject[] { mainMenuGO }, new GameObject[] { continueGO }, "OnEmail",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(twitterGO, null, new GameObject[] { emailGO }, new GameObject[] { mainMenuGO }, new GameObject[] { continueGO }, "OnTwitter",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(mainMenuGO, null, new GameObject[] { carSelectGO }, null, new GameObject[] { emailGO, twitterGO, continueGO }, "OnMainMenu",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(carSelectGO, new GameObject[] { mainMenuGO }, new GameObject[] { leaderBoardGO }, null, new GameObject[] { emailGO, twitterGO, continueGO }, "OnCarSelection",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(leaderBoardGO, new GameObject[] { carSelectGO }, null, null, new GameObject[] { emailGO, twitterGO, continueGO }, "OnLBSelection",
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    /// <summary>
    /// Fills both panels with the values known before any animation. In practice the bonus,
    /// penalty, total and gain rows read "N/A" and the career total appears at once. In other modes
    /// those values start as empty strings and are filled later by InitialSimulation,
    /// CalculateTotal and UpdateRecord.
    /// </summary>
    void ConfigPanels() {
        SpriteText titleText = null;
        GameObject recordsGO = prefabGO.transform.FindChild("UIRecordsPanel").gameObject;
        GameObject statsGO = prefabGO.transform.FindChild("UIStatsPanel").gameObject;

        string raceResult = SESSION.RECORD.RACE_RESULT.ToString("N0");
        string timeBonus = string.Empty;
        string dmgPenalty = string.Empty;
        string totalScore = string.Empty;
        string gain = string.Empty;
        string careerTotal = string.Empty;
        string raceResultUnit = Language.Get("text_pts");
        string timeBonusUnit = Language.Get("text_pts");
        string dmgPenaltyUnit = Language.Get("text_pts");
        string totalScoreUnit = Language.Get("text_pts");
        string careerUnit = Language.Get("text_pts");

        string timeValue = string.Empty;
        // Practice has no time limit, so it shows elapsed RACE_TIME; timed modes show TIME_LEFT.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            timeValue = GameUtil.getFormattedTime(SESSION.STAT.RACE_TIME, true);
        }
        else {
            timeValue = GameUtil.getFormattedTime(SESSION.STAT.TIME_LEFT, true);
        }
        string comboUnit = Language.Get("text_pts");
        string speedUnit = string.Empty;
        // Only kph and mph produce a speed unit; any other setting leaves it empty.
        switch (GAME_SETTINGS.UnitType) {
            case eSpeedUnit.kph:
                speedUnit = Language.Get("raceresultd_id_kmh");
                break;
            case eSpeedUnit.mph:
                speedUnit = Language.Get("raceresultd_id_mph");
                break;
        }
        string driftUnit = string.Empty;
        string offTrackUnit = string.Empty;
        string vehicleDmg = SESSION.STAT.VEHCLE_DMG + "%";
        string bestCombo = SESSION.STAT.BEST_COMBO.ToString("N0");
        // TOP_SPEED is stored in km/h and converted with GameUtil.KmToMile only when the setting
        // is not kph.
        string topSpeed = (GAME_SETTINGS.UnitType == eSpeedUnit.kph ? SESSION.STAT.TOP_SPEED : GameUtil.KmToMile(SESSION.STAT.TOP_SPEED)).ToString();
        string longestDrift = SESSION.STAT.LONGEST_DRIFT.ToString();
        // Singular only at exactly 1: a drift of 1 reads "sec", while 0 or 3 reads "secs".
        if (SESSION.STAT.LONGEST_DRIFT == 1) {
            driftUnit = Language.Get("raceresultd_id_sec");
        }
        else {
            driftUnit = Language.Get("raceresultd_id_secs");
        }
        string offTrack = SESSION.STAT.OFF_TRACK.ToString();
        // Zero off-track events show no number, only the upper-cased "none" word. One event uses
        // the singular word and any other count the plural.
        if (SESSION.STAT.OFF_TRACK == 0) {
            offTrackUnit = Language.Get("raceresultd_id_none").ToUpper();
        }
        else if (SESSION.STAT.OFF_TRACK == 1) {
            offTrackUnit = Language.Get("raceresultd_id_time");
        }
        else {
            offTrackUnit = Language.Get("raceresultd_id_times");
        }
        string opponentScore = SESSION.STAT.OPPONENT_SCORE.ToString("N0");
        string opponentUnit = Language.Get("text_pts");

        // Practice rows pass their units without the leading space used elsewhere, since the N/A
        // rows carry no unit at all.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            timeBonus = "N/A";
            dmgPenalty = "N/A";
            totalScore = "N/A";
            gain = "N/A";
            timeBonusUnit = string.Empty;
            dmgPenaltyUnit = string.Empty;
            totalScoreUnit = string.Empty;
            careerUnit = Language.Get("text_pts");
            careerTotal = SCORE.CareerTotal.ToString();
            UpdateTextValue(recordsGO.transform.FindChild("1_RACE_RESULT").gameObject, Language.Get("record_raceresult"), raceResult, " " + raceResultUnit);
            UpdateTextValue(recordsGO.transform.FindChild("2_TIME_BONUS").gameObject, Language.Get("record_time_bonus"), timeBonus, timeBonusUnit);
            UpdateTextValue(recordsGO.transform.FindChild("3_DMG_PENALTY").gameObject, Language.Get("record_dmg_penalty"), dmgPenalty, dmgPenaltyUnit);
            UpdateTextValue(recordsGO.transform.FindChild("4_TOTAL_SCORE").gameObject, Language.Get("record_total_score"), totalScore, totalScoreUnit);
            UpdateTextValue(recordsGO.transform.FindChild("5_GAIN").gameObject, Language.Get("record_gain"), gain, string.Empty);
            UpdateTextValue(recordsGO.transform.FindChild("6_CAREER").gameObject, Language.Get("record_career_total"), careerTotal, " " + careerUnit);
        }
        else {
            UpdateTextValue(recordsGO.transform.FindChild("1_RACE_RESULT").gameObject, Language.Get("record_raceresult"), raceResult, " " + raceResultUnit);
            UpdateTextValue(recordsGO.transform.FindChild("2_TIME_BONUS").gameObject, Language.Get("record_time_bonus"), timeBonus, " " + timeBonusUnit);
            UpdateTextValue(recordsGO.transform.FindChild("3_DMG_PENALTY").gameObject, Language.Get("record_dmg_penalty"), dmgPenalty, " " + dmgPenaltyUnit);
            UpdateTextValue(recordsGO.transform.FindChild("4_TOTAL_SCORE").gameObject, Language.Get("record_total_score"), totalScore, " " + totalScoreUnit);
            UpdateTextValue(recordsGO.transform.FindChild("5_GAIN").gameObject, Language.Get("record_gain"), gain, string.Empty);
            UpdateTextValue(recordsGO.transform.FindChild("6_CAREER").gameObject, Language.Get("record_career_total"), careerTotal, " " + careerUnit);
        }

        if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/1_TIME_LEFT").gameObject, Language.Get("stats_practice_time"), timeValue, string.Empty);
        }
        else {
            UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/1_TIME_LEFT").gameObject, Language.Get("stats_time_left"), timeValue, string.Empty);
        }
        UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/2_VECH_DMG").gameObject, Language.Get("stats_vehicle_dmg"), vehicleDmg, string.Empty);
        UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/3_BEST_COMBO").gameObject, Language.Get("stats_best_combo"), bestCombo, " " + comboUnit);
        UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/4_TOP_SPEED").gameObject, Language.Get("stats_top_speed"), topSpeed, " " + speedUnit);
        UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/5_LONGEST_DRIFT").gameObject, Language.Get("stats_long_drift"), longestDrift, " " + driftUnit);
        if (SESSION.STAT.OFF_TRACK == 0) {
            UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/6_OFF_TRACK").gameObject, Language.Get("stats_off_track"), string.Empty, offTrackUnit);
        }
        else {
            UpdateTextValue(statsGO.transform.FindChild("NORMAL_ROOT/6_OFF_TRACK").gameObject, Language.Get("stats_off_track"), offTrack, " " + offTrackUnit);
        }

        // Head-to-head modes show the opponent's score. In the normal stats column, the time row's
        // ATTRIB and VALUE take the damage row's height, and the damage row's take the combo row's
        // height. The combo row is then hidden. The order matters: row 1 must read row 2's
        // position before row 2 moves, or both would land on row 3. Only the ATTRIB and VALUE
        // children are moved.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer || GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            UpdateTextValue(statsGO.transform.FindChild("OPPT_ROOT/1_OPT_RESULT").gameObject, Language.Get("stats_opponent"), opponentScore, " " + opponentUnit);
            Transform moved = statsGO.transform.FindChild("NORMAL_ROOT/1_TIME_LEFT/ATTRIB");
            Transform target = statsGO.transform.FindChild("NORMAL_ROOT/2_VECH_DMG/ATTRIB");
            moved.position = new Vector3(moved.position.x, target.position.y, moved.position.z);
            moved = statsGO.transform.FindChild("NORMAL_ROOT/1_TIME_LEFT/VALUE");
            target = statsGO.transform.FindChild("NORMAL_ROOT/2_VECH_DMG/VALUE");
            moved.position = new Vector3(moved.position.x, target.position.y, moved.position.z);
            moved = statsGO.transform.FindChild("NORMAL_ROOT/2_VECH_DMG/ATTRIB");
            target = statsGO.transform.FindChild("NORMAL_ROOT/3_BEST_COMBO/ATTRIB");
            moved.position = new Vector3(moved.position.x, target.position.y, moved.position.z);
            moved = statsGO.transform.FindChild("NORMAL_ROOT/2_VECH_DMG/VALUE");
            target = statsGO.transform.FindChild("NORMAL_ROOT/3_BEST_COMBO/VALUE");
            moved.position = new Vector3(moved.position.x, target.position.y, moved.position.z);
            statsGO.transform.FindChild("NORMAL_ROOT/3_BEST_COMBO").gameObject.SetActive(false);
        }
        else {
            // Solo modes hide every child of the opponent block.
            statsGO.transform.FindChild("OPPT_ROOT").gameObject.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        }

        titleText = recordsGO.transform.FindChild("UITextRecordTitle").gameObject.GetComponent<SpriteText>();
        titleText.Text = Language.Get("raceresult_record");
        titleText = statsGO.transform.FindChild("UITextStateTitle").gameObject.GetComponent<SpriteText>();
        titleText.Text = Language.Get("raceresult_stats");
    }

    /// <summary>
    /// Back handling in priority order. Nothing happens while an ad is showing. An open local popup
    /// is closed, and an open PopUpController popup is answered. Otherwise, if input is not
    /// blocked, the screen is left, with a confirmation first in tournament mode.
    /// </summary>
    void OnBack() {
        Debug.Log("OnBack ---> " + UIManager.instance.blockInput + localPopupIsActive + PopUpController.INSTANCE.IsPopupActive(false));
        if (RRMediation.RRMediationController.INSTANCE.IsInterstitialOrVideoShowing()) {
            Debug.Log("OnBack::Don't do anything, an ad is showing.");
            return;
        }
        if (localPopupIsActive) {
            OnPopupClose();
        }
        else if (PopUpController.INSTANCE.IsPopupActive(false)) {
            switch (PopUpController.INSTANCE.currentPopUp) {
                // Info popups are dismissed with OnQueuedDone when more popups are queued, so the
                // next one appears; other popup types are cancelled.
                case PopupType.InfoPopup : {
                    if (PopUpController.INSTANCE.HasQueue()) {
                        PopUpController.INSTANCE.OnQueuedDone();
                    }
                    else {
                        PopUpController.INSTANCE.OnDone();
                    }

                    break;
                }
                default : {
                    PopUpController.INSTANCE.OnCancel();
                    break;
                }
            }
        }
        else if (!UIManager.instance.blockInput) {
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
            {
                PlaySoundById(UISound.BACK_SOUND);
                // Quitting a tournament needs a yes/no confirmation, whose yes runs
                // OnExitTournamnet.
                PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_tournament"), Language.Get("text_quit_tournament"), this, "OnExitTournamnet", null, 0, false,true);
            }
            else if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer)
            {
                PlaySoundById(UISound.BACK_SOUND);
                StartCoroutine(LoadLevelByName(eGameState.gamestate_multiplayer));
            }
            else
            {
                PlaySoundById(UISound.BACK_SOUND);
                StartCoroutine(LoadLevelByName(eGameState.gamestate_select_course));
            }
        }
    }

    /// <summary>
    /// Continue: first credits a result that is still pending, otherwise picks the next scene by
    /// mode and progress.
    /// </summary>
    void OnContinue() {
        PlaySoundById(UISound.SELECTION_SOUND);
        // While SESSION.VALID is true the cash has not been credited yet. Continue cancels the 3 s
        // Invoke scheduled by CalculateTotal and runs UpdateProfile at once instead of leaving.
        // UpdateProfile clears VALID, so the next press takes one of the scene branches.
        if (SESSION.VALID) {
            CancelInvoke("UpdateProfile");
            UpdateProfile();
        } else if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            // After a loss answered with OnTryAgain, the battle is replayed.
            if (m_battleModeTryAgain) {
                StartCoroutine(LoadLevelByName(eGameState.gamestate_drift_battle));
            } else if (GAME_SETTINGS.TOURNAMENT_STAGE == eTournamentStage.qty) {
                Dictionary<string, string> analyticsParam = new Dictionary<string, string>();
                analyticsParam.Add(eLocalyticsKey.DifficultySettings.ToString(), GAME_SETTINGS.GameDifficulty.ToString());
                RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Congrats_Tournament.ToString(), analyticsParam);
                GAME_SETTINGS.TOURNAMENT_STAGE = eTournamentStage.quater_final;
                StartCoroutine(LoadLevelByName(eGameState.gamestate_congratulations));
            } else {
                StartCoroutine(LoadLevelByName(eGameState.gamestate_drift_battle));
            }
        } else if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            StartCoroutine(LoadLevelByName(eGameState.gamestate_multiplayer));
        } else if (GameManager.Instance.PlayMode == ePlayMode.playmode_practice) {
            StartCoroutine(LoadLevelByName(eGameState.gamestate_select_course));
        } else if (GameManager.Instance.Player.Progress == 100 && GAME_SETTINGS.CongratsScreen == 0) {
            Dictionary<string, string> analyticsParam = new Dictionary<string, string>();
            analyticsParam.Add(eLocalyticsKey.DifficultySettings.ToString(), GAME_SETTINGS.GameDifficulty.ToString());
            RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Congrats_Career.ToString(), analyticsParam);
            GAME_SETTINGS.CongratsScreen = 1;
            StartCoroutine(LoadLevelByName(eGameState.gamestate_congratulations));
        } else {
            // Remembers the raced track as the leaderboard's default selection before returning to
            // course select.
            GAME_SETTINGS.LBDefaultIndex = m_trackIndex;
            StartCoroutine(LoadLevelByName(eGameState.gamestate_select_course));
        }
    }

    /// <summary>
    /// Same credit-first pattern and one-time congratulations gate as OnContinue, otherwise goes to
    /// vehicle select.
    /// </summary>
    void OnCarSelection() {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (SESSION.VALID) {
            CancelInvoke("UpdateProfile");
            UpdateProfile();
        } else if (GameManager.Instance.Player.Progress == 100 && GAME_SETTINGS.CongratsScreen == 0) {
            Dictionary<string, string> analyticsParam = new Dictionary<string, string>();
            analyticsParam.Add(eLocalyticsKey.DifficultySettings.ToString(), GAME_SETTINGS.GameDifficulty.ToString());
            RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Congrats_Career.ToString(), analyticsParam);
            GAME_SETTINGS.CongratsScreen = 1;
            StartCoroutine(LoadLevelByName(eGameState.gamestate_congratulations));
        } else {
			StartCoroutine(LoadLevelByName(eGameState.gamestate_select_vehicle));
        }
    }

    /// <summary>
    /// Opens the platform mail composer with a localized message. With no network reachability it
    /// shows a warning and stops.
    /// </summary>
    void OnEmail() {
        PlaySoundById(UISound.EXTRA_SOUND);
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"), null, null, false);
            return;
        }
        // Only the text before the first comma of the track name is used, e.g. "A, B" gives "A".
        string[] trackName = TRACKS.GetTrackName(m_currentTrack, true).Split(new char[] { ',' });
        // The email message uses RACE_RESULT, while the Twitter message uses TOTAL_SCORE.
        // Multiplayer replaces it with a won or lost message naming the remote player.
        string message = string.Format(Language.Get("social_em_post_msg"), GameManager.Instance.Player.Name, SESSION.RECORD.RACE_RESULT, trackName[0], CONST.EmailAppURL);
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            if (SESSION.STAT.PLAYER_WON) {
                message = string.Format(Language.Get("social_em_post_msgwon_mm"), GameManager.Instance.Player.Name, ConnectionManager.INSTANCE.RemotePlayerName, CONST.EmailAppURL);
            }
            else {
                message = string.Format(Language.Get("social_em_post_msglost_mm"), GameManager.Instance.Player.Name, ConnectionManager.INSTANCE.RemotePlayerName, CONST.EmailAppURL);
            }
        }
        RRPlugin.RRPlugins.GetInstance().Mail.SharePost(Language.Get("social_email_subject"), message);
    }

    /// <summary>
    /// Raised through the mail plugin's success event. It logs a share event and a share-count
    /// event and shows a confirmation; unlike twitterPost, no cash is granted.
    /// </summary>
    void mailComposerFinished() {
        Dictionary<string, string> shareParam = new Dictionary<string, string>();
        shareParam.Add(eLocalyticsKey.SocialShare.ToString(), eLocalyticsKey.EmailShare.ToString());
        RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Social_Share.ToString(), shareParam);
        Dictionary<string, string> countParam = new Dictionary<string, string>();
        countParam.Add(eLocalyticsKey.EmailShare.ToString(), "EmailShare_Count");
        RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Race_Results.ToString(), countParam);
        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_sucess"), Language.Get("EMAIL_SENT"), null, null, false);
    }

    /// <summary>
    /// Restores gamepad focus after a popup or the name dialog closes. This happens only when a
    /// controller is active and neither a pending popup nor the local popup still needs input. It
    /// prefers the item saved by OnPopupOpen and falls back to FindNextNav.
    /// </summary>
    void OnPopupDone() {
        Debug.Log("--->OnPopupDone");
        if (RRInput.AnyActiveController() && !m_pendingPopup && !localPopupIsActive) {
            if (m_lastSelectedNav != null) {
                SetNavBy(m_lastSelectedNav.owner);
            }
            else {
                FindNextNav();
            }
        }
        else {
            Debug.Log("m_pendingPopup: " + m_pendingPopup + " localPopupIsActive: " + localPopupIsActive);
        }
    }

    /// <summary>
    /// Saves the focused item for OnPopupDone and deselects it, so navigation does not act on the
    /// screen underneath the popup.
    /// </summary>
    void OnPopupOpen() {
        if (currentNav == null) {
            Debug.Log("Current Nav is null!!");
        }
        else {
            Debug.Log(currentNav.owner.name);
        }
        m_lastSelectedNav = currentNav;
        ItemDeselect();
    }

    /// <summary>
    /// Runs OnPopupDone by name 0.1 s later rather than in the same call; the string must match the
    /// method name.
    /// </summary>
    void OnInputDone() {
        Invoke("OnPopupDone", 0.1f);
    }

    /// <summary>
    /// Same credit-first pattern and one-time congratulations gate as OnContinue, otherwise loads
    /// the main menu.
    /// </summary>
    void OnMainMenu() {
		PlaySoundById(UISound.NAVIGATION_SOUND);
        if (SESSION.VALID) {
            CancelInvoke("UpdateProfile");
            UpdateProfile();
        } else if (GameManager.Instance.Player.Progress == 100 && GAME_SETTINGS.CongratsScreen == 0) {
            Dictionary<string, string> analyticsParam = new Dictionary<string, string>();
            analyticsParam.Add(eLocalyticsKey.DifficultySettings.ToString(), GAME_SETTINGS.GameDifficulty.ToString());
            RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Congrats_Career.ToString(), analyticsParam);
            GAME_SETTINGS.CongratsScreen = 1;
            StartCoroutine(LoadLevelByName(eGameState.gamestate_congratulations));
        } else {
            StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
        }
    }

    /// <summary>
    /// Same gate as the other navigation buttons, except the navigation sound plays only on the
    /// crediting and congratulations branches. The last branch opens the leaderboard on the raced
    /// track.
    /// </summary>
    void OnLBSelection() {
        if (SESSION.VALID) {
            PlaySoundById(UISound.NAVIGATION_SOUND);
            CancelInvoke("UpdateProfile");
            UpdateProfile();
        } else if (GameManager.Instance.Player.Progress == 100 && GAME_SETTINGS.CongratsScreen == 0) {
            PlaySoundById(UISound.NAVIGATION_SOUND);
            Dictionary<string, string> analyticsParam = new Dictionary<string, string>();
            analyticsParam.Add(eLocalyticsKey.DifficultySettings.ToString(), GAME_SETTINGS.GameDifficulty.ToString());
            RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Congrats_Career.ToString(), analyticsParam);
            GAME_SETTINGS.CongratsScreen = 1;
            StartCoroutine(LoadLevelByName(eGameState.gamestate_congratulations));
        } else {
            OnLeaderboard(m_trackIndex);
        }
    }

    /// <summary>
    /// Pauses the music, passes player name, total score and full track name as metadata to the
    /// recorder, then opens its sharing modal. OnRecorderViewClosed restarts the music when the
    /// recorder raises its hide event.
    /// </summary>
    void OnKamcord() {
        PlaySoundById(UISound.EXTRA_SOUND);
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PauseMusic(false);
        Dictionary<string, object> metadata = new Dictionary<string, object>();
        metadata.Add("player", GameManager.Instance.Player.Name);
        metadata.Add("score", SESSION.RECORD.TOTAL_SCORE);
        metadata.Add("level_name", TRACKS.GetTrackName(m_currentTrack, true));
        RRPlugin.RRPlugins.GetInstance().Recorder.SetMetadata(metadata);
        RRPlugin.RRPlugins.GetInstance().Recorder.ShowSharingModal();
    }

    void OnRecorderViewClosed() {
        Debug.Log("OnRecorderViewClosed");
        RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);
    }

    /// <summary>
    /// Posts the result when already logged in. Otherwise it starts a login, and twitterLogin posts
    /// on success while twitterLoginFailed offers a retry. With no network reachability it only
    /// shows a warning.
    /// </summary>
    void OnTwitter() {
        PlaySoundById(UISound.EXTRA_SOUND);
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"), null, null, false);
            return;
        }
        if (RRPlugin.RRPlugins.GetInstance().Twitter.IsLoggedIn()) {
            RRPlugin.RRPlugins.GetInstance().Twitter.PostStatusUpdate(BuildTwitterMessage());
        }
        else {
            RRPlugin.RRPlugins.GetInstance().Twitter.Login();
        }
    }

    /// <summary>
    /// Builds the post from the first comma-separated part of the track name and TOTAL_SCORE. In
    /// multiplayer it switches to a won or lost message naming the remote player.
    /// </summary>
    string BuildTwitterMessage() {
        string[] trackName = TRACKS.GetTrackName(m_currentTrack, true).Split(new char[] { ',' });
        string message = string.Format(Language.Get("social_tw_post_msg"), GameManager.Instance.Player.Name, SESSION.RECORD.TOTAL_SCORE, trackName[0], CONST.TwitterAppURL);
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            if (SESSION.STAT.PLAYER_WON) {
                message = string.Format(Language.Get("social_tw_post_msgwon_mm"), GameManager.Instance.Player.Name, ConnectionManager.INSTANCE.RemotePlayerName, CONST.TwitterAppURL);
            }
            else {
                message = string.Format(Language.Get("social_tw_post_msglost_mm"), GameManager.Instance.Player.Name, ConnectionManager.INSTANCE.RemotePlayerName, CONST.TwitterAppURL);
            }
        }
        return message;
    }

    /// <summary>
    /// Login-success handler: posts straight away so the user does not have to press the button
    /// again.
    /// </summary>
    void twitterLogin(string username) {
        Debug.Log("Successfully logged in to Twitter");
        RRPlugin.RRPlugins.GetInstance().Twitter.PostStatusUpdate(BuildTwitterMessage());
    }

    void loginDidSucceedEvent(string username) {
        Debug.Log("loginDidSucceedEvent.  username: " + username);
        twitterLogin(username);
    }

    /// <summary>
    /// The yes/no popup's yes callback is OnTwitter, so accepting retries the whole login-and-post
    /// sequence.
    /// </summary>
    void twitterLoginFailed(string error) {
        Debug.Log("Twitter login failed: " + error);
        PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_problem"), Language.Get("text_login_fail"), this, "OnTwitter", null, 0, false, true);
    }

    /// <summary>
    /// Post-success handler. It logs share analytics, then computes the share reward through
    /// ApplyCashBonus.
    /// </summary>
    void twitterPost(object result) {
        Dictionary<string, string> shareParam = new Dictionary<string, string>();
        shareParam.Add(eLocalyticsKey.SocialShare.ToString(), eLocalyticsKey.TwitterShare.ToString());
        RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Favorite_Social_Share.ToString(), shareParam);
        Dictionary<string, string> countParam = new Dictionary<string, string>();
        countParam.Add(eLocalyticsKey.TwitterShare.ToString(), "TwitterShare_Count");
        RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Race_Results.ToString(), countParam);
        int reward = PlayerProfile.ApplyCashBonus(GAME_SETTINGS.SHARE_RESULT_REWARD);
        // Only the first successful share ever pays out, since GotSharePostReward stays set.
        // ShowCashGain is started with the money before the reward is added, so the label keeps
        // the old amount while "+reward" is shown; the reward is then added and announced. Later
        // shares only show a success popup.
        if (!GAME_SETTINGS.GotSharePostReward) {
            GAME_SETTINGS.GotSharePostReward = true;
            Debug.Log("reward: " + reward);
            StartCoroutine(ShowCashGain(reward, GameManager.Instance.Player.Money));
            GameManager.Instance.Player.Money += reward;
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_reward"), string.Format(Language.Get("record_share_reward_earn"), reward), this, null, false);
            Dictionary<string, string> rewardParam = new Dictionary<string, string>();
            rewardParam.Add(eLocalyticsKey.Rewards.ToString(), reward.ToString());
            RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Race_Results.ToString(), rewardParam);
        }
        else {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_sucess"), Language.Get("TW_POST_DONE"), this, null, false);
        }
    }

    void twitterPostFailed(string error) {
        Debug.Log("Twitter post failed: " + error);
        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_problem"), Language.Get("text_problem_sharing_post"), this, null, false);
    }

    /// <summary>
    /// Starts the result display once the startup popups are done. A still-valid session locks
    /// input and rolls the numbers in CalculateTotal. A session already credited (VALID cleared by
    /// UpdateProfile) writes the final values at once and gives a gamepad focus.
    /// </summary>
    void InitialSimulation() {
        m_popupLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
        if (SESSION.VALID) {
            UIManager.instance.LockInput();
            // Career achievements are updated only when the race finished before time ran out.
            if (GameManager.Instance.PlayMode == ePlayMode.playmode_career && !SESSION.IS_TIME_UP) {
                ACHIEVEMENT.UpdateAchievement(m_currentTrack, TRACKS.GetTrackAchievement(m_currentTrack));
            }
            StartCoroutine(CalculateTotal());
        }
        else {
            UpdateRecord();
            GameObject recordGO = prefabGO.transform.FindChild("UIRecordsPanel").gameObject;
            SpriteText timeText = recordGO.transform.FindChild("2_TIME_BONUS/VALUE").gameObject.GetComponent<SpriteText>();
            SpriteText dmgText = recordGO.transform.FindChild("3_DMG_PENALTY/VALUE").gameObject.GetComponent<SpriteText>();
            // Damage is shown as a magnitude with a minus sign when non-zero, e.g. DMG_PENALTY
            // -350 → "-350", 0 → "0".
            timeText.Text = SESSION.RECORD.TIME_BONUS.ToString("N0");
            dmgText.Text = Mathf.Abs(SESSION.RECORD.DMG_PENALTY).ToString("N0");
            if (Mathf.Abs(SESSION.RECORD.DMG_PENALTY) != 0) {
                dmgText.Text = "-" + Mathf.Abs(SESSION.RECORD.DMG_PENALTY).ToString("N0");
            }
            if (RRInput.AnyActiveController()) {
                FindNextNav();
            }
        }
    }

    /// <summary>
    /// Rolls the time bonus and damage penalty labels up from zero, then writes the final record
    /// values. In practice the rolling is skipped. In every mode it ends by locking input and
    /// scheduling UpdateProfile in 3 s, which unlocks input again.
    /// </summary>
    IEnumerator CalculateTotal() {
        if (GameManager.Instance.PlayMode != ePlayMode.playmode_practice) {
            int timeBonus = 0;
            int dmgPenalty = 0;
            GameObject recordGO = prefabGO.transform.FindChild("UIRecordsPanel").gameObject;
            SpriteText timeText = recordGO.transform.FindChild("2_TIME_BONUS/VALUE").gameObject.GetComponent<SpriteText>();
            SpriteText dmgText = recordGO.transform.FindChild("3_DMG_PENALTY/VALUE").gameObject.GetComponent<SpriteText>();
            rollongFX = RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayRollingSound();
            // The loop runs while either counter is still at or under its target. Example with
            // TIME_BONUS 250 and DMG_PENALTY -120: step 1 shows 100 and "-100"; step 2 shows 200
            // and the penalty value, since 200 exceeds 120; step 3 shows 250. Then 300 exceeds
            // both targets and the loop ends. A target of 0 takes one step.
            while ((timeBonus <= SESSION.RECORD.TIME_BONUS || dmgPenalty <= Mathf.Abs(SESSION.RECORD.DMG_PENALTY)) && keepRolling) {
                timeBonus += (int) rollingSpeed;
                dmgPenalty += (int) rollingSpeed;
                if (timeBonus <= SESSION.RECORD.TIME_BONUS) {
                    timeText.Text = timeBonus.ToString("N0");
                }
                else {
                    timeText.Text = SESSION.RECORD.TIME_BONUS.ToString("N0");
                }
                if (dmgPenalty <= Mathf.Abs(SESSION.RECORD.DMG_PENALTY)) {
                    dmgText.Text = "-" + dmgPenalty.ToString("N0");
                }
                else {
                    // Once the counter passes the penalty magnitude, the stored DMG_PENALTY value
                    // is written directly; the corrected display follows after the loop.
                    dmgText.Text = SESSION.RECORD.DMG_PENALTY.ToString("N0");
                }
                yield return new WaitForSeconds(1f / rollingSpeed);
            }
            Destroy(rollongFX);
            rollongFX = null;
            // Final values are written after the loop so the labels are exact even when
            // keepRolling stopped it early.
            timeText.Text = SESSION.RECORD.TIME_BONUS.ToString("N0");
            dmgText.Text = Mathf.Abs(SESSION.RECORD.DMG_PENALTY).ToString("N0");
            if (Mathf.Abs(SESSION.RECORD.DMG_PENALTY) != 0) {
                dmgText.Text = "-" + Mathf.Abs(SESSION.RECORD.DMG_PENALTY).ToString("N0");
            }
            UpdateRecord();
        }
        // Practice arrives here without rolling, so it shows its result for the same 3 s before
        // crediting.
        UIManager.instance.LockInput();
        Invoke("UpdateProfile", 3f);
    }

    /// <summary>
    /// Shows "+aGain" and holds the cash label at aCurrentMoney for about 3 s, then plays the cash
    /// sound and shows Player.Money. Callers pass the money before adding the gain: with 5000 and a
    /// gain of 1200, the label reads "5,000" beside "+1,200", then "6,200".
    /// </summary>
    IEnumerator ShowCashGain(int aGain, int aCurrentMoney) {
        // m_addonText may not be set if this runs before ConfigProfile, so it is looked up again
        // here.
        if (m_addonText == null) {
            m_addonText = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITextAddup").gameObject.GetComponent<SpriteText>();
        }
        m_addonText.Hide(false);
        m_addonText.Text = "+" + aGain.ToString("N0");
        SpriteText playerMoneyText = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").GetComponent<SpriteText>();
        float aTotalTime = 0f;
        while (aTotalTime < 3f) {
            // Unscaled time keeps the wait running while the game's time scale is changed. Each
            // frame counts as at least 0.01 s, so the loop ends within 300 frames even when delta
            // time is zero.
            aTotalTime += Mathf.Max(0.01f, Time.unscaledDeltaTime);
            playerMoneyText.Text = aCurrentMoney.ToString("N0");
            yield return new WaitForEndOfFrame();
        }
        PlaySoundById(UISound.CASH_GAIN);
        m_addonText.Hide(true);
        playerMoneyText.Text = GameManager.Instance.Player.Money.ToString("N0");
    }

    /// <summary>
    /// Credits the race once. It marks the session consumed, unlocks input, adds gain plus daily
    /// reward to the player's money with the cash animation, then moves to ShowAd.
    /// </summary>
    void UpdateProfile() {
        SESSION.VALID = false;
        UIManager.instance.UnlockInput(true);
        // Gain is clamped to 0…6000×MONEY_FACTOR before the cash bonus is applied: with
        // MONEY_FACTOR 2, a GAIN of 15000 becomes 12000 and a negative GAIN becomes 0.
        int gain = PlayerProfile.ApplyCashBonus(Mathf.Clamp(SESSION.RECORD.GAIN, 0, 6000 * GAME_SETTINGS.MONEY_FACTOR));
        // Multiplayer credits neither race gain nor daily reward here. In other modes the
        // animation runs only when the combined amount is positive.
        if (GameManager.Instance.PlayMode != ePlayMode.playmode_multiplayer && m_dailyRewardExp + gain > 0) {
            StartCoroutine(ShowCashGain(m_dailyRewardExp + gain, GameManager.Instance.Player.Money));
            GameManager.Instance.Player.Money += m_dailyRewardExp + gain;
        }
        ShowAd();
    }

    /// <summary>
    /// Writes the total score, gain and career total rows. Multiplayer shows "N/A" for gain. Other
    /// modes show "$" followed by ApplyCashBonus of the unclamped GAIN; UpdateProfile clamps before
    /// crediting.
    /// </summary>
    void UpdateRecord() {
        GameObject recordGO = prefabGO.transform.FindChild("UIRecordsPanel").gameObject;
        UpdateTextValue(recordGO.transform.FindChild("4_TOTAL_SCORE").gameObject, Language.Get("record_total_score"), SESSION.RECORD.TOTAL_SCORE.ToString("N0"), " " + Language.Get("text_pts"));
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            UpdateTextValue(recordGO.transform.FindChild("5_GAIN").gameObject, Language.Get("record_gain"), "N/A", string.Empty);
        }
        else {
            UpdateTextValue(recordGO.transform.FindChild("5_GAIN").gameObject, Language.Get("record_gain"), "$" + PlayerProfile.ApplyCashBonus(SESSION.RECORD.GAIN).ToString("N0"), Language.Get("raceresultd_id_cash"));
        }
        UpdateTextValue(recordGO.transform.FindChild("6_CAREER").gameObject, Language.Get("record_career_total"), SCORE.CareerTotal.ToString("N0"), " " + Language.Get("text_pts"));
    }

    /// <summary>
    /// Each row object needs children named ATTRIB and VALUE; FindChild returns null for a missing
    /// one and the .gameObject access then throws. VALUE_TEXT is optional and written only when
    /// present.
    /// </summary>
    void UpdateTextValue(GameObject go, string attibText, string valueText, string text) {
        SpriteText spriteText = go.transform.FindChild("ATTRIB").gameObject.GetComponent<SpriteText>();
        spriteText.Text = attibText;
        spriteText = go.transform.FindChild("VALUE").gameObject.GetComponent<SpriteText>();
        spriteText.Text = valueText;
        Transform valueTextTransform = go.transform.FindChild("VALUE_TEXT");
        if (valueTextTransform != null) {
            spriteText = valueTextTransform.gameObject.GetComponent<SpriteText>();
            spriteText.Text = text;
        }
    }

    /// <summary>
    /// Applies the race outcome by mode. Career awards a medal and saves the best score.
    /// Multiplayer shows the won or lost popup. Tournament advances or records a loss. Every path
    /// ends in a popup whose callback continues the flow.
    /// </summary>
    void UpdateUserRecord() {
        UIButton buttonControl = null;
        GameObject medals = m_popupLayer.transform.FindChild("UIMedals").gameObject;
        UIButton popupPanelControl = m_popupLayer.transform.FindChild("UIPopupPanel").gameObject.GetComponent<UIButton>();
        SpriteText titleText = m_popupLayer.transform.FindChild("UITextTitle").gameObject.GetComponent<SpriteText>();
        SpriteText bodyWinGoldText = m_popupLayer.transform.FindChild("UITextBodyWinGold").gameObject.GetComponent<SpriteText>();
        SpriteText bodyWinLostText = m_popupLayer.transform.FindChild("UITextBodyWinLost").gameObject.GetComponent<SpriteText>();
        UIButton closeControl = m_popupLayer.transform.FindChild("UICloseBtn").gameObject.GetComponent<UIButton>();
        closeControl.scriptWithMethodToInvoke = this;
        closeControl.touchScaleFactor = new Vector3(2f, 2f, 1f);
        popupPanelControl.scriptWithMethodToInvoke = this;

        // Thresholds are tested from bronze upward inside one another, so they need gold ≥ silver
        // ≥ bronze. With, say, 1000, 2000 and 3000, a score of 2500 gives silver and 900 gives no
        // medal. Only gold counts an event won, and the best score is saved whether or not a medal
        // is earned.
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_career) {
            if (SESSION.RECORD.TOTAL_SCORE >= CONST.BRONZE_CUP_PTS) {
                if (SESSION.RECORD.TOTAL_SCORE >= CONST.GOLDEN_CUP_PTS) {
                    m_currentMedal = eMedal.gold;
                    SCORE.SetMedalByTrack(m_currentTrack, eMedal.gold);
                    SCORE.EventWon++;
                }
                else if (SESSION.RECORD.TOTAL_SCORE >= CONST.SILVER_CUP_PTS) {
                    m_currentMedal = eMedal.silver;
                    SCORE.SetMedalByTrack(m_currentTrack, eMedal.silver);
                }
                else {
                    m_currentMedal = eMedal.bronze;
                    SCORE.SetMedalByTrack(m_currentTrack, eMedal.bronze);
                }
            }
            SCORE.SetBestScoreByTrack(m_currentTrack, SESSION.RECORD.TOTAL_SCORE);
            UserCareerCongrats();
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            PlaySoundById(UISound.POPUP_APPEAR);
            m_popupLayer.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
            bodyWinGoldText.SendMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
            medals.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
            if (SESSION.STAT.PLAYER_WON) {
                bodyWinLostText.Text = Language.Get("text_you_won");
                titleText.Text = Language.Get("popup_congratulation_title");
                buttonControl = medals.transform.FindChild("WON").gameObject.GetComponent<UIButton>();
                Dictionary<string, string> resultParam = new Dictionary<string, string>();
                resultParam.Add(eLocalyticsKey.MultiplayerResult.ToString(), "Won");
                RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Multiplayer.ToString(), resultParam);
            }
            else {
                bodyWinLostText.Text = Language.Get("text_you_lost");
                titleText.Text = Language.Get("popup_try_title");
                buttonControl = medals.transform.FindChild("LOST").gameObject.GetComponent<UIButton>();
                Dictionary<string, string> resultParam = new Dictionary<string, string>();
                resultParam.Add(eLocalyticsKey.MultiplayerResult.ToString(), "Lost");
                RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Multiplayer.ToString(), resultParam);
            }
            buttonControl.Hide(false);
            buttonControl.scriptWithMethodToInvoke = this;
            // The close button, the panel and the result icon all call OnQueuedPopupDone, so any
            // of them dismisses the popup.
            closeControl.methodToInvoke = "OnQueuedPopupDone";
            popupPanelControl.methodToInvoke = "OnQueuedPopupDone";
            buttonControl.methodToInvoke = "OnQueuedPopupDone";
            if (RRInput.AnyActiveController()) {
                SetNavBy(_popupCloseSerachGO);
            }
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            PlaySoundById(UISound.POPUP_APPEAR);
            // A tie with the opponent counts as a win. It resets the loss counter and clears
            // CONST.AI_HAS_COSTUME.
            if (SESSION.RECORD.TOTAL_SCORE >= SESSION.STAT.OPPONENT_SCORE) {
                SESSION.STAT.TIMES_LOST = 0;
                CONST.AI_HAS_COSTUME = false;
                // Stages before the final get a PopUpController info popup naming the stage's
                // numeric value. The final and later stages use this screen's own popup layer and
                // set localPopupIsActive so OK and Back close it.
                if (GAME_SETTINGS.TOURNAMENT_STAGE < eTournamentStage.final) {
                    m_pendingPopup = true;
                    PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_you_won"), string.Format(Language.Get("text_torunament_win"), (int) GAME_SETTINGS.TOURNAMENT_STAGE).ToUpper(), this, "OnQueuedPopupDone", false);
                }
                else {
                    m_popupLayer.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
                    bodyWinGoldText.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
                    medals.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
                    titleText.Text = Language.Get("popup_congratulation_title");
                    bodyWinLostText.Text = Language.Get("text_you_won");
                    buttonControl = medals.transform.FindChild("WON").gameObject.GetComponent<UIButton>();
                    buttonControl.Hide(false);
                    buttonControl.scriptWithMethodToInvoke = this;
                    closeControl.methodToInvoke = "OnQueuedPopupDone";
                    popupPanelControl.methodToInvoke = "OnQueuedPopupDone";
                    buttonControl.methodToInvoke = "OnQueuedPopupDone";
                    localPopupIsActive = true;
                    if (RRInput.AnyActiveController()) {
                        SetNavBy(_popupCloseSerachGO);
                    }
                }
                Dictionary<string, string> wonParam = new Dictionary<string, string>();
                wonParam.Add(eLocalyticsKey.TournamentResult.ToString(), "Won");
                RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Tournament.ToString(), wonParam);
                // The stage is advanced after the popup text was built, so the message shows the
                // stage just won.
                GAME_SETTINGS.TOURNAMENT_STAGE = GAME_SETTINGS.TOURNAMENT_STAGE + 1;
            }
            else {
                // A loss counts toward TIMES_LOST, and the popup's close runs OnTryAgain, which
                // makes Continue replay the battle.
                m_pendingPopup = true;
                SESSION.STAT.TIMES_LOST++;
                Dictionary<string, string> lostParam = new Dictionary<string, string>();
                lostParam.Add(eLocalyticsKey.TournamentResult.ToString(), "Lost");
                RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Mode_Tournament.ToString(), lostParam);
                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_you_lost"), Language.Get("text_tournament_lost"), this, "OnTryAgain", false);
            }
        }
    }

    /// <summary>
    /// OK or Back on the local popup: career goes to the unlock step, other modes finish the popup
    /// flow.
    /// </summary>
    void OnPopupClose() {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_career) {
            UnlockCareerItem();
        }
        else {
            OnQueuedPopupDone();
        }
    }

    /// <summary>
    /// Popup callback after a tournament loss; it arms the replay used by OnContinue.
    /// </summary>
    void OnTryAgain() {
        m_pendingPopup = false;
		PlaySoundById(UISound.SELECTION_SOUND);
        m_battleModeTryAgain = true;
    }

    /// <summary>
    /// Clears the pending flag without arming a replay.
    /// </summary>
    void OnNotTryAgain() {
        m_pendingPopup = false;
    }

    /// <summary>
    /// Yes callback of the tournament quit confirmation in OnBack.
    /// </summary>
    void OnExitTournamnet() {
        StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
    }

    /// <summary>
    /// Without a medal, focus goes to the screen and the unlock step runs at once. With a medal,
    /// the popup layer shows the matching medal icon and text. Its close button, panel and icon all
    /// call UnlockCareerItem, and localPopupIsActive is set so OK and Back reach it too.
    /// </summary>
    void UserCareerCongrats() {
        if (m_currentMedal == eMedal.none) {
            // no medal
            if (RRInput.AnyActiveController()) {
                FindNextNav();
            }
            UnlockCareerItem();
        }
        else {
            GameObject go = m_popupLayer.transform.FindChild("UIPopupPanel").gameObject;
            
            m_popupLayer.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);
            
            UIButton buttonControl = null;
            SpriteText titleText = m_popupLayer.transform.FindChild("UITextTitle").gameObject.GetComponent<SpriteText>();
            SpriteText bodyWinGoldText = m_popupLayer.transform.FindChild("UITextBodyWinGold").gameObject.GetComponent<SpriteText>();
            SpriteText bodyWinLostText = m_popupLayer.transform.FindChild("UITextBodyWinLost").gameObject.GetComponent<SpriteText>();
            UIButton closeControl = m_popupLayer.transform.FindChild("UICloseBtn").gameObject.GetComponent<UIButton>();
            closeControl.touchScaleFactor = new Vector3(2, 2, 1);
            closeControl.scriptWithMethodToInvoke = this;
            UIButton popupPanelControl = go.GetComponent<UIButton>();
            popupPanelControl.scriptWithMethodToInvoke = this;
            bodyWinLostText.SendMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
            titleText.Text = Language.Get("text_congrats");
            GameObject medals = m_popupLayer.transform.FindChild("UIMedals").gameObject;
            
            medals.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
            switch (m_currentMedal) {
                case eMedal.gold:
                    bodyWinGoldText.Text = Language.Get("text_you_won_gold");
                    // The medal icon child is named after the enum value upper-cased, e.g.
                    // eMedal.gold → "GOLD".
                    buttonControl = medals.transform.FindChild(m_currentMedal.ToString().ToUpper()).gameObject.GetComponent<UIButton>();
                    break;
                case eMedal.silver:
                    bodyWinGoldText.Text = Language.Get("text_you_won_silver");
                    buttonControl = medals.transform.FindChild(m_currentMedal.ToString().ToUpper()).gameObject.GetComponent<UIButton>();
                    break;
                case eMedal.bronze:
                    bodyWinGoldText.Text = Language.Get("text_you_won_bronze");
                    buttonControl = medals.transform.FindChild(m_currentMedal.ToString().ToUpper()).gameObject.GetComponent<UIButton>();
                    break;
            }
            buttonControl.Hide(false);
            buttonControl.scriptWithMethodToInvoke = this;
            closeControl.methodToInvoke = "UnlockCareerItem";
            popupPanelControl.methodToInvoke = "UnlockCareerItem";
            buttonControl.methodToInvoke = "UnlockCareerItem";
            localPopupIsActive = true;
            
            if(RRInput.AnyActiveController()){
                SetNavBy(_popupCloseSerachGO);
            }
        }
    }

    /// <summary>
    /// Unlocks the next tier of one upgrade and queues an info popup for it. Stages are checked
    /// from Stage2 up, so only the lowest locked stage opens per call; with none locked nothing
    /// happens.
    /// </summary>
    void UpgradeUnlock(eUpgrade upgrade) {
        eUpgradeStage unlockStage = eUpgradeStage.None;
        eUpgradeCategory category = UPGRADES.GetUpgradeCategory(upgrade);
        bool locked = false;

        if (UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage2)) {
            locked = true;
            unlockStage = eUpgradeStage.Stage2;
        }
        else if (UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage3)) {
            locked = true;
            unlockStage = eUpgradeStage.Stage3;
        }
        else if (UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage4)) {
            locked = true;
            unlockStage = eUpgradeStage.Stage4;
        }
        
        int upgradeUnlockAll = GameManager.Instance.Player.GetUnlockAllCount(category);
        
        bool allTiersUnlockable = false;
        // When the category's unlock-all count equals 63 or IsUnlockAllUpgrades is set, no stage
        // is unlocked and no popup is queued here.
        if (upgradeUnlockAll == 63 || PlayerProfile.IsUnlockAllUpgrades) {
            allTiersUnlockable = true;
            MonoBehaviour.print("All Car's upgrade Unlocked by purchase!!");
        }
        
        if (locked && allTiersUnlockable == false) {
            UNLOCKING.UnlockUpgrade(upgrade, unlockStage);
            // Only Performance, DriveTrain and Handling queue a popup; any other category is
            // unlocked silently.
            switch (category) {
                case eUpgradeCategory.Performance:
                    PopUpController.INSTANCE.AddQueuedInfoPopup(Language.Get("unlocked_title_text"),
                        Language.Get("text_congrats_performance"));
                    break;
                case eUpgradeCategory.DriveTrain:
                    PopUpController.INSTANCE.AddQueuedInfoPopup(Language.Get("unlocked_title_text"), Language.Get("text_congrats_drivetrain"));
                    break;
                case eUpgradeCategory.Handling:
                    PopUpController.INSTANCE.AddQueuedInfoPopup(Language.Get("unlocked_title_text"), Language.Get("text_congrats_handling"));
                    break;
            }
        }
    }

    /// <summary>
    /// Grants career rewards after the medal popup, queues their popups, then shows the queue with
    /// OnQueuedPopupDone as its callback. It clears the local popup flag and hides the popup layer
    /// first.
    /// </summary>
    void UnlockCareerItem() {
        int trkIndex = m_trackIndex;
        int nextTrack = trkIndex;
        int achiCount = ACHIEVEMENT.GetAchievementCount(m_currentTrack);
        localPopupIsActive = false;
        PlaySoundById(UISound.OVERLAY_CLOSE);
        m_popupLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        // Higher medals include the lower rewards: gold unlocks entries 0, 1 and 2 of the track's
        // UPGRADE_UNLOCK row, silver 1 and 2, bronze 2. Each medal's reward is flagged per track,
        // so winning the same medal again unlocks nothing new.
        switch (m_currentMedal) {
            case eMedal.gold:
                if (SCORE.GetUpgradeUnlockByTrack(m_currentTrack, eMedal.gold) == 0) {
                    UpgradeUnlock(UNLOCKING.UPGRADE_UNLOCK[trkIndex][0]);
                    SCORE.SetUpgradeUnlockByTrack(m_currentTrack, eMedal.gold);
                }

                if (SCORE.GetUpgradeUnlockByTrack(m_currentTrack, eMedal.silver) == 0) {
                    UpgradeUnlock(UNLOCKING.UPGRADE_UNLOCK[trkIndex][1]);
                    SCORE.SetUpgradeUnlockByTrack(m_currentTrack, eMedal.silver);
                }

                if (SCORE.GetUpgradeUnlockByTrack(m_currentTrack, eMedal.bronze) == 0) {
                    UpgradeUnlock(UNLOCKING.UPGRADE_UNLOCK[trkIndex][2]);
                    SCORE.SetUpgradeUnlockByTrack(m_currentTrack, eMedal.bronze);
                }
                break;
            case eMedal.silver:
                if (SCORE.GetUpgradeUnlockByTrack(m_currentTrack, eMedal.silver) == 0) {
                    UpgradeUnlock(UNLOCKING.UPGRADE_UNLOCK[trkIndex][1]);
                    SCORE.SetUpgradeUnlockByTrack(m_currentTrack, eMedal.silver);
                }

                if (SCORE.GetUpgradeUnlockByTrack(m_currentTrack, eMedal.bronze) == 0) {
                    UpgradeUnlock(UNLOCKING.UPGRADE_UNLOCK[trkIndex][2]);
                    SCORE.SetUpgradeUnlockByTrack(m_currentTrack, eMedal.bronze);
                }

                break;
            case eMedal.bronze:
                if (SCORE.GetUpgradeUnlockByTrack(m_currentTrack, eMedal.bronze) == 0) {
                    UpgradeUnlock(UNLOCKING.UPGRADE_UNLOCK[trkIndex][2]);
                    SCORE.SetUpgradeUnlockByTrack(m_currentTrack, eMedal.bronze);
                }
                break;
        }


        //unlock next track
        bool displaybox = true;
        // The next track is unlocked only when this is not the last track, the next one is
        // unlockable and still locked, and this track has at least 4 achievements. Example: index
        // 1 of 5 tracks checks index 2.
        if (trkIndex < TRACKS.GetNbTracks() - 1 && TRACKS.IsUnlockable(trkIndex + 1) && achiCount >= 4 &&
            TRACKS.IsTrackLocked(trkIndex + 1)) {
            // In the lite app, coming from index 2 still unlocks the next track. It skips
            // SetUnlockedTrackIndex and the popup.
            if (CONST.APP_TYPE == eAppType.lite && trkIndex == 2) {
                displaybox = false;
            }
            nextTrack = trkIndex + 1;
            TRACKS.UnlockTrack(nextTrack);
            if (displaybox) {
                TRACKS.SetUnlockedTrackIndex(nextTrack);
                PopUpController.INSTANCE.AddQueuedInfoPopup(Language.Get("unlocked_title_text"), "\n" + Language.Get("unlock_track_text"));
            }
        }

        // Stops at the first track, in unlock order, that lacks gold; car 20 is unlocked only when
        // every track has gold and that car is still locked.
        bool allGoldMedal = true;
        for (int i = 0; i < TRACKS.GetNbTracks(); i++) {
            eTrack unlockTrack = TRACKS.GetTrackUnlockOrder(i);
            if (SCORE.GetMedalByTrack(unlockTrack) != eMedal.gold) {
                allGoldMedal = false;

                break;
            }
        }

        if (allGoldMedal && CAR_SPECS.IsCarLocked(20)) {
            CAR_SPECS.UnlockCar(20);
            PopUpController.INSTANCE.AddQueuedInfoPopup(Language.Get("unlocked_title_text"), Language.Get("unlock_secret_car_text"));
        }

        // The queued unlock popups appear one after another, and OnQueuedPopupDone continues after
        // them.
        PopUpController.INSTANCE.ShowQueuedPopup(this, "OnQueuedPopupDone");
        
        // Logs the medal under the raced track's own analytics key.
        Dictionary<string, string> flurryParam = new Dictionary<string, string>();
        flurryParam.Add(eLocalyticsKey.TrackAchievedMedal.ToString(), m_currentMedal.ToString());
        RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(UNLOCKING.TRACK_ANALYTICS_KEY[m_currentTrack], flurryParam);
    }

    /// <summary>
    /// Finishes the popup flow and leads to score submission. Tournament hides the popup layer,
    /// restores focus and then continues into submission. Multiplayer hides the layer, restores
    /// focus and returns without submitting here.
    /// </summary>
    void OnQueuedPopupDone() {
        localPopupIsActive = false;
		if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
		{
			m_pendingPopup = false;
			PlaySoundById(UISound.OVERLAY_CLOSE);
			m_popupLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
            m_lastSelectedNav = null;
            OnPopupDone();
		}
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            PlaySoundById(UISound.OVERLAY_CLOSE);
            m_popupLayer.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);
			OnPopupDone();
            return;
        }
        m_pendingPopup = false;
        // When automatic submission is enabled or a game network is implemented, scores go out at
        // once. The name dialog comes first only when the player has not set a name and there is
        // no game network. Otherwise the player is asked whether to enable automatic submission.
        if (GAME_SETTINGS.LBAutoMode == eActiveState.enabled || RRPlugin.RRPlugins.GetInstance().GameNetwork.IsImplemented()) {
            if (GameManager.Instance.Player.IsUpdatedName == false && !RRPlugin.RRPlugins.GetInstance().GameNetwork.IsImplemented()) {
                OnCreateProfile();
            }
            else {
                m_lastSelectedNav = null;
                OnPopupDone();
                SyncRaceResult();
            }
        }
        else {
            m_pendingPopup = true;
            PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_leaderboards"), Language.Get("text_auto_submit_score"), this, "OnAutoSubmitYes", "OnAutoSubmitCancel", 0, false,true);
        }
    }

    /// <summary>
    /// Enables automatic submission for later results, then asks for a name if none has been set,
    /// or submits.
    /// </summary>
    void OnAutoSubmitYes() {
        m_pendingPopup = false;
        PlaySoundById(UISound.ACCEPT_SOUND);
        GAME_SETTINGS.LBAutoMode = eActiveState.enabled;
        if (GameManager.Instance.Player.IsUpdatedName == false) {
            OnCreateProfile();
        }
        else SyncRaceResult();
    }

    /// <summary>
    /// Leaves LBAutoMode as it was, so the same question comes back after the next result while it
    /// stays off.
    /// </summary>
    void OnAutoSubmitCancel() {
        m_pendingPopup = false;
        m_lastSelectedNav = null;
        Debug.Log("---->OnAutoSubmitCancel");
    }

    /// <summary>
    /// Opens the name dialog, limited to 12 characters. Confirm goes to OnNameEditConfirm and
    /// cancel to OnNameEditCancel; its open and done events route through the popup focus handlers.
    /// </summary>
    void OnCreateProfile() {
        localPopupIsActive = true;
        m_inputController.descText = Language.Get("profile_enter_name");
        m_inputController.titleText = Language.Get("text_submit_score");
        m_inputController.defaultText = string.Empty;
        m_inputController.scriptToInvoke = this;
        m_inputController.cancelMethod = "OnNameEditCancel";
        m_inputController.confirmMethod = "OnNameEditConfirm";
        m_inputController.characterLimit = 12;
        m_inputController.anchor = SpriteText.Anchor_Pos.Middle_Center;
        m_inputController.ShowInputHandler(Language.Get("cancel"), Language.Get("text_submit"));
    }

    /// <summary>
    /// Cancelling the name turns automatic submission off and submits nothing.
    /// </summary>
    void OnNameEditCancel() {
        GAME_SETTINGS.LBAutoMode = eActiveState.disabled;
        m_pendingPopup = false;
        localPopupIsActive = false;
    }

    /// <summary>
    /// The name is checked after GameUtil.ValidateName: it must be non-empty and, trimmed and
    /// upper-cased, accepted by IsValidPlayerName. The validated name itself is stored. A rejected
    /// name shows a popup whose close reopens the dialog, which repeats until a valid name or a
    /// cancel.
    /// </summary>
    void OnNameEditConfirm(string name) {
        m_pendingPopup = false;
        name = GameUtil.ValidateName(name);
        if (!String.IsNullOrEmpty(name) && PlayerProfile.IsValidPlayerName(name.Trim().ToUpper())) {
            GameManager.Instance.Player.Name = name;
            ConfigProfile();
            SyncRaceResult();
        }
        else {
            m_pendingPopup = true;
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("profile_name_title"), Language.Get("text_not_valid_name"), this, "OnWrongNameEnterClose", false);
        }

        localPopupIsActive = false;
    }

    void OnWrongNameEnterClose() {
        OnCreateProfile();
    }
    
    /// <summary>
    /// Submits the result without asking for a name.
    /// </summary>
    void OnNoProfile() {
        SyncRaceResult();
    }
    
    
    /// <summary>
    /// Saves the score locally and reports it. Career and tournament save the track score and post
    /// it to the score server when the score is valid, the device is online and no game network is
    /// implemented. An authenticated game network gets three leaderboard scores. Multiplayer saves
    /// with false and posts career data instead.
    /// </summary>
    void SyncRaceResult() {
        if (GameManager.Instance.PlayMode == ePlayMode.playmode_career) {
            SCORE.SaveLocalScore(GameManager.Instance.Player.Name, m_trackIndex, true);
            if (SCORE.IsValidScore) {
                if (Application.internetReachability != NetworkReachability.NotReachable && !RRPlugin.RRPlugins.GetInstance().GameNetwork.IsImplemented()) {
                    // The server data uses a 1-based track number, hence m_trackIndex + 1.
                    string scoreData = SCORE.FormattedPostDataForTrack(GameManager.Instance.Player.Name, m_trackIndex + 1);
                    ServerManager.INSTANCE.UpdateLeaderBoard(scoreData, null, KEYS.SCORE_URL_LIVE, "YOUR_SCORE_SERVER_KEY", "YOUR_SCORE_SERVER_PASSWORD");
                }
            }
            else {
                print("Invalid score!");
            }
            
            // Report scores to the leaderboards
            if (RRPlugin.RRPlugins.GetInstance().GameNetwork.IsAuthenticated()){
                // Track total score, best combo and career total each go to their own leaderboard;
                // the track's key is looked up by unlock order.
                RRPlugin.RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(SESSION.RECORD.TOTAL_SCORE, UNLOCKING.GC_KEYS[TRACKS.GetTrackUnlockOrder(m_trackIndex)]);
                RRPlugin.RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(SESSION.STAT.BEST_COMBO, RRLeaderboardsController.LB_BEST_COMBO_ID);
                RRPlugin.RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(SCORE.CareerTotal, RRLeaderboardsController.LB_CAREER_ID);

            }
            
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_tournament) {
            SCORE.SaveLocalScore(GameManager.Instance.Player.Name, m_trackIndex, true);
            if (SCORE.IsValidScore) {
                if (Application.internetReachability != NetworkReachability.NotReachable && !RRPlugin.RRPlugins.GetInstance().GameNetwork.IsImplemented()) {
                    string scoreData = SCORE.FormattedPostDataForTrack(GameManager.Instance.Player.Name, m_trackIndex + 1);
                    ServerManager.INSTANCE.UpdateLeaderBoard(scoreData, null, KEYS.SCORE_URL_LIVE, "YOUR_SCORE_SERVER_KEY", "YOUR_SCORE_SERVER_PASSWORD");
                }
            }
            else
                print("Invalid Score!");
 

            // Report scores to the leaderboards
            if (RRPlugin.RRPlugins.GetInstance().GameNetwork.IsAuthenticated()){
                // Same three leaderboard reports as the career branch.
                RRPlugin.RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(SESSION.RECORD.TOTAL_SCORE, UNLOCKING.GC_KEYS[TRACKS.GetTrackUnlockOrder(m_trackIndex)]);
                RRPlugin.RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(SESSION.STAT.BEST_COMBO, RRLeaderboardsController.LB_BEST_COMBO_ID);
                RRPlugin.RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(SCORE.CareerTotal, RRLeaderboardsController.LB_CAREER_ID);
            }
        }
        else if (GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer) {
            // Multiplayer posts career data rather than a per-track score, with no IsValidScore
            // check and no game-network reporting.
            SCORE.SaveLocalScore(GameManager.Instance.Player.Name, m_trackIndex, false);
            if (Application.internetReachability != NetworkReachability.NotReachable && !RRPlugin.RRPlugins.GetInstance().GameNetwork.IsImplemented()) {
                string scoreData = SCORE.FormattedPostDataForCareer(GameManager.Instance.Player.Name);
                ServerManager.INSTANCE.UpdateLeaderBoard(scoreData, null, KEYS.SCORE_URL_LIVE, "YOUR_SCORE_SERVER_KEY", "YOUR_SCORE_SERVER_PASSWORD");
            }
        }
    }

    void playerFailedToAuthenticate(string error) {
    }

    /// <summary>
    /// Unity calls this on pause and resume; resuming clears any input lock left over from before
    /// the pause.
    /// </summary>
    void OnApplicationPause(bool pause){
        if(!pause){
            UIManager.instance.ClearInputLock();
        }
    }

    /// <summary>
    /// Only the lite app shows ads here. With a loaded video it offers a rewarded video, whose
    /// amount is passed through ApplyCashBonus for the text. Without one it goes straight to the
    /// full-screen ad path. Other app types skip ads.
    /// </summary>
    void ShowAd() {
        Debug.Log("RRRaceResultController::ShowAd");
        if (CONST.APP_TYPE == eAppType.lite) {
            if (RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented() && RRPlugin.RRPlugins.GetInstance().MediationController.IsVideoAdLoaded()) {
                PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("reward_popup_sessionresults_title"), string.Format(Language.Get("reward_popup_sessionresults_desc"), PlayerProfile.ApplyCashBonus(RRMediation.RRMediationController.INSTANCE.RewardAmount)), this, "OnShowVideoAd", "OnDontShowVideoAd", 0, false, true);
            }
            else {
                OnDontShowVideoAd();
            }
        }
        else {
            OnShowAdEnd();
        }
    }

    /// <summary>
    /// Continues to the outcome popups. With a daily reward above zero, its consumed popup is shown
    /// first and calls UpdateUserRecord by name. Otherwise UpdateUserRecord runs directly.
    /// </summary>
    void OnShowAdEnd() {
        Debug.Log("RRRaceResultController::OnShowAdEnd");
        if (m_dailyRewardExp>0) {
            PlaySoundById(UISound.POPUP_APPEAR);
            DailyRewardController.ShowRewardConsumedPopup(m_dailyRewardExp, this, "UpdateUserRecord");
        }
        else {
            UpdateUserRecord();
        }

        if (RRInput.AnyActiveController()) {
            FindNextNav();
        }
    }

    /// <summary>
    /// Closes the banner, pauses music and starts the video when the mediation controller is valid.
    /// OnShowAdEnd runs right after the ShowVideoAd call, and OnLiteAdClosed restores music and
    /// banner on close or failure.
    /// </summary>
    void OnShowVideoAd() {
        Debug.Log("RRRaceResultController::OnShowVideoAd");
        if (RRMediation.RRMediationController.IsVaild()) {
            RRPlugin.RRPlugins.GetInstance().MediationController.CloseBannerAd();
            RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PauseMusic(false);
            RRMediation.RRMediationController.INSTANCE.ShowVideoAd();
        }
        OnShowAdEnd();
    }

    /// <summary>
    /// Tries a full-screen ad and falls back to the medium full-screen ad when the first is not
    /// shown. Music is stopped only when the first ad showed, and OnShowAdEnd runs either way.
    /// </summary>
    void OnDontShowVideoAd() {
        Debug.Log("RRRaceResultController::OnDontShowVideoAd");
        if (RRMediation.RRMediationController.IsVaild()) {
            RRPlugin.RRPlugins.GetInstance().MediationController.CloseBannerAd();
            bool shown = RRMediation.RRMediationController.INSTANCE.ShowFullScreenAd();
            if (!shown) {
                RRMediation.RRMediationController.INSTANCE.ShowFullScreenMediumAd();
            }
            else {
                RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.StopMusic(false);
            }
        }
        OnShowAdEnd();
    }
}
