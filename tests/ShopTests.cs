/*
 * Opens the shop from the main menu and taps its buttons. StorePays replaces the store's payment
 * answer, so purchases succeed or fail on demand, and its list records each product id the store
 * is asked for. The assertions read the popup text, the player's cash, the PlayerProfile flags and
 * the grey tint left on bought buttons. Popup texts come out uppercased, including the confirm
 * line's own words.
 */
using System.Collections.Generic;
using System.Reflection;
using RRPlugin;
using UnityEngine;
using Xunit;

public class ShopTests
{
	const string SHOP = "shop";

	// From the main menu into the shop, as the game's screens load a scene (through LevelLoading).
	static void OpenShop()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		PopUpController screen = PopUpController.INSTANCE;
		screen.StartCoroutine(screen.LoadLevelByName(SHOP));
		Fresh.WaitForScreen<RRShopController>(SHOP);
	}

	static void Tap(string name, bool wanted = true)
	{
		Fresh.Tap(name, wanted, 1);
	}

	static GameObject Shop(string path)
	{
		return GameObject.Find("SHOP_1280(Clone)").transform.Find(path).gameObject;
	}

	static GameObject Button(string name)
	{
		return Shop("UIGetmorecashPanel/UIButtonLayer/" + name);
	}

	static bool IsGrey(string name)
	{
		// A bought button is tinted exactly Color.gray; any other colour counts as still for sale.
		return Button(name).GetComponent<Renderer>().material.color == Color.gray;
	}

	// The store's answer from now on (tests only); the list collects the product ids it is asked for.
	static List<string> StorePays(bool paid)
	{
		List<string> asked = new List<string>();
		// Every purchase from here on gets the same answer, until StorePays is called again.
		RRIAP.PaymentApproved = id => { asked.Add(id); return paid; };
		return asked;
	}

	// The language table holds no display texts (a text is its key); the confirm text gets its line here so
	// that the product and the price it is formatted with can be seen.
	static void SetConfirmText()
	{
		// One lookup first, so the private table exists when reflection fetches it.
		Language.Get(string.Empty);
		// s_table is a private static field; if it were renamed, GetField would return null and
		// this line would throw.
		Dictionary<string, string> table = (Dictionary<string, string>)typeof(Language).GetField("s_table", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// {0} takes the product's text and {1} its price, which makes both visible in the popup
		// asserts.
		table["in_app_popup_desc_purchase_confirm"] = "{0} for {1}?";
	}

	[Fact]
	public void TabsShowThePacksOrTheItemsWithTheStorePrices()
	{
		OpenShop();
		SetConfirmText();
		Assert.True(Button("UIExpButtons").activeInHierarchy);
		Assert.False(Button("UIItemButtons").activeInHierarchy);
		Assert.Equal("shop_panel_des", Shop("UIPanelDesText").GetComponent<SpriteText>().Text);
		Tap("1_UIInAppSparechangeBtn");
		Assert.Equal("IN_APP_POPOP_SPARECHANGE_BUNDLE FOR $0.99?", Fresh.PopupText("UITextBody"));
		// UILeftBtn closes the question without buying.
		Tap("UILeftBtn");

		Tap("2_UIItemsTab");
		Assert.False(Button("UIExpButtons").activeInHierarchy);
		Assert.True(Button("UIItemButtons").activeInHierarchy);
		Assert.Equal("SHOP_PURCHASE_ITEMS", Shop("UIPanelDesText").GetComponent<SpriteText>().Text);
		// The selected tab stays in its OVER state, and goes back to NORMAL once the other tab is
		// chosen.
		Assert.Equal(UIButton.CONTROL_STATE.OVER, Button("UITabs/2_UIItemsTab").GetComponent<UIButton>().controlState);
		Tap("6_UIUnlockAllUpgradesBtn");
		Assert.Equal("IN_APP_POPOP_MAXOUT_ITEMS_6 FOR $4.99?", Fresh.PopupText("UITextBody"));
		Tap("UILeftBtn");

		Tap("1_UIExpTab");
		Assert.True(Button("UIExpButtons").activeInHierarchy);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, Button("UITabs/2_UIItemsTab").GetComponent<UIButton>().controlState);
	}

	[Fact]
	public void UnpaidPurchaseGivesNothingAndOfflineTheStoreIsNotAsked()
	{
		OpenShop();
		List<string> asked = StorePays(false);

		Tap("4_UIInAppStockofcashBtn");
		Assert.Equal(PopupType.QueryPopUp, PopUpController.INSTANCE.currentPopUp);
		// Only the question's right button asks the store, once, with the product id.
		Tap("UIRightBtn");
		Assert.Equal(new[] { "driftgame.stackofcash" }, asked);
		Assert.Equal("POPUP_INAPP_ERROR_TEXT", Fresh.PopupText("UITextBody"));
		Assert.Equal(5000, GameManager.Instance.Player.Money);
		Tap("UICloseBtn");

		Tap("2_UIItemsTab");
		Tap("1_UIDoubleCashBtn");
		Tap("UIRightBtn");
		Assert.False(PlayerProfile.IsDoubleCash);
		// A refused item leaves its flag unset and its button not greyed.
		Assert.False(IsGrey("UIItemButtons/1_UIDoubleCashBtn"));
		Tap("UICloseBtn");

		// Offline, the error popup shows at once and the store is not asked: the count stays at
		// the two earlier requests.
		Application.internetReachability = NetworkReachability.NotReachable;
		Tap("5_UIUnlockAllCarsBtn");
		Assert.Equal(PopupType.InfoPopup, PopUpController.INSTANCE.currentPopUp);
		Assert.Equal("POPUP_INAPP_ERROR_TEXT", Fresh.PopupText("UITextBody"));
		Assert.Equal(2, asked.Count);
	}

	[Fact]
	public void PaidPackCreditsTheCashAndTheLabelFollows()
	{
		OpenShop();
		StorePays(true);

		Tap("5_UIInAppBagofcashBtn");
		Tap("UIRightBtn");
		// The bag adds 125000 to the starting 5000.
		Assert.Equal(5000 + 125000, GameManager.Instance.Player.Money);
		Assert.Equal("TEXT_AMOUNT_ADDED", Fresh.PopupText("UITextBody"));
		EngineHost.Seconds(1);
		// A second later the cash label shows the new total with thousands grouped.
		Assert.Equal("130,000", Shop("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void PaidItemsAreSetOnceAndGreyedAndUnlimitedCashClosesTheShop()
	{
		OpenShop();
		List<string> asked = StorePays(true);
		Tap("2_UIItemsTab");

		Tap("1_UIDoubleCashBtn");
		Tap("UIRightBtn");
		Assert.True(PlayerProfile.IsDoubleCash);
		Assert.True(IsGrey("UIItemButtons/1_UIDoubleCashBtn"));
		Assert.False(IsGrey("UIItemButtons/2_UIQuadCashBtn"));
		Tap("UICloseBtn");
		Tap("1_UIDoubleCashBtn");
		// A bought item's button opens no popup any more.
		Assert.False(PopUpController.INSTANCE.IsPopupActive());

		string[] items = { "2_UIQuadCashBtn", "4_UIUnlockAllTracksBtn", "5_UIUnlockAllCarsBtn", "6_UIUnlockAllUpgradesBtn" };
		foreach (string item in items)
		{
			Tap(item);
			Tap("UIRightBtn");
			Assert.True(IsGrey("UIItemButtons/" + item), item);
			Tap("UICloseBtn");
			Tap(item);
			Assert.False(PopUpController.INSTANCE.IsPopupActive());
		}
		Assert.True(PlayerProfile.IsQuadCash && PlayerProfile.IsUnlockAllTracks && PlayerProfile.IsUnlockAllCars && PlayerProfile.IsUnlockAllUpgrades);
		Assert.True(GameManager.Instance.Player.AreAllTracksUnlocked());
		// Five store requests: double cash plus the four items.
		Assert.Equal(5, asked.Count);

		Tap("3_UIUnlimitedCashBtn");
		Tap("UIRightBtn");
		Tap("UICloseBtn");
		Assert.True(PlayerProfile.IsUnlimitedCash);
		Tap("1_UIExpTab");
		Assert.True(IsGrey("UIExpButtons/1_UIInAppSparechangeBtn"));
		// Unlimited cash greys the cash packs as well; tapping one opens nothing, and only the
		// unlimited cash purchase itself was a new request.
		Assert.True(IsGrey("UIExpButtons/8_UIInAppUnlimitedcashBtn"));
		Tap("1_UIInAppSparechangeBtn");
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal(6, asked.Count);
	}

	[Fact]
	public void ReturnPressedTwiceOnAPurchaseQuestionAsksTheStoreOnce()
	{
		OpenShop();
		List<string> asked = StorePays(false);
		Fresh.Press(KeyCode.DownArrow);
		Tap("4_UIInAppStockofcashBtn");

		// The second press comes while the first answer waits its 0.2 seconds.
		EngineHost.PressKey(KeyCode.Return);
		EngineHost.Frame();
		EngineHost.PressKey(KeyCode.Return);
		EngineHost.Seconds(1);
		Assert.Equal(new[] { "driftgame.stackofcash" }, asked);
		Assert.Equal("POPUP_INAPP_ERROR_TEXT", Fresh.PopupText("UITextBody"));
	}

	[Fact]
	public void FreeCashIsNotOfferedWithoutVideoAds()
	{
		OpenShop();
		Assert.False(Button("UIFreeCashBtn").activeInHierarchy);
		Assert.False(Shop("UIPanelDesText_FREE_EXP").activeInHierarchy);
		Tap("UIFreeCashBtn", false);
	}

	[Fact]
	public void BackClosesAnOpenPopupFirstThenReturnsToThePreviousScene()
	{
		OpenShop();
		Tap("3_UIInAppPocketmoneyBtn");
		// Backspace closes the open popup first and stays in the shop; only the arrow button then
		// leaves for the main menu.
		EngineHost.PressKey(KeyCode.Backspace);
		EngineHost.Frames(3);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal(SHOP, Application.loadedLevelName);

		Tap("UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 2);
		Assert.Equal(eGameState.gamestate_main_menu, GameManager.Instance.GameState);
	}
}
