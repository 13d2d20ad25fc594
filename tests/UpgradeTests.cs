/*
 * Runs the performance upgrade screen, and the lite version's upgrade screen, inside the live
 * game. Open launches with the upgrade tips marked as seen, sets the cash and reaches the perfmods
 * scene, either through the vehicle selection or directly through PopUpController's loader.
 * Helpers then read widgets by path under the cloned screen root. Stage purchases, unlock-all and
 * the tuning sliders are checked on screen and against PlayerProfile, CAR_SPECS and UNLOCKING, and
 * some tests relaunch on the same saves to prove the values were persisted. The lite tests reach
 * their screen from the main menu's multiplayer button and stub the store's payment answer.
 */
using UnityEngine;
using Xunit;

public class UpgradeTests
{
	/// <summary>
	/// Scene name of the upgrade screen, used to wait for it and to check that Back did not leave
	/// it.
	/// </summary>
	const string PERFMODS = "upgrade_vehicle";
	/// <summary>
	/// The first car, which the screen shows after Open; per-car checks compare it with
	/// car_intenza_gs.
	/// </summary>
	const eCarType CAR = eCarType.car_tomahawk_600gt;

	// From the main menu into the upgrade screen of the current car (the first one); the screens'
	// first-visit tips are taken as seen. Through the vehicle selection's Upgrade button, or loaded
	// straight away as the game's screens load a scene.
	static void Open(int money = 5000, bool throughVehicleSelection = false)
	{
		Fresh.Launch();
		GAME_SETTINGS.ShowCarUpgradeTip = 1;
		GAME_SETTINGS.ShowUpgradeTip = 1;
		GAME_SETTINGS.ShowUnlockTip = 1;
		Fresh.StartToMainMenu();
		// The cash is set once the menu is up and before the screen loads: 5000 by default, or 400
		// to test a shortfall.
		GameManager.Instance.Player.Money = money;
		if (throughVehicleSelection)
		{
			// The career button leads to the vehicle selection, whose UIPerfModsBtn opens the
			// upgrade screen.
			Fresh.Tap("UICareerBtn");
			Fresh.WaitForScreen<RRVehicleSelectController>("select_vehicle");
			Fresh.Tap("UIPerfModsBtn");
		}
		else
		{
			LoadPerfMods();
		}
		Fresh.WaitForScreen<RRVehicleUpgradeController>(PERFMODS);
	}

	static void LoadPerfMods()
	{
		PopUpController screen = PopUpController.INSTANCE;
		// The loader coroutine runs on PopUpController's instance with the perfmods game state;
		// tests also call it to reload the screen in place.
		screen.StartCoroutine(screen.LoadLevelByName(eGameState.gamestate_perfmods));
	}

	static Transform Screen(string path)
	{
		return GameObject.Find("PERFMODS_1280(Clone)").transform.Find(path);
	}

	static string Text(string path)
	{
		SpriteText text = Screen(path).GetComponent<SpriteText>();
		// Returns null when the label is inactive in the hierarchy or hidden, so a test can assert
		// that a label is gone (such as PURCHASE after buying) without telling the two cases
		// apart.
		return text.gameObject.activeInHierarchy && !text.IsHidden() ? text.Text : null;
	}

	static float Bar(string stat, string bar)
	{
		// The width of a bar: FULL is the current stat and PREVIEW the stat with the chosen stage
		// added, so the two are equal when nothing is previewed.
		return Screen("UIStatsPanel/" + stat + "/" + bar).GetComponent<UIButton>().TruncatedWidth;
	}

	static string Tab(string name)
	{
		return Screen("UIButtonLayer/" + name).GetComponent<UIStateToggleBtn>().StateName;
	}

	static string Stage(string upgrade, int stage)
	{
		// Engine panel only; for example, Stage("1_AIR_INTAKE", 1) gives
		// UIEnginePanel/1_AIR_INTAKE/STAGE_1/STAGE.
		return "UIEnginePanel/" + upgrade + "/STAGE_" + stage + "/STAGE";
	}

