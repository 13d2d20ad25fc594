/*
 * Shows the full-version upgrade screen. Start may request rich media and shows a banner ad.
 * Initialize fills in the profile texts and wires the back, continue and purchase buttons for
 * clicks and gamepad. OnPurchase checks connectivity, may confirm the price in a popup, then
 * ProcessPurchase locks input, arms a timeout, shows the activity view and asks the IAP plugin to
 * buy. The purchase events subscribed in OnEnableImpl go to purchaseDone, purchaseFailed or
 * purchaseCancelled, and each one calls EndPurchase to release the lock. On success the purchase
 * button is replaced by continue; back and continue both load CONST.NEXT_LOADING.
 */
using UnityEngine;
using System.Collections.Generic;

public class RRUpgradeController : UIBase {

	private GameObject m_backGO = null;
	private GameObject m_purchaseGO = null;
	private GameObject m_continueGO = null;
	private SpriteText m_titleText = null;

	private float xOffSet = 20.0f;
	private float simulationTime = 1.0f;

	public override void Awake(){
		prefabName = "UPGRADE";
		base.Awake();
	}
	
	public override void Start () {
		base.Start();

		// Rich media is requested only when mediation is implemented and the race-results level
		// name equals CONST.NEXT_LOADING.
		if(RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented ()){
			if(GameManager.GetLevelName(eGameState.gamestate_race_results) == CONST.NEXT_LOADING){
				RRPlugin.RRPlugins.GetInstance().MediationController.RequestRichMedia(false);
			}
		}

		RRPlugin.RRPattern.RRSingleton<UISoundController>.Instance.PlayUIMusic(false);
		
		ShowBannerAd();
	}
	
	public override void Initialize(){
		
		Debug.Log("override -> Initialize");
		
		base.Initialize();
				
		// ConfigButtons registers the navigation buttons before InitialSimulation may open gamepad
		// focus on them.
		ConfigProfile();
		ConfigButtons();
		
		InitialSimulation();

		// Hides the title that ConfigButtons set, but only when mediation is implemented and the
		// device is not a TV.
		if(RRPlugin.RRPlugins.GetInstance().MediationController.IsImplemented () && !isTV)
		{
			prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject.SetActive(false);
		}
		// On TV the bullet-list text uses a separate localization key and is refreshed so the new
		// key takes effect.
		if(isTV){
			EZGUILocalizeText shareText = prefabGO.transform.FindChild("UITexts/UITextText2").GetComponent<EZGUILocalizeText>();
			shareText.key = "upgrade_bulletlist_text_list_tv";
			shareText.Refresh();
		}
	}

	protected override void OnEnableImpl()
	{
		// Subscribed on enable and removed in OnDisableImpl, so purchase results reach this screen
		// only while it is enabled.
		IAPController.purchaseItemDoneEvent += purchaseDone;
		RRPlugin.RRIAP.OnProductPurchasedCancelEvent += purchaseCancelled;
		RRPlugin.RRIAP.OnProductPurchasedFailEvent += purchaseFailed;

		RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.BindOkEvent(OnItemSelect);
		RRInput.Instance.BindUpdateEvent(OnXperiaUpdate);
		RRInput.Instance.BindCancelEvent(OnBack);
		RRInput.Instance.BindDeviceBackEvent(OnBack);
	}

	protected override void OnDisableImpl()
	{
		IAPController.purchaseItemDoneEvent -= purchaseDone;
		RRPlugin.RRIAP.OnProductPurchasedCancelEvent -= purchaseCancelled;
		RRPlugin.RRIAP.OnProductPurchasedFailEvent -= purchaseFailed;

		RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
		RRInput.Instance.UnbindOkEvent(OnItemSelect);
		RRInput.Instance.UnbindUpdateEvent(OnXperiaUpdate);
		RRInput.Instance.UnbindCancelEvent(OnBack);
		RRInput.Instance.UnbindDeviceBackEvent(OnBack);
	}
	
