/*
 * Runs the shop screen. It shows the player's cash and name, and two pages of purchase buttons
 * that a two-state machine switches between. Touch or controller selections go to handlers that
 * start in-app purchases. Initialize finds the panels, fills in the profile, builds the buttons
 * and their controller navigation links, then opens the Exp page. A selection stores the product
 * in m_lastSelected and may ask for confirmation; ProcessPurchase then locks input and calls the
 * store. The success, failure and cancel callbacks subscribed in OnEnableImpl unlock input, log
 * analytics and gray out buttons that can no longer be bought.
 */
using RRPlugin;
using RRPlugin.RRPattern;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RRShopController class.
/// </summary>
public class RRShopController : UIBase
{
    /// <summary>
    /// The m_cash panel.
    /// </summary>
    private GameObject m_cashPanel;

    /// <summary>
    /// The m_exp buttons.
    /// </summary>
    private Transform m_expButtons;

    /// <summary>
    /// The m_item buttons.
    /// </summary>
    private Transform m_itemButtons;

    /// <summary>
    /// The m_continue go.
    /// </summary>
    private GameObject m_continueGO;

    /// <summary>
    /// The m_desc text.
    /// </summary>
    private GameObject m_descText;

    /// <summary>
    /// The m_desc text free exp.
    /// </summary>
    private GameObject m_descTextFreeEXP;

    /// <summary>
    /// The m_item index.
    /// </summary>
    private int    m_itemIndex;

    /// <summary>
    /// The m_last selected.
    /// </summary>
    private IAPKeys.ProductKeys m_lastSelected;

    /// <summary>
    /// The m_play sound.
    /// </summary>
    private bool  m_playSound = false;

    /// <summary>
    /// The m_state machine.
    /// </summary>
    private RRStateMachine<eState> m_stateMachine = new RRStateMachine<eState>();

    /// <summary>
    /// Enumeration with the states.
    /// </summary>
    private enum eState
    {
        /// <summary>
        /// The exp state.
        /// </summary>
        Exp,

        /// <summary>
        /// The items state.
        /// </summary>
        Items,
    }

    /// <summary>
    /// The m_panel description text.
    /// </summary>
    private SpriteText m_panelDescriptionText;

    /// <summary>
    /// The x offset.
    /// </summary>
    private float xOffSet = 20f;

    /// <summary>
    /// The simulation time.
    /// </summary>
    private float simulationTime = 1f;

    /// <summary>
    /// The m_exp tab.
    /// </summary>
    private UIButton m_expTab;

    /// <summary>
    /// The m_items tab.
    /// </summary>
    private UIButton m_itemsTab;

    /// <summary>
    /// The _app sparechange button.
    /// </summary>
    private GameObject _appSparechangeBtn;

    /// <summary>
    /// The _app piggybank button.
    /// </summary>
    private GameObject _appPiggybankBtn;

    /// <summary>
    /// The _app pocketmoney button.
    /// </summary>
    private GameObject _appPocketmoneyBtn;

    /// <summary>
    /// The _app stockofcash button.
    /// </summary>
    private GameObject _appStockofcashBtn;

    /// <summary>
    /// The _app bagof cash button.
    /// </summary>
    private GameObject _appBagofcashBtn;

    /// <summary>
    /// The _app brifcase button.
    /// </summary>
    private GameObject _appBrifcaseBtn;

    /// <summary>
    /// The _app bankvault button.
    /// </summary>
    private GameObject _appBankvaultBtn;

    /// <summary>
    /// The _app unlimitedcash button.
    /// </summary>
    private GameObject _appUnlimitedcashBtn;

    /// <summary>
    /// The _ double cash button.
    /// </summary>
    private GameObject _DoubleCashBtn;

    /// <summary>
    /// The _ quad cash button.
    /// </summary>
    private GameObject _QuadCashBtn;

    /// <summary>
    /// The _ unlimited cash button.
    /// </summary>
    private GameObject _UnlimitedCashBtn;

    /// <summary>
    /// The _ unlock all tracks button.
    /// </summary>
    private GameObject _UnlockAllTracksBtn;

    /// <summary>
    /// The _ unlock all cars button.
    /// </summary>
    private GameObject _UnlockAllCarsBtn;

    /// <summary>
    /// The _ unlock all upgrades button.
    /// </summary>
    private GameObject _UnlockAllUpgradesBtn;

    /// <summary>
    /// The _exp tab.
    /// </summary>
    private GameObject _expTab;

    /// <summary>
    /// The _items tab.
    /// </summary>
    private GameObject _itemsTab;

    /// <summary>
    /// The _free EXP.
    /// </summary>
    private GameObject _freeEXP;

    /// <summary>
    /// The back to level selection.
    /// </summary>
    private GameObject m_BackGO;