	static PlayerProfile Player
	{
		get { return GameManager.Instance.Player; }
	}

	[Fact]
	public void TheUpgradeButtonOpensTheTuningPanelAndEachTabItsPanelAndTitle()
	{
		// Reached through the vehicle selection, where the screen opens on the tuning tab.
		Open(5000, true);
		string[] tabs = { "UITuningBtn", "UIEngineBtn", "UIDrivetrainBtn", "UIHandlingBtn" };
		string[] panels = { "UITuningPanel", "UIEnginePanel/1_AIR_INTAKE", "UIDrivetrainPanel/1_CLUTCH", "UIHandlingPanel/1_TIRES" };
		string[] titles = { "tuning_upgrades", "engine_upgrades", "drivetrain_upgrades", "handling_upgrades" };
		Assert.Equal("TOMAHAWK 600GT", Text("UIStatsPanel/UICarName"));
		for (int i = 0; i < tabs.Length; i++)
		{
			// The first pass checks the opening state, with the tuning tab selected, without
			// tapping anything.
			if (i > 0)
			{
				Fresh.Tap(tabs[i]);
			}
			for (int j = 0; j < tabs.Length; j++)
			{
				Assert.Equal(i == j ? "ON" : "OFF", Tab(tabs[j]));
			}
			Assert.Equal(titles[i], Text("UICommonLayer/UITextLayer/UITitleText"));
			Assert.Equal(i == 0, Screen("UITuningPanel").gameObject.activeSelf);
			// Each tab other than tuning is checked through its first stage button, which is
			// hidden unless its own tab is selected.
			for (int j = 1; j < panels.Length; j++)
			{
				Assert.Equal(i != j, Screen(panels[j] + "/STAGE_1/STAGE").GetComponent<UIButton>().IsHidden());
			}
			// The dyno belongs to the tuning panel, unlocking all to the others.
			Assert.Equal(i == 0, Screen("UICommonLayer/UIDynoBtnFree").gameObject.activeSelf);
			// The unlock-all button is active on every tab except tuning, the reverse of the dyno
			// button.
			Assert.Equal(i != 0, Screen("UICommonLayer/UIUnlockAllBtnFree").gameObject.activeSelf);
		}
	}

	[Fact]
	public void BuyingAStagePreviewsItThenSavesItTakesTheCashAndRaisesTheStat()
	{
		Open();
		Fresh.Tap("UIEngineBtn");
		// Before any stage is chosen, the preview bar equals the full bar and acceleration reads
		// 70%.
		float accel = Bar("ACCEL", "FULL");
		Assert.Equal(accel, Bar("ACCEL", "PREVIEW"));
		Assert.Equal("70%", Text("UIStatsPanel/ACCEL/TEXT/VALUE"));
		Assert.Equal("text_purchase".ToUpper(), Text("UIEnginePanel/1_AIR_INTAKE/STAGE_1/UITextLayer/PURCHASE"));

		// Choosing the stage previews what it adds, and asks.
		Fresh.Tap(Stage("1_AIR_INTAKE", 1));
		// The amount this stage adds to acceleration, read from the profile; bars are compared to
		// 5 decimal places.
		float added = Player.GetPreviewUpgradeStage(CAR, eUpgrade.AirFilter, eUpgradeStage.Stage1);
		Assert.Equal(accel + added, Bar("ACCEL", "PREVIEW"), 5);
		Assert.Equal(accel, Bar("ACCEL", "FULL"));
		Assert.Equal("+1 stat_accel", Text("UIPopupPanel/UITextLayer/UITextAccel"));
		Assert.Equal("$500", Text("UIPopupPanel/UITextLayer/UITextPrice"));
		Assert.Equal("stage1", Screen("UIPopupPanel/UIPurchaseItem/engineupgrade/airfilter").GetComponent<UIStateToggleBtn>().StateName);

		// Yes buys the stage: 5000 - 500 = 4500, shown as 4,500. The full bar catches up with the
		// preview, 70% becomes 71%, and INSTALLED replaces PURCHASE.
		Fresh.Tap("UIPopupPanel/UIButtonLayer/UIYesBtn");
		Assert.False(Screen("UIPopupPanel").gameObject.activeSelf);
		Assert.True(Player.IsUpgradeStagePurchased(CAR, eUpgrade.AirFilter, eUpgradeStage.Stage1));
		Assert.Equal(4500, Player.Money);
		Assert.Equal("4,500", Text("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue"));
		Assert.Equal(accel + added, Bar("ACCEL", "FULL"), 5);
		Assert.Equal(Bar("ACCEL", "FULL"), Bar("ACCEL", "PREVIEW"));
		Assert.Equal("71%", Text("UIStatsPanel/ACCEL/TEXT/VALUE"));
		Assert.Equal("text_installed".ToUpper(), Text("UIEnginePanel/1_AIR_INTAKE/STAGE_1/UITextLayer/INSTALLED"));
		Assert.Null(Text("UIEnginePanel/1_AIR_INTAKE/STAGE_1/UITextLayer/PURCHASE"));

		// Kept across a restart, for this car only.
		string saves = Application.persistentDataPath;
		// After a quit and relaunch on the same saves, the purchase and the cash are still there.
		Application.Quit();
		Fresh.Relaunch(saves);
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		Assert.True(Player.IsUpgradeStagePurchased(CAR, eUpgrade.AirFilter, eUpgradeStage.Stage1));
		// The stage belongs to this car only; the other car's air filter stays unbought.
		Assert.False(Player.IsUpgradeStagePurchased(eCarType.car_intenza_gs, eUpgrade.AirFilter, eUpgradeStage.Stage1));
		Assert.Equal(4500, Player.Money);
	}

