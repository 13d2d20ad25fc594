/*
 * Turns purchase callbacks from the store plugin and from house-ad purchases into in-game rewards.
 * purchaseSuccessful tries each product in a fixed order: eight cash bundles, then the
 * full-version upgrade, then six item flags. The first Try method whose product key matches
 * case-insensitively applies the reward and ends the chain. Popups appear only for IAP purchases,
 * and every grant then raises purchaseItemDoneEvent with the identifier as received. Callbacks are
 * subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RRPlugin;
using RRPlugin.RRPattern;
using RRMediation;

public class IAPController : MonoBehaviour
{

    /// <summary>
    /// Maps each product key to the localization key of its purchase popup text.
    /// </summary>
    public static readonly Dictionary<IAPKeys.ProductKeys, string> iapPopupLocalization = new Dictionary<IAPKeys.ProductKeys, string>() {
        { IAPKeys.ProductKeys.spareChange, "in_app_popop_sparechange_bundle" },
        { IAPKeys.ProductKeys.piggyBank, "in_app_popop_piggybank_bundle" },
        { IAPKeys.ProductKeys.pocketMoney, "in_app_popop_pocketmoney_bundle" },
        { IAPKeys.ProductKeys.stackOfCash, "in_app_popop_stackofcash_bundle" },
        { IAPKeys.ProductKeys.bagOfCash, "in_app_popop_bagofcash_bundle" },
        { IAPKeys.ProductKeys.briefcase, "in_app_popop_briefcase_bundle" },
        { IAPKeys.ProductKeys.bankVault, "in_app_popop_bankvault_bundle" },
        { IAPKeys.ProductKeys.millionaire, "in_app_popop_millionaire_bundle" },
        { IAPKeys.ProductKeys.full_version_upgrade, "in_app_popop_upgrade_items_7" },
        { IAPKeys.ProductKeys.doublecash_item, "in_app_popop_doublecash_items_1" },
        { IAPKeys.ProductKeys.quadcash_item, "in_app_popop_quadcash_items_2" },
        { IAPKeys.ProductKeys.unlimitedcash_item, "in_app_popop_unlimitedcash_items_3" },
        { IAPKeys.ProductKeys.unlocktracks_item, "in_app_popop_unlocktracks_items_4" },
        { IAPKeys.ProductKeys.unlockcars_item, "in_app_popop_unlockcars_items_5" },
        { IAPKeys.ProductKeys.maxout_item, "in_app_popop_maxout_items_6" },

    };

    /// <summary>
    /// Dollar amounts added to the player's money, paired in order with spareChange, piggyBank,
    /// pocketMoney, stackOfCash, bagOfCash, briefcase, bankVault and millionaire.
    /// </summary>
    private static int BUNDLE1_CASH = 20000;
    private static int BUNDLE2_CASH = 45000;
    private static int BUNDLE3_CASH = 70000;
    private static int BUNDLE4_CASH = 95000;
    private static int BUNDLE5_CASH = 125000;
    private static int BUNDLE6_CASH = 275000;
    private static int BUNDLE7_CASH = 600000;
    private static int BUNDLE8_CASH = 1500000;

    /// <summary>
    /// Set in Awake to the most recently awakened controller.
    /// </summary>
    public static IAPController INSTANCE = null;

    /// <summary>
    /// Raised after a reward is applied, with the product identifier exactly as reported, not
    /// lower-cased.
    /// </summary>
    public static event Action<string> purchaseItemDoneEvent;

    void Awake()
    {
        INSTANCE = this;
    }

    void Start()
    {
        // Removed again in OnDestroy, so a destroyed controller stops receiving purchase
        // callbacks.
        RRIAP.OnProductPurchasedEvent += purchaseSuccessful;
        RRAdNetworkMediationManager.houseAdIAPSuccess += HandlehouseAdIAPSuccess;
    }

    void OnDestroy()
    {
        RRIAP.OnProductPurchasedEvent -= purchaseSuccessful;
        RRAdNetworkMediationManager.houseAdIAPSuccess -= HandlehouseAdIAPSuccess;
    }

    void HandlehouseAdIAPSuccess(string obj)
    {
        // A house-ad purchase is treated as a single IAP purchase, so its popup is shown.
        purchaseSuccessful(obj, 1, ePurchaseSuccessReason.IAP);
    }

    private void ShowPurchasedPopup(int amount) 
    {
        UISoundController.Instance.PlaySoundById(UISound.POPUP_APPEAR);
        
        // N0 adds group separators and no decimals using the current culture, so 45000 becomes
        // "$45,000" under en-US.
        string localizedAmount = "$" + amount.ToString("N0");

        PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_purchased"), string.Format(Language.Get("text_amount_added"), localizedAmount));
    }

    private bool TryAddCash(string productIdentifier, string bundleName, int bundleCash, bool showPopup)
    {
        // Both strings are lower-cased so identifiers match regardless of case; a mismatch returns
        // false so purchaseSuccessful tries the next product.
        if (productIdentifier.ToLower() == bundleName.ToLower())
        {
            GameManager.Instance.Player.Money += bundleCash;
            if (showPopup)
            {
                ShowPurchasedPopup(bundleCash);
            }
            if (purchaseItemDoneEvent != null)
            {
                purchaseItemDoneEvent(productIdentifier);
            }
            return true;
        }
        return false;
    }

    private bool TryUpgrade(string productIdentifier, string bundleName, bool showPopup)
    {
        if (productIdentifier.ToLower() == bundleName.ToLower())
        {
            // Both the settings value and the runtime constant are switched to full before the
            // prefs are saved.
            GAME_SETTINGS.AppType = eAppType.full;
            CONST.APP_TYPE = eAppType.full;
            PlayerPrefsExt.Save();

            // The banner is closed only when a mediation controller is implemented; otherwise the
            // upgrade still completes.
            if (RRPlugins.GetInstance().MediationController.IsImplemented()) 
            {
                RRMediationController.IsFullVersion = true;
                RRPlugins.GetInstance().MediationController.CloseBannerAd();
            }
            
            if (showPopup)
            {
                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_purchased"), Language.Get("lite_upgrade_text"));
            }
            if (purchaseItemDoneEvent != null)
            {
                purchaseItemDoneEvent(productIdentifier);
            }
            return true;
        }
        return false;
    }

    private bool TryPurchaseItem(IAPKeys.ProductKeys aProductKey, string aProductIdentifier, string aPopupBodyID, Action aSuccessAction, bool showPopup)
    {
        // Unlike the cash and upgrade checks, this looks up the product definition itself from the
        // key passed in.
        if (PluginDatabase.Instance.GetProductDefinition(aProductKey).ProductKey.ToLower() == aProductIdentifier.ToLower())
        {
            // The reward action runs before any sound or popup, and the appear sound plays even
            // when showPopup is false, whereas on the cash path the sound plays only with the
            // popup.
            aSuccessAction();

            UISoundController.Instance.PlaySoundById(UISound.POPUP_APPEAR);
            if (showPopup) 
            {
                // The body text is localized from aPopupBodyID and then upper-cased.
                PopUpController.INSTANCE.ShowInfoPopup(Language.Get("text_purchased"), Language.Get(aPopupBodyID).ToUpper());
            }
            
            if (purchaseItemDoneEvent != null)
            {
                purchaseItemDoneEvent(aProductIdentifier);
            }
            return true;
        }
        return false;
    }

    public void purchaseSuccessful(string productIdentifier, int quantity, ePurchaseSuccessReason aPurchaseSuccessReason)
    {
        Debug.Log("purchased product: " + productIdentifier);

        // Only IAP purchases show popups; other reasons grant the same rewards without them.
        bool isIAP = aPurchaseSuccessReason == ePurchaseSuccessReason.IAP ? true : false;
    
        // The first match wins: an identifier equal to piggyBank's ProductKey fails the
        // spareChange check, then adds 45000 to Money and shows "$45,000" if it came through IAP.
        // An identifier that matches no product is only logged.
        if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.spareChange).ProductKey, BUNDLE1_CASH, isIAP))   
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.piggyBank).ProductKey, BUNDLE2_CASH, isIAP))
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.pocketMoney).ProductKey, BUNDLE3_CASH, isIAP))
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.stackOfCash).ProductKey, BUNDLE4_CASH, isIAP))
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.bagOfCash).ProductKey, BUNDLE5_CASH, isIAP))
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.briefcase).ProductKey, BUNDLE6_CASH, isIAP))
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.bankVault).ProductKey, BUNDLE7_CASH, isIAP))
            return;
        else if (TryAddCash(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.millionaire).ProductKey, BUNDLE8_CASH, isIAP))
            return;
        else if (TryUpgrade(productIdentifier, PluginDatabase.Instance.GetProductDefinition(IAPKeys.ProductKeys.full_version_upgrade).ProductKey, isIAP))
            return;
        else if (TryPurchaseItem(IAPKeys.ProductKeys.doublecash_item, productIdentifier, "popup_item_doublecash_text", () => {PlayerProfile.IsDoubleCash = true;}, isIAP))
            return;
        else if (TryPurchaseItem(IAPKeys.ProductKeys.quadcash_item, productIdentifier, "popup_item_quadcash_text", () => {PlayerProfile.IsQuadCash = true;}, isIAP))
            return;
        else if (TryPurchaseItem(IAPKeys.ProductKeys.unlimitedcash_item, productIdentifier, "popup_item_unlimitedcash_text", () => {PlayerProfile.IsUnlimitedCash = true;}, isIAP))
            return;
        else if (TryPurchaseItem(IAPKeys.ProductKeys.unlocktracks_item, productIdentifier, "popup_item_unlocktracks_text", () => {PlayerProfile.IsUnlockAllTracks = true;}, isIAP))
            return;
        else if (TryPurchaseItem(IAPKeys.ProductKeys.unlockcars_item, productIdentifier, "popup_item_unlockcars_text", () => {PlayerProfile.IsUnlockAllCars = true;}, isIAP))
            return;
         else if (TryPurchaseItem(IAPKeys.ProductKeys.maxout_item, productIdentifier, "popup_item_maxout_text", () => {PlayerProfile.IsUnlockAllUpgrades = true;}, isIAP))
            return;
    }
}