    /// <summary>
    /// The forward go.
    /// </summary>
    private GameObject m_ForwardGO;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    public override void Awake()
    {
        // The prefab name is assigned before base.Awake, so it is already set while the base class
        // runs its own Awake.
        this.prefabName = "SHOP";
        base.Awake();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    public override void Start()
    {
        base.Start();
        ShowBannerAd();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update()
    {
        base.Update();
        // After the base update, the state machine runs the current page's update (UpdateExp or
        // UpdateItems). That update resets both tab button states every frame, so a tab look
        // changed elsewhere returns on the next frame.
        m_stateMachine.UpdateState();
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public override void Initialize()
    {
        Debug.Log("override -> Initialize");

        base.Initialize();

        // These lookups come first because ConfigButtons finds every button relative to
        // m_cashPanel, m_expButtons and m_itemButtons. A missing child path makes FindChild return
        // null, and the .gameObject access on this line then throws.
        m_cashPanel = prefabGO.transform.FindChild("UIGetmorecashPanel").gameObject;
        m_expButtons = m_cashPanel.transform.FindChild("UIButtonLayer/UIExpButtons");
        m_itemButtons = m_cashPanel.transform.FindChild("UIButtonLayer/UIItemButtons");

        // ConfigProfile must run before the states are added. It picks m_panelDescriptionText,
        // which InitExp writes to as soon as SetState(eState.Exp) runs below.
        ConfigProfile();
        // ConfigButtons assigns every button field and registers the navigation entries. The page
        // init called through SetState then rebuilds the _freeEXP entry, so it relies on those
        // fields already being set.
        ConfigButtons();
        // When a controller is already active, the screen opens in gamepad mode.
        InitialSimulation();

        // The title text is hidden when the mediation plugin reports itself as implemented, except
        // when isTV is set.
        if (RRPlugins.GetInstance().MediationController.IsImplemented() && !isTV)
        {
            prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.SetActive(false);
        }

        // Each state pairs an init, a per-frame update and a finalize callback. Each page's init
        // hides the other page's button group and shows its own, and its finalize hides its own
        // group again.
        m_stateMachine.AddState(eState.Exp, new RRState(InitExp, UpdateExp, FinalizeExp));
        m_stateMachine.AddState(eState.Items, new RRState(InitItems, UpdateItems, FinalizeItems));

        // Entering Exp here makes the cash package page the one shown first.
        m_stateMachine.SetState(eState.Exp);
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void OnEnableImpl()
    {
        // Every subscription here has a matching removal in OnDisableImpl, and the two lists must
        // stay in step. Otherwise a disabled shop keeps receiving purchase and input callbacks.
        // The handler wrapped in new Action<string> still unsubscribes through the plain method
        // group, because delegates compare equal by target and method.
        IAPController.purchaseItemDoneEvent +=new Action<string>(purchaseDone);
        RRIAP.OnProductPurchasedFailEvent += purchaseFailed;
        RRIAP.OnProductPurchasedCancelEvent += purchaseCancelled;
        RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.BindOkEvent(OnItemSelect);
        RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.BindCancelEvent(OnBack);
        RRInput.Instance.BindDeviceBackEvent(OnBack);

        // Mediation events are wired only if the controller instance exists at enable time, and
        // OnDisableImpl uses the same check. Removing a handler that was never added does nothing
        // for a standard C# event.
        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent += HandleUserReward;
            RRMediation.RRMediationController.INSTANCE.videoAdReadyEevent += HandleVideoAdReady;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent += HandleVideoAdFailed;
            RRMediation.RRMediationController.INSTANCE.offerRequestFinishedEevent += HandleOfferWallFinished;
            RRMediation.RRMediationController.INSTANCE.offerRequestFailedEevent += HandleOfferWallFailed;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent += MediationController_videoAdRequestCancelledEvent;
            RRMediation.RRMediationController.INSTANCE.pendingRewardReceivedEvent += CheckPendingReward;
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected override void OnDisableImpl()
    {
        IAPController.purchaseItemDoneEvent -= purchaseDone;
        RRIAP.OnProductPurchasedFailEvent -= purchaseFailed;
        RRIAP.OnProductPurchasedCancelEvent -= purchaseCancelled;
        RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
        RRInput.Instance.UnbindOkEvent(OnItemSelect);
        RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
        RRInput.Instance.UnbindCancelEvent(OnBack);
        RRInput.Instance.UnbindDeviceBackEvent(OnBack);

        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent -= HandleUserReward;
            RRMediation.RRMediationController.INSTANCE.videoAdReadyEevent -= HandleVideoAdReady;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent -= HandleVideoAdFailed;
            RRMediation.RRMediationController.INSTANCE.offerRequestFinishedEevent -= HandleOfferWallFinished;
            RRMediation.RRMediationController.INSTANCE.offerRequestFailedEevent -= HandleOfferWallFailed;
            RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent -= MediationController_videoAdRequestCancelledEvent;
            RRMediation.RRMediationController.INSTANCE.pendingRewardReceivedEvent -= CheckPendingReward;
        }
    }

    /// <summary>
    /// Called when [item select].
    /// </summary>
    private void OnItemSelect()
    {
        // The confirm key fires the focused button's callback by name. Unity's SendMessage calls
        // the method with that name on this GameObject's components, which is how private handlers
        // such as OnPackage1 are reached. The callback strings given to AddNavButton must match
        // these method names exactly, so renaming a handler means updating its string too.
        if (this.CanUseCaurrentNav)
        {
            if (CanBeActiveNav())
            {
                base.SendMessage(this.currentNav.callBack);
            }
        }
    }

    /// <summary>
    /// On navigation key pressed.
    /// </summary>
    /// <param name="direction">Direction.</param>
    private void OnChangeNavigation(RRInput.eInputNavigation direction)
    {
        if (this.CanUseCaurrentNav)
        {
            if (CanBeActiveNav())
            {
                // Navigation does nothing until ConfigButtons has filled the navigation list.
                if (this.navButtonList.Count > 0)
                {
                    // The neighbour is looked up from the current button's entry for the pressed
                    // direction. A null result leaves the focus where it is and only prints a
                    // message.
                    UIButtonNavigation nextNav = GetNavigationObject(this.currentNav.owner, direction);
                    if (nextNav != null)
                    {
                        // Toggle buttons are left alone when focus leaves them; only ordinary
                        // buttons are switched back to their normal state here.
                        UIStateToggleBtn oldBtn = this.currentNav.owner.GetComponent<UIStateToggleBtn>();
                        if (oldBtn)
                        {
                        }
                        else
                        {
                            SetUIControlState(this.currentNav.owner, false);
                        }

                        this.currentNav = nextNav;

                        UIStateToggleBtn newBtn = this.currentNav.owner.GetComponent<UIStateToggleBtn>();
                        if (newBtn)
                        {
                            // Moving from one toggle button to another fires the new one's
                            // callback at once, because currentNav already points at it, so focus
                            // and selection change together.
                            if (oldBtn)
                            {
                                this.OnItemSelect();
                            }
                        }
                        else
                        {
                            // An ordinary button that receives focus is highlighted instead.
                            SetUIControlState(this.currentNav.owner, true);
                        }

                        // event
                        if (nextNav != null)
                        {
                            if (nextNav.owner != null)
                            {
                                // Landing on a tab switches the page at once, without a confirm
                                // press. Tabs are matched by GameObject name, so the two tab
                                // objects need distinct names.
                                if (nextNav.owner.name == this.m_expTab.name)
                                {
                                    this.OnExpTab();
                                }
                                else if (nextNav.owner.name == this.m_itemsTab.name)
                                {
                                    this.OnItemsTab();
                                }
                            }
                        }
                    }
                    else
                    {
                        print("OnChangeNavigation -> " + direction + " no Nav!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Configs the profile.
    /// </summary>
    protected override void ConfigProfile()
    {
        GameObject go = null;
        SpriteText txt = null;

        // N0 formats with group separators and no decimals in the current culture, so 1234567
        // shows as 1,234,567 in an English locale.
        go = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
        txt = go.GetComponent<SpriteText>();
        txt.Text = GameManager.Instance.Player.Money.ToString("N0");

        go = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
        txt = go.GetComponent<SpriteText>();
        txt.Text = GameManager.Instance.Player.Name;

        // One of the two description texts is hidden and the other becomes m_panelDescriptionText.
        // The free-reward text is used only when the mediation controller exists and reports
        // reward support; otherwise the purchase text is used. For example, with no mediation
        // instance the purchase text is used and the free-reward text is hidden.
        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            GameObject goFree = prefabGO.transform.FindChild("UIPanelDesText_FREE_EXP").gameObject;
            GameObject goBuy = prefabGO.transform.FindChild("UIPanelDesText").gameObject;
            if (!RRMediation.RRMediationController.INSTANCE.HasRewardSupport())
            {
                goFree.SetActive(false);
                m_panelDescriptionText = goBuy.GetComponent<SpriteText>();
            }
            else
            {
                goBuy.SetActive(false);
                m_panelDescriptionText = goFree.GetComponent<SpriteText>();
            }
        }
        else
        {
            prefabGO.transform.FindChild("UIPanelDesText_FREE_EXP").gameObject.SetActive(false);
            m_panelDescriptionText = prefabGO.transform.FindChild("UIPanelDesText").gameObject.GetComponent<SpriteText>();
        }

        // m_playSound starts false, so the call from Initialize is silent. purchaseSuccessful sets
        // it to true, so the cash-gain sound plays on the delayed refresh after a purchase.
        if (m_playSound)
        {
            PlaySoundById(UISound.CASH_GAIN);
        }
    }

    #region FSM
    /// <summary>
    /// Inits the exp.
    /// </summary>
    private void InitExp()
    {
        m_itemButtons.gameObject.SetActive(false);
        m_expButtons.gameObject.SetActive(true);

        m_panelDescriptionText.Text = Language.Get("shop_panel_des");

        // The _freeEXP navigation entry depends on the current page, so it is rebuilt every time a
        // page is entered.
        UpdateFreeExpNavigation();
    }

    /// <summary>
    /// Updates the exp.
    /// </summary>
    private void UpdateExp()
    {
        // This runs every frame on the Exp page: the Exp tab is held in the OVER look and the
        // Items tab in NORMAL, which marks the active tab.
        m_itemsTab.SetState((int)UIButton.CONTROL_STATE.NORMAL);
        m_expTab.SetState((int)UIButton.CONTROL_STATE.OVER);
    }

    /// <summary>
    /// Finalizes the exp.
    /// </summary>
    private void FinalizeExp()
    {
        // Leaving a page only hides its own group; the next page's init shows the other group.
        m_expButtons.gameObject.SetActive(false);
    }

    /// <summary>
    /// Inits the items.
    /// </summary>
    private void InitItems()
    {
        m_expButtons.gameObject.SetActive(false);
        m_itemButtons.gameObject.SetActive(true);

        // The Items page header is upper-cased, unlike the Exp header, which is used exactly as
        // localized.
        m_panelDescriptionText.Text = Language.Get("shop_purchase_items").ToUpper();

        UpdateFreeExpNavigation();
    }

    /// <summary>
    /// Updates the items.
    /// </summary>
    private void UpdateItems()
    {
        m_itemsTab.SetState((int)UIButton.CONTROL_STATE.OVER);
        m_expTab.SetState((int)UIButton.CONTROL_STATE.NORMAL);
    }

    /// <summary>
    /// Finalizes the items.
    /// </summary>
    private void FinalizeItems()
    {
        m_itemButtons.gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises the exp tab event.
    /// </summary>
    private void OnExpTab()
    {
        // Tab clicks and navigation onto a tab both come here, and the selection sound plays every
        // time, before the state change.
        PlaySoundById(UISound.SELECTION_SOUND);
        m_stateMachine.SetState(eState.Exp);
    }

    /// <summary>
    /// Raises the items tab event.
    /// </summary>
    private void OnItemsTab()
    {
        PlaySoundById(UISound.SELECTION_SOUND);
        m_stateMachine.SetState(eState.Items);
    }
    #endregion

    /// <summary>
    /// Updates the free exp button.
    /// </summary>
    private void UpdateFreeExpNavigation()
    {
        // The old _freeEXP entry is removed first, so the one added below replaces it instead of
        // sitting beside it. The two branches differ only in the order of the tab pair in the
        // third neighbour array: the current page's tab comes first. For example, on the Items
        // page _itemsTab is listed ahead of _expTab.
        RemoveNavButton(_freeEXP);
        if (m_stateMachine.State == eState.Exp)
        {
            AddNavButton(_freeEXP, null, null, new GameObject[] { _expTab, _itemsTab }, new GameObject[] { _appStockofcashBtn, _UnlimitedCashBtn }, "OnFreeEXP", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        }
        else
        {
            AddNavButton(_freeEXP, null, null, new GameObject[] { _itemsTab, _expTab }, new GameObject[] { _appStockofcashBtn, _UnlimitedCashBtn }, "OnFreeEXP", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        }
    }

    /// <summary>
    /// Syncs the shop buttons.
    /// </summary>
    private void SyncShopButtons()
    {
        Debug.Log("SyncShopButtons");
        // This method only ever grays buttons and never restores a normal color. It runs from
        // ConfigButtons and again after every successful purchase, and each run grays whatever the
        // current ownership flags call for.
        if (PlayerProfile.IsDoubleCash)
        {
            SetButtonGray(_DoubleCashBtn);
        }

        if (PlayerProfile.IsQuadCash)
        {
            // It's impossible to 2X and 4X
            SetButtonGray(_DoubleCashBtn);
            SetButtonGray(_QuadCashBtn);
        }

        // Unlimited cash grays all fourteen product buttons, the eight cash packages and the six
        // items. The tabs, _freeEXP and the bottom-bar arrows keep their color.
        if (PlayerProfile.IsUnlimitedCash)
        {
            // It's impossible to 2X, 4X and have any subscription because you have infinite cash
            SetButtonGray(_appSparechangeBtn);
            SetButtonGray(_appPiggybankBtn);
            SetButtonGray(_appPocketmoneyBtn);
            SetButtonGray(_appStockofcashBtn);
            SetButtonGray(_appBagofcashBtn);
            SetButtonGray(_appBrifcaseBtn);
            SetButtonGray(_appBankvaultBtn);
            SetButtonGray(_appUnlimitedcashBtn);

            SetButtonGray(_DoubleCashBtn);
            SetButtonGray(_QuadCashBtn);

            SetButtonGray(_UnlockAllCarsBtn);
            SetButtonGray(_UnlockAllTracksBtn);
            SetButtonGray(_UnlockAllUpgradesBtn);
            SetButtonGray(_UnlimitedCashBtn);
        }

        // Each unlock item is grayed either when it has been bought or when play has already
        // unlocked everything of that kind. These are the same checks its purchase handler uses to
        // refuse the purchase.
        if (PlayerProfile.IsUnlockAllCars || GameManager.Instance.Player.AreAllCarsUnlocked())
        {
            SetButtonGray(_UnlockAllCarsBtn);
        }

        if (PlayerProfile.IsUnlockAllTracks || GameManager.Instance.Player.AreAllTracksUnlocked())
        {
            SetButtonGray(_UnlockAllTracksBtn);
        }

        if (PlayerProfile.IsUnlockAllUpgrades || GameManager.Instance.Player.AreAllUpgradesUnlocked())
        {
            SetButtonGray(_UnlockAllUpgradesBtn);
        }
    }

    /// <summary>
    /// Configs the buttons.
    /// </summary>
    private void ConfigButtons()
    {
        // ConfigButton takes a parent, a child path and a handler name. Tabs and _freeEXP hang off
        // m_cashPanel, packages off m_expButtons, items off m_itemButtons, and the arrows off the
        // prefab root.
        _expTab = ConfigButton(m_cashPanel.transform, "UIButtonLayer/UITabs/1_UIExpTab", "OnExpTab");
        m_expTab = _expTab.GetComponent<UIButton>();
        _itemsTab = ConfigButton(m_cashPanel.transform, "UIButtonLayer/UITabs/2_UIItemsTab", "OnItemsTab");
        m_itemsTab = _itemsTab.GetComponent<UIButton>();

        _appSparechangeBtn = ConfigButton(m_expButtons, "1_UIInAppSparechangeBtn", "OnPackage1");
        _appPiggybankBtn = ConfigButton(m_expButtons, "2_UIInAppPiggybankBtn", "OnPackage2");
        _appPocketmoneyBtn = ConfigButton(m_expButtons, "3_UIInAppPocketmoneyBtn", "OnPackage3");
        _appStockofcashBtn = ConfigButton(m_expButtons, "4_UIInAppStockofcashBtn", "OnPackage4");
        _appBagofcashBtn = ConfigButton(m_expButtons, "5_UIInAppBagofcashBtn", "OnPackage5");
        _appBrifcaseBtn = ConfigButton(m_expButtons, "6_UIInAppBrifcaseBtn", "OnPackage6");
        _appBankvaultBtn = ConfigButton(m_expButtons, "7_UIInAppBankvaultBtn", "OnPackage7");
        _appUnlimitedcashBtn = ConfigButton(m_expButtons, "8_UIInAppUnlimitedcashBtn", "OnPackage8");

        _DoubleCashBtn = ConfigButton(m_itemButtons, "1_UIDoubleCashBtn", "OnDoubleCash");
        _QuadCashBtn = ConfigButton(m_itemButtons, "2_UIQuadCashBtn", "OnQuadCash");
        _UnlimitedCashBtn = ConfigButton(m_itemButtons, "3_UIUnlimitedCashBtn", "OnUnlimitedCash");
        _UnlockAllTracksBtn = ConfigButton(m_itemButtons, "4_UIUnlockAllTracksBtn", "OnUnlockAllTracks");
        _UnlockAllCarsBtn = ConfigButton(m_itemButtons, "5_UIUnlockAllCarsBtn", "OnUnlockAllCars");
        _UnlockAllUpgradesBtn = ConfigButton(m_itemButtons, "6_UIUnlockAllUpgradesBtn", "OnUnlockAllUpgrades");

        _freeEXP = ConfigButton(m_cashPanel.transform, "UIButtonLayer/UIFreeCashBtn", "OnFreeEXP");

        m_BackGO = ConfigButton(prefabGO.transform, "UICommonLayer/UIBotBar/UILeftArrowBtn", "OnBack");
        // The forward arrow gets an empty handler name and is deactivated a few lines below.
        m_ForwardGO = ConfigButton(prefabGO.transform, "UICommonLayer/UIBotBar/UIRightArrowBtn", string.Empty);

        // _freeEXP stays active only when a mediation controller exists and reports reward
        // support. This is the same test ConfigProfile uses to choose the description text.
        if (RRMediation.RRMediationController.INSTANCE != null)
        {
            if (!RRMediation.RRMediationController.INSTANCE.HasRewardSupport())
            {
                _freeEXP.SetActive(false);
            }
        }
        else
        {
            _freeEXP.SetActive(false);
        }

        m_ForwardGO.SetActive(false);

        // Set nav buttons
        AddNavButton(m_BackGO, null, null, new GameObject[] { _appBagofcashBtn, _UnlockAllTracksBtn }, null, "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // Each entry gives the button, four arrays of neighbour candidates, the callback name sent
        // on confirm, and two NavigationAction values. The first two arrays are opposite sides of
        // one axis: Sparechange lists Piggybank second, and Piggybank lists Sparechange first. The
        // third array reaches the tabs and the fourth the lower row. Wherever _freeEXP, which may
        // be hidden, is a candidate, other candidates follow it in the same array.
        AddNavButton(_appSparechangeBtn, new GameObject[] { m_BackGO }, new GameObject[] { _appPiggybankBtn }, new GameObject[] { _freeEXP, _expTab, _itemsTab }, new GameObject[] { _appBagofcashBtn }, "OnPackage1", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_appPiggybankBtn, new GameObject[] { _appSparechangeBtn }, new GameObject[] { _appPocketmoneyBtn }, new GameObject[] { _freeEXP, _expTab, _itemsTab }, new GameObject[] { _appBrifcaseBtn }, "OnPackage2", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_appPocketmoneyBtn, new GameObject[] { _appPiggybankBtn }, new GameObject[] { _appStockofcashBtn }, new GameObject[] { _freeEXP, _expTab, _itemsTab }, new GameObject[] { _appBankvaultBtn }, "OnPackage3", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_appStockofcashBtn, new GameObject[] { _appPocketmoneyBtn }, null, new GameObject[] { _freeEXP, _expTab, _itemsTab }, new GameObject[] { _appUnlimitedcashBtn }, "OnPackage4", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        // Packages 5 to 8 list m_BackGO in their fourth array, and package 5 also lists it in its
        // first. The back arrow's own entry lists one button from each page (_appBagofcashBtn and
        // _UnlockAllTracksBtn).
        AddNavButton(_appBagofcashBtn, new GameObject[] { m_BackGO }, new GameObject[] { _appBrifcaseBtn }, new GameObject[] { _appSparechangeBtn }, new GameObject[] { m_BackGO }, "OnPackage5", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_appBrifcaseBtn, new GameObject[] { _appBagofcashBtn }, new GameObject[] { _appBankvaultBtn }, new GameObject[] { _appPiggybankBtn }, new GameObject[] { m_BackGO }, "OnPackage6", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_appBankvaultBtn, new GameObject[] { _appBrifcaseBtn }, new GameObject[] { _appUnlimitedcashBtn }, new GameObject[] { _appPocketmoneyBtn }, new GameObject[] { m_BackGO }, "OnPackage7", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_appUnlimitedcashBtn, new GameObject[] { _appBankvaultBtn }, null, new GameObject[] { _appStockofcashBtn }, new GameObject[] { m_BackGO }, "OnPackage8", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // This _freeEXP entry does not last: each page init replaces it through
        // UpdateFreeExpNavigation, so a change to its neighbours must also be made there.
        AddNavButton(_freeEXP, null, null, new GameObject[] { _expTab, _itemsTab }, new GameObject[] { _appStockofcashBtn, _UnlimitedCashBtn }, "OnFreeEXP", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        // The tabs have no third array. Their fourth leads to _freeEXP first and then to the
        // upper-right buttons of both pages.
        AddNavButton(_expTab, null, new GameObject[] { _itemsTab }, null, new GameObject[] { _freeEXP, _appStockofcashBtn, _UnlimitedCashBtn }, "OnExpTab", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_itemsTab, new GameObject[] { _expTab }, null, null, new GameObject[] { _freeEXP, _UnlimitedCashBtn, _appStockofcashBtn }, "OnItemsTab", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // The item buttons repeat the package layout as two rows of three. Double, Quad and
        // Unlimited link sideways, each leads down to the button below it, and the lower row leads
        // on to m_BackGO.
        AddNavButton(_DoubleCashBtn, new GameObject[] { m_BackGO }, new GameObject[] { _QuadCashBtn }, new GameObject[] { _freeEXP, _itemsTab, _expTab }, new GameObject[] { _UnlockAllTracksBtn }, "OnDoubleCash", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_QuadCashBtn, new GameObject[] { _DoubleCashBtn }, new GameObject[] { _UnlimitedCashBtn }, new GameObject[] { _freeEXP, _itemsTab, _expTab }, new GameObject[] { _UnlockAllCarsBtn }, "OnQuadCash", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_UnlimitedCashBtn, new GameObject[] { _QuadCashBtn }, null, new GameObject[] { _freeEXP, _itemsTab, _expTab }, new GameObject[] { _UnlockAllUpgradesBtn }, "OnUnlimitedCash", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_UnlockAllTracksBtn, new GameObject[] { m_BackGO }, new GameObject[] { _UnlockAllCarsBtn }, new GameObject[] { _DoubleCashBtn }, new GameObject[] { m_BackGO }, "OnUnlockAllTracks", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_UnlockAllCarsBtn, new GameObject[] { _UnlockAllTracksBtn }, new GameObject[] { _UnlockAllUpgradesBtn }, new GameObject[] { _QuadCashBtn }, new GameObject[] { m_BackGO }, "OnUnlockAllCars", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
        AddNavButton(_UnlockAllUpgradesBtn, new GameObject[] { _UnlockAllCarsBtn }, null, new GameObject[] { _UnlimitedCashBtn }, new GameObject[] { m_BackGO }, "OnUnlockAllUpgrades", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // The gray-out runs last, after every product button field has been assigned.
        SyncShopButtons();
    }

    /// <summary>
    /// Raises the back event.
    /// </summary>
    private void OnBack()
    {
        // Back first closes an open popup: an info popup is dismissed through OnDone and any other
        // popup type through OnCancel.
        if (PopUpController.INSTANCE.IsPopupActive())
        {
            if (PopUpController.INSTANCE.currentPopUp != PopupType.InfoPopup)
            {
                PopUpController.INSTANCE.OnCancel();
            }
            else
            {
                PopUpController.INSTANCE.OnDone();
            }
        }
        else if (!PopUpController.INSTANCE.IsPopupActive())
        {
            PlaySoundById(UISound.BACK_SOUND);
            // The screen returns to the scene stored under CONST.KEY_PREV_SCENE. When that key is
            // missing, the default is the name of the currently loaded level, which reloads this
            // same scene.
            string aLevel = PlayerPrefs.GetString(CONST.KEY_PREV_SCENE, Application.loadedLevelName);
            StartCoroutine(LoadLevelByName(aLevel));
        }
        else
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
    }

    /// <summary>
    /// Raises the package1 event.
    /// </summary>
    private void OnPackage1()
    {
        // Each of packages 1 to 8 maps one button to one product key and goes through PurchaseExp.
        // PurchaseExp refuses all of them once unlimited cash is owned.
        this.PurchaseExp(IAPKeys.ProductKeys.spareChange);
    }

    /// <summary>
    /// Raises the package2 event.
    /// </summary>
    private void OnPackage2()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.piggyBank);
    }

    /// <summary>
    /// Raises the package3 event.
    /// </summary>
    private void OnPackage3()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.pocketMoney);
    }

    /// <summary>
    /// Raises the package4 event.
    /// </summary>
    private void OnPackage4()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.stackOfCash);
    }

    /// <summary>
    /// Raises the package5 event.
    /// </summary>
    private void OnPackage5()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.bagOfCash);
    }

    /// <summary>
    /// Raises the package6 event.
    /// </summary>
    private void OnPackage6()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.briefcase);
    }

    /// <summary>
    /// Raises the package7 event.
    /// </summary>
    private void OnPackage7()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.bankVault);
    }

    /// <summary>
    /// Raises the package8 event.
    /// </summary>
    private void OnPackage8()
    {
        this.PurchaseExp(IAPKeys.ProductKeys.millionaire);
    }

    /// <summary>
    /// Raises the double cash event.
    /// </summary>
    private void OnDoubleCash()
    {
        // Double cash is refused when it or a stronger cash multiplier is owned; for example, with
        // quad cash owned this plays the locked sound and no store call happens. This matches the
        // gray-out in SyncShopButtons.
        if (PlayerProfile.IsDoubleCash || PlayerProfile.IsQuadCash || PlayerProfile.IsUnlimitedCash)
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            PurchaseProduct(IAPKeys.ProductKeys.doublecash_item);
        }
    }

    /// <summary>
    /// Raises the quad cash event.
    /// </summary>
    private void OnQuadCash()
    {
        // Owning only double cash does not block quad cash, so a double-cash owner can still buy
        // quad cash.
        if (PlayerProfile.IsQuadCash || PlayerProfile.IsUnlimitedCash)
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            PurchaseProduct(IAPKeys.ProductKeys.quadcash_item);
        }
    }

    /// <summary>
    /// Raises the unlimited cash event.
    /// </summary>
    private void OnUnlimitedCash()
    {
        if (PlayerProfile.IsUnlimitedCash)
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            PurchaseProduct(IAPKeys.ProductKeys.unlimitedcash_item);
        }
    }

    /// <summary>
    /// Raises the unlock all tracks event.
    /// </summary>
    private void OnUnlockAllTracks()
    {
        // Unlimited cash also refuses the unlock items, as do owning the item itself or having
        // every track already unlocked in play.
        if (PlayerProfile.IsUnlimitedCash || PlayerProfile.IsUnlockAllTracks || GameManager.Instance.Player.AreAllTracksUnlocked())
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            PurchaseProduct(IAPKeys.ProductKeys.unlocktracks_item);
        }
    }

    /// <summary>
    /// Raises the unlock all cars event.
    /// </summary>
    private void OnUnlockAllCars()
    {
        if (PlayerProfile.IsUnlimitedCash || PlayerProfile.IsUnlockAllCars || GameManager.Instance.Player.AreAllCarsUnlocked())
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            PurchaseProduct(IAPKeys.ProductKeys.unlockcars_item);
        }
    }

    /// <summary>
    /// Raises the unlock all upgrades event.
    /// </summary>
    private void OnUnlockAllUpgrades()
    {
        if (PlayerProfile.IsUnlimitedCash || PlayerProfile.IsUnlockAllUpgrades || GameManager.Instance.Player.AreAllUpgradesUnlocked())
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            PurchaseProduct(IAPKeys.ProductKeys.maxout_item);
        }
    }

    /// <summary>
    /// Purchases the exp.
    /// </summary>
    /// <param name="aProduct">A product.</param>
    private void PurchaseExp(IAPKeys.ProductKeys aProduct)
    {
        if (PlayerProfile.IsUnlimitedCash)
        {
            PlaySoundById(UISound.LOCKED_UPGRADE);
        }
        else
        {
            this.PurchaseProduct(aProduct);
        }
    }

    /// <summary>
    /// Purchases the product.
    /// </summary>
    /// <param name="aProduct">A product.</param>
    private void PurchaseProduct(IAPKeys.ProductKeys aProduct)
    {
        // When offline, only an info popup appears and m_lastSelected is left unchanged.
        if (RRApplication.internetReachability != NetworkReachability.NotReachable)
        {
            // The store's formatted price decides the flow. An empty string skips confirmation and
            // purchases at once, with a different sound. Otherwise a yes/no popup shows the
            // product and price, and choosing yes calls ProcessPurchase by name.
            string aPrice = RRPlugins.GetInstance().IAP.GetFormattedPrice(PluginDatabase.Instance.GetProductDefinition(aProduct).ProductKey);
            // The product is stored before either branch because ProcessPurchase and
            // purchaseFailed read it from here, not from a parameter.
            m_lastSelected = aProduct;

            if (aPrice == string.Empty)
            {
                PlaySoundById(UISound.EXTRA_SOUND);

                this.ProcessPurchase();
            }
            else
            {
                PlaySoundById(UISound.POPUP_APPEAR);

                // The confirmation format string receives the localized product name as {0} and
                // the price text as {1}. The name key comes from
                // IAPController.iapPopupLocalization, so that table needs an entry for each
                // product sold here.
                string description = string.Format(Language.Get("in_app_popup_desc_purchase_confirm"), Language.Get(IAPController.iapPopupLocalization[aProduct]), aPrice);
                PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("in_app_popup_title_purchase"), description, this, "ProcessPurchase");
            }
        }
        else
        {
            PlaySoundById(UISound.POPUP_APPEAR);

            PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"), null, null);
        }
    }

