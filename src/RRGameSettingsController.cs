/*
 * Runs the options screen. Initialize finds the four panel roots in the loaded prefab and binds
 * every button to a handler by method name. It also builds one gamepad navigation graph per panel
 * with AddNavButton. SyncSettingsState then keeps exactly one panel visible and records it in
 * m_currentState. Option handlers cycle or set a GAME_SETTINGS value and log an analytics event,
 * and sliders store volumes when released. Subscriptions made in OnEnableImpl are undone in
 * OnDisableImpl, and popups and the text-input dialog suspend gamepad handling until OnPopupDone
 * restores the saved focus. A language change reloads the whole options scene, and a static flag
 * brings the reloaded screen back to the language tab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using RRPlugin;
using RRPlugin.RRPattern;

/// <summary>
/// Buttons, gesture options, sliders and navigation entries all find their handlers by string
/// (methodToInvoke, methodTocall, Callback* fields and AddNavButton callback names). Renaming any
/// handler in this class therefore breaks its binding without a compile error.
/// </summary>
public class RRGameSettingsController : UIBase {
    /// <summary>
    /// Passed as characterLimit to the text-input dialog in OnNameChange, so a typed name can never
    /// exceed 12 characters.
    /// </summary>
    public const int PLAYER_NAME_MAX_CHARS = 12;

    private float xOffSet = 20;
    /// <summary>
    /// Roots of the four panels. The SwitchTo* methods activate one of them and deactivate the
    /// other three.
    /// </summary>
    private GameObject   m_gameSettings;
    private GameObject   m_audioSettings;
    private GameObject   m_languageSettings;
    private GameObject   m_profileManager;
    /// <summary>
    /// The bottom-bar back button. It is a node in every panel's navigation graph, and each Config*
    /// method registers it again with that panel's neighbours.
    /// </summary>
    private GameObject   m_backGO;
    /// <summary>
    /// SwitchToAudioSettings deactivates this button every time the audio panel opens.
    /// </summary>
    private GameObject   m_useOwnMusic;
    private GameObject   m_restore;

    /// <summary>
    /// Cached in ConfigProfile. SyncSettingsState writes the panel title into it, and
    /// SyncAdVisibility may hide it.
    /// </summary>
    private SpriteText            m_titleText;

    /// <summary>
    /// Written only by SyncSettingsState. The tab handlers compare it with their own state to
    /// decide between switching panels and re-asserting the tab toggle, and
    /// OnExternalIngameSettingsChanged refreshes controls only while it is GameSettingsState.
    /// </summary>
    private eOptionState       m_currentState;

    /// <summary>
    /// The four tab toggles, left to right in the navigation graph: game, audio, profile, language.
    /// </summary>
    private UIStateToggleBtn      m_gameBtn;
    private UIStateToggleBtn      m_audioBtn;
    private UIStateToggleBtn      m_profileBtn;
    private UIButton              m_termsBtn;
    private UIStateToggleBtn      m_languageBtn;

    private SpriteText            m_emailId;
    private SpriteText            m_fbStatus;
    private SpriteText            m_twStatus;
    private SpriteText            m_nameText;

    /// <summary>
    /// Each gesture button gets its labels added in enum order, so a button's index equals the
    /// integer value of its GAME_SETTINGS enum. The two leaderboard buttons stay null when the
    /// leaderboard layer is hidden.
    /// </summary>
    private UIButtonGesture       m_cameraBtn;
    private UIButtonGesture       m_difficultyBtn;
    private UIButtonGesture       m_sensitivityBtn;
    private UIButtonGesture       m_stabilizationBtn;
    private UIButtonGesture       m_steeringBtn;
    private UIButtonGesture       m_unitsBtn;
    private UIButtonGesture       m_autosubmitBtn;
    private UIButtonGesture       m_leaderboardDefaultBtn;

    /// <summary>
    /// Set from GAME_SETTINGS in ConfigAudioSettings and re-synced by OnExternalVolumeChanged when
    /// the volume is changed elsewhere.
    /// </summary>
    private UISliderExtention     m_sfxSlider;
    private UISliderExtention     m_engineSlider;
    private UISliderExtention     m_musicSlider;

    private GameObject            m_rootCredits;

    private float                 m_creditDistance = 0.0f;
    private float                 m_creditMaxDistance = 0.0f;
    private float                 m_creditMaxMoveDistance = 0.0f;

    private float                 m_curCreditsOffset;
    /// <summary>
    /// Text-input dialog used for the name and e-mail edits. It is created in Awake, and its open
    /// and done events take part in the popup focus handling.
    /// </summary>
    private UIInputController     m_inputController;

    /// <summary>
    /// Both taken from the use-own-music button in ConfigAudioSettings; only stateBtn gets a
    /// handler.
    /// </summary>
    private UIStateToggleBtn      stateBtn;

    private UIToggleExtension     toggleBtn;
    private float simulationTime = 1.0f;
    /// <summary>
    /// Checked together with the XAML override and PopUpController to block gamepad selection,
    /// navigation and FindNextNav.
    /// </summary>
    private bool localPopupIsActive;
    /// <summary>
    /// Focus saved by OnPopupOpen before a popup or input dialog deselects everything. OnPopupDone
    /// returns to it.
    /// </summary>
    private UIButtonNavigation    m_lastSelectedNav;

    private Vector3                   m_lastCreditsCursorPos = Vector3.zero; 
    private Rect                      m_creditsMoveRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
    private Vector3                   m_rootCreditsInitPos = Vector3.zero;
    private Vector3                   m_topLeftCredits = Vector3.zero;

    /// <summary>
    /// Copied into Player.FBemail when UpdateFBCallback sees a server response without an error.
    /// </summary>
    private string fbEmail = string.Empty;
    /// <summary>
    /// Set by OnTermsSite or OnOurGames just before their popup. OpenURL reads it when the popup is
    /// confirmed, so the address opened is always the one from the most recently pressed button.
    /// </summary>
    private string url = string.Empty;

    /// <summary>
    /// prefabName is set before base.Awake so the base sees which prefab to use. The input
    /// controller gets its own GameObject here so that it exists before OnEnableImpl subscribes to
    /// its events.
    /// </summary>
    public override void Awake() {
        prefabName = "OPTIONS";

        base.Awake();
        GameObject inputControllerGO = new GameObject("INPUT_CONTROLLER");
        m_inputController = inputControllerGO.AddComponent<UIInputController>();
    }

    /// <summary>
    /// After base setup, starts the UI music and requests the banner ad whose size
    /// GetBannerTypeForScene picks.
    /// </summary>
    public override void Start() {
        base.Start();
        UISoundController.Instance.PlayUIMusic(false);

        ShowBannerAd();

    }

    /// <summary>
    /// The order of calls is required. The panel roots are found before the Config* methods read
    /// children from them. ConfigProfile caches m_titleText before SyncSettingsState writes to it.
    /// ConfigButtons assigns m_backGO and the tab toggles before the panel graphs link to them.
    /// ConfigGameSettings looks up audio, profile and language children, so those panels must
    /// already be found. InitialSimulation then opens the game tab.
    /// </summary>
    public override void Initialize() {
        base.Initialize ();

        m_gameSettings = prefabGO.transform.FindChild("GAME_SETTINGS").gameObject;
        m_audioSettings = prefabGO.transform.FindChild("AUDIO_SETTINGS").gameObject;
        m_profileManager = prefabGO.transform.FindChild("PROFILE_MANAGER").gameObject;
        m_languageSettings = prefabGO.transform.FindChild("LANGUAGE_SELECT").gameObject;

        ConfigProfile();
        ConfigButtons();
        ConfigGameSettings();
        ConfigAudioSettings();
        ConfigProfileManager();
        ConfigLanguage();

        InitialSimulation();
        // The flag is set by ReloadLanguagePrefabs just before the scene reloads after a language
        // change. Clearing it here means that only the first Initialize after the reload opens the
        // language tab, with focus on the button of the language now in use.
        if (m_forceLanguageSelectTab) {
            OnLanguageSelection();
            m_forceLanguageSelectTab = false;
            // Each language button is named after its LanguageCode in capitals, so the current
            // language's ToString().ToUpper() locates it.
            GameObject currentLanguageBtn = m_languageSettings.transform.FindChild(Language.CurrentLanguage().ToString().ToUpper()).gameObject;
            SetNavBy(currentLanguageBtn);
        } else
        if (GAME_SETTINGS.ShowSettingsTip == 0) {
            ShowTutorialPopup();
        }

        // ad visibility
        SyncAdVisibility();
    }

    /// <summary>
    /// Hides the panel title whenever ad mediation is implemented, except on TV builds where the
    /// title stays.
    /// </summary>
    void SyncAdVisibility() {
        if (RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV) {
            m_titleText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the banner by resolution: the "960" layout gets the 728x90 tile and every other
    /// resolution gets the 640x100 banner.
    /// </summary>
    protected override RRMediation.eSceneAdSize GetBannerTypeForScene() {
        if (CONST.GetResolutionText(UIType.UIInvalid) == "960") {
            return RRMediation.eSceneAdSize.BANNER_TYPE_728x90;
        }
        return RRMediation.eSceneAdSize.BANNER_TYPE_640x100;
    }

    /// <summary>
    /// ItemDeselect comes first so that no gamepad highlight stays on screen behind the popup. The
    /// flag is saved before the popup opens, so the tip is not shown again even if it is closed
    /// without confirming.
    /// </summary>
    void ShowTutorialPopup() {
        ItemDeselect();
        GAME_SETTINGS.ShowSettingsTip = 1;
        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_tips"), Language.Get("tutorial_popup_settings_tip"), this);
    }

    /// <summary>
    /// Bound to RRCore.onVolumeChanged. Each slider is tested for null, as is its inner Slider, so
    /// the handler does nothing for sliders ConfigAudioSettings has not assigned.
    /// </summary>
    void OnExternalVolumeChanged() {
        if (m_sfxSlider != null && m_sfxSlider.Slider) {
            m_sfxSlider.Slider.Value = GAME_SETTINGS.SoundFxVolume;
        }
        if (m_musicSlider != null && m_musicSlider.Slider) {
            m_musicSlider.Slider.Value = GAME_SETTINGS.MusicVolume;
        }
        if (m_engineSlider != null && m_engineSlider.Slider) {
            m_engineSlider.Slider.Value = GAME_SETTINGS.EngineFxValue;
        }
    }

    /// <summary>
    /// Gesture buttons on a hidden panel are not refreshed here. RefreshGestureButtons reads every
    /// value again from GAME_SETTINGS anyway.
    /// </summary>
    void OnExternalIngameSettingsChanged() {
        if (m_currentState == eOptionState.GameSettingsState) {
            RefreshGestureButtons();
        }
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisableImpl. Without it the static
    /// plugin events would still call a disabled or destroyed screen. Both the cancel input and the
    /// device back button lead to OnBack.
    /// </summary>
    protected override void OnEnableImpl() {
        PopUpController.onPopupDone += OnPopupDone;
        PopUpController.onPopupOpen += OnPopupOpen;
        m_inputController.onInputDone += OnInputDone;
        m_inputController.onInputOpen += OnPopupOpen;
        RRCore.Instance.onVolumeChanged += OnExternalVolumeChanged;
        RRCore.Instance.onIngameSettingsChanged += OnExternalIngameSettingsChanged;
        IAPController.purchaseItemDoneEvent += purchaseDone;
        RRTwitter.OnLoginSucceededEvent += twitterLogin;
        RRTwitter.OnLoginFailedEvent += loginFailed;
        RRFacebook.OnFacebookLoginSuccessfulEvent += facebookLogin;
        RRFacebook.OnFacebookRetrieveEmailSuccessfulEvent += facebookEmailRetrieved;
        RRIAP.OnProductPurchasedFailEvent += purchaseFailed;
        RRIAP.OnProductPurchasedCancelEvent += purchaseCancelled;
        RRIAP.OnProductRestoredEvent += queryInventorySucceededEvent;
        RRIAP.OnProductRestoreFailedEvent += queryInventoryFailedEvent;

        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);

        RRInput.Instance.BindCancelEvent(OnBack);
        RRInput.Instance.BindDeviceBackEvent(OnBack);
    }

    public override void OnScreenResize() {
        base.OnScreenResize ();
    }

    /// <summary>
    /// Mirrors OnEnableImpl one-for-one. Any event added there must also be removed here.
    /// </summary>
    protected override void OnDisableImpl() {
        PopUpController.onPopupDone -= OnPopupDone;
        PopUpController.onPopupOpen -= OnPopupOpen;
        m_inputController.onInputDone -= OnInputDone;
        m_inputController.onInputOpen -= OnPopupOpen;
        RRCore.Instance.onVolumeChanged -= OnExternalVolumeChanged;
        RRCore.Instance.onIngameSettingsChanged -= OnExternalIngameSettingsChanged;

        IAPController.purchaseItemDoneEvent -= purchaseDone;
        RRTwitter.OnLoginSucceededEvent -= twitterLogin;
        RRTwitter.OnLoginFailedEvent -= loginFailed;
        RRFacebook.OnFacebookLoginSuccessfulEvent    -= facebookLogin;
        RRFacebook.OnFacebookRetrieveEmailSuccessfulEvent -= facebookEmailRetrieved;
        RRIAP.OnProductPurchasedFailEvent -= purchaseFailed;
        RRIAP.OnProductPurchasedCancelEvent -= purchaseCancelled;
        RRIAP.OnProductRestoredEvent -= queryInventorySucceededEvent;
        RRIAP.OnProductRestoreFailedEvent -= queryInventoryFailedEvent;

        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindActiveEvent(OnGamePadOpen);
        RRInput.Instance.UnbindInactiveEvent(OnGamePadClose);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);

        RRInput.Instance.UnbindCancelEvent(OnBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);
    }

    /// <summary>
    /// Ends the restore started in OnRestorePurchases by releasing the input lock and the activity
    /// view. A popup appears only when at least one product was actually restored.
    /// </summary>
    private void queryInventorySucceededEvent(bool aWereProductsRestored) {
        EndPurchase();
        if (aWereProductsRestored) { // only show popup if there was something to restore
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_restore_text"), this);
        }
    }

    /// <summary>
    /// A failed restore only releases the lock; the player sees no message.
    /// </summary>
    private void queryInventoryFailedEvent() {
        EndPurchase();
    }

    /// <summary>
    /// The base may open the gamepad UI only when no popup and no input dialog is active. Otherwise
    /// focus would move underneath the dialog.
    /// </summary>
    protected override void OnGamePadOpen() {
        if (!PopUpController.INSTANCE.IsPopupActive() && !m_inputController.IsActive()) {
            base.OnGamePadOpen();
        }
    }

    /// <summary>
    /// For non-toggle controls the base closes the gamepad UI normally. A language toggle,
    /// recognised by "switchto" in its callback, is closed by the base only when it is not the
    /// current language, so the active language stays highlighted. The tab toggles have no
    /// "switchto" callback and skip the base entirely. Example: focus on FR while EN is active
    /// calls the base, but focus on EN while EN is active does nothing.
    /// </summary>
    protected override void OnGamePadClose() {
        if (CanUseCaurrentNav) {
            var toggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
            if (toggle == null) { // No toggle, proceed as always
                base.OnGamePadClose(); 
            } else
            if (currentNav.callBack.ToLower().Contains("switchto")) {
                if (toggle.name != Language.CurrentLanguage().ToString().ToUpper()) {
                    base.OnGamePadClose();
                }
            }
        }
    }

    /// <summary>
    /// The OK button handler. Sliders ignore it, because they change only with left and right in
    /// OnChangeNavigation. Gesture buttons receive NextItem, which cycles to their next state, and
    /// SetHover. Every other control has its registered callback name dispatched with SendMessage.
    /// </summary>
    void OnItemSelect()
    {
        if (UIManager.instance.m_isXamlOverride || localPopupIsActive || PopUpController.INSTANCE.IsPopupActive()) {
            return;
        }
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            var buttonSlider = currentNav.owner.GetComponent<UISlider>();
            var gesture = currentNav.owner.GetComponent<UIButtonGesture>();
            if (buttonSlider == null) {
                if (gesture) {
                    // On the TV platforms the steering option is not cycled; the locked sound
                    // plays instead.
                    if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV()) {
                        if (gesture.gameObject.name.Contains("UISteeringMid")) {
                            PlaySoundById(UISound.LOCKED_UPGRADE);
                        } else {
                            currentNav.owner.SendMessage("NextItem", SendMessageOptions.DontRequireReceiver);
                            currentNav.owner.SendMessage("SetHover", SendMessageOptions.DontRequireReceiver);
                        }
                    } else {
                        currentNav.owner.SendMessage("NextItem", SendMessageOptions.DontRequireReceiver);
                        currentNav.owner.SendMessage("SetHover", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else {
                    // Dispatches the name given to AddNavButton, such as "OnBack" or
                    // "SwitchToFrench", to a method with that name on this GameObject's
                    // components.
                    SendMessage(currentNav.callBack);
                }
            }
        }
    }

    /// <summary>
    /// Handles a direction press. On a slider, left and right change the value and focus stays put.
    /// Any other direction moves focus to the neighbour GetNavigationObject returns. The old
    /// control is un-highlighted and the new one highlighted, each in the way its control type
    /// needs.
    /// </summary>
    void OnChangeNavigation(RRInput.eInputNavigation direction) {
        if (UIManager.instance.m_isXamlOverride || localPopupIsActive || PopUpController.INSTANCE.IsPopupActive()) {
            return;
        }

        if (CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0) {
            var nextNav = GetNavigationObject	(currentNav.owner, direction);
            var _slider = currentNav.owner.GetComponent<UISlider>();
            if (_slider) {
                if (direction == RRInput.eInputNavigation.Left ||
                    direction == RRInput.eInputNavigation.Right) {
                    if (direction == RRInput.eInputNavigation.Left) {
                        // A step is 0.1 of the slider range, so one Left press from 0.5 requests
                        // 0.4. The release handlers later turn anything below 0.1 into 0.
                        _slider.gameObject.SendMessage("ChangeSliderValueBy", -0.1f, SendMessageOptions.DontRequireReceiver);
                    }
                    else {
                        _slider.gameObject.SendMessage("ChangeSliderValueBy", 0.1f, SendMessageOptions.DontRequireReceiver);
                    }
                    return;
                }               
            }
            if (nextNav != null) {
                var currToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
                var currentSlider = currentNav.owner.GetComponent<UISlider>();
                if (currToggle) {
                    Debug.Log(currentNav.callBack);
                    // When focus leaves a language toggle that is not the current language, that
                    // toggle is switched OFF again, because it was only lit to show focus.
                    if (currentNav.callBack.ToLower().Contains("switchto")) {
                        if (currToggle.name != Language.CurrentLanguage().ToString().ToUpper()) {
                            currToggle.SetToggleState("OFF");
                        }
                    }
                }
                else if (currentSlider) {
                    // A slider shows focus on its child knob, named after the slider with " -
                    // Knob" appended. The knob goes back to NORMAL here and is set to OVER on the
                    // slider that gains focus.
                    GameObject knob = currentNav.owner.transform.Find(currentNav.owner.name + " - Knob").gameObject;
                    knob.GetComponent<UIScrollKnob>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                else {
                    SetUIControlState(currentNav.owner, false);
                }
                currentNav = nextNav;

                var newToggle = currentNav.owner.GetComponent<UIStateToggleBtn>();
                var newSlider = currentNav.owner.GetComponent<UISlider>();
                if (newToggle) {
                    Debug.Log(currentNav.callBack);
                    // A language toggle that gains focus is lit ON. If focus came from the current
                    // language's toggle, that toggle is set ON again, so the selected language
                    // stays marked.
                    if (currentNav.callBack.ToLower().Contains("switchto")) {
                        newToggle.SetToggleState("ON");
                        if (currToggle != null && currToggle.name == Language.CurrentLanguage().ToString().ToUpper()) {
                            currToggle.SetToggleState("ON");
                        }
                    }
                    else if (currToggle) {
                        OnItemSelect();
                    }
                }
                else if (newSlider) {
                    GameObject knob = currentNav.owner.transform.Find(currentNav.owner.name + " - Knob").gameObject;
                    knob.GetComponent<UIScrollKnob>().SetControlState(UIButton.CONTROL_STATE.OVER);
                }
                else {
                    SetUIControlState(currentNav.owner, true);
                }
            }
            else {
                // The control has no neighbour in that direction, so focus stays where it is.
                print("OnChangeNavigation -> " + direction.ToString() + " no Nav!" + currentNav.owner.name);
            }
        }
    }

    /// <summary>
    /// Fills the shared header with the player's cash and name and caches the title text. "N0"
    /// prints the money as a whole number with thousands separators from the current culture, for
    /// example 1234567 as 1,234,567. It runs again after a name change, after a profile reset and
    /// one second after a purchase to refresh these values.
    /// </summary>
    protected override void ConfigProfile() {
        GameObject label = null;
        SpriteText  text  = null;

        label = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
        text = label.GetComponent<SpriteText>();
        text.Text = GameManager.Instance.Player.Money.ToString("N0");

        label = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
        text = label.GetComponent<SpriteText>();
        text.Text = GameManager.Instance.Player.Name;

        m_titleText = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.GetComponent<SpriteText>();
    }

    /// <summary>
    /// The bottom bar keeps only the back arrow; the right arrow is hidden. The four tab toggles
    /// are bound to their tab handlers by name.
    /// </summary>
    void ConfigButtons() {
        GameObject buttonGO = null;
        UIButton buttonComponent = null;

        buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnBack";
        m_backGO = buttonGO;

        buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.Hide(true);

        buttonGO = prefabGO.transform.FindChild("UIButtonLayer/UIAudioBtn").gameObject;
        m_audioBtn = buttonGO.GetComponent<UIStateToggleBtn>();
        m_audioBtn.scriptWithMethodToInvoke = this;
        m_audioBtn.methodToInvoke = "OnAudioSettings";

        buttonGO = prefabGO.transform.FindChild("UIButtonLayer/UIGameProfilesBtn").gameObject;
        m_profileBtn = buttonGO.GetComponent<UIStateToggleBtn>();
        m_profileBtn.scriptWithMethodToInvoke = this;
        m_profileBtn.methodToInvoke = "OnProfile";        

        buttonGO = prefabGO.transform.FindChild("UIButtonLayer/UIGameSettingsBtn").gameObject;
        m_gameBtn = buttonGO.GetComponent<UIStateToggleBtn>();
        m_gameBtn.scriptWithMethodToInvoke = this;
        m_gameBtn.methodToInvoke = "OnGameSettings";

        buttonGO = prefabGO.transform.FindChild("UIButtonLayer/UILanguageBtn").gameObject;
        m_languageBtn = buttonGO.GetComponent<UIStateToggleBtn>();
        m_languageBtn.scriptWithMethodToInvoke = this;
        m_languageBtn.methodToInvoke = "OnLanguageSelection";
    }

    /// <summary>
    /// Re-applies every stored option to its gesture button after a change from outside this
    /// screen, and SetNormal clears any highlight. The null checks cover the leaderboard buttons,
    /// which exist only when the leaderboard layer is shown.
    /// </summary>
    void RefreshGestureButtons() {
        if (m_cameraBtn != null) {
            m_cameraBtn.SetToggleState((int) GAME_SETTINGS.CameraMode);
            m_cameraBtn.SetNormal();
        }
        if (m_difficultyBtn != null) {
            m_difficultyBtn.SetToggleState((int) GAME_SETTINGS.GameDifficulty);
            m_difficultyBtn.SetNormal();
        }
        if (m_sensitivityBtn != null) {
            m_sensitivityBtn.SetToggleState((int) GAME_SETTINGS.SensitivitySettings);
            m_sensitivityBtn.SetNormal();
        }
        if (m_stabilizationBtn != null) {
            m_stabilizationBtn.SetToggleState((int) GAME_SETTINGS.StabilityState);
            m_stabilizationBtn.SetNormal();
        }
        if (m_steeringBtn != null) {
            m_steeringBtn.SetToggleState((int) GAME_SETTINGS.SteeringType);
            m_steeringBtn.SetNormal();
        }
        if (m_unitsBtn != null) {
            m_unitsBtn.SetToggleState((int) GAME_SETTINGS.UnitType);
            m_unitsBtn.SetNormal();
        }
        if (m_autosubmitBtn != null) {
            m_autosubmitBtn.SetToggleState((int) GAME_SETTINGS.LBAutoMode);
            m_autosubmitBtn.SetNormal();
        }
        if (m_leaderboardDefaultBtn != null) {
            m_leaderboardDefaultBtn.SetToggleState((int) GAME_SETTINGS.LBDefaultMode);
            m_leaderboardDefaultBtn.SetNormal();
        }
    }

    /// <summary>
    /// Builds the game-settings panel. Each gesture button gets its labels in enum order, its
    /// handler name and its current index from GAME_SETTINGS. The label counts (4, 3, 5, 2) must
    /// match the modulo in the matching no-argument On*Change method, or cycling would produce
    /// values without a label. The method ends by building the panel's gamepad graph, which also
    /// links into the tab row and into controls of the other panels.
    /// </summary>
    void ConfigGameSettings() {
        GameObject buttonGO = null;
        UIButton buttonComponent = null;

        buttonGO = m_gameSettings.transform.FindChild("UIOptionsLayer/UICameraMid").gameObject;
        m_cameraBtn = buttonGO.GetComponent<UIButtonGesture>();

        // Adds four labels, matching the % 4 in OnCameraModeChange().
        for (int i = 0; i < 4; i++) {
            eCameraMode cameraMOde = (eCameraMode) i;
            m_cameraBtn.AddState(cameraMOde.ToString().ToUpper());
        }
        m_cameraBtn.scriptTocall = this;
        m_cameraBtn.methodTocall = "OnCameraModeChange";
        m_cameraBtn.SetCurrentIndex((int) GAME_SETTINGS.CameraMode);

        buttonGO = m_gameSettings.transform.FindChild("UIOptionsLayer/UIDifficultyMid").gameObject;
        m_difficultyBtn = buttonGO.GetComponent<UIButtonGesture>();

        for (int i = 0; i < 3; i++) {
            eGameDifficulty gameDifficulty = (eGameDifficulty) i;
            m_difficultyBtn.AddState(gameDifficulty.ToString().ToUpper());
        }
        m_difficultyBtn.scriptTocall = this;
        m_difficultyBtn.methodTocall = "OnDifficultyChange";
        m_difficultyBtn.SetCurrentIndex((int) GAME_SETTINGS.GameDifficulty);

        buttonGO = m_gameSettings.transform.FindChild("UIOptionsLayer/UISensitivityMid").gameObject;
        m_sensitivityBtn = buttonGO.GetComponent<UIButtonGesture>();

        for (int i = 0; i < 5; i++) {
            eSensitivitySettings sensitivitySettings = (eSensitivitySettings) i;
            m_sensitivityBtn.AddState(sensitivitySettings.ToString().ToUpper());
        }
        m_sensitivityBtn.scriptTocall = this;
        m_sensitivityBtn.methodTocall = "OnSensitivityChange";
        m_sensitivityBtn.SetCurrentIndex((int) GAME_SETTINGS.SensitivitySettings);

        buttonGO = m_gameSettings.transform.FindChild("UIOptionsLayer/UIStabilizationMid").gameObject;
        m_stabilizationBtn = buttonGO.GetComponent<UIButtonGesture>();
        m_stabilizationBtn.AddState(eActiveState.disabled.ToString().ToUpper());
        m_stabilizationBtn.AddState(eActiveState.enabled.ToString().ToUpper());
        m_stabilizationBtn.scriptTocall = this;
        m_stabilizationBtn.methodTocall = "OnStabilizationChange";
        m_stabilizationBtn.SetCurrentIndex((int) GAME_SETTINGS.StabilityState);

        buttonGO = m_gameSettings.transform.FindChild("UIOptionsLayer/UISteeringMid").gameObject;
        m_steeringBtn = buttonGO.GetComponent<UIButtonGesture>();
        m_steeringBtn.AddState(eSteeringType.accelerometer.ToString().ToUpper());
        m_steeringBtn.AddState(eSteeringType.virtual_wheel.ToString().ToUpper());
        m_steeringBtn.scriptTocall = this;
        m_steeringBtn.methodTocall = "OnSteeringChange";
        m_steeringBtn.SetCurrentIndex((int) GAME_SETTINGS.SteeringType);

        buttonGO = m_gameSettings.transform.FindChild("UIOptionsLayer/UIUnitsMid").gameObject;
        m_unitsBtn = buttonGO.GetComponent<UIButtonGesture>();
        m_unitsBtn.AddState(eSpeedUnit.mph.ToString().ToUpper());
        m_unitsBtn.AddState(eSpeedUnit.kph.ToString().ToUpper());
        m_unitsBtn.scriptTocall = this;
        m_unitsBtn.methodTocall = "OnUnitChange";
        m_unitsBtn.SetCurrentIndex((int) GAME_SETTINGS.UnitType);

        GameObject m_autosubmitBtnNav = null;
        GameObject m_leaderboardDefaultNav = null;
        // The leaderboard options are built only when GameNetwork is not implemented. Otherwise
        // their layer is hidden, and both nav locals and both button fields stay null.
        if (RRPlugins.GetInstance().GameNetwork.IsImplemented()) {
            m_gameSettings.transform.FindChild("UILeaderboardsLayer").gameObject.SetActive(false);
        } else {
            buttonGO = m_gameSettings.transform.FindChild("UILeaderboardsLayer/UIAutoSubmitMid").gameObject;
            m_autosubmitBtn = buttonGO.GetComponent<UIButtonGesture>();
            m_autosubmitBtn.AddState(eActiveState.disabled.ToString().ToUpper());
            m_autosubmitBtn.AddState(eActiveState.enabled.ToString().ToUpper());
            m_autosubmitBtn.scriptTocall = this;
            m_autosubmitBtn.methodTocall = "OnLBAutoModeChange";
            m_autosubmitBtn.SetCurrentIndex((int) GAME_SETTINGS.LBAutoMode);

            m_autosubmitBtnNav = buttonGO;

            buttonGO = m_gameSettings.transform.FindChild("UILeaderboardsLayer/UILeaderboardDefaultMid").gameObject;
            m_leaderboardDefaultBtn = buttonGO.GetComponent<UIButtonGesture>();
            m_leaderboardDefaultBtn.AddState(eLBType.local.ToString().ToUpper());
            m_leaderboardDefaultBtn.AddState(eLBType.online.ToString().ToUpper());
            m_leaderboardDefaultBtn.scriptTocall = this;
            m_leaderboardDefaultBtn.methodTocall = "OnLBTypeChange";
            m_leaderboardDefaultBtn.SetCurrentIndex((int) GAME_SETTINGS.LBDefaultMode);

            m_leaderboardDefaultNav = buttonGO;
        }

        buttonGO = m_gameSettings.transform.FindChild("UIHowToPlayBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnHowtoPlay";

        GameObject howToPlayNav = buttonGO;

        buttonGO = m_gameSettings.transform.FindChild("UITermsBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnTermsSite";

        GameObject termsNav = buttonGO;
        // Terms and our-games are hidden on the TV platforms; SwitchToGameSettings hides them
        // again each time the panel opens.
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV()) {
            termsNav.SetActive(false);
        }

        buttonGO = m_gameSettings.transform.FindChild("UIOurGamesBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnOurGames";

        GameObject ourGamesNav = buttonGO;
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV()) {
            ourGamesNav.SetActive(false);
        }

        // Controls from the other panels are looked up here only so that this panel's graph can
        // point to them, for example from the back button.
        GameObject m_crowdOptNav = m_audioSettings.transform.FindChild("UIAudioLayer/UICrowdOpt").gameObject;
        GameObject m_resetProfileNav = m_profileManager.transform.FindChild("UIGameProgressLayer/UIResetBtn").gameObject;

        GameObject m_languageEN = m_languageSettings.transform.FindChild("EN").gameObject;
        GameObject m_languageFR = m_languageSettings.transform.FindChild("FR").gameObject;
        GameObject m_languageES = m_languageSettings.transform.FindChild("ES").gameObject;

        GameObject m_restoreProfileNav = m_profileManager.transform.FindChild("UIGameProgressLayer/UIRestoreBtn").gameObject;

        // The four arrays read as left, right, up and down neighbours, as the tab row shows:
        // m_audioBtn lists m_gameBtn as left and m_profileBtn as right. Several lists pair a
        // control that may be null or hidden, such as m_leaderboardDefaultNav or the TV-hidden
        // buttons, with another candidate. The string is the callback that OnItemSelect
        // dispatches.
        AddNavButton(m_backGO, null, new GameObject[]{ ourGamesNav, howToPlayNav, m_restoreProfileNav, m_resetProfileNav, m_languageES }, new GameObject[]{ m_difficultyBtn.gameObject }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_gameBtn.gameObject, null, new GameObject[]{ m_audioBtn.gameObject }, null, new GameObject[]{ m_leaderboardDefaultNav, howToPlayNav }, "OnGameSettings", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_audioBtn.gameObject, new GameObject[]{ m_gameBtn.gameObject }, new GameObject[]{ m_profileBtn.gameObject }, null, new GameObject[]{ m_crowdOptNav }, "OnAudioSettings", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_profileBtn.gameObject, new GameObject[]{ m_audioBtn.gameObject }, new GameObject[]{ m_languageBtn.gameObject }, null, new GameObject[]{m_resetProfileNav}, "OnProfile", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageBtn.gameObject, new GameObject[]{ m_profileBtn.gameObject }, null, null, new GameObject[]{ m_languageEN, m_languageFR }, "OnLanguageSelection", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(m_leaderboardDefaultNav, new GameObject[]{ m_steeringBtn.gameObject }, null, new GameObject[]{ m_gameBtn.gameObject }, new GameObject[]{ m_autosubmitBtnNav }, "OnLBTypeChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_autosubmitBtnNav, new GameObject[]{ m_sensitivityBtn.gameObject }, null, new GameObject[]{ m_leaderboardDefaultNav }, new GameObject[]{ howToPlayNav }, "OnLBAutoModeChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(howToPlayNav, new GameObject[]{ m_cameraBtn.gameObject }, null, new GameObject[]{ m_autosubmitBtnNav, m_gameBtn.gameObject }, new GameObject[]{ termsNav, m_backGO }, "OnHowtoPlay", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(termsNav, new GameObject[]{ m_cameraBtn.gameObject }, null, new GameObject[]{ howToPlayNav }, new GameObject[]{ ourGamesNav }, "OnTermsSite", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(ourGamesNav, new GameObject[]{ m_difficultyBtn.gameObject }, null, new GameObject[]{ termsNav, howToPlayNav }, new GameObject[]{ m_backGO }, "OnOurGames", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(m_steeringBtn.gameObject, new GameObject[]{ m_backGO }, new GameObject[]{ m_leaderboardDefaultNav, howToPlayNav }, new GameObject[]{ m_gameBtn.gameObject }, new GameObject[]{ m_sensitivityBtn.gameObject }, "OnSteeringChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_sensitivityBtn.gameObject, new GameObject[]{ m_backGO }, new GameObject[]{ m_autosubmitBtnNav, howToPlayNav }, new GameObject[]{ m_steeringBtn.gameObject }, new GameObject[]{ m_unitsBtn.gameObject }, "OnSensitivityChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_unitsBtn.gameObject, new GameObject[]{ m_backGO }, new GameObject[]{ howToPlayNav }, new GameObject[]{ m_sensitivityBtn.gameObject }, new GameObject[]{ m_cameraBtn.gameObject }, "OnUnitChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_cameraBtn.gameObject, new GameObject[]{ m_backGO }, new GameObject[]{ howToPlayNav }, new GameObject[]{ m_unitsBtn.gameObject }, new GameObject[]{ m_stabilizationBtn.gameObject }, "OnCameraModeChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_stabilizationBtn.gameObject, new GameObject[]{ m_backGO }, new GameObject[]{ ourGamesNav }, new GameObject[]{ m_cameraBtn.gameObject }, new GameObject[]{ m_difficultyBtn.gameObject }, "OnStabilizationChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_difficultyBtn.gameObject, new GameObject[]{ m_backGO }, new GameObject[]{ ourGamesNav }, new GameObject[]{ m_stabilizationBtn.gameObject }, new GameObject[]{ m_backGO }, "OnDifficultyChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    /// <summary>
    /// Builds the audio panel. The two on/off gesture options call their index handlers. Each
    /// slider takes its stored volume as both value and default, plays a sound when a drag begins
    /// and saves only on release, so a volume is written once per drag.
    /// </summary>
    void ConfigAudioSettings() {
        GameObject buttonGO = null;
        UIButtonGesture navButtonComponent = null;
        buttonGO = m_audioSettings.transform.FindChild("UIAudioLayer/UIBOVSoundOpt").gameObject;
        navButtonComponent = buttonGO.GetComponent<UIButtonGesture>();
        navButtonComponent.AddState(eActiveState.disabled.ToString().ToUpper());
        navButtonComponent.AddState(eActiveState.enabled.ToString().ToUpper());
        navButtonComponent.scriptTocall = this;
        navButtonComponent.methodTocall = "OnBOVFxChange";
        navButtonComponent.SetCurrentIndex((int) GAME_SETTINGS.BOVSound);
        
        GameObject m_BOVfxnav = buttonGO;
        
        buttonGO = m_audioSettings.transform.FindChild("UIAudioLayer/UICrowdOpt").gameObject;
        navButtonComponent = buttonGO.GetComponent<UIButtonGesture>();
        navButtonComponent.AddState(eActiveState.disabled.ToString().ToUpper());
        navButtonComponent.AddState(eActiveState.enabled.ToString().ToUpper());
        navButtonComponent.scriptTocall = this;
        navButtonComponent.methodTocall = "OnCrowdChange";
        navButtonComponent.SetCurrentIndex((int) GAME_SETTINGS.CrowSound);
        
        GameObject m_crowdfxnav = buttonGO;
        
        // The own-music button is assigned to the field and to the local at once, because both its
        // handler and the nav graph need it.
        m_useOwnMusic = buttonGO = m_audioSettings.transform.FindChild("UIAudioLayer/UIUseOwnMusicBtn").gameObject;
				        
        stateBtn = buttonGO.GetComponent <UIStateToggleBtn> ();
				        
        toggleBtn = buttonGO.GetComponent <UIToggleExtension> ();

        stateBtn.scriptWithMethodToInvoke = this;
        stateBtn.methodToInvoke = "OnListenToOwnMusic";

        buttonGO = m_audioSettings.transform.FindChild("UIVolumeLayer/UIEngineSoundSlider").gameObject;
        m_engineSlider = buttonGO.GetComponent<UISliderExtention>();
        m_engineSlider.ScriptTocall = this;
        m_engineSlider.CallbackOnBegan = "OnSliderBegan";
        m_engineSlider.CallbackOnRelease = "OnEngineFXValueChange";
        m_engineSlider.Slider.defaultValue = GAME_SETTINGS.EngineFxValue;
        m_engineSlider.Slider.Value = GAME_SETTINGS.EngineFxValue;

        GameObject m_engineNav = buttonGO;
				        
        buttonGO = m_audioSettings.transform.FindChild("UIVolumeLayer/UIMusicSlider").gameObject;
        m_musicSlider = buttonGO.GetComponent<UISliderExtention>();
        m_musicSlider.ScriptTocall = this;
        m_musicSlider.CallbackOnBegan = "OnSliderBegan";
        m_musicSlider.CallbackOnRelease = "OnMusicValueChange";
        m_musicSlider.Slider.defaultValue = GAME_SETTINGS.MusicVolume;
        m_musicSlider.Slider.Value = GAME_SETTINGS.MusicVolume;
        
        GameObject m_musicNav = buttonGO;
        
        buttonGO = m_audioSettings.transform.FindChild("UIVolumeLayer/UISoundFXSlider").gameObject;
        m_sfxSlider = buttonGO.GetComponent<UISliderExtention>();
        m_sfxSlider.ScriptTocall = this;
        m_sfxSlider.CallbackOnBegan = "OnSliderBegan";
        m_sfxSlider.CallbackOnRelease = "OnSoundFXValueChange";
        m_sfxSlider.Slider.defaultValue = GAME_SETTINGS.SoundFxVolume;
        m_sfxSlider.Slider.Value = GAME_SETTINGS.SoundFxVolume;
        
        GameObject m_sfxNav = buttonGO;
        
        // The sliders' callback names are never dispatched by the gamepad, because OnItemSelect
        // ignores sliders. Their values change only through left and right in OnChangeNavigation.
        AddNavButton(m_backGO, null, new GameObject[]{ m_BOVfxnav }, new GameObject[]{ m_engineNav }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_crowdfxnav, new GameObject[]{ m_musicNav }, null, new GameObject[]{ m_audioBtn.gameObject }, new GameObject[]{ m_BOVfxnav }, "OnCrowdChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_BOVfxnav, new GameObject[]{ m_musicNav }, null, new GameObject[]{ m_crowdfxnav }, new GameObject[]{ m_useOwnMusic, m_backGO }, "OnBOVFxChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_useOwnMusic, new GameObject[]{ m_musicNav }, null, new GameObject[]{ m_BOVfxnav }, new GameObject[]{ m_backGO }, "OnListenToOwnMusic", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_musicNav, null, null, new GameObject[]{ m_audioBtn.gameObject }, new GameObject[]{ m_sfxNav }, "OnMusicValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_sfxNav, null, new GameObject[]{ m_useOwnMusic, m_BOVfxnav }, new GameObject[]{ m_musicNav }, new GameObject[]{ m_engineNav }, "OnSoundFXValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_engineNav, null, new GameObject[]{ m_useOwnMusic }, new GameObject[]{ m_sfxNav }, new GameObject[]{ m_backGO }, "OnEngineFXValueChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    /// <summary>
    /// Builds the profile panel: binds the e-mail, Facebook, name, Twitter, reset and restore
    /// buttons, links them into the gamepad graph and fills the name, e-mail and connection texts.
    /// UpdateProfile at the end fills the progress statistics. ResetProfile calls this method again
    /// to show the reset values.
    /// </summary>
    void ConfigProfileManager() {
        GameObject buttonGO = null;
        UIButton buttonComponent = null;
        
        m_emailId = m_profileManager.transform.FindChild("UIEditProfileLayer/UITextLayer/UIEmailAddText").gameObject.GetComponent<SpriteText>();
        m_fbStatus = m_profileManager.transform.FindChild("UIEditProfileLayer/UITextLayer/UIFBStatusText").gameObject.GetComponent<SpriteText>();
        m_nameText = m_profileManager.transform.FindChild("UIEditProfileLayer/UITextLayer/UINameText").gameObject.GetComponent<SpriteText>();
        m_twStatus = m_profileManager.transform.FindChild("UIEditProfileLayer/UITextLayer/UITWStatusText").gameObject.GetComponent<SpriteText>();
        
        buttonGO = m_profileManager.transform.FindChild("UIEditProfileLayer/UIEmailBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnEmail";
        
        GameObject m_emailNav = buttonGO;
        
        buttonGO = m_profileManager.transform.FindChild("UIEditProfileLayer/UIFacebookBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnFaceBook";
        
        GameObject m_facebookNav = buttonGO;
        // The social buttons are hidden only on Google TV. The later checks also hide them when
        // the plugin database has the service disabled.
        if (RREtcetera.IsGoogleTV()) {
            m_facebookNav.SetActive(false);
        }
        
        buttonGO = m_profileManager.transform.FindChild("UIEditProfileLayer/UINameBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnNameChange";
        
        GameObject m_nameNav = buttonGO;
        
        buttonGO = m_profileManager.transform.FindChild("UIEditProfileLayer/UITwitterBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnTwitter";
        
        GameObject m_twitterNav = buttonGO;
        if (RREtcetera.IsGoogleTV()) {
            m_twitterNav.SetActive(false);
        }
        
        buttonGO = m_profileManager.transform.FindChild("UIGameProgressLayer/UIResetBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnRestProfile";
        
        GameObject m_resetNav = buttonGO;
			
        m_restore = buttonGO = m_profileManager.transform.FindChild("UIGameProgressLayer/UIRestoreBtn").gameObject;
        buttonComponent = buttonGO.GetComponent<UIButton>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "OnRestorePurchases";
        
        GameObject m_restorebtnNav = buttonGO;
        
        AddNavButton(m_backGO, null, null, new GameObject[]{ m_twitterNav, m_emailNav }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_emailNav, new GameObject[]{ m_backGO }, new GameObject[]{ m_restorebtnNav, m_resetNav }, new GameObject[]{ m_nameNav }, new GameObject[]{ m_facebookNav, m_twitterNav, m_backGO }, "OnEmail", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_facebookNav, null, new GameObject[]{ m_restorebtnNav, m_resetNav }, new GameObject[]{ m_emailNav }, new GameObject[]{ m_twitterNav }, "OnFaceBook", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_nameNav, new GameObject[]{ m_backGO }, new GameObject[]{ m_restorebtnNav, m_resetNav }, new GameObject[]{ m_profileBtn.gameObject }, new GameObject[]{ m_emailNav }, "OnNameChange", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_twitterNav, new GameObject[]{ m_backGO }, new GameObject[]{ m_restorebtnNav, m_resetNav }, new GameObject[]{ m_facebookNav, m_emailNav }, new GameObject[]{ m_backGO }, "OnTwitter", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_resetNav, new GameObject[]{ m_restorebtnNav, m_twitterNav }, null, new GameObject[]{ m_profileBtn.gameObject }, new GameObject[]{ m_backGO }, "OnRestProfile", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_restorebtnNav, new GameObject[]{ m_twitterNav, m_emailNav }, new GameObject[]{ m_resetNav }, new GameObject[]{ m_profileBtn.gameObject }, new GameObject[]{ m_backGO }, "OnRestorePurchases", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        
        m_nameText.Text = GameManager.Instance.Player.Name.ToUpper();
        
        // An empty e-mail shows the localised hint instead. A longer address is cut to 26
        // characters with "..." added, so a 30-character address shows its first 26 characters and
        // 29 in all.
        string tempEmailText = GameManager.Instance.Player.Email.ToUpper();
        if (tempEmailText == string.Empty) {
            tempEmailText = Language.Get("profile_email_info");
        }
        else if (tempEmailText.Length > 26) {
            tempEmailText = tempEmailText.Substring(0, 26);
            tempEmailText += "...";
        }
        m_emailId.Text = tempEmailText;
        m_fbStatus.Text = Language.Get("text_not_connected");
        // The text starts as not connected and changes only if the Facebook session is valid right
        // now.
        if (RRPlugins.GetInstance().Facebook.IsSessionValid ()) {
            m_fbStatus.Text = Language.Get("text_connected");
        }
        if (!PluginDatabase.Instance.FacebookEnabled) {
            m_fbStatus.Hide(true);
            m_facebookNav.SetActive(false);
        }
        m_twStatus.Text = Language.Get("text_not_connected");
        if (RRPlugins.GetInstance().Twitter.IsLoggedIn ()) {
            m_twStatus.Text = Language.Get("text_connected");
        }
        if (!PluginDatabase.Instance.TwitterEnabled) {
            m_twStatus.Hide(true);
            m_twitterNav.SetActive(false);
        }

        // On Google TV both status texts are hidden whatever the plugin settings say.
        if (RREtcetera.IsGoogleTV()) {
            m_fbStatus.Hide(true);
            m_twStatus.Hide(true);
        }
        UpdateProfile();
    }

    /// <summary>
    /// Binds the ten language toggles by name and builds their grid. Each child GameObject must be
    /// named exactly like its LanguageCode value, because this method, SwitchLanguage and
    /// SwitchToLanguageSelection find the current language's button with
    /// Language.CurrentLanguage().ToString(). The last step lights that button and hovers it.
    /// </summary>
    void ConfigLanguage() {

        GameObject buttonGO = null;
        UIStateToggleBtn buttonComponent = null;

        buttonGO = m_languageSettings.transform.FindChild("RU").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToRussian";

        GameObject m_languageRU = buttonGO;

        buttonGO = m_languageSettings.transform.FindChild("ZH").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToChinese";

        GameObject m_languageZH = buttonGO;

        buttonGO = m_languageSettings.transform.FindChild("DE").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToGerman";

        GameObject m_languageDE = buttonGO;

        buttonGO = m_languageSettings.transform.FindChild("EN").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToEnglish";
        
        GameObject m_languageEN = buttonGO;
        
        buttonGO = m_languageSettings.transform.FindChild("ES").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToEspano";
        
        GameObject m_languageES = buttonGO;
        
        buttonGO = m_languageSettings.transform.FindChild("FR").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToFrench";
        
        GameObject m_languageFR = buttonGO;
        
        buttonGO = m_languageSettings.transform.FindChild("IT").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToItalian";
        
        GameObject m_languageIT = buttonGO;
        
        buttonGO = m_languageSettings.transform.FindChild("JA").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToJap";
        
        GameObject m_languageJA = buttonGO;
        
        buttonGO = m_languageSettings.transform.FindChild("KO").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToKorean";
        
        GameObject m_languageKO = buttonGO;
        
        buttonGO = m_languageSettings.transform.FindChild("PT").gameObject;
        buttonComponent = buttonGO.GetComponent<UIStateToggleBtn>();
        buttonComponent.scriptWithMethodToInvoke = this;
        buttonComponent.methodToInvoke = "SwitchToPortugues";
        
        GameObject m_languagePT = buttonGO;

        AddNavButton(m_backGO, null, null, new GameObject[]{ m_languageZH }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageEN, new GameObject[]{ m_backGO }, new GameObject[]{ m_languageFR }, new GameObject[]{ m_languageBtn.gameObject }, new GameObject[]{ m_languageDE }, "SwitchToEnglish", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageFR, new GameObject[]{ m_languageEN }, null, new GameObject[]{ m_languageBtn.gameObject }, new GameObject[]{ m_languageES }, "SwitchToFrench", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageES, new GameObject[]{ m_languageDE }, null, new GameObject[]{ m_languageFR }, new GameObject[]{ m_languageRU }, "SwitchToEspano", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageDE, new GameObject[]{ m_backGO }, new GameObject[]{ m_languageES }, new GameObject[]{ m_languageEN }, new GameObject[]{ m_languageIT }, "SwitchToGerman", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageRU, new GameObject[]{ m_languageIT }, null, new GameObject[]{ m_languageES }, new GameObject[]{ m_languageKO }, "SwitchToRussian", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageIT, new GameObject[]{ m_backGO }, new GameObject[]{ m_languageRU }, new GameObject[]{ m_languageDE }, new GameObject[]{ m_languagePT }, "SwitchToItalian", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageKO, new GameObject[]{ m_languagePT }, null, new GameObject[]{ m_languageRU }, new GameObject[]{ m_languageJA }, "SwitchToKorean", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languagePT, new GameObject[]{ m_backGO }, new GameObject[]{ m_languageKO }, new GameObject[]{ m_languageIT }, new GameObject[]{ m_languageZH }, "SwitchToPortugues", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageZH, new GameObject[]{ m_backGO }, new GameObject[]{ m_languageJA }, new GameObject[]{ m_languagePT }, new GameObject[]{ m_backGO }, "SwitchToChinese", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(m_languageJA, new GameObject[]{ m_languageZH }, null, new GameObject[]{ m_languageKO }, new GameObject[]{ m_backGO }, "SwitchToJap", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        GameObject currentLanguageBtn = m_languageSettings.transform.FindChild(Language.CurrentLanguage().ToString().ToUpper()).gameObject;
        buttonComponent = currentLanguageBtn.GetComponent<UIStateToggleBtn>();
        buttonComponent.SetToggleState("ON");
        UIToggleExtension toggleExtension = currentLanguageBtn.GetComponent<UIToggleExtension>();
        toggleExtension.SetHover();
    }
    
    /// <summary>
    /// Back and cancel are handled in a fixed order. An open info popup is closed as done and any
    /// other popup is cancelled. Otherwise an open input dialog is cancelled. Only with neither
    /// open does the screen return to the main menu.
    /// </summary>
    void OnBack() {
        if (PopUpController.INSTANCE.IsPopupActive()) {
            switch (PopUpController.INSTANCE.currentPopUp) {
            case PopupType.InfoPopup:
                PopUpController.INSTANCE.OnDone();
                break;
            default:
                PopUpController.INSTANCE.OnCancel();
                break;
            }
        }
        else if (m_inputController.IsActive()) {
            m_inputController.OnCancel();
        }
        else if (!PopUpController.INSTANCE.IsPopupActive()) {
            PlaySoundById(UISound.BACK_SOUND);
            StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
        }
        else
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
    }

    /// <summary>
    /// Leaves for the main menu with the selection sound, without the popup checks that OnBack
    /// makes.
    /// </summary>
    void OnContinue() {
        PlaySoundById(UISound.SELECTION_SOUND);
        StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
    }

    /// <summary>
    /// Pressing the active tab again sets its toggle back to ON, so the active tab never shows as
    /// OFF. Any other tab switches panel through SyncSettingsState.
    /// </summary>
    void OnAudioSettings() {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eOptionState.AudioSettingsState) {
            SyncSettingsState(eOptionState.AudioSettingsState);
        }
        else {
            m_audioBtn.SetToggleState("ON");
        }
    }

    void OnProfile() {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eOptionState.ProfileState) {
            SyncSettingsState(eOptionState.ProfileState);
        }
        else {
            m_profileBtn.SetToggleState("ON");
        }
    }

    /// <summary>
    /// Besides switching tabs, shows the one-time settings tip if it has not been shown yet.
    /// </summary>
    void OnGameSettings() {
        if (GAME_SETTINGS.ShowSettingsTip == 0) {
            ShowTutorialPopup();
        }

        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eOptionState.GameSettingsState) {
            SyncSettingsState(eOptionState.GameSettingsState);
        }
        else {
            m_gameBtn.SetToggleState("ON");
        }
    }

    void OnLanguageSelection() {
        PlaySoundById(UISound.NAVIGATION_SOUND);
        if (m_currentState != eOptionState.LanguageState) {
            SyncSettingsState(eOptionState.LanguageState);
        }
        else {
            m_languageBtn.SetToggleState("ON");
        }
    }

    /// <summary>
    /// Cycles to the next camera mode with wrap-around: mode 3 gives (3 + 1) % 4 = 0, then it calls
    /// the index overload.
    /// </summary>
    void OnCameraModeChange() {
        OnCameraModeChange(((int)GAME_SETTINGS.CameraMode + 1) % 4);
    }

    /// <summary>
    /// Index overload, named as the gesture button's methodTocall. It stores the mode and logs the
    /// enum name as the value of the camera-mode analytics key.
    /// </summary>
    void OnCameraModeChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.CameraMode = (eCameraMode) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.CameraMode.ToString(), GAME_SETTINGS.CameraMode.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    /// <summary>
    /// Three difficulties, so 2 wraps to (2 + 1) % 3 = 0.
    /// </summary>
    void OnDifficultyChange() {
        OnDifficultyChange(((int)GAME_SETTINGS.GameDifficulty + 1) % 3);
    }

    void OnDifficultyChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.GameDifficulty = (eGameDifficulty) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.DifficultySettings.ToString(), GAME_SETTINGS.GameDifficulty.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    /// <summary>
    /// Five sensitivity levels: 4 wraps to 0 and every other value moves up by one.
    /// </summary>
    void OnSensitivityChange() {
        OnSensitivityChange(((int)GAME_SETTINGS.SensitivitySettings + 1) % 5);
    }

    void OnSensitivityChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.SensitivitySettings = (eSensitivitySettings) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.SteeringSensitivity.ToString(), GAME_SETTINGS.SensitivitySettings.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    /// <summary>
    /// With two states the modulo toggles between 0 and 1; steering, units and both leaderboard
    /// options below cycle the same way.
    /// </summary>
    void OnStabilizationChange() {
        OnStabilizationChange(((int)GAME_SETTINGS.StabilityState + 1) % 2);
    }

    void OnStabilizationChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.StabilityState = (eActiveState) index;

        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.StabilizationSettings.ToString(), GAME_SETTINGS.StabilityState.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    void OnSteeringChange() {
        OnSteeringChange(((int)GAME_SETTINGS.SteeringType + 1) % 2);
    }

    /// <summary>
    /// Besides the steering type, sets GAME_SETTINGS.ResetUILayout to 1 on every change.
    /// </summary>
    void OnSteeringChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.SteeringType = (eSteeringType) index;
        GAME_SETTINGS.ResetUILayout = 1;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.SteeringType.ToString(), GAME_SETTINGS.SteeringType.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    void OnUnitChange() {
        OnUnitChange(((int)GAME_SETTINGS.UnitType + 1) % 2);
    }

    void OnUnitChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.UnitType = (eSpeedUnit) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();   
        flurryParams.Add(eLocalyticsKey.UnitType.ToString(), GAME_SETTINGS.UnitType.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    void OnLBAutoModeChange() {
        OnLBAutoModeChange(((int)GAME_SETTINGS.LBAutoMode + 1) % 2);
    }

    void OnLBAutoModeChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.LBAutoMode = (eActiveState) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.AutoSubmitState.ToString(), GAME_SETTINGS.LBAutoMode.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    void OnLBTypeChange() {
        OnLBTypeChange(((int)GAME_SETTINGS.LBDefaultMode + 1) % 2);
    }

    void OnLBTypeChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.LBDefaultMode = (eLBType) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.LBDefaultMode.ToString(), GAME_SETTINGS.LBDefaultMode.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
    }

    /// <summary>
    /// Logs the analytics event, then asks for confirmation. Only the yes answer calls
    /// OnOpenTutorial, by name.
    /// </summary>
    void OnHowtoPlay() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.HowToplay.ToString(), "HowToplay");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);

        PlaySoundById(UISound.EXTRA_SOUND);
        PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_tutorial_title"), Language.Get("text_tutorial_info"), this, "OnOpenTutorial");
    }

    /// <summary>
    /// The current scene name is saved in TutorialController.LOADED_FROM and the play mode is
    /// switched before the tutorial scene loads.
    /// </summary>
    void OnOpenTutorial() {
        PlaySoundById(UISound.SELECTION_SOUND);

        TutorialController.LOADED_FROM = Application.loadedLevelName;
        GameManager.Instance.PlayMode = ePlayMode.playmode_tutorial;

        StartCoroutine(LoadLevelByName(eGameState.gamestate_tutorial));
    }

    /// <summary>
    /// Stores the terms address in url, then a yes/no popup calls OpenURL on confirm. The
    /// tutorial-tip and our-games popups share this url field with OnOurGames.
    /// </summary>
    void OnTermsSite() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.TermsURL.ToString(), "terms");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Terms.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
        url = "http://en.gamestudio.example/terms/";
        PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenURL");
    }

    /// <summary>
    /// Same pattern as OnTermsSite, but with a confirm popup and the address from
    /// RRCONST.RRPanelURL.
    /// </summary>
    void OnOurGames() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.OurGames.ToString(), "OurGames");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Main.ToString(), flurryParams);
        PlaySoundById(UISound.EXTRA_SOUND);
        url = RRCONST.RRPanelURL;
        PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("pause_confirm"), Language.Get("text_leave_game"), this, "OpenURL");
    }

    void OpenURL() {
        Application.OpenURL(url);
    }

    /// <summary>
    /// The audio on/off options have only index handlers. Gesture buttons pass the chosen index,
    /// and OK on the gamepad sends NextItem to the button itself.
    /// </summary>
    void OnBOVFxChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.BOVSound = (eActiveState) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.BOVState.ToString(), GAME_SETTINGS.BOVSound.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Audio.ToString(), flurryParams);
    }

    void OnCommmentChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.CommentrySound = (eActiveState) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.CommmentState.ToString(), GAME_SETTINGS.CommentrySound.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Audio.ToString(), flurryParams);
    }

    void OnCrowdChange(int index) {
        PlaySoundById(UISound.TOGGLE_SOUND);
        GAME_SETTINGS.CrowSound = (eActiveState) index;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();   
        flurryParams.Add(eLocalyticsKey.CrowdState.ToString(), GAME_SETTINGS.CrowSound.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Audio.ToString(), flurryParams);
    }

    /// <summary>
    /// Only gives audio feedback when a drag starts; the value is stored by the release handler.
    /// </summary>
    void OnSliderBegan(float value) {
        PlaySoundById(UISound.SLIDER_CHANGE);
    }

    /// <summary>
    /// Any release below 0.1 is stored as exactly 0, which also absorbs the float remainder left by
    /// repeated 0.1 steps. 0.05 is saved as 0, and 0.1 or more is saved unchanged.
    /// </summary>
    void OnEngineFXValueChange(float value) {
        GAME_SETTINGS.EngineFxValue = (value < 0.1f) ? 0 : value;
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.EngineFXState.ToString(), GAME_SETTINGS.EngineFxValue.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Audio.ToString(), flurryParams);
    }

    /// <summary>
    /// Music is the only volume applied at once, through AdjustUIMusicVolume. Sound effects are
    /// only stored.
    /// </summary>
    void OnMusicValueChange(float value) {
        Debug.Log(value);
        GAME_SETTINGS.MusicVolume = (value < 0.1f) ? 0 : value;
        UISoundController.Instance.AdjustUIMusicVolume(false);
    }

    void OnSoundFXValueChange(float value) {
        GAME_SETTINGS.SoundFxVolume = (value < 0.1f) ? 0 : value;
    }

    /// <summary>
    /// Only logs the selection and plays a sound; no music setting changes here.
    /// </summary>
    void OnListenToOwnMusic() {
        
        
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.UseOwnMusic.ToString(),"UseOwnMusic_Selected");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.Settings_Audio.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
    }

    void mediaPlayerFinished(int count) {
    }

    void mediaPlayerCancelled() {
    }

    /// <summary>
    /// The Switch* wrappers exist so the language buttons and nav entries can name a parameterless
    /// method. Each passes its LanguageCode to SwitchLanguage.
    /// </summary>
    void SwitchToRussian() {
        SwitchLanguage( LanguageCode.ru );
    }

    void SwitchToChinese() {
        SwitchLanguage(LanguageCode.zh );
    }

    void SwitchToGerman(){
        SwitchLanguage(LanguageCode.de );
    }

    void SwitchToEnglish() {
        SwitchLanguage( LanguageCode.en );
    }

    void SwitchToEspano() {
        SwitchLanguage(LanguageCode.es );
    }

    void SwitchToFrench() {
        SwitchLanguage( LanguageCode.fr );
    }

    void SwitchToItalian() {
        SwitchLanguage( LanguageCode.it );
    }

    void SwitchToJap() {
        SwitchLanguage( LanguageCode.ja );
    }

    void SwitchToKorean() {
        SwitchLanguage( LanguageCode.ko );
    }

    void SwitchToPortugues() {
        SwitchLanguage(LanguageCode.pt );
    }

    /// <summary>
    /// Choosing the language already in use sets its button ON again and changes nothing else.
    /// Otherwise the old button is reset and the language switched and saved. The unit type is
    /// reset to the language's default, the new button hovered and RRCore notified. The options
    /// scene then reloads so every text is built again. Example: EN active and FR pressed turns EN
    /// OFF, switches to FR and reloads with the language tab forced open.
    /// </summary>
    void SwitchLanguage(LanguageCode code) {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.SelectedLanguage.ToString(), code.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.LanguageSettings.ToString(), flurryParams);
        
        PlaySoundById(UISound.TOGGLE_SOUND);
        
        GameObject languageBtn = m_languageSettings.transform.FindChild(Language.CurrentLanguage().ToString().ToUpper()).gameObject;
        
        UIStateToggleBtn buttonComponent = languageBtn.GetComponent<UIStateToggleBtn>();
        UIToggleExtension toggleExtension = languageBtn.GetComponent<UIToggleExtension>();
        
        
        
        if (Language.CurrentLanguage() != code) {
            buttonComponent.SetToggleState("OFF");
            toggleExtension.SetNormal();
            Language.SwitchLanguage(code);
            GAME_SETTINGS.Language = code;
            
            // Overwrites any unit choice the player made with the default that GAME_SETTINGS gives
            // for the new language.
            GAME_SETTINGS.UnitType = GAME_SETTINGS.GetUnitTypeLanguage();
            
            languageBtn = m_languageSettings.transform.FindChild(Language.CurrentLanguage().ToString().ToUpper()).gameObject;
            buttonComponent = languageBtn.GetComponent<UIStateToggleBtn>();
            toggleExtension = languageBtn.GetComponent<UIToggleExtension>();
            toggleExtension.SetHover();
            
            RRCore.Instance.OnLanguageChange();
            
            ReloadLanguagePrefabs();
        } else {
            buttonComponent.SetToggleState("ON");
            toggleExtension.SetHover();
        }
    }

    /// <summary>
    /// Static so that it survives the scene reload started by ReloadLanguagePrefabs; Initialize
    /// reads it and clears it.
    /// </summary>
    private static bool m_forceLanguageSelectTab = false;

    /// <summary>
    /// Sets the flag before the reload, remakes the popup prefab through PopUpController and
    /// reloads this options scene, whose Initialize then opens the language tab.
    /// </summary>
    private void ReloadLanguagePrefabs() {
        m_forceLanguageSelectTab = true;
        PopUpController.INSTANCE.RemakePrefab();
        StartCoroutine(LoadLevelByName(eGameState.gamestate_game_options));
    }

    /// <summary>
    /// Opens the name dialog. A current name that fails IsValidPlayerName starts the field empty,
    /// and input is capped at PLAYER_NAME_MAX_CHARS. Confirm and cancel return through the named
    /// methods.
    /// </summary>
    void OnNameChange() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.ProfileRename.ToString(), "Rename");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.ProfileSettings.ToString(), flurryParams);

        PlaySoundById(UISound.EXTRA_SOUND);
        
        m_inputController.descText = Language.Get("profile_enter_name");
        m_inputController.titleText = Language.Get("profile_name_title");
        m_inputController.defaultText = !PlayerProfile.IsValidPlayerName(GameManager.Instance.Player.Name) ? string.Empty : GameManager.Instance.Player.Name;
        
        m_inputController.scriptToInvoke = this;
        m_inputController.cancelMethod = "OnNameEditCancel";
        m_inputController.confirmMethod = "OnNameEditConfirm";
        m_inputController.characterLimit = PLAYER_NAME_MAX_CHARS;
        m_inputController.anchor = SpriteText.Anchor_Pos.Middle_Center;
        m_inputController.ShowInputHandler(Language.Get("cancel"), Language.Get("confirm"));
    }

    /// <summary>
    /// Opens the e-mail dialog with the stored address, a 100-character limit and left-aligned
    /// text. Its result goes to OnEmailEditConfirm.
    /// </summary>
    void OnEmail() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.EmailChanges.ToString(), "Email");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.ProfileSettings.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
        
        m_inputController.descText = Language.Get("profile_email_desc");
        m_inputController.titleText = Language.Get("profile_email_title");
        m_inputController.defaultText = GameManager.Instance.Player.Email;
        m_inputController.scriptToInvoke = this;
        m_inputController.cancelMethod = "OnEmailEditCancel";
        m_inputController.confirmMethod = "OnEmailEditConfirm";
        m_inputController.characterLimit = 100;
        m_inputController.anchor = SpriteText.Anchor_Pos.Middle_Left;
        m_inputController.ShowInputHandler(Language.Get("cancel"), Language.Get("confirm"));
    }

    /// <summary>
    /// A null or empty error counts as success; only then is fbEmail copied to the player. Errors
    /// are only logged.
    /// </summary>
    private void UpdateFBCallback(sServerResponse serverResp) {
        Debug.Log(serverResp.m_responseTime);
        
        WWW www = serverResp.m_requestedWWW;
        if (www.error == null || www.error == String.Empty) {
            GameManager.Instance.Player.FBemail = fbEmail;
        } else {
            Debug.Log("ERROR:\n-------------------------\n" + www.error);
        }
    }

    /// <summary>
    /// Works as a toggle: a valid session is logged out at once, otherwise a login is requested
    /// with the email read permission. The success event leads to facebookLogin. Analytics is
    /// logged before the reachability check, so offline taps are counted too; offline, only a
    /// warning popup appears.
    /// </summary>
    void OnFaceBook() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.SocialConnection.ToString(), eLocalyticsKey.FacebookConnected.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.ProfileSettings.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
        
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"));
            return;
        }
        
        if (RRPlugins.GetInstance().Facebook.IsSessionValid()) {
            RRPlugins.GetInstance().Facebook.Logout();
            m_fbStatus.Text = Language.Get("text_not_connected");
        }
        else {
            string[] readPermissions = new string[] { "email" };
            RRPlugins.GetInstance().Facebook.LoginWithReadPermissions(readPermissions);
        }
    }

    void loginFailedEvent(P31Error error) {
        Debug.Log("Facebook login failed: " + error);
        m_fbStatus.Text = Language.Get("text_not_connected");
    }

    /// <summary>
    /// After login, marks the status connected and asks for the account e-mail, which arrives in
    /// facebookEmailRetrieved.
    /// </summary>
    void facebookLogin() {
        m_fbStatus.Text = Language.Get("text_connected");
        RRPlugins.GetInstance().Facebook.RetrieveFacebookEmail();
    }

    /// <summary>
    /// An empty or null address is ignored. Otherwise only the Facebook field is filled and the
    /// regular e-mail field is left empty, and UpdateFBCallback handles the reply.
    /// </summary>
    void facebookEmailRetrieved(string aEmail) {
        if (!string.IsNullOrEmpty(aEmail)) {
            fbEmail = aEmail;
            string content = FormatEmailData(string.Empty, aEmail);
            ServerManager.INSTANCE.UpdateEmail(content, UpdateFBCallback, KEYS.EMAIL_URL_LIVE, "YOUR_EMAIL_SERVICE_KEY", "YOUR_EMAIL_SERVICE_PASSWORD");
        }
    }
    
    private void reauthorizationSucceededEvent() {
        Debug.Log("reauthorizationSucceededEvent");
    }
    
    private void reauthorizationFailedEvent(P31Error error) {
        Debug.Log("reauthorizationFailedEvent: " + error);
    }

    /// <summary>
    /// Same toggle pattern as OnFaceBook: logs out if logged in, otherwise starts a login whose
    /// outcome arrives in twitterLogin or loginFailed.
    /// </summary>
    void OnTwitter() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.SocialConnection.ToString(), eLocalyticsKey.TwitterConnected.ToString());
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.ProfileSettings.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
        
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"));
            return;
        }
        
        if (RRPlugins.GetInstance().Twitter.IsLoggedIn()) {
            RRPlugins.GetInstance().Twitter.Logout();
            m_twStatus.Text = Language.Get("text_not_connected");
        }
        else {
            RRPlugins.GetInstance().Twitter.Login();
        }
    }

    void twitterLogin(string username) {
        m_twStatus.Text = Language.Get("text_connected");
    }

    void loginFailed(string error) {
        m_twStatus.Text = Language.Get("text_not_connected");
    }

    /// <summary>
    /// Only opens a confirmation; the reset itself happens when the confirm popup calls
    /// ResetProfile by name.
    /// </summary>
    void OnRestProfile() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.ResetProfile.ToString(), "ResetProfile");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.ProfileSettings.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
        PopUpController.INSTANCE.ShowConfirmPopup(Language.Get("text_reset_data"), Language.Get("text_reset_profile").ToUpper(), this, "ResetProfile");
    }

    /// <summary>
    /// StartPurchase runs before RestoreIAP so input is locked before any restore result event can
    /// arrive.
    /// </summary>
    void OnRestorePurchases() {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();
        flurryParams.Add(eLocalyticsKey.RestoreIAP.ToString(), "RestoreIAP");
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.ProfileSettings.ToString(), flurryParams);
        
        PlaySoundById(UISound.EXTRA_SOUND);
        StartPurchase();
        PluginsController.INSTANCE.RestoreIAP();
    }

    /// <summary>
    /// Locks input and shows the activity view. CancelInvoke drops any timeout still pending from
    /// an earlier call, so that timeout cannot end this one early. The new timeout calls
    /// EndPurchase after CONST.IAP_TIME_OUT, which releases the lock even if no result event ever
    /// arrives.
    /// </summary>
    void StartPurchase() {
        UIManager.instance.LockInput();
        CancelInvoke("EndPurchase");
        Invoke("EndPurchase", CONST.IAP_TIME_OUT);
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 10);
    }

    /// <summary>
    /// The reverse of StartPurchase. Every result handler and the timeout call it.
    /// </summary>
    void EndPurchase() {
        UIManager.instance.ClearInputLock();
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false);
    }

    /// <summary>
    /// Releases the lock now and refreshes the header one second later through Invoke, so the cash
    /// shown is read after that delay.
    /// </summary>
    void purchaseSuccessful(string productIdentifier, int quantity) {
        Invoke("ConfigProfile", 1.0f);
        EndPurchase();
    }

    void purchaseFailed() {
        EndPurchase();
    }

    void purchaseCancelled() {
        EndPurchase();
    }

    private void purchaseSucceededEvent(string productId, string developerPayload) {
        Debug.Log("purchaseSucceededEvent: " + productId + ", payload: " + developerPayload);
        purchaseSuccessful(productId, 1);
    }

    private void purchaseCancelledEvent(string productId, string developerPayload) {
        Debug.Log("purchaseCancelledEvent: " + productId + ", payload: " + developerPayload);
        EndPurchase();
    }

    private void purchaseFailedEvent(string productId, string developerPayload) {
        Debug.Log("purchaseFailedEvent: " + productId + ", payload: " + developerPayload);
        EndPurchase();
    }

    /// <summary>
    /// Bound to IAPController.purchaseItemDoneEvent. Every completed purchase is handled as one
    /// item.
    /// </summary>
    private void purchaseDone(string productId) {
        purchaseSuccessful(productId, 1);
    }

    void OnNameEditCancel() {
    }

    /// <summary>
    /// The name is first passed through GameUtil.ValidateName. It is accepted only if it is
    /// non-empty and its trimmed, upper-cased form passes IsValidPlayerName. The validated text is
    /// stored as it is, without trimming. A rejected name shows an info popup and leaves the old
    /// name in place.
    /// </summary>
    void OnNameEditConfirm(string name) {
        name = GameUtil.ValidateName(name);
        if (!string.IsNullOrEmpty(name) && PlayerProfile.IsValidPlayerName(name.Trim().ToUpper())) {
            GameManager.Instance.Player.Name = name;
            ConfigProfile();
            m_nameText.Text = GameManager.Instance.Player.Name;
        }
        else {
            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("profile_name_title"), Language.Get("text_not_valid_name"), this);
        }
    }

    /// <summary>
    /// Runs after a popup closes, and 0.1 s after the input dialog closes. Focus is restored only
    /// when a controller is active: to the control saved in OnPopupOpen, or to the next available
    /// one if nothing was saved.
    /// </summary>
    void OnPopupDone() {
        if (RRInput.AnyActiveController()) {
            if (m_lastSelectedNav != null) {
                SetNavBy(m_lastSelectedNav.owner);
            }
            else {
                FindNextNav();
            }
        }
    }

    /// <summary>
    /// Blocks the base search for a new focus while any popup, the input dialog's local flag or the
    /// XAML override is active.
    /// </summary>
    protected override void FindNextNav() {
        if (UIManager.instance.m_isXamlOverride || localPopupIsActive || PopUpController.INSTANCE.IsPopupActive()) {
            return;
        }
        base.FindNextNav();
    }

    /// <summary>
    /// Bound to both popup and input-dialog open events. It saves the focused control for
    /// OnPopupDone, then removes the highlight.
    /// </summary>
    void OnPopupOpen() {
        m_lastSelectedNav = currentNav;
        ItemDeselect();
    }

    void OnInputDone() {
        Invoke("OnPopupDone", 0.1f);
    }

    void OnEmailEditCancel() {
    }

    void OnEmailEditConfirm(string email) {
        if (email.EndsWith("|")) {
            email = email.Substring(0, email.Length - 1);
        }
        print("Email: " + email);
        
        bool valid = GameUtil.IsValidEmail(email);
        if (valid) {
            GameManager.Instance.Player.Email = email;
            
            string content = FormatEmailData(email.ToLower(), string.Empty);
            ServerManager.INSTANCE.UpdateEmail(content, null, KEYS.EMAIL_URL_LIVE, "YOUR_EMAIL_SERVICE_KEY", "YOUR_EMAIL_SERVICE_PASSWORD");
            
            if (email.Length > 26) {
                email = email.Substring(0, 26);
                email += "...";
            }
            
            m_emailId.Text = email.ToUpper();
        }
        else {
            PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("text_invalid"), Language.Get("text_invalid_email"), this, "OnEmail");
        }
    }

    /// <summary>
    /// After Player.Reset, the panels are configured again so their controls and texts read the
    /// reset values, and the music volume is applied again. Network achievements are reset only
    /// when GameNetwork is authenticated. Finally GAME_SETTINGS.Language is set to the language in
    /// use, so the saved language matches the one the screen is showing.
    /// </summary>
    void ResetProfile() {
        
        PlaySoundById(UISound.EXTRA_SOUND);
        
        GameManager.Instance.Player.Reset();
        
        ConfigProfile();
        ConfigGameSettings();
        ConfigAudioSettings();
        ConfigProfileManager();
        
        UISoundController.Instance.AdjustUIMusicVolume(false);
        
        UpdateProfile();
        
        //Reset achievements
        if (RRPlugins.GetInstance().GameNetwork.IsAuthenticated()) {
            RRPlugins.GetInstance().GameNetwork.ResetAchievements();
        }
        
        GAME_SETTINGS.Language = Language.CurrentLanguage();
    }

    /// <summary>
    /// Opens the game tab first. With a controller active, it then lets the base pick the first
    /// focusable control.
    /// </summary>
    void InitialSimulation() {
        SyncSettingsState(eOptionState.GameSettingsState);
        if (RRInput.AnyActiveController()) {
            FindNextNav();
        }
    }

    /// <summary>
    /// Sets all four tab toggles so that only the chosen one is ON, shows its panel and sets the
    /// localised title. m_currentState is assigned after the switch, so a state outside the four
    /// cases is recorded without any toggle or panel changing.
    /// </summary>
    void SyncSettingsState(eOptionState state) {
        switch (state) {
        case eOptionState.GameSettingsState:
            state = eOptionState.GameSettingsState;
            m_gameBtn.SetToggleState("ON");
            m_audioBtn.SetToggleState("OFF");
            m_profileBtn.SetToggleState("OFF");
            m_languageBtn.SetToggleState("OFF");
            SwitchToGameSettings();
            m_titleText.Text = Language.Get("game_settings");
            break;
        case eOptionState.AudioSettingsState:
            state = eOptionState.AudioSettingsState;
            m_gameBtn.SetToggleState("OFF");
            m_audioBtn.SetToggleState("ON");
            m_profileBtn.SetToggleState("OFF");
            m_languageBtn.SetToggleState("OFF");
            SwitchToAudioSettings();
            m_titleText.Text = Language.Get("option_audio_settings");
            break;
        case eOptionState.ProfileState:
            state = eOptionState.ProfileState;
            m_gameBtn.SetToggleState("OFF");
            m_audioBtn.SetToggleState("OFF");
            m_profileBtn.SetToggleState("ON");
            m_languageBtn.SetToggleState("OFF");
            SwitchToProfile();
            m_titleText.Text = Language.Get("text_profile_manager");
            break;
        case eOptionState.LanguageState:
            state = eOptionState.LanguageState;
            m_gameBtn.SetToggleState("OFF");
            m_audioBtn.SetToggleState("OFF");
            m_profileBtn.SetToggleState("OFF");
            m_languageBtn.SetToggleState("ON");
            SwitchToLanguageSelection();
            m_titleText.Text = Language.Get("text_language_selection");
            break;
        }
        m_currentState = state;
    }

    /// <summary>
    /// With a controller active, focus goes to the game tab button. The TV-only hiding of terms and
    /// our-games is repeated here because the panel is reactivated on every visit.
    /// </summary>
    void SwitchToGameSettings() {
        m_gameSettings.SetActive(true);
        m_audioSettings.SetActive(false);
        m_profileManager.SetActive(false);
        m_languageSettings.SetActive(false);
        if (RRInput.AnyActiveController()) {
            PushNavBy(m_gameBtn.gameObject);
        }
        if (RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV()) {
            m_gameSettings.transform.FindChild("UIOurGamesBtn").gameObject.SetActive(false);
            
            m_gameSettings.transform.FindChild("UITermsBtn").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The own-music button is found and deactivated again each time the audio panel opens.
    /// </summary>
    void SwitchToAudioSettings() {
        m_gameSettings.SetActive(false);
        m_audioSettings.SetActive(true);
        m_profileManager.SetActive(false);
        m_languageSettings.SetActive(false);
        m_audioSettings.transform.FindChild("UIAudioLayer/UIUseOwnMusicBtn").gameObject.SetActive(false);
        if (RRInput.AnyActiveController()) {
            PushNavBy(m_audioBtn.gameObject);
        }
    }

    void SwitchToProfile() {
        m_gameSettings.SetActive(false);
        m_audioSettings.SetActive(false);
        m_profileManager.SetActive(true);
        m_languageSettings.SetActive(false);
        if (RRInput.AnyActiveController()) {
            PushNavBy(m_profileBtn.gameObject);
        }
    }

    /// <summary>
    /// Hides all four panels and shows nothing in their place.
    /// </summary>
    void SwitchToCredits() {
        m_gameSettings.SetActive(false);
        m_audioSettings.SetActive(false);
        m_profileManager.SetActive(false);
        m_languageSettings.SetActive(false);
    }

    /// <summary>
    /// Besides showing the panel, lights and hovers the current language's button, so the active
    /// language is marked however the tab was reached.
    /// </summary>
    void SwitchToLanguageSelection() {
        m_gameSettings.SetActive(false);
        m_audioSettings.SetActive(false);
        m_profileManager.SetActive(false);
        m_languageSettings.SetActive(true);
        if (RRInput.AnyActiveController()) {
            PushNavBy(m_languageBtn.gameObject);
        }
        
        GameObject currentLanguageBtn = m_languageSettings.transform.FindChild(Language.CurrentLanguage().ToString().ToUpper()).gameObject;
        UIStateToggleBtn buttonComponent = currentLanguageBtn.GetComponent<UIStateToggleBtn>();
        UIToggleExtension toggleExtension = currentLanguageBtn.GetComponent<UIToggleExtension>();
        
        buttonComponent.SetToggleState("ON");
        toggleExtension.SetHover();
    }

    /// <summary>
    /// Expects go to have children named ATTRIB and VALUE, which get the label and the value text.
    /// </summary>
    void UpdateTextValue(GameObject go, string attibText, string valueText) {
        SpriteText textObj = null;
        
        textObj = go.transform.FindChild("ATTRIB").gameObject.GetComponent<SpriteText>();
        textObj.Text = attibText;
        
        textObj = go.transform.FindChild("VALUE").gameObject.GetComponent<SpriteText>();
        textObj.Text = valueText;
    }

    /// <summary>
    /// Fills the progress list. The car and track totals are GetProgressTotal() minus one, and the
    /// achievement total is five per track counted before that subtraction. A track progress total
    /// of 10 gives 9 tracks and 50 achievements. Upgrades use the fixed total 36. Each count is
    /// shown as "have/total", cash has "$" and thousands separators, and progress has "%".
    /// </summary>
    void UpdateProfile() {
        PlayerProfile profile = GameManager.Instance.Player;
        var carTotal = CAR_SPECS.GetProgressTotal() - 1;
        var trackTotal = TRACKS.GetProgressTotal() - 1;
        int achievementTotal = (trackTotal + 1) * ACHIEVEMENT.ACHIEVEMENTS_PER_TRACK;
        int upgradeTotal = 36;
        
        GameObject m_gameProgressLayer = m_profileManager.transform.FindChild("UIGameProgressLayer").gameObject;

        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/1_CAREER_TOTAL").gameObject, Language.Get("profile_career_total").ToUpper() , profile.CareerTotal.ToString() + " " + Language.Get("text_pts"));
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/2_CASH").gameObject, Language.Get("profile_cash").ToUpper(), "$" + profile.Money.ToString("N0"));
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/3_EVENTS_WON").gameObject, Language.Get("profile_event_won").ToUpper(), profile.EventWon.ToString());
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/4_ACHIEVEMENTS").gameObject, Language.Get("profile_achiv").ToUpper(), profile.TotalAchievement + "/" + achievementTotal);
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/5_TRACK_UNLOCKED").gameObject, Language.Get("profile_tracks_unlocked").ToUpper(), profile.TotalUnlockedTrack + "/" + trackTotal);
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/6_CAR_UNLOCKED").gameObject, Language.Get("profile_car_unlocked").ToUpper(), profile.TotalUnlockedCar + "/" + carTotal);
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/7_UPGRADES").gameObject, Language.Get("profile_upgrades").ToUpper(), profile.GetTotalUpgradeCount() + "/" + upgradeTotal);
        UpdateTextValue(m_gameProgressLayer.transform.FindChild("UITextLayer/8_GAME_PROGRESS").gameObject, Language.Get("profile_game_progress").ToUpper(), profile.Progress + "%");
    }

    private static string FormatEmailData(string email, string fbemail) {
        string uuid = GameUtil.GetUUID();
        string pureEmail = email.Replace("#", string.Empty);
        string pureFBEmail = fbemail.Replace("#", string.Empty);
        string hashCode = Encription.Md5Sum(uuid + KEYS.SERVER_HASH_KEY);
        DateTime currentDate = DateTime.Now;
        string dateString = currentDate.ToShortDateString();
        return uuid + "#" + pureEmail + "#" + pureFBEmail + "#" + hashCode + "#" + dateString;
    }

    /// <summary>
    /// Logs the response time, then either the response text or the request error; it changes no
    /// state.
    /// </summary>
    void Callback(sServerResponse serverResp) {
        Debug.Log(serverResp.m_responseTime);
        
        WWW www = serverResp.m_requestedWWW;
        if (www.error == null || www.error == String.Empty) {
            Debug.Log(www.text);
        } else {
            Debug.Log("ERROR:\n---------------\n" + www.error);
        }
    }
}