	private void purchaseDone(string productId)
	{
		// Forwards the result with a quantity of 1.
		purchaseSuccessful(productId, 1);
	}
	
	private void purchaseSuccessful(string productIdentifier, int quantity)
	{
		Dictionary<string,string> parameters = new Dictionary<string, string>();
		parameters.Add(eLocalyticsKey.IAPPurchased.ToString(), productIdentifier);
		RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.UpgradeLite.ToString(), parameters);
		
		// Swaps the buttons: purchase is hidden and the continue button, hidden since
		// ConfigButtons, is shown.
		m_purchaseGO.SendMessage ("Hide", true, SendMessageOptions.DontRequireReceiver);
		m_continueGO.SendMessage ("Hide", false, SendMessageOptions.DontRequireReceiver);

		EndPurchase();
		
		// With a gamepad, focus moves on from the purchase button, which is now hidden.
		if(RRInput.AnyActiveController ())
		{
			FindNextNav();
		}
	}
	
	private void purchaseFailed()
	{
		Dictionary<string,string> parameters = new Dictionary<string, string>();
		// Failure logs the upgrade's product key, since the event carries no product id.
		parameters.Add(eLocalyticsKey.IAPFailed.ToString(), RRPlugin.PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.full_version_upgrade).ProductKey);
		RRPlugin.RRPlugins.GetInstance().Analytics.LogEventWithParameters(eLocalyticsEventTag.UpgradeLite.ToString(), parameters);
		
		EndPurchase();
		
		PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"), null, null, false);
	}
	
	private void purchaseCancelled()
	{
		EndPurchase();
	}
	
	private void StartPurchase()
	{
		UIManager.instance.LockInput();
		
		// Cancelling first keeps repeated purchases from stacking timers. If no purchase event
		// arrives within CONST.IAP_TIME_OUT, EndPurchase releases input on its own.
		CancelInvoke("EndPurchase");
		Invoke("EndPurchase", CONST.IAP_TIME_OUT);
		
		RRPlugin.RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(true, 10);
	}
	
	void EndPurchase(){
		
		// Undoes StartPurchase: clears the input lock and hides the activity view.
		UIManager.instance.ClearInputLock();
		RRPlugin.RRPlugins.GetInstance().ActivityView.SetActivityViewEnabled(false, 0);
	}

	private void ProcessPurchase()
	{
		StartPurchase();
		string productKey = RRPlugin.PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.full_version_upgrade).ProductKey;
		RRPlugin.RRPlugins.GetInstance().IAP.PurchaseProduct(productKey, 1);
	}
	
	protected override void ConfigProfile(){
		
		//	PRF name / cash
		GameObject tmpGO;
		SpriteText spriteText;
		
		// profile cash
		tmpGO = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").gameObject;
		spriteText = tmpGO.GetComponent<SpriteText>();
		// "N0" prints whole numbers with group separators, so 1234567 shows as "1,234,567" under
		// an English culture.
		spriteText.Text = GameManager.Instance.Player.Money.ToString("N0");
		
		// profile name
		tmpGO = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/PROFILE_INFO/UITextNameValue").gameObject;
		spriteText = tmpGO.GetComponent<SpriteText>();
		spriteText.Text = GameManager.Instance.Player.Name;
	}
	
	void ConfigButtons(){
				
		GameObject buttonGO = null;
		UIButton uiButton = null;
		
		// back button
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UILeftArrowBtn").gameObject;
		uiButton = buttonGO.GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = this;
		uiButton.methodToInvoke = "OnBack";
		m_backGO = buttonGO;
		
		// continue button
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIRightArrowBtn").gameObject;
		uiButton = buttonGO.GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = this;
		uiButton.methodToInvoke = "OnContinue";
		m_continueGO = buttonGO;
		// Continue stays hidden until purchaseSuccessful shows it.
		uiButton.Hide (true);
		
		// purchase button
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UIBotBar/UIPurchaseBtn").gameObject;
		uiButton = buttonGO.GetComponent<UIButton>();
		uiButton.scriptWithMethodToInvoke = this;
		uiButton.methodToInvoke = "OnPurchase";
		m_purchaseGO = buttonGO;
		
		// control title text
		buttonGO = prefabGO.transform.FindChild("UICommonLayer/UITextLayer/UITitleText").gameObject;
		m_titleText = buttonGO.GetComponent<SpriteText>();
		m_titleText.Text = Language.Get("mode_title_fullversion").ToUpper();

		AddNavButton(m_continueGO, new GameObject[]{ m_backGO }, null , null, null , "OnContinue", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		AddNavButton(m_purchaseGO, new GameObject[]{ m_backGO }, null , null, null , "OnPurchase", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
		// Back links to both continue and purchase, so one of the two can always be reached.
		AddNavButton(m_backGO, null , new GameObject[]{ m_continueGO, m_purchaseGO }, null, null , "OnBack", NavigationAction.HighLightItem, NavigationAction.HighLightItem);
	}
	
	// ---------------------
	// simulate on start
	// ---------------------
	void InitialSimulation(){

		if(RRInput.AnyActiveController())
		{
			OnGamePadOpen();
		}
	}

	void OnBack(){
		
		PlaySoundById(UISound.BACK_SOUND);
		// Back and continue load the same scene and differ only in their sound.
		StartCoroutine( LoadLevelByName(CONST.NEXT_LOADING) );
	}
	
	void OnContinue(){

		PlaySoundById(UISound.SELECTION_SOUND);
		StartCoroutine( LoadLevelByName(CONST.NEXT_LOADING) );		
	}
	
	void OnPurchase(){
		if (RRPlugin.RRApplication.internetReachability != NetworkReachability.NotReachable)
		{
			string formattedPrice = RRPlugin.RRPlugins.GetInstance().IAP.GetFormattedPrice(RRPlugin.PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.full_version_upgrade).ProductKey);
			// An empty price string skips the confirmation and buys at once. Otherwise the
			// localized template gets the product name and price, and choosing yes calls
			// ProcessPurchase.
			if (formattedPrice == string.Empty)
			{
				PlaySoundById(UISound.SELECTION_SOUND);
				ProcessPurchase ();
			}
			else
			{
				PlaySoundById(UISound.POPUP_APPEAR);
				//ask if player wants to buy
				string body = string.Format(Language.Get("in_app_popup_desc_purchase_confirm"), Language.Get(IAPController.iapPopupLocalization[IAPKeys.ProductKeys.full_version_upgrade]), formattedPrice);
				PopUpController.INSTANCE.ShowYesNoPopup(Language.Get("in_app_popup_title_purchase"), body, this, "ProcessPurchase", null, 0, false, true);
			}
		}
		else
		{
			PlaySoundById(UISound.POPUP_APPEAR);
			// Offline, the purchase never starts and an error popup is shown.
			PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_warning"), Language.Get("popup_inapp_error_text"), null, null, false);
		}
	}

	void OnItemSelect()
	{
		if(CanUseCaurrentNav && CanBeActiveNav())
		{
			SendMessage(currentNav.callBack);
		}
	}
	
	void OnChangeNavigation (RRInput.eInputNavigation direction)
	{
		if (CanUseCaurrentNav && CanBeActiveNav ()) {
			
			UIButtonNavigation nextNav = GetNavigationObject (currentNav.owner, direction);
			if (nextNav != null) {
				
				// Unlike the tutorial screen, there is no toggle special case here: the old focus
				// is always un-highlighted and the new one highlighted.
				SetUIControlState(currentNav.owner, false);
				currentNav = nextNav;
				SetUIControlState(currentNav.owner, true);
			}
			else {
				Debug.Log("OnChangeNavigation -> " + direction.ToString() + " no Nav!");
			}
		}
	}

}