	[Fact]
	public void NoDropsThePreviewAndKeepsTheCash()
	{
		Open();
		Fresh.Tap("UIEngineBtn");
		float speed = Bar("SPEED", "FULL");
		Fresh.Tap(Stage("2_EXHAUST", 1));
		// Choosing the exhaust's first stage raises the speed preview above the current bar.
		Assert.True(Bar("SPEED", "PREVIEW") > speed);
		// No puts the preview back to full and leaves the stage unbought and the cash at 5000.
		Fresh.Tap("UIPopupPanel/UIButtonLayer/UINoBtn");
		Assert.Equal(speed, Bar("SPEED", "PREVIEW"));
		Assert.False(Player.IsUpgradeStagePurchased(CAR, eUpgrade.Exhaust, eUpgradeStage.Stage1));
		Assert.Equal(5000, Player.Money);
	}

	[Fact]
	public void AStageTheCareerHasNotUnlockedOrWhosePreviousStageIsMissingIsRefused()
	{
		Open();
		Fresh.Tap("UIHandlingBtn");
		Assert.Equal("text_locked".ToUpper(), Text("UIHandlingPanel/1_TIRES/STAGE_2/UITextLayer/LOCKED"));
		// Tires stage 2 is still locked by the career: a popup refuses it and the purchase panel
		// never opens.
		Fresh.Tap("UIHandlingPanel/1_TIRES/STAGE_2/STAGE");
		Assert.Equal("TEXT_UPGRADE_LOCKED", Fresh.PopupText("UITextBody"));
		Assert.False(Screen("UIPopupPanel").gameObject.activeSelf);
		Fresh.Tap("UIButtonLayer/UICloseBtn");

		// Unlocked by the career, but stage 1 is not bought yet.
		UNLOCKING.UnlockUpgrade(eUpgrade.Tires, eUpgradeStage.Stage2);
		// Once the career unlock exists, the refusal changes to asking for the earlier stage
		// first, and the cash stays at 5000.
		Fresh.Tap("UIHandlingPanel/1_TIRES/STAGE_2/STAGE");
		Assert.Equal("TEXT_UPGRADE_PURCHASE_PREVIOUS", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UIButtonLayer/UICloseBtn");
		Assert.False(Player.IsUpgradeStagePurchased(CAR, eUpgrade.Tires, eUpgradeStage.Stage2));
		Assert.Equal(5000, Player.Money);
	}

	[Fact]
	public void TooLittleCashOffersTheShopAndComesBackToTheSameTab()
	{
		// 400 is less than the 500 that the air intake's first stage costs.
		Open(400);
		Fresh.Tap("UIEngineBtn");
		Fresh.Tap(Stage("1_AIR_INTAKE", 1));
		// The shortfall popup shows the price with a leading space, and the purchase panel stays
		// closed.
		Assert.Equal(" $500", Fresh.PopupText("UITextPrice", "UITextTrack"));
		Assert.False(Screen("UIPopupPanel").gameObject.activeSelf);
		// The right button goes to the shop without buying, so the cash stays at 400.
		Fresh.Tap("UIRightBtn");
		Fresh.WaitForScreen<RRShopController>("shop");
		Assert.Equal(400, Player.Money);

		// Coming back from the shop reopens the upgrade screen on the engine tab, not the default
		// tuning tab.
		Fresh.Tap("UILeftArrowBtn");
		Fresh.WaitForScreen<RRVehicleUpgradeController>(PERFMODS);
		Assert.Equal("ON", Tab("UIEngineBtn"));
		Assert.Equal("OFF", Tab("UITuningBtn"));
	}

	[Fact]
	public void TuningSlidersAreSavedPerCarReadBackAndReset()
	{
		Open();
		string[] sliders = { "UISteeringSensitivitySlider", "UIAccelerationSlider", "UISuspensionAdjustmentSlider", "UIWeightDistributionSlider" };
		System.Func<float>[] saved =
		{
			() => CAR_SPECS.GetSteeringSensitivity(CAR), () => CAR_SPECS.GetAcceleration(CAR),
			() => CAR_SPECS.GetSuspensionAdjustment(CAR), () => CAR_SPECS.GetWeigthDistribution(CAR)
		};
		for (int i = 0; i < sliders.Length; i++)
		{
			// Every slider starts at the neutral 0.5.
			Assert.Equal(0.5f, Screen("UITuningPanel/" + sliders[i]).GetComponent<UISlider>().Value);
			// Set to 0.2, 0.4, 0.6 and 0.8 in turn; after one frame CAR_SPECS holds the same value
			// for this car.
			Assert.True(UIManager.SetSliderValue(sliders[i], 0.2f + 0.2f * i));
			EngineHost.Frame();
			Assert.Equal(0.2f + 0.2f * i, saved[i](), 5);
		}
		// The other car keeps 0.5, so the values are saved per car.
		Assert.Equal(0.5f, CAR_SPECS.GetAcceleration(eCarType.car_intenza_gs));
		// The acceleration slider trades top speed for acceleration: at 0.4 a little less speed.
		Assert.Equal("74%", Text("UIStatsPanel/SPEED/TEXT/VALUE"));

		// Reloading the screen reads the saved values back; UIReset0Btn to UIReset3Btn each
		// restore 0.5 on the slider and in CAR_SPECS, so speed returns to 75%.
		LoadPerfMods();
		Fresh.WaitForScreen<RRVehicleUpgradeController>(PERFMODS);
		for (int i = 0; i < sliders.Length; i++)
		{
			Assert.Equal(0.2f + 0.2f * i, Screen("UITuningPanel/" + sliders[i]).GetComponent<UISlider>().Value, 5);
			Fresh.Tap("UIReset" + i + "Btn");
			Assert.Equal(0.5f, Screen("UITuningPanel/" + sliders[i]).GetComponent<UISlider>().Value);
			Assert.Equal(0.5f, saved[i]());
		}
		Assert.Equal("75%", Text("UIStatsPanel/SPEED/TEXT/VALUE"));
	}

	[Fact]
	public void TheDynoShowsTheCarsSpecsAndClosesAndHoldsTheSlidersMeanwhile()
	{
		Open();
		Fresh.Tap("UIDynoBtnFree");
		string[] rows = { "1_BODY", "2_LAYOUT", "3_ENGINE_TYPE", "4_TRANS", "5_WHEEL", "6_LENGTH", "7_WEIDTH", "8_HEIGHT", "9_CURB", "10_ENGINE_SPEC" };
		string[] values = { "body_style", "layout", "engine", "transmission", "wheel_base", "length", "width", "height", "curb_weigth", "engine_spec" };
		for (int i = 0; i < rows.Length; i++)
		{
			// The dyno rows show the first car's keys, such as car0_body_style, because the
			// language tables hold no lines.
			Assert.Equal("car0_" + values[i], Text("UIDynoPopup/UIDynoLayer/UITextLayer/" + rows[i] + "/VALUE"));
		}
		Assert.Equal("dyno_body_style", Text("UIDynoPopup/UIDynoLayer/UITextLayer/1_BODY/ATTRIB"));
		Assert.Equal("car0_name", Text("UIDynoPopup/UIDynoLayer/UITextLayer/UICarNameText"));
		// The dyno graph for this car is shown while the dyno is open.
		Assert.False(Screen("UIDynoPopup/UIDynoLayer/UIDynoGraph/car_tomahawk_600gt").GetComponent<UIButton>().IsHidden());

		// A slider moved behind the dyno goes back to its saved value.
		UIManager.SetSliderValue("UISteeringSensitivitySlider", 0.9f);
		// While the dyno is open, neither the saved value nor the slider moves.
		Assert.Equal(0.5f, CAR_SPECS.GetSteeringSensitivity(CAR));
		Assert.Equal(0.5f, Screen("UITuningPanel/UISteeringSensitivitySlider").GetComponent<UISlider>().Value);

		Fresh.Tap("UIDynoCloseBtn");
		Assert.Null(Text("UIDynoPopup/UIDynoLayer/UITextLayer/1_BODY/VALUE"));
		Assert.True(Screen("UIDynoPopup/UIDynoLayer/UIDynoGraph/car_tomahawk_600gt").GetComponent<UIButton>().IsHidden());
		// The test waits half a second after closing before moving the slider again; the move to
		// 0.9 is then saved.
		EngineHost.Seconds(0.5f);
		UIManager.SetSliderValue("UISteeringSensitivitySlider", 0.9f);
		Assert.Equal(0.9f, CAR_SPECS.GetSteeringSensitivity(CAR), 5);
	}

	[Fact]
	public void BackClosesTheDynoFirstThenLeavesForTheVehicleSelection()
	{
		Open();
		Fresh.Tap("UIDynoBtnFree");
		// The first left arrow only closes the dyno and stays on perfmods; after a pause, the
		// second one leaves.
		Fresh.Tap("UILeftArrowBtn");
		Assert.Null(Text("UIDynoPopup/UIDynoLayer/UITextLayer/1_BODY/VALUE"));
		Assert.Equal(PERFMODS, Application.loadedLevelName);
		EngineHost.Seconds(0.5f);
		Fresh.Tap("UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == "select_vehicle", 3);
	}

	[Fact]
	public void UnlockAllPaysAndLetsThePanelsStagesBeBoughtForThisCar()
	{
		Open();
		Fresh.Tap("UIDrivetrainBtn");
		Fresh.Tap("UIUnlockAllBtnFree");
		Assert.Equal("TEXT_UNLOCK_ALL_DRIVETRAIN", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UIRightBtn");
		// Unlock-all on the drivetrain tab charges UNLOCK_ALL_PRICE once.
		Assert.Equal(5000 - UNLOCKING.UNLOCK_ALL_PRICE, Player.Money);
		// Every upgrade from Clutch to Flywheel, in enum order, is unlocked for this car; the air
		// filter and the other car are not.
		for (int i = (int)eUpgrade.Clutch; i <= (int)eUpgrade.Flywheel; i++)
		{
			Assert.True(Player.IsUpgradeAllUnlocked(CAR, (eUpgrade)i));
		}
		Assert.False(Player.IsUpgradeAllUnlocked(CAR, eUpgrade.AirFilter));
		Assert.False(Player.IsUpgradeAllUnlocked(eCarType.car_intenza_gs, eUpgrade.Clutch));
		Assert.Equal(1, Player.GetUnlockAllCount(eUpgradeCategory.DriveTrain));
		// The LOCKED label is gone even though UNLOCKING still reports Clutch stage 2 as locked:
		// the per-car unlock is what lets it be bought.
		Assert.Null(Text("UIDrivetrainPanel/1_CLUTCH/STAGE_2/UITextLayer/LOCKED"));
		Assert.True(UNLOCKING.IsLocked(eUpgrade.Clutch, eUpgradeStage.Stage2));

		// Stages 1 and 2 in turn, the second one no longer locked.
		Fresh.Tap("UIDrivetrainPanel/1_CLUTCH/STAGE_1/STAGE");
		Fresh.Tap("UIPopupPanel/UIButtonLayer/UIYesBtn");
		Fresh.Tap("UIDrivetrainPanel/1_CLUTCH/STAGE_2/STAGE");
		Assert.Equal("$800", Text("UIPopupPanel/UITextLayer/UITextPrice"));
		Fresh.Tap("UIPopupPanel/UIButtonLayer/UIYesBtn");
		Assert.True(Player.IsUpgradeStagePurchased(CAR, eUpgrade.Clutch, eUpgradeStage.Stage2));
		// Stage 1 costs 400 and stage 2 costs 800, both taken after the unlock price.
		Assert.Equal(5000 - UNLOCKING.UNLOCK_ALL_PRICE - 400 - 800, Player.Money);

		// With every stage open the panel has nothing left to unlock.
		Assert.False(Screen("UICommonLayer/UIUnlockAllBtnFree").gameObject.activeSelf);

		// Short of its price, the shop is offered instead.
		Fresh.Tap("UIEngineBtn");
		// One short of the price, so the popup offers the shop instead.
		Player.Money = UNLOCKING.UNLOCK_ALL_PRICE - 1;
		Fresh.Tap("UIUnlockAllBtnFree");
		Assert.Equal(" $" + UNLOCKING.UNLOCK_ALL_PRICE.ToString("N0"), Fresh.PopupText("UITextPrice", "UITextTrack"));
		// Left declines the shop; the performance count stays 0 and nothing is unlocked.
		Fresh.Tap("UILeftBtn");
		Assert.Equal(0, Player.GetUnlockAllCount(eUpgradeCategory.Performance));
		Assert.False(Player.IsUpgradeAllUnlocked(CAR, eUpgrade.AirFilter));
	}

	[Theory]
	[InlineData(eAppType.full, 19, false)]
	[InlineData(eAppType.full, 20, true)]
	[InlineData(eAppType.lite, 19, true)]
	public void TheTwentiethOrTwentyFirstUnlockAllOpensThePanelsStagesForTheWholeCareer(eAppType app, int before, bool careerWide)
	{
		Fresh.Launch();
		// The app type is set before the menu so that the unlock-all count rule follows it.
		GAME_SETTINGS.AppType = app;
		GAME_SETTINGS.ShowCarUpgradeTip = 1;
		GAME_SETTINGS.ShowUpgradeTip = 1;
		GAME_SETTINGS.ShowUnlockTip = 1;
		Fresh.StartToMainMenu();
		// The handling count is set before the tap: for the full version, only the 21st unlock (20
		// before) opens the handling stages for the whole career, while for lite the 20th (19
		// before) already does.
		Player.SetUnlockAllCount(eUpgradeCategory.Handling, before);
		LoadPerfMods();
		Fresh.WaitForScreen<RRVehicleUpgradeController>(PERFMODS);
		Fresh.Tap("UIHandlingBtn");
		Fresh.Tap("UIUnlockAllBtnFree");
		Fresh.Tap("UIRightBtn");
		Assert.Equal(before + 1, Player.GetUnlockAllCount(eUpgradeCategory.Handling));
		// WeightReduction stage 4 is unlocked for the whole career only in the careerWide cases;
		// ECU stage 4 stays locked in every case, so only the handling panel is affected.
		Assert.Equal(!careerWide, UNLOCKING.IsLocked(eUpgrade.WeightReduction, eUpgradeStage.Stage4));
		Assert.True(UNLOCKING.IsLocked(eUpgrade.ECU, eUpgradeStage.Stage4));
	}

	// The lite version's main menu offers the full version in place of the multiplayer.
	static void OpenLite()
	{
		Fresh.Launch();
		GAME_SETTINGS.AppType = eAppType.lite;
		Fresh.StartToMainMenu();
		Fresh.Tap("UIMultiplayerBtn");
		Fresh.WaitForScreen<RRUpgradeController>("upgrade");
	}

	static bool LiteShown(string button)
	{
		// LiteShown reads the lite upgrade screen's bottom bar; Continue and Purchase are expected
		// to swap once the full version is bought.
		UIButton b = GameObject.Find("UPGRADE_1280(Clone)").transform.Find("UICommonLayer/UIBotBar/" + button).GetComponent<UIButton>();
		return !b.IsHidden();
	}

	[Fact]
	public void TheLiteUpgradeAsksTheStoreWhichRefusesAndTheGameStaysLiteThenBackGoesToTheMenu()
	{
		OpenLite();
		Assert.Equal("MODE_TITLE_FULLVERSION", GameObject.Find("UPGRADE_1280(Clone)/UICommonLayer/UITextLayer/UITitleText").GetComponent<SpriteText>().Text);
		// In lite, Continue is hidden until the purchase succeeds.
		Assert.False(LiteShown("UIRightArrowBtn"));
		Fresh.Tap("UIPurchaseBtn");
		Assert.Equal("IN_APP_POPUP_TITLE_PURCHASE", Fresh.PopupText("UITextTitle"));
		// Without a stubbed approval the store refuses, the error shows, and both app type
		// settings stay lite.
		Fresh.Tap("UIRightBtn");
		Assert.Equal("POPUP_INAPP_ERROR_TEXT", Fresh.PopupText("UITextBody"));
		Assert.Equal(eAppType.lite, GAME_SETTINGS.AppType);
		Assert.Equal(eAppType.lite, ksConstManager.APP_TYPE);
		Assert.False(LiteShown("UIRightArrowBtn"));
		Assert.True(LiteShown("UIPurchaseBtn"));
		Fresh.Tap("UIButtonLayer/UICloseBtn");
		Fresh.Tap("UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
	}

	[Fact]
	public void APaidUpgradeMakesTheGameFullAndContinueGoesOn()
	{
		OpenLite();
		// The stub approves any product id, so the purchase succeeds.
		RRPlugin.RRIAP.PaymentApproved = id => true;
		Fresh.Tap("UIPurchaseBtn");
		Fresh.Tap("UIRightBtn");
		// Both GAME_SETTINGS and ksConstManager switch to full, and Continue replaces Purchase.
		Assert.Equal(eAppType.full, GAME_SETTINGS.AppType);
		Assert.Equal(eAppType.full, ksConstManager.APP_TYPE);
		Assert.Equal("TEXT_PURCHASED", Fresh.PopupText("UITextTitle"));
		Assert.True(LiteShown("UIRightArrowBtn"));
		Assert.False(LiteShown("UIPurchaseBtn"));
		Fresh.Tap("UIButtonLayer/UICloseBtn");
		Fresh.Tap("UIRightArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
	}

	[Fact]
	public void OfflineTheLiteUpgradeOnlyWarns()
	{
		OpenLite();
		RRPlugin.RRIAP.PaymentApproved = id => true;
		// With no network, the purchase tap shows the error at once, even with approval stubbed,
		// and the game stays lite.
		Application.internetReachability = NetworkReachability.NotReachable;
		Fresh.Tap("UIPurchaseBtn");
		Assert.Equal("POPUP_INAPP_ERROR_TEXT", Fresh.PopupText("UITextBody"));
		Assert.Equal(eAppType.lite, GAME_SETTINGS.AppType);
	}
}
