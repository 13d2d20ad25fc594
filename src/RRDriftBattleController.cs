/*
 * Sets up the screen for one tournament round. After the base class builds the prefab named in
 * Awake, Initialize fills in the player's cash and name, wires the back and continue buttons for
 * touch and gamepad, and marks the current round. For that round it draws a random opponent car
 * and track from stage-specific pools and stores them, with the player's own car, in CONST.
 * OnContinue then loads the scene for CONST.TRACK_TYPE. OnBack closes an open popup, asks before
 * quitting in the semi-final or final, or returns to the main menu. Input handlers are bound in
 * OnEnableImpl and released in OnDisableImpl.
 */
using UnityEngine;
using RRPlugin;
using RRPlugin.RRPattern;

public class RRDriftBattleController : UIBase
{
    public RRDriftBattleController()
        :base()
    {
    }

    /// <summary>
    /// Opponent car pools, one per stage. InitialSimulation indexes the current stage's pool with
    /// Random.Range(0, Length), whose upper bound is exclusive. With these six entries the index
    /// runs 0 to 5, so every car can be drawn.
    /// </summary>
    private static eCarType[] QUARTER_FINAL_CAR = {
        eCarType.car_intenza_gs,
        eCarType.car_mizuchi_srz,
        eCarType.car_radia_helix,
        eCarType.car_tomahawk_600gt,
        eCarType.car_kodora_turbo,
        eCarType.car_oceana_lx
    };

    private static eCarType[] SEMI_FINAL_CAR = {
        eCarType.car_wada_r2,
        eCarType.car_rohr_turbo,
        eCarType.car_elixa_m12,
        eCarType.car_stinger_gts,
        eCarType.car_kommando_gto,
        eCarType.car_avaneo_turbo,
        eCarType.car_combusta_ls
    };

    private static eCarType[] FINAL_CAR = {
        eCarType.car_tensio_gtx,
        eCarType.car_hydra_gsr,
        eCarType.car_tomahawk_69,
        eCarType.car_vampire_svx,
        eCarType.car_kunna_zxr,
        eCarType.car_macero_gt,
        eCarType.car_namazu_gts
    };

    /// <summary>
    /// Track pools, picked like the cars but with a separate Random.Range draw, so car and track
    /// are chosen independently. This pool has three entries, giving indices 0 to 2.
    /// </summary>
    private static eTrack[] QUARTER_FINAL_TRACK = {
        eTrack.japan3,
        eTrack.japan2,
        eTrack.canyon1
    };

    private static eTrack[] SEMI_FINAL_TRACK = {
        eTrack.sanfrancisco3,
        eTrack.japan1,
        eTrack.alps2,
        eTrack.canyon2
    };

    private static eTrack[] FINAL_TRACK = {
        eTrack.sanfrancisco2,
        eTrack.alps3,
        eTrack.alps1,
        eTrack.canyon3
    };

    public override void Awake()
    {
        // Assigned before base.Awake runs so the base class sees this screen's prefab name during
        // Awake.
        prefabName = "DRIFT_BATTLE";
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        RRSingleton<UISoundController>.Instance.PlayUIMusic(false);

        ShowBannerAd();
    }

    public override void Initialize()
    {
        Debug.Log("override -> Initialize");
        base.Initialize();
        // These steps all dereference prefabGO and run after base.Initialize.
        ConfigProfile();
        ConfigButton();

        InitialSimulation();

        // The title text is hidden only when the mediation controller reports it is implemented
        // and isTV is false; otherwise it stays as the prefab has it.
        if (RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV)
        {
            prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.SetActive(false);
        }
    }

    protected override void ConfigProfile()
    {
        GameObject textGO = null;
        SpriteText textBuffer = null;

        textGO = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
        textBuffer = textGO.GetComponent<SpriteText>();
        // "N0" formats with group separators and no decimals in the current culture, so 1234567
        // shows as 1,234,567 under an English culture.
        textBuffer.Text = GameManager.Instance.Player.Money.ToString("N0");

        textGO = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
        textBuffer = textGO.GetComponent<SpriteText>();
        textBuffer.Text = GameManager.Instance.Player.Name;
    }