    #region IAP callback handlers
    private void purchaseDone(string productId)
    {
        // The store success event carries only an id, so the quantity passed on is always 1.
        this.purchaseSuccessful(productId, 1);
    }

    private void purchaseSuccessful(string productIdentifier, int quantity)
    {
        Dictionary<string, string> eventInfo = new Dictionary<string, string>();
        // The purchased id is logged to analytics under the shop tag before the screen is
        // refreshed.
        eventInfo.Add(eLocalyticsKey.IAPPurchased.ToString(), productIdentifier);
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SpeedShop.ToString(), eventInfo);

        m_playSound = true;
        // The profile refresh runs one second later through Invoke by name, with m_playSound set
        // so that refresh plays the cash-gain sound. Input release and the gray-out happen
        // immediately, without waiting for it.
        Invoke("ConfigProfile", 1.0f); // wait one second to refresh profile

        EndPurchase();

        SyncShopButtons();
    }

    private void purchaseFailed()
    {
        Dictionary<string, string> eventInfo = new Dictionary<string, string>();
        // The failure event carries no product, so the key logged is the one saved in
        // m_lastSelected when the purchase was chosen.
        eventInfo.Add(eLocalyticsKey.IAPFailed.ToString(), PluginDatabase.Instance.GetProductDefinition(m_lastSelected).ProductKey);
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SpeedShop.ToString(), eventInfo);

        // Input is released before the warning popup is shown.
        EndPurchase();

        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"), null, null);
    }

    private void purchaseCancelled()
    {
        // A cancel only releases input and hides the busy indicator; no popup or analytics event
        // follows.
        EndPurchase();
    }
    #endregion

    #region Simulations
    private void InitialSimulation()
    {
        // When any controller is active at start-up, gamepad mode is entered straight away instead
        // of waiting for input.
        if (RRInput.AnyActiveController())
        {
            this.OnGamePadOpen();
        }
    }
    #endregion

    #region General methods
    /// <summary>
    /// Processes the purchase.
    /// </summary>
    private void ProcessPurchase()
    {
        // StartPurchase runs before the store call so the input lock and timeout exist before any
        // result callback arrives. If the store answered synchronously, EndPurchase would
        // otherwise run first, and the lock set afterwards would remain until the timeout.
        StartPurchase();
        RRPlugins.GetInstance().IAP.PurchaseProduct(PluginDatabase.Instance.GetProductDefinition(m_lastSelected).ProductKey, 1);

        Dictionary<string, string> eventInfo = new Dictionary<string, string>();
        // The IAPSelected analytics event is logged after the store call has been made.
        eventInfo.Add(eLocalyticsKey.IAPSelected.ToString(), PluginDatabase.Instance.GetProductDefinition(m_lastSelected).ProductKey);
        RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.SpeedShop.ToString(), eventInfo);
    }

    /// <summary>
    /// Starts the purchase.
    /// </summary>
    private void StartPurchase()
    {
        // Input stays locked until EndPurchase runs, either from a store callback or from the
        // timeout scheduled below.
        UIManager.instance.LockInput();

        // Any earlier pending timeout is cancelled first, so each purchase start leaves exactly
        // one scheduled EndPurchase. Invoke reads CONST.IAP_TIME_OUT as seconds.
        CancelInvoke("EndPurchase");
        Invoke("EndPurchase", CONST.IAP_TIME_OUT);

        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 10);
    }

    /// <summary>
    /// Ends the purchase.
    /// </summary>
    private void EndPurchase()
    {
        // This undoes StartPurchase. It is reached from each purchase callback and from the
        // StartPurchase timeout, which is not cancelled here, so it can run twice for one
        // purchase.
        UIManager.instance.ClearInputLock();
        RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false);
    }
    #endregion

    #region Color methods
    /// <summary>
    /// Sets the button color to gray.
    /// </summary>
    /// <param name="rootGo">Root go.</param>
    private void SetButtonGray(GameObject rootGo)
    {
        // Gray is the only color this file applies, marking items that SyncShopButtons treats as
        // owned or unavailable.
        SetButtonColor(rootGo, Color.gray);
    }

    /// <summary>
    /// Sets the color of the button.
    /// </summary>
    /// <param name="rootGo">Root go.</param>
    /// <param name="col">Col.</param>
    private void SetButtonColor(GameObject rootGo, Color col)
    {
        // The button's own renderer is tinted when the object has a UIButton; then the TITLE,
        // PRICE and INFO text children found by name are tinted. PRICE and INFO may be absent, but
        // TITLE is required because its lookup result is used without a null check.
        UIButton aBtn = rootGo.GetComponent<UIButton>();

        if (aBtn != null)
        {
            aBtn.GetComponent<Renderer>().material.color = col;
        }

        GameObject titleGO = GameUtil.FindChildByName(rootGo, "TITLE");
        titleGO.GetComponent<RRTextController>().SetColor(col);

        GameObject priceGO = GameUtil.FindChildByName(rootGo, "PRICE");
        if (priceGO != null)
        {
            priceGO.GetComponent<RRTextController>().SetColor(col);
        }

        GameObject infoGO = GameUtil.FindChildByName(rootGo, "INFO");
        if (infoGO != null)
        {
            infoGO.GetComponent<RRTextController>().SetColor(col);
        }
    }
    #endregion
}
