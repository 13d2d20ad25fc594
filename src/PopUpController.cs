/*
 * Manages one shared popup overlay that is loaded once from a prefab and then reconfigured for
 * each kind of dialog: info, upgrade, yes/no, query, purchase, confirm, reward/offer, and a queue
 * of info messages. Each Show method marks the popup active, starts an input-block countdown that
 * Update drains before unlocking UIManager input, toggles which child layers are visible, stores a
 * target MonoBehaviour plus callback method names, and raises onPopupOpen. Touch buttons and
 * gamepad navigation both reach OnDone, OnConfirm, OnCancel, OnOffer or OnVideo by method name;
 * these hide the root, SendMessage the stored name to the target and raise onPopupDone. Initialize
 * must have finished, which is asynchronous for the streaming loader, before any Show method runs,
 * because they all use objects found by ConfigAll.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using RRPlugin;

public class PopUpController : UIBase
{

    /// <summary>
    /// Window after a cancel during which IsPopupActive(true) still reports a popup; a cancel at
    /// Time.time 10.0 keeps it true until 10.3.
    /// </summary>
    protected const float c_blockOnBackDelay = 0.3f;

    /// <summary>
    /// Child layers of the prefab's UIRoot, found once by ConfigAll. upgradeRoot stays null when
    /// the prefab has no UIUpgradeLayer, which is why the Show methods that hide it test it first.
    /// </summary>
    private GameObject rootGO;
    private GameObject normalTextRoot;
    private GameObject trackTextRoot;
    private GameObject offerWall;
    private GameObject commonLayer;
    private GameObject background;
    private GameObject upgradeRoot;

    /// <summary>
    /// The UIButtonLayer. ShowRewardPopup turns it off, and the SetActiveRecursively(true) on
    /// rootGO in the other Show methods turns it back on.
    /// </summary>
    GameObject buttonGO;

    /// <summary>
    /// True from any Show method until a close handler or HidePopup runs; it gates UpdateInfoText,
    /// OnCancel, OnVideo, OnBack and, through CanBeActiveNav, gamepad input.
    /// </summary>
    private bool isActive = false;

    /// <summary>
    /// Set by every Show method and cleared by Update once m_timeLeft drops below zero, at which
    /// point input is unlocked on UIManager.
    /// </summary>
    private bool isLocked = false;

    /// <summary>
    /// Method names sent to targetMono: tragetDone by OnDone, the right one by OnConfirm, the left
    /// one by OnCancel, video by OnVideo, offer by OnOffer. Each Show method sets only the names it
    /// uses, so the others keep older values until overwritten or cleared by Cleanup.
    /// </summary>
    private string tragetDone;
    private string targetRightFunc;
    private string targetLeftFunc;
    private string targetVideoFunc;
    private string targetOfferFunc;
    /// <summary>
    /// Time.time of the last OnCancel or OnVideo, read by IsPopupActive(true).
    /// </summary>
    protected float m_lastPopupCancelTime;

    /// <summary>
    /// Receiver of every callback name. ShowUpgradePopup and ShowQueuedInfoPopup leave it as it
    /// was; the other Show methods, and ShowQueuedPopup, replace it.
    /// </summary>
    private MonoBehaviour targetMono;

    /// <summary>
    /// The first instance to Awake is kept here; later copies still load their own prefab but are
    /// not reachable through INSTANCE.
    /// </summary>
    private static PopUpController instance = null;

    public delegate void PopupEventHandler();
    /// <summary>
    /// onPopupDone is raised by the five close handlers but not by HidePopup; onPopupOpen is raised
    /// at the end of each Show method.
    /// </summary>
    public static event PopupEventHandler onPopupDone;
    public static event PopupEventHandler onPopupOpen;

    /// <summary>
    /// Held only while the streaming coroutine downloads, then disposed and reset to null.
    /// </summary>
    WWW www = null;

    private UIButton rightButton;
    private UIButton leftButton;
    private UIButton closeButton;
    private UIButton panelButton;
    private SpriteText priceText;
    private SpriteText costText;
    private SpriteText popupTitle;
    private SpriteText popupBody;
    private SpriteText popupBody2;

    /// <summary>
    /// Remaining input-block time, reset to INPUT_BLOCK by each Show method and counted down in
    /// Update.
    /// </summary>
    private float m_timeLeft;

    /// <summary>
    /// Chooses the close path: InfoPopup and RewardPopup close through OnDone on back, InfoPopup
    /// closes through OnDone on OK, and QueryPopUp uses the highlighted button or OnCancel.
    /// </summary>
    public PopupType currentPopUp = PopupType.NoPopUp;

    /// <summary>
    /// Update subtracts twice the frame time, so 0.5 lasts about 0.25 real seconds; at timeScale 0
    /// it subtracts 0.033 per frame, so 16 frames pass before it goes negative (15 leave 0.005).
    /// </summary>
    private static float INPUT_BLOCK = 0.5f;

    //Quewing popups
    struct QueuedPopup
    {
        public string title;
        public string body;

        public QueuedPopup(string title, string body)
        {
            this.title = title;
            this.body = body;
        }
    }
    /// <summary>
    /// First-in first-out list: AddQueuedInfoPopup appends, and ShowQueuedPopup and OnQueuedDone
    /// take index 0.
    /// </summary>
    List<QueuedPopup> queuedInfo = new List<QueuedPopup>();

    public static PopUpController INSTANCE
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Renames the GameObject to its runtime type name and sets minWidthRatio before Initialize
    /// loads the prefab; DontDestroyOnLoad applies only to the instance that becomes INSTANCE.
    /// </summary>
    public override void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        gameObject.name = this.GetType().Name;
        minWidthRatio = 0.3f;
        Initialize();
    }

    /// <summary>
    /// Binds the activity and touch handlers while enabled; OnDisable unbinds the same two, so
    /// enable/disable cycles do not stack bindings.
    /// </summary>
    protected override void OnEnable()
    {
        RRInput.Instance.BindListenToActivity(OnActivity);
        RRInput.Instance.BindListenToTouch(OnTouch);
    }

    protected override void OnDisable()
    {
        RRInput.Instance.UnbindListenToActivity(OnActivity);
        RRInput.Instance.UnbindListenToTouch(OnTouch);
    }

    /// <summary>
    /// When navigation buttons exist but the current one cannot be used, FindNextNav picks another
    /// so a gamepad has something highlighted.
    /// </summary>
    protected override void OnGamePadOpen()
    {
        if (navButtonList.Count > 0 && !CanUseCaurrentNav)
        {
            FindNextNav();
        }
    }

    protected override void OnEnableImpl()
    {
    }

    protected override void OnDisableImpl()
    {
    }

    /// <summary>
    /// Routes gamepad navigation to OnChangeNavigation, OK presses to OnItemSelect and the update
    /// event to OnXperiaUpdate.
    /// </summary>
    public override void Start()
    {
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
    }

    /// <summary>
    /// prefabGO must be nulled after Destroy because Initialize only loads when it is null.
    /// </summary>
    public void RemakePrefab()
    {
        GameObject.Destroy(prefabGO);
        prefabGO = null;
        Initialize();
    }

    public override void Initialize()
    {
        if (prefabGO == null)
        {
            // The streaming case only starts a coroutine, so prefabGO and every layer field stay
            // null until the download completes and ConfigAll runs.
            switch (CONST.UI_LOADER_TYPE)
            {
                case eUIResourceLoader.ResourcesDirectory:
                    CreatePopupFromResources();
                    break;
                case eUIResourceLoader.StreamingDirectory:
                    StartCoroutine(CreatePopupFromStreaming());
                    break;
                case eUIResourceLoader.LocalAssetBundleDirectory:
                    CreatePopupFromLocalAssetBundle();
                    break;
            }
        }
    }

    private void CreatePopupFromResources()
    {
        // The path is the base path, "POPUPS_", the resolution text and the language suffix; the
        // instance is scaled by the screen width and height ratios and survives scene loads.
        string path = CONST.UI_PREFAB_BASE_RESOURCES_PATH + "POPUPS_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
        prefabGO = GameObject.Instantiate(Resources.Load(path)) as GameObject;
        prefabGO.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1.0f);
        GameObject.DontDestroyOnLoad(prefabGO);
        ConfigAll();
    }

    private void CreatePopupFromLocalAssetBundle()
    {
        string assetPath = CONST.UI_PREFAB_BASE_LOCAL_PATH + "POPUPS_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
        string path = assetPath + ".unity3d";
        AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
        prefabGO = GameObject.Instantiate(assetBundle.mainAsset) as GameObject;
        // Unload(false) frees the bundle itself while keeping the instantiated prefab alive.
        assetBundle.Unload(false);
        prefabGO.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1.0f);
        GameObject.DontDestroyOnLoad(prefabGO);
        ConfigAll();
    }

    private IEnumerator CreatePopupFromStreaming()
    {
        string assetPath = CONST.UI_PREFAB_BASE_STREAMING_PATH + "POPUPS_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
        string file = assetPath + ".unity3d";

        www = new WWW(file);

        // Suspends the coroutine until the download finishes; the bundle is read only after this.
        yield return www;

        prefabGO = GameObject.Instantiate(www.assetBundle.mainAsset) as GameObject;
        www.assetBundle.Unload(false);
        www.Dispose();
        www = null;

        prefabGO.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1.0f);
        GameObject.DontDestroyOnLoad(prefabGO);

        ConfigAll();
    }

    /// <summary>
    /// Finds every layer and control under UIRoot, wires button taps to handler names, registers
    /// the gamepad navigation graph and finally hides the root. Every child looked up here must
    /// exist, since .gameObject is taken directly; only UIUpgradeLayer is optional.
    /// </summary>
    private void ConfigAll()
    {
        UIButton touchButton;
        GameObject tchObj;

        rootGO = prefabGO.transform.FindChild("UIRoot").gameObject;
        trackTextRoot = rootGO.transform.FindChild("UITextTrack").gameObject;
        normalTextRoot = rootGO.transform.FindChild("UITextLayer").gameObject;
        offerWall = rootGO.transform.FindChild("UIOfferWall").gameObject;
        background = rootGO.transform.FindChild("UIBackground").gameObject;
        commonLayer = rootGO.transform.FindChild("UICommonLayer").gameObject;
        buttonGO = rootGO.transform.FindChild("UIButtonLayer").gameObject;

        Transform temp = rootGO.transform.FindChild("UIUpgradeLayer");
        if (temp != null)
        {
            upgradeRoot = temp.gameObject;
        }

        tchObj = buttonGO.transform.FindChild("UILeftBtn").gameObject;
        leftButton = tchObj.GetComponent<UIButton>();
        leftButton.scriptWithMethodToInvoke = this;
        leftButton.methodToInvoke = "OnCancel";

        tchObj = buttonGO.transform.FindChild("UIRightBtn").gameObject;
        rightButton = tchObj.GetComponent<UIButton>();
        rightButton.scriptWithMethodToInvoke = this;
        rightButton.methodToInvoke = "OnConfirm";

        tchObj = buttonGO.transform.FindChild("UICloseBtn").gameObject;
        closeButton = tchObj.GetComponent<UIButton>();
        closeButton.scriptWithMethodToInvoke = this;
        closeButton.methodToInvoke = "OnDone";
        closeButton.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);

        tchObj = offerWall.transform.FindChild("UIVideoBtn").gameObject;
        touchButton = tchObj.GetComponent<UIButton>();
        touchButton.scriptWithMethodToInvoke = this;
        touchButton.methodToInvoke = "OnVideo";
        UIButton videoButton = touchButton;

        tchObj = offerWall.transform.FindChild("UIWallBtn").gameObject;
        touchButton = tchObj.GetComponent<UIButton>();
        touchButton.scriptWithMethodToInvoke = this;
        touchButton.methodToInvoke = "OnOffer";
        UIButton wallButton = touchButton;

        tchObj = offerWall.transform.FindChild("UICloseBtn").gameObject;
        touchButton = tchObj.GetComponent<UIButton>();
        touchButton.scriptWithMethodToInvoke = this;
        touchButton.methodToInvoke = "OnDone";
        touchButton.touchScaleFactor = new Vector3(2.0f, 2.0f, 1.0f);
        UIButton closeWallButton = touchButton;

        // The panel button's target is set per popup: this controller for info popups so a tap
        // closes them, null for query popups so a tap does nothing.
        tchObj = rootGO.transform.FindChild("UICommonLayer/UIPopupPanel").gameObject;
        panelButton = tchObj.GetComponent<UIButton>();

        tchObj = rootGO.transform.FindChild("UITextLayer/UITextTitle").gameObject;
        popupTitle = tchObj.GetComponent<SpriteText>();

        tchObj = rootGO.transform.FindChild("UITextLayer/UITextBody").gameObject;
        popupBody = tchObj.GetComponent<SpriteText>();

        tchObj = rootGO.transform.FindChild("UITextLayer/UITextBody2").gameObject;
        popupBody2 = tchObj.GetComponent<SpriteText>();

        tchObj = rootGO.transform.FindChild("UITextLayer/UITextPrice").gameObject;
        priceText = tchObj.GetComponent<SpriteText>();

        tchObj = rootGO.transform.FindChild("UITextLayer/UITextCost").gameObject;
        costText = tchObj.GetComponent<SpriteText>();

        // Registers navigation for the yes/no pair, the close button and the three offer wall
        // buttons. The arrays are neighbor slots (null means no neighbor there) and the string is
        // the handler OnItemSelect invokes, matching the touch wiring above.
        AddNavButton(rightButton.gameObject, new GameObject[] { leftButton.gameObject }, null, new GameObject[] { rightButton.gameObject }, null, "OnConfirm", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(leftButton.gameObject, null, new GameObject[] { rightButton.gameObject }, null, null, "OnCancel", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(closeButton.gameObject, null, null, null, new GameObject[] { rightButton.gameObject }, "OnDone", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(videoButton.gameObject, null, new GameObject[] { wallButton.gameObject }, new GameObject[] { closeWallButton.gameObject }, null, "OnVideo", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(wallButton.gameObject, new GameObject[] { videoButton.gameObject }, null, new GameObject[] { closeWallButton.gameObject }, null, "OnOffer", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(closeWallButton.gameObject, null, null, null, new GameObject[] { wallButton.gameObject }, "OnDone", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // Stays hidden until a Show method activates it.
        rootGO.SetActive(false);
    }

    /// <summary>
    /// Needs a prefab that has UIUpgradeLayer, since upgradeRoot is used without a null test. It
    /// leaves targetMono and tragetDone as the previous popup set them, so closing sends whatever
    /// done callback was last stored, or none after Cleanup.
    /// </summary>
    public void ShowUpgradePopup()
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.InfoPopup;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(false);
        normalTextRoot.SetActiveRecursively(false);
        upgradeRoot.SetActiveRecursively(true);
        offerWall.SetActive(false);

        panelButton.scriptWithMethodToInvoke = this;
        panelButton.methodToInvoke = "OnDone";

        closeButton.methodToInvoke = "OnDone";

        GameObject textObject = null;
        SpriteText spriteText = null;

        textObject = upgradeRoot.transform.FindChild("UITextBody").gameObject;
        spriteText = textObject.GetComponent<SpriteText>();
        // Body and title come from the "lite_upgrade_text" and "lite_upgrade_title" language keys,
        // shown in upper case.
        spriteText.Text = Language.Get("lite_upgrade_text").ToUpper();

        textObject = upgradeRoot.transform.FindChild("UITextTitle").gameObject;
        spriteText = textObject.GetComponent<SpriteText>();
        spriteText.Text = Language.Get("lite_upgrade_title").ToUpper();


        // Only the close button stays usable; the yes/no buttons are switched off with their
        // children.
        rightButton.gameObject.SetActiveRecursively(false);
        leftButton.gameObject.SetActiveRecursively(false);
        closeButton.Hide(false);

        closeButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }

        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }


    /// <summary>
    /// Shows title and body with only a close button. With hideClose true the close button is
    /// hidden, and OnDone returns early for a hidden close button, so taps, OK and back cannot
    /// close it; the caller must use HidePopup.
    /// </summary>
    public void ShowInfoPopup(string titleText, string bodyText, MonoBehaviour callBackScript = null, string onDone = null, bool hideClose = false)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.InfoPopup;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(false);
        normalTextRoot.SetActiveRecursively(true);
        if (upgradeRoot != null)
        {
            upgradeRoot.SetActiveRecursively(false);
        }
        offerWall.SetActive(false);
        targetMono = callBackScript;
        tragetDone = onDone;

        panelButton.scriptWithMethodToInvoke = this;
        panelButton.methodToInvoke = "OnDone";

        closeButton.methodToInvoke = "OnDone";


        // Both texts are upper-cased, so null titleText or bodyText throws here.
        popupTitle.Text = titleText.ToUpper();
        popupBody.Text = bodyText.ToUpper();

        rightButton.gameObject.SetActive(false);
        leftButton.gameObject.SetActive(false);

        if (hideClose)
        {
            closeButton.Hide(true);
        }
        else
        {
            closeButton.Hide(false);
        }

        priceText.Hide(true);
        costText.Hide(true);
        popupBody2.gameObject.SetActive(false);

        if (!hideClose)
        {
            closeButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        if (RRInput.AnyActiveController())
        {
            Debug.Log("Controller: " + RRInput.Instance.CurrentController.Name());
            FindNextNav();
        }

        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Ignored when no popup is active, so a late update cannot write into a hidden popup.
    /// </summary>
    public void UpdateInfoText(string bodyText)
    {
        if (isActive)
        {
            popupBody.Text = bodyText.ToUpper();
        }
    }

    /// <summary>
    /// Two-button query with the "text_yes" and "text_no" labels. The right button sends onYes and
    /// the left sends onNo; a null onNo closes without a callback. yesPrority picks which button a
    /// gamepad highlights first.
    /// </summary>
    public void ShowYesNoPopup(string titleText, string bodyText, MonoBehaviour callBackScript, string onYes, string onNo = null,
                                int price = 0, bool hasPrice = false, bool yesPrority = true)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.QueryPopUp;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(false);
        normalTextRoot.SetActiveRecursively(true);
        if (upgradeRoot != null)
        {
            upgradeRoot.SetActiveRecursively(false);
        }
        offerWall.SetActive(false);

        popupTitle.Text = titleText.ToUpper();

        popupBody.Text = bodyText.ToUpper();

        targetMono = callBackScript;
        targetLeftFunc = onNo;
        targetRightFunc = onYes;

        // Clearing the panel's target makes a tap outside the buttons do nothing, so a query can
        // only end through a button or back.
        panelButton.scriptWithMethodToInvoke = null;
        closeButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(true);
        leftButton.gameObject.SetActive(true);

        // Labels are pushed with BroadcastMessage and DontRequireReceiver, so button children
        // without SetTextByForce are skipped silently.
        rightButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get("text_yes"), SendMessageOptions.DontRequireReceiver);
        leftButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get("text_no"), SendMessageOptions.DontRequireReceiver);

        if (hasPrice)
        {
            priceText.Hide(false);
            costText.Hide(false);
            costText.Text = Language.Get("speedshop_cost");
            // "N0" groups thousands with no decimals: 12500 gives " $12,500" (the separator
            // follows the current culture).
            priceText.Text = " $" + price.ToString("N0");
        }
        else
        {
            priceText.Hide(true);
            costText.Hide(true);
        }

        popupBody2.gameObject.SetActive(false);

        leftButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        rightButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        // Resets the look of both buttons so a highlight left from a previous popup does not carry
        // over.
        leftButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);
        rightButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);

        if (RRInput.AnyActiveController())
        {
            if (yesPrority)
            {
                SetNavBy(rightButton.gameObject);
            }
            else
            {
                SetNavBy(leftButton.gameObject);
            }
        }

        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Like ShowYesNoPopup, but the button labels come from the given language keys and an optional
    /// second body line is shown as given, without upper-casing. The buttons are reset to normal
    /// only when a controller is active.
    /// </summary>
    public void ShowQueryPopup(string titleText, string bodyText, MonoBehaviour callBackScript, string onYes, string onNo, string yesLangKey, string noLangKey, string optBody = null)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.QueryPopUp;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(false);
        normalTextRoot.SetActiveRecursively(true);
        if (upgradeRoot != null)
        {
            upgradeRoot.SetActiveRecursively(false);
        }
        offerWall.SetActive(false);

        popupTitle.Text = titleText.ToUpper();

        popupBody.Text = bodyText.ToUpper();

        targetMono = callBackScript;
        targetLeftFunc = onNo;
        targetRightFunc = onYes;

        panelButton.scriptWithMethodToInvoke = null;
        closeButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(true);
        leftButton.gameObject.SetActive(true);

        rightButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get(yesLangKey), SendMessageOptions.DontRequireReceiver);
        leftButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get(noLangKey), SendMessageOptions.DontRequireReceiver);

        priceText.Hide(true);
        costText.Hide(true);

        if (optBody != null)
        {
            popupBody2.gameObject.SetActive(true);
            popupBody2.Text = optBody;
        }
        else
        {
            popupBody2.gameObject.SetActive(false);
        }

        if (RRInput.AnyActiveController())
        {
            leftButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            rightButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            leftButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);
            rightButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);

            FindNextNav();
        }
        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Uses the track text layer instead of the normal one, so price and cost are written to that
    /// layer's own UITextPrice and UITextCost children rather than priceText and costText. The
    /// right button is labelled "text_shop" and the left "cancel".
    /// </summary>
    public void ShowPurchasePopup(MonoBehaviour callBackScript, string onYes, string onNo, int price)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.QueryPopUp;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(true);
        normalTextRoot.SetActiveRecursively(false);
        if (upgradeRoot != null)
        {
            upgradeRoot.SetActiveRecursively(false);
        }
        offerWall.SetActive(false);
        targetMono = callBackScript;
        targetLeftFunc = onNo;
        targetRightFunc = onYes;

        panelButton.scriptWithMethodToInvoke = null;
        closeButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(true);
        leftButton.gameObject.SetActive(true);

        rightButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get("text_shop").ToUpper(), SendMessageOptions.DontRequireReceiver);
        leftButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get("cancel").ToUpper(), SendMessageOptions.DontRequireReceiver);

        GameObject text = trackTextRoot.transform.FindChild("UITextPrice").gameObject;
        SpriteText spriteText = text.GetComponent<SpriteText>();

        spriteText.Text = " $" + price.ToString("N0");

        text = trackTextRoot.transform.FindChild("UITextCost").gameObject;
        spriteText = text.GetComponent<SpriteText>();
        spriteText.Text = Language.Get("speedshop_cost");


        leftButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        rightButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        leftButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);
        rightButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);


        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }
        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Shows only the offer wall: its video button leads to OnVideo (onGetExp), its wall button to
    /// OnOffer (onSeeOffer) and its close button to OnDone. tragetDone is not set here, so closing
    /// sends any done name still stored.
    /// </summary>
    public void ShowRewardPopup(MonoBehaviour callBackMono, string onGetExp, string onSeeOffer)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.RewardPopup;
        rootGO.SetActiveRecursively(true);
        // The button and common layers are also switched off, so the panel button and the yes/no
        // buttons cannot be reached while the wall is open.
        trackTextRoot.SetActive(false);
        normalTextRoot.SetActive(false);
        buttonGO.SetActive(false);
        commonLayer.SetActive(false);
        offerWall.SetActive(true);

        targetMono = callBackMono;
        targetOfferFunc = onSeeOffer;
        targetVideoFunc = onGetExp;

        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }
        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Two-button query whose right label is confirmText upper-cased when given, else the "confirm"
    /// key; the left label is always "cancel". onCancel may be null, in which case cancel only
    /// closes.
    /// </summary>
    public void ShowConfirmPopup(string titleText, string bodyText, MonoBehaviour callBackScript, string onConfirm, string onCancel = null, string confirmText = null)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.QueryPopUp;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(false);
        normalTextRoot.SetActiveRecursively(true);
        offerWall.SetActive(false);
        if (upgradeRoot != null)
        {
            upgradeRoot.SetActiveRecursively(false);
        }
        popupTitle.Text = titleText.ToUpper();

        popupBody.Text = bodyText.ToUpper();

        targetMono = callBackScript;
        targetLeftFunc = onCancel;
        targetRightFunc = onConfirm;

        panelButton.scriptWithMethodToInvoke = null;
        closeButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(true);
        leftButton.gameObject.SetActive(true);

        priceText.Hide(true);
        costText.Hide(true);
        popupBody2.gameObject.SetActive(false);

        if (confirmText != null)
        {
            rightButton.gameObject.BroadcastMessage("SetTextByForce", confirmText.ToUpper(), SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            rightButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get("confirm").ToUpper(), SendMessageOptions.DontRequireReceiver);
        }

        leftButton.gameObject.BroadcastMessage("SetTextByForce", Language.Get("cancel").ToUpper(), SendMessageOptions.DontRequireReceiver);

        leftButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        rightButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        leftButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);
        rightButton.gameObject.BroadcastMessage("SetNormal", SendMessageOptions.DontRequireReceiver);

        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }

        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Shows one queued message. The panel, close button and close button's navigation callback all
    /// point to OnQueuedDone, so each dismissal advances the queue; OnQueuedDone restores the
    /// navigation callback to OnDone once the queue is empty.
    /// </summary>
    public void ShowQueuedInfoPopup(string titleText, string bodyText)
    {
        isActive = true;
        isLocked = true;
        m_timeLeft = PopUpController.INPUT_BLOCK;
        this.currentPopUp = PopupType.InfoPopup;
        rootGO.SetActiveRecursively(true);
        trackTextRoot.SetActiveRecursively(false);
        normalTextRoot.SetActiveRecursively(true);
        if (upgradeRoot != null)
        {
            upgradeRoot.SetActiveRecursively(false);
        }
        offerWall.SetActive(false);

        panelButton.scriptWithMethodToInvoke = this;
        panelButton.methodToInvoke = "OnQueuedDone";

        closeButton.methodToInvoke = "OnQueuedDone";
        ChangeNavCallBack(closeButton.gameObject, "OnQueuedDone");

        popupTitle.Text = titleText.ToUpper();
        popupBody.Text = bodyText.ToUpper();

        closeButton.gameObject.SetActive(true);
        closeButton.Hide(false);

        rightButton.gameObject.SetActive(false);
        leftButton.gameObject.SetActive(false);

        priceText.Hide(true);
        costText.Hide(true);
        popupBody2.gameObject.SetActive(false);

        closeButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        if (RRInput.AnyActiveController())
        {
            FindNextNav();
        }

        if (onPopupOpen != null)
        {
            onPopupOpen();
        }
    }

    /// <summary>
    /// Only enqueues; nothing appears until ShowQueuedPopup is called.
    /// </summary>
    public void AddQueuedInfoPopup(string titleText, string bodyText)
    {
        QueuedPopup newPopup = new QueuedPopup(titleText, bodyText);
        queuedInfo.Add(newPopup);
    }

    /// <summary>
    /// Shows the first queued message and then stores the target, because ShowQueuedInfoPopup
    /// itself does not set it; the done name is sent only after the last message closes. With an
    /// empty queue the callback fires at once, with DontRequireReceiver.
    /// </summary>
    public void ShowQueuedPopup(MonoBehaviour callBackScript, string ondone)
    {
        if (queuedInfo.Count > 0)
        {
            QueuedPopup newInfo = queuedInfo[0];
            queuedInfo.RemoveAt(0);
            ShowQueuedInfoPopup(newInfo.title, newInfo.body);
            targetMono = callBackScript;
            tragetDone = ondone;
        }
        else if (callBackScript != null && ondone != null)
        {
            callBackScript.SendMessage(ondone, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// With considerTime, a recent cancel still counts: cancelled at 5.0, a call at 5.2 returns
    /// true and one at 5.4 returns false.
    /// </summary>
    public bool IsPopupActive(bool considerTime = false)
    {
        return isActive || (considerTime && Time.time < (m_lastPopupCancelTime + PopUpController.c_blockOnBackDelay));
    }

    public bool HasQueue()
    {
        return queuedInfo.Count > 0;
    }

    /// <summary>
    /// Between queued messages only the close sound plays; when the queue is empty OnDone runs the
    /// normal close, sound, done callback and onPopupDone.
    /// </summary>
    public void OnQueuedDone()
    {
        if (queuedInfo.Count > 0)
        {
            QueuedPopup newInfo = queuedInfo[0];
            queuedInfo.RemoveAt(0);
            ShowQueuedInfoPopup(newInfo.title, newInfo.body);
            UISoundController.Instance.PlaySoundById(UISound.OVERLAY_CLOSE);
        }
        else
        {
            ChangeNavCallBack(closeButton.gameObject, "OnDone");
            OnDone();
        }
    }
    /// <summary>
    /// Closes without callbacks, sound or onPopupDone and leaves currentNav and isLocked untouched;
    /// it also closes popups whose close button is hidden.
    /// </summary>
    public void HidePopup()
    {
        isActive = false;
        this.currentPopUp = PopupType.NoPopUp;
        panelButton.scriptWithMethodToInvoke = null;
        rootGO.SetActive(false);
    }
    /// <summary>
    /// Does nothing while the close button is hidden. A non-empty queue is drained first even if
    /// this popup was not queued, so the done callback comes after the last queued message.
    /// </summary>
    public void OnDone()
    {
        if (closeButton.IsHidden())
        {
            return;
        }

        if (HasQueue())
        {
            OnQueuedDone();
            return;
        }
        currentNav = null;
        isActive = false;
        this.currentPopUp = PopupType.NoPopUp;
        panelButton.scriptWithMethodToInvoke = null;
        closeButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        rootGO.SetActive(false);
        if (targetMono != null && tragetDone != null)
        {
            // Sent with SendMessage's default option, which requires a receiver for tragetDone on
            // targetMono.
            targetMono.SendMessage(tragetDone);
        }
        UISoundController.Instance.PlaySoundById(UISound.OVERLAY_CLOSE);
        if (onPopupDone != null)
        {
            onPopupDone();
        }
    }

    /// <summary>
    /// Closes and sends the right-button name. It plays no sound and does not record
    /// m_lastPopupCancelTime, so IsPopupActive(true) is false straight after a confirm.
    /// </summary>
    void OnConfirm()
    {
        isActive = false;
        this.currentPopUp = PopupType.NoPopUp;
        currentNav = null;
        rootGO.SetActive(false);
        if (targetMono != null && targetRightFunc != null)
        {
            targetMono.SendMessage(targetRightFunc);
        }

        if (onPopupDone != null)
        {
            onPopupDone();
        }
    }

    /// <summary>
    /// The isActive guard makes a second call in the same close, such as back plus a button, send
    /// the left-button name only once. The cancel time is recorded for the back-delay window.
    /// </summary>
    public void OnCancel()
    {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        this.currentPopUp = PopupType.NoPopUp;
        currentNav = null;
        rootGO.SetActive(false);
        m_lastPopupCancelTime = Time.time;
        if (targetMono != null && targetLeftFunc != null)
        {
            targetMono.SendMessage(targetLeftFunc);
        }
        UISoundController.Instance.PlaySoundById(UISound.BACK_SOUND);
        if (onPopupDone != null)
        {
            onPopupDone();
        }
    }

    /// <summary>
    /// Closes the offer wall and sends the offer name, with no sound and no cancel time recorded.
    /// </summary>
    void OnOffer()
    {
        isActive = false;
        this.currentPopUp = PopupType.NoPopUp;
        currentNav = null;
        rootGO.SetActive(false);
        if (targetMono != null && targetOfferFunc != null)
        {
            targetMono.SendMessage(targetOfferFunc);
        }
        if (onPopupDone != null)
        {
            onPopupDone();
        }
    }

    /// <summary>
    /// Closes the offer wall the same way OnCancel closes a query: guarded by isActive, records the
    /// cancel time and plays the back sound before raising onPopupDone.
    /// </summary>
    public void OnVideo()
    {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        this.currentPopUp = PopupType.NoPopUp;
        currentNav = null;
        rootGO.SetActive(false);
        m_lastPopupCancelTime = Time.time;
        if (targetMono != null && targetVideoFunc != null)
        {
            targetMono.SendMessage(targetVideoFunc);
        }
        UISoundController.Instance.PlaySoundById(UISound.BACK_SOUND);
        if (onPopupDone != null)
        {
            onPopupDone();
        }
    }

    /// <summary>
    /// The countdown keeps running while timeScale is 0 by subtracting a fixed 0.033 per frame,
    /// because scaled deltaTime would then be 0 and input would stay locked.
    /// </summary>
    public override void Update()
    {
        if (isLocked)
        {
            if (Time.timeScale == 0.0f)
            {
                m_timeLeft -= 0.033f;
            }
            else
            {
                m_timeLeft -= (Time.deltaTime * 2.0f);
            }

            if (m_timeLeft < 0.0f)
            {
                isLocked = false;
                UIManager.instance.UnlockInput(false);
            }
        }
    }

    /// <summary>
    /// Clears only the callback target and names; it neither closes the popup nor empties the
    /// queue.
    /// </summary>
    public void Cleanup()
    {
        targetMono = null;
        targetLeftFunc = null;
        targetRightFunc = null;
        tragetDone = null;
        targetVideoFunc = null;
        targetOfferFunc = null;
    }

    /// <summary>
    /// Ignores the post-cancel window, so gamepad input stops as soon as a popup closes.
    /// </summary>
    protected override bool CanBeActiveNav()
    {
        return IsPopupActive();
    }

    /// <summary>
    /// Info popups always close through OnDone, whatever is highlighted, unless the close button is
    /// hidden. Other popups run the highlighted entry's handler after 0.2 s; CancelInvoke first
    /// keeps repeated presses from queuing several calls. When timeScale is 0 Invoke would not
    /// fire, so the handler is called at once with SendMessage.
    /// </summary>
    void OnItemSelect()
    {
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            if (currentPopUp == PopupType.InfoPopup)
            {
                if (!closeButton.IsHidden())
                {
                    if (Time.timeScale <= 0.0f)
                    {
                        SendMessage("OnDone");
                    }
                    else
                    {
                        CancelInvoke("OnDone");
                        Invoke("OnDone", 0.2f);
                    }
                }
            }
            else if (currentNav != null)
            {
                Debug.Log(currentNav.callBack);

                if (Time.timeScale <= 0.0f)
                {
                    SendMessage(currentNav.callBack);
                }
                else
                {
                    CancelInvoke(currentNav.callBack);
                    Invoke(currentNav.callBack, 0.2f);
                }
            }
        }
    }

    /// <summary>
    /// Moves the highlight to the neighbor of the current button in the given direction,
    /// un-highlighting the old one first; with no neighbor the highlight stays put and a message is
    /// logged.
    /// </summary>
    void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        if (CanUseCaurrentNav && CanBeActiveNav())
        {
            UIButtonNavigation nextNav;
            nextNav = GetNavigationObject(currentNav.owner, direction);
            if (nextNav != null)
            {
                SetUIControlState(currentNav.owner, false);
                currentNav = nextNav;
                SetUIControlState(currentNav.owner, true);
            }
            else
            {
                Debug.Log("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
            }
        }
    }

    /// <summary>
    /// Ignored while the mediation controller shows an interstitial or video. Info and reward
    /// popups close through OnDone, which still does nothing for a hidden close button; query
    /// popups close through OnCancel.
    /// </summary>
    public void OnBack()
    {
        if (isActive && !RRMediation.RRMediationController.INSTANCE.IsInterstitialOrVideoShowing())
        {
            Debug.Log("PopUpController::OnBack");
            if (currentPopUp == PopupType.InfoPopup || currentPopUp == PopupType.RewardPopup)
            {
                OnDone();
            }
            else
            {
                OnCancel();
            }
        }
    }
}