    private void ConfigButton()
    {
        // Back to main menu
        GameObject backGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
        UIButton button = backGO.GetComponent<UIButton>();
        // The handler is invoked by its name string, so renaming OnBack or OnContinue means
        // changing these strings and the callback names passed to AddNavButton as well.
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnBack";

        GameObject upGO = backGO;

        // Continue
        GameObject continueGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
        button = continueGO.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "OnContinue";

        GameObject downGO = continueGO;

        // Continue lists back in its first neighbour slot and back lists continue in its second,
        // linking the two for gamepad navigation. The callback name given here is what
        // OnItemSelect later sends with SendMessage.
        AddNavButton(continueGO, new GameObject[] { upGO }, null, null, null, "OnContinue", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(backGO, null, new GameObject[] { downGO }, null, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
    }

    private void OnBack()
    {
        // Back acts on an open popup before anything else. A QueryPopUp is finished with OnDone
        // and any other type is dismissed with OnCancel, so pressing back while a popup is up only
        // affects the popup.
        if( PopUpController.INSTANCE.IsPopupActive() )
        {
            switch (PopUpController.INSTANCE.currentPopUp)
            {
                case PopupType.QueryPopUp:
                    PopUpController.INSTANCE.OnDone();
                    break;
                default:
                    PopUpController.INSTANCE.OnCancel();
                    break;
            }
        }
        else if( !PopUpController.INSTANCE.IsPopupActive() )
        {
            PlaySoundById(UISound.BACK_SOUND);
            // In the semi-final and final a yes/no popup is shown first, with OnQuitTournament as
            // its callback by name. In the quarter final back goes straight to the main menu.
            if( GAME_SETTINGS.TOURNAMENT_STAGE == eTournamentStage.semi_final
                || GAME_SETTINGS.TOURNAMENT_STAGE == eTournamentStage.final )
            {
                PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("gamemode_battle_mode")
                    , Language.Get("text_quit_tournament"), this, "OnQuitTournament");
            }
            else
            {
                StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
            }
        }
        else
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
    }

    private void OnContinue()
    {
        PlaySoundById(UISound.SELECTION_SOUND);

        // VALID is set after Reset, so the new session ends up valid whatever Reset does to the
        // flag.
        SESSION.Reset();
        SESSION.VALID = true;

        // The scene comes from CONST.TRACK_TYPE, which InitialSimulation writes only when
        // AI_HAS_COSTUME is false; otherwise the track already stored there is used.
        StartCoroutine(LoadLevelByName(TRACKS.GetSceneNameFromTrack(CONST.TRACK_TYPE)));
    }

    private void OnQuitTournament()
    {
        // Named as the popup callback in OnBack, and it leaves for the main menu without further
        // checks.
        PlaySoundById(UISound.SELECTION_SOUND);
        StartCoroutine(LoadLevelByName(eGameState.gamestate_main_menu));
    }

    private void InitialSimulation()
    {
        GameObject buffer = null;
        SpriteText textBuffer = null;
        UIStateToggleBtn toggleBuffer = null;

        eCarType selectedCar;
        eTrack selectedTrack;
        // Each branch turns its own stage on and the others off, and disables the toggles so they
        // only display. It also hides the label that does not match each toggle's state. For
        // example, in the quarter final the QUARTER_FINAL toggle is ON, so its OFF label is
        // hidden.
        if (GAME_SETTINGS.TOURNAMENT_STAGE == eTournamentStage.quater_final)
        {
            // Switch stage picture
            buffer = prefabGO.transform.FindChild("UIStageLayer/QUARTER_FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("ON");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("OFF").gameObject.GetComponent<SpriteText>().Hide(true);

            buffer = prefabGO.transform.FindChild("UIStageLayer/SEMI_FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("OFF");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("ON1").gameObject.GetComponent<SpriteText>().Hide(true);
            buffer.transform.FindChild("ON2").gameObject.GetComponent<SpriteText>().Hide(true);

            buffer = prefabGO.transform.FindChild("UIStageLayer/FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("OFF");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("FINAL_OFF").gameObject.SetActive(true);
            buffer.transform.FindChild("FINAL_ON").gameObject.SetActive(false);

            // Title
            textBuffer = prefabGO.transform.FindChild("UIStageLayer/UIPanelTitle").gameObject.GetComponent<SpriteText>();
            textBuffer.Text = Language.Get("text_tournament_round1");

            // Randomize the car
            UnityEngine.Random.seed = Time.frameCount;
            selectedCar = QUARTER_FINAL_CAR[UnityEngine.Random.Range(0, QUARTER_FINAL_CAR.Length)];
            selectedTrack = QUARTER_FINAL_TRACK[UnityEngine.Random.Range(0, QUARTER_FINAL_TRACK.Length)];

        }
        else if (GAME_SETTINGS.TOURNAMENT_STAGE == eTournamentStage.semi_final)
        {
            // Switch stage picture
            buffer = prefabGO.transform.FindChild("UIStageLayer/QUARTER_FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("OFF");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("ON").gameObject.GetComponent<SpriteText>().Hide(true);

            buffer = prefabGO.transform.FindChild("UIStageLayer/SEMI_FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("ON");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("OFF1").gameObject.GetComponent<SpriteText>().Hide(true);
            buffer.transform.FindChild("OFF2").gameObject.GetComponent<SpriteText>().Hide(true);

            buffer = prefabGO.transform.FindChild("UIStageLayer/FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("OFF");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("FINAL_OFF").gameObject.SetActive(true);
            buffer.transform.FindChild("FINAL_ON").gameObject.SetActive(false);

            // Title
            textBuffer = prefabGO.transform.FindChild("UIStageLayer/UIPanelTitle").gameObject.GetComponent<SpriteText>();
            textBuffer.Text = Language.Get("text_tournament_round2");

            //Randomize the car
            UnityEngine.Random.seed = Time.frameCount;
            selectedCar = SEMI_FINAL_CAR[UnityEngine.Random.Range(0, SEMI_FINAL_CAR.Length)];
            selectedTrack = SEMI_FINAL_TRACK[UnityEngine.Random.Range(0, SEMI_FINAL_TRACK.Length)];
        }
        else // Final stage
        {
            // Switch stage picture
            buffer = prefabGO.transform.FindChild("UIStageLayer/QUARTER_FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("OFF");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("ON").gameObject.GetComponent<SpriteText>().Hide(true);

            buffer = prefabGO.transform.FindChild("UIStageLayer/SEMI_FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("OFF");
            toggleBuffer.controlIsEnabled = false;
            buffer.transform.FindChild("ON1").gameObject.GetComponent<SpriteText>().Hide(true);
            buffer.transform.FindChild("ON2").gameObject.GetComponent<SpriteText>().Hide(true);

            buffer = prefabGO.transform.FindChild("UIStageLayer/FINAL").gameObject;
            toggleBuffer = buffer.GetComponent<UIStateToggleBtn>();
            toggleBuffer.SetToggleState("ON");
            toggleBuffer.controlIsEnabled = false;
            // The FINAL image switches by activating FINAL_ON and deactivating FINAL_OFF, rather
            // than hiding text labels as the other stages do.
            buffer.transform.FindChild("FINAL_OFF").gameObject.SetActive(false);
            buffer.transform.FindChild("FINAL_ON").gameObject.SetActive(true);

            // Title
            textBuffer = prefabGO.transform.FindChild("UIStageLayer/UIPanelTitle").gameObject.GetComponent<SpriteText>();
            textBuffer.Text = Language.Get("text_tournament_round3");

            //Randomize the car
            UnityEngine.Random.seed = Time.frameCount;
            selectedCar = FINAL_CAR[UnityEngine.Random.Range(0, FINAL_CAR.Length)];
            selectedTrack = FINAL_TRACK[UnityEngine.Random.Range(0, FINAL_TRACK.Length)];
        }

        Debug.Log("Selected Car: " + selectedCar + " Selected Track: " +selectedTrack);

        // Set Car
        CONST.CAR_TYPE = GameManager.Instance.Player.GetCurrentCar();

        if(!CONST.AI_HAS_COSTUME)
        {
            CONST.AICAR_TYPE = selectedCar;
            CONST.TRACK_TYPE = selectedTrack;
        }

        // Gamepad setup runs only if a controller is active at this moment.
        if (RRInput.AnyActiveController())
            OnGamePadOpen();
    }

    protected override void OnEnableImpl()
    {
        // Cancel and device back both go to OnBack, so either input follows the same popup and
        // quit rules. Every binding here is undone with the same method in OnDisableImpl; without
        // that, the input singleton would keep calling this screen while it is disabled.
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindCancelEvent(OnBack);
        RRInput.Instance.BindDeviceBackEvent(OnBack);
    }

    protected override void OnDisableImpl()
    {
        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindCancelEvent(OnBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);
    }

    private void OnItemSelect()
    {
        // Sends the current nav item's callback name, such as "OnContinue", to this GameObject,
        // which also reaches private handlers like OnBack.
        if( CanUseCaurrentNav && CanBeActiveNav() )
        {
            SendMessage(currentNav.callBack);
        }
    }

    private void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        // Needs at least one registered nav button. GetNavigationObject returns the neighbour of
        // the current owner in that direction, or null when there is none, in which case the move
        // only logs.
        if (CanUseCaurrentNav && CanBeActiveNav() && navButtonList.Count > 0)
        {
            UIButtonNavigation nav = GetNavigationObject(currentNav.owner, direction);
            if (nav != null)
            {
                UIStateToggleBtn toggleComponent = currentNav.owner.GetComponent<UIStateToggleBtn>();
                if (!toggleComponent)
                {
                    SetUIControlState(currentNav.owner,false);
                }

                currentNav = nav;

                UIStateToggleBtn newtoggleComponent = currentNav.owner.GetComponent<UIStateToggleBtn>();
                // Moving from a toggle to another toggle selects the new one at once through
                // OnItemSelect. Moving to a toggle from a plain button only changes currentNav,
                // and moving to a plain button highlights it.
                if (newtoggleComponent)
                {
                    // if the toggle created instantly
                    if (toggleComponent)
                    {
                        // then re-call the selectoption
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
    }
}
