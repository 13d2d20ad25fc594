/*
 * These xUnit tests drive the vehicle selection screen in a freshly launched game and check both
 * what it shows and what it saves. Each test opens the screen through Open, taps named buttons
 * through Fresh, then reads labels, toggle states and buttons through Screen, Text and Shown.
 * Results are also checked on the static game state: GameManager.Instance, CAR_SPECS, UNLOCKING
 * and CAR_CUSTOMIZATION. The tests depend on order within themselves: a tab or arrow tap changes
 * what the next tap acts on, so the expected names and prices follow from the taps before them.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class VehicleSelectTests
{
	/// <summary>
	/// SELECT serves as both the key Fresh waits on and the loaded level name, so it also checks
	/// that a test is still on this screen.
	/// </summary>
	const string SELECT = "select_vehicle";
	/// <summary>
	/// The index order here must match the titles array in the first test, where TABS[i] is paired
	/// with titles[i].
	/// </summary>
	static readonly string[] TABS = { "UICarSelectBtn", "UIBodyKitsBtn", "UIWheelsBtn", "UITintColorBtn", "UISpoilersBtn" };

	// From the main menu into the vehicle selection, as the game's screens load a scene (through
	// LevelLoading); the upgrade tip of the first visit is taken as seen.
	static void Open(ePlayMode mode = ePlayMode.playmode_career, int money = 5000)
	{
		Fresh.Launch();
		GAME_SETTINGS.ShowCarUpgradeTip = 1;
		Fresh.StartToMainMenu();
		// Mode and money are set before the load is started, so the screen opens with them; the
		// Continue theory depends on the mode set here.
		GameManager.Instance.PlayMode = mode;
		GameManager.Instance.Player.Money = money;
		PopUpController screen = PopUpController.INSTANCE;
		// LoadLevelByName is a coroutine, so it has to be started on a MonoBehaviour;
		// WaitForScreen then holds the test until the select controller is up.
		screen.StartCoroutine(screen.LoadLevelByName(eGameState.gamestate_select_vehicle));
		Fresh.WaitForScreen<RRVehicleSelectController>(SELECT);
	}

	static Transform Screen(string path)
	{
		// Every path is resolved under the cloned screen root; Transform.Find returns null for a
		// missing path, so a wrong path fails in the caller on GetComponent.
		return GameObject.Find("SELECT_VEHICLE_1280(Clone)").transform.Find(path);
	}

	static string Text(string name)
	{
		SpriteText text = Screen("UICommonLayer/UITextLayer/" + name).GetComponent<SpriteText>();
		// A hidden label reads as null rather than its stale text, so Assert.Null means the label
		// is hidden, not that it is empty.
		return text.IsHidden() ? null : text.Text;
	}

	static bool Shown(string path)
	{
		UIButton button = Screen(path).GetComponent<UIButton>();
		// Both checks are needed: activeInHierarchy covers inactive parents, and IsHidden covers a
		// button hidden by the UI code while its object stays active.
		return button.gameObject.activeInHierarchy && !button.IsHidden();
	}

	[Fact]
	public void EachTabSwitchesItsToggleOnTheOthersOffAndItsTitle()
	{
		Open();
		string[] titles = { "text_select_vehicle", "text_stage_selection", "text_wheel_selection", "text_window_tint_selection", "text_spoiler_selection" };
		// Going backwards, each tap moves away from the tab tapped before it. For i = 2 (wheels),
		// only TABS[2] may read ON and the title must be titles[2].
		for (int i = TABS.Length - 1; i >= 0; i--)
		{
			Fresh.Tap(TABS[i]);
			for (int j = 0; j < TABS.Length; j++)
			{
				Assert.Equal(i == j ? "ON" : "OFF", Screen("UIButtonLayer/" + TABS[j]).GetComponent<UIStateToggleBtn>().StateName);
			}
			Assert.Equal(titles[i], Text("UITitleText"));
		}
	}

	[Fact]
	public void ArrowsShowEachCarsNamePriceAndStatsAndKeepAnUnlockedChoice()
	{
		Open();
		// Car 2 is unlocked before browsing, so reaching it with the arrows later makes it
		// current.
		CAR_SPECS.UnlockCar(2);
		Assert.Equal("TOMAHAWK 600GT", Text("UICarNameText"));
		Assert.Equal("text_available", Text("UICarInfoText"));
		Assert.Null(Text("UICarPriceText"));

		// A locked car shows its price and the purchase button, and is not kept.
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("INTENZA GS", Text("UICarNameText"));
		Assert.Equal("$8,000", Text("UICarPriceText"));
		Assert.Null(Text("UICarInfoText"));
		Assert.True(Shown("UICommonLayer/UIBotBar/UIPurchaseBtn"));
		Assert.False(Shown("UICommonLayer/UIBotBar/UIRightArrowBtn"));
		// Index 0, the starting car, stays current because a locked car that is only browsed is
		// not kept.
		Assert.Equal(0, CAR_SPECS.GetCurrentCarIndex());

		// The stat bars: the fully upgraded car and the car as the profile has it, in per cent.
		PlayerProfile player = GameManager.Instance.Player;
		float braking = player.GetCarCurrentValue(eCarType.car_intenza_gs, eUpgradeType.Braking);
		Assert.Equal(CAR_SPECS.GetCarMaxStats(eCarType.car_intenza_gs).MaxBrake, Screen("UICommonLayer/UIStatsPanel/BRAKE/CARMAX").GetComponent<UIButton>().TruncatedWidth);
		Assert.Equal(braking, Screen("UICommonLayer/UIStatsPanel/BRAKE/FULL").GetComponent<UIButton>().TruncatedWidth);
		// The bars hold the raw values, but the label is a rounded percentage: for example,
		// braking 30 against a maximum of 40 gives 75%.
		Assert.Equal(Mathf.RoundToInt(100f * braking / CAR_SPECS.GetCarMaxStats(eCarType.car_intenza_gs).MaxBrake) + "%", Screen("UICommonLayer/UIStatsPanel/BRAKE/TEXT/VALUE").GetComponent<SpriteText>().Text);

		// An unlocked car is the current car at once; the arrows wrap round.
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("MIZUCHI SRZ", Text("UICarNameText"));
		Assert.Equal(2, CAR_SPECS.GetCurrentCarIndex());
		Fresh.Tap("UIMainLeftArrowBtn");
		Fresh.Tap("UIMainLeftArrowBtn");
		Fresh.Tap("UIMainLeftArrowBtn");
		// Three left taps from index 2 go to 1, then 0, then wrap to the last car, VULTURE.
		Assert.Equal("VULTURE", Text("UICarNameText"));
		Assert.Equal("text_locked", Text("UICarInfoText"));

		// The other tabs: a part the player has is kept, one to buy is only shown.
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UIWheelsBtn");
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("WHEELS 1", Text("UICarNameText"));
		Assert.Equal("$1,000", Text("UICarPriceText"));
		// The wheel kept in the costume equals the offset from wheel_first: item wheel_first + 2
		// becomes wheel 2.
		UNLOCKING.UnlockItem(eItemKeys.wheel_first + 2);
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("text_available", Text("UICarInfoText"));
		Assert.Equal(2, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).wheel);
		Fresh.Tap("UISpoilersBtn");
		// Left from the no-spoiler entry wraps to the last spoiler, and right wraps back again,
		// which resets the kept spoiler to 0.
		Fresh.Tap("UIMainLeftArrowBtn");
		Assert.Equal("SPOILER 3", Text("UICarNameText"));
		Assert.Equal("$1,500", Text("UICarPriceText"));
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("text_no_spoiler", Text("UICarNameText"));
		Assert.Equal(0, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).spoiler);
	}

	[Fact]
	public void ColourCyclesTheBodyOrWheelColourAndKeepsAnUnlockedOne()
	{
		Open();
		int colours = CAR_SPECS.GetCarSpecs(eCarType.car_tomahawk_600gt).Colors.Length;
		UNLOCKING.UnlockCarColor(eCarType.car_tomahawk_600gt, 2);

		Fresh.Tap("UIChangeColorBtn");
		Assert.True(Shown("UICommonLayer/UIBotBar/UIPurchaseBtn"));
		// Trace of the cycle: colour 1 is locked, so it is shown with the purchase button but not
		// kept (still 0). Colour 2 is unlocked and kept. Colour 3 is shown but not kept, so the
		// value stays 2.
		Assert.Equal(0, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).bodyColor);
		Fresh.Tap("UIChangeColorBtn");
		Assert.Equal(2, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).bodyColor);
		Assert.False(Shown("UICommonLayer/UIBotBar/UIPurchaseBtn"));
		Fresh.Tap("UIChangeColorBtn");
		Assert.Equal(2, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).bodyColor);
		// From colour 3, colours - 3 further taps reach index colours, which wraps to colour 0,
		// and colour 0 is kept again.
		for (int i = 3; i < colours; i++)
		{
			Fresh.Tap("UIChangeColorBtn");
		}
		Assert.Equal(0, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).bodyColor);

		// Wheel colours are kept per wheel.
		Fresh.Tap("UIWheelsBtn");
		// Colour 1 is unlocked for wheel 0 only. The next tap keeps it both per wheel and in the
		// costume, and the tap after that shows a locked colour, so wheel 0 stays at 1.
		UNLOCKING.UnlockWheelColor(0, 1);
		Fresh.Tap("UIChangeColorBtn");
		Assert.Equal(1, CAR_CUSTOMIZATION.GetWheelColor(eCarType.car_tomahawk_600gt, 0));
		Assert.Equal(1, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_tomahawk_600gt).wheelColor);
		Fresh.Tap("UIChangeColorBtn");
		Assert.Equal(1, CAR_CUSTOMIZATION.GetWheelColor(eCarType.car_tomahawk_600gt, 0));
	}

	[Fact]
	public void BuyingWithEnoughCashAsksThenUnlocksSavesAndPays()
	{
		// The cash is spent exactly: 10000 minus the $8,000 car leaves 2000, the body kit takes
		// 1500, and the colour takes the last 500.
		Open(ePlayMode.playmode_career, 10000);
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UIPurchaseBtn");
		Assert.Equal("TEXT_BUY_CAR", Fresh.PopupText("UITextBody"));
		// The price label in the popup starts with a space.
		Assert.Equal(" $8,000", Fresh.PopupText("UITextPrice"));
		// The left button declines the purchase: the car stays locked and the money stays
		// untouched. The right button confirms it.
		Fresh.Tap("UILeftBtn");
		Assert.True(CAR_SPECS.IsCarLocked(1));
		Assert.Equal(10000, GameManager.Instance.Player.Money);

		Fresh.Tap("UIPurchaseBtn");
		Fresh.Tap("UIRightBtn");
		Assert.False(CAR_SPECS.IsCarLocked(1));
		Assert.Equal(2000, GameManager.Instance.Player.Money);
		Assert.Equal(1, CAR_SPECS.GetCurrentCarIndex());
		Assert.Equal("2,000", Text("PROFILE_INFO/UITextCashValue"));
		Assert.Equal("text_available", Text("UICarInfoText"));
		Assert.True(Shown("UICommonLayer/UIBotBar/UIRightArrowBtn"));

		// A body kit of the new car, a colour: each paid from what is left.
		Fresh.Tap("UIBodyKitsBtn");
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UIPurchaseBtn");
		Fresh.Tap("UIRightBtn");
		// On this car, the first body kit reached with the arrow is item bodykit_first + 3, but it
		// is stored as bodyKit 1 in the costume.
		Assert.False(UNLOCKING.IsLocked(eItemKeys.bodykit_first + 3));
		Assert.Equal(1, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_intenza_gs).bodyKit);
		Assert.Equal(500, GameManager.Instance.Player.Money);
		Fresh.Tap("UIChangeColorBtn");
		Fresh.Tap("UIPurchaseBtn");
		Assert.Equal("TEXT_BUY_CAR_COLOR", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UIRightBtn");
		Assert.False(UNLOCKING.IsCarColorLocked(eCarType.car_intenza_gs, 1));
		Assert.Equal(1, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_intenza_gs).bodyColor);
		Assert.Equal(0, GameManager.Instance.Player.Money);
	}

	[Fact]
	public void BuyingShortOfCashLeadsToTheShopAndBackToThePendingChoice()
	{
		Open();
		// With 5000 and no unlocks, the two right taps reach MIZUCHI SRZ while it is locked, and
		// the tint tab then browses that car's parts.
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UITintColorBtn");
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("WINDOW TINT 1", Text("UICarNameText"));

		// A part of a locked car asks to buy the car first; the car costs more than the profile has.
		Fresh.Tap("UIPurchaseBtn");
		// The popups chain: confirming the need to buy the car brings up its $12,000 price, which
		// is more than 5000. Confirming that leads to the shop.
		Assert.Equal("TEXT_NEED_TO_BUY_CAR", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UIRightBtn");
		Assert.Equal(" $12,000", GameObject.Find("POPUPS_1280(Clone)/UIRoot/UITextTrack/UITextPrice").GetComponent<SpriteText>().Text);
		Fresh.Tap("UIRightBtn");
		Fresh.WaitForScreen<RRShopController>("shop");
		Fresh.Tap("UILeftArrowBtn");
		Fresh.WaitForScreen<RRVehicleSelectController>(SELECT);

		// After coming back from the shop, the pending choice is restored: the same tint, with its
		// tab ON and its price shown. The current car is still 0, nothing was paid, and the car
		// tab still shows the browsed car.
		Assert.Equal("WINDOW TINT 1", Text("UICarNameText"));
		Assert.Equal("ON", Screen("UIButtonLayer/UITintColorBtn").GetComponent<UIStateToggleBtn>().StateName);
		Assert.Equal("$750", Text("UICarPriceText"));
		Assert.Equal(0, CAR_SPECS.GetCurrentCarIndex());
		Assert.Equal(5000, GameManager.Instance.Player.Money);
		Fresh.Tap("UICarSelectBtn");
		Assert.Equal("MIZUCHI SRZ", Text("UICarNameText"));
	}

	[Theory]
	[InlineData(ePlayMode.playmode_career, "select_course")]
	[InlineData(ePlayMode.playmode_tournament, "drift_battle")]
	[InlineData(ePlayMode.playmode_multiplayer, "multiplayer")]
	public void ContinueGoesOnToTheModesNextScreen(ePlayMode mode, string next)
	{
		Open(mode);
		Fresh.Tap("UIRightArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == next, 3);
		// Beyond reaching the level, the game state must match the one GameManager maps to that
		// level name.
		Assert.Equal(GameManager.GetLevelState(next), GameManager.Instance.GameState);
	}

	[Theory]
	[InlineData("UILeftArrowBtn", "main_menu")]
	[InlineData("UIPerfModsBtn", "upgrade_vehicle")]
	[InlineData("UIGetCashBtn", "shop")]
	public void BackUpgradeAndGetCashLoadTheirScreens(string button, string next)
	{
		Open();
		Fresh.Tap(button);
		// Each case checks only that the named level gets loaded within the wait.
		Fresh.RunUntil(() => Application.loadedLevelName == next, 3);
	}

	[Fact]
	public void UpgradeIsOfferedOnlyForAnUnlockedCar()
	{
		Open();
		Fresh.Tap("UIMainRightArrowBtn");
		// INTENZA GS is locked, so the upgrade button is inactive; moving back to the unlocked
		// starting car brings it back.
		Assert.False(Screen("UIButtonLayer/LITE/UIPerfModsBtn").gameObject.activeSelf);
		Fresh.Tap("UIPerfModsBtn", false);
		Fresh.Tap("UIMainLeftArrowBtn");
		Assert.True(Screen("UIButtonLayer/LITE/UIPerfModsBtn").gameObject.activeSelf);
	}

	[Fact]
	public void PhotoModeCapturesSharesAndBackLeavesItFirst()
	{
		Open();
		// The data path is read before capturing, because the picture is expected there under the
		// car type name.
		string saves = Application.persistentDataPath;
		Fresh.Tap("UICameraBtn");
		Assert.False(Screen("UICommonLayer").gameObject.activeSelf);
		Assert.Equal("TOMAHAWK 600GT", Screen("UIScreenShot/UICarNameText").GetComponent<SpriteText>().Text);
		Assert.False(Screen("UIScreenShot/UIShareBtn").gameObject.activeSelf);

		Fresh.Tap("UICaptureBtn");
		string picture = Path.Combine(saves, "car_tomahawk_600gt.png");
		// Capturing ends with a confirmation popup, and the file is checked only after that popup
		// appears.
		Fresh.RunUntil(() => Fresh.PopupText("UITextBody") == "TEXT_IMAGE_ADDED", 10);
		Assert.True(File.Exists(picture));
		Fresh.Tap("UICloseBtn");

		// Mail and Twitter refuse: mail with the code's failure question, Twitter's sign-in quietly;
		// no share, no reward.
		Fresh.Tap("UIShareBtn");
		Fresh.Tap("UIEmailBtn");
		Assert.Equal("TEXT_PROBLEM_IMAGE_SHARING", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UILeftBtn");
		Fresh.Tap("UIShareBtn");
		Fresh.Tap("UITWBtn");
		// The wait gives the Twitter path time to finish. After it, no popup may be open and
		// neither the reward flag nor the money may have changed.
		EngineHost.Seconds(4);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.False(GAME_SETTINGS.GotShareImageReward);
		Assert.Equal(5000, GameManager.Instance.Player.Money);

		// Back leaves the photo mode before it leaves the screen.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1);
		// A single Escape only leaves photo mode: the common layer is back, and the level and
		// title still belong to this screen.
		Assert.True(Screen("UICommonLayer").gameObject.activeSelf);
		Assert.Equal(SELECT, Application.loadedLevelName);
		Assert.Equal("text_select_vehicle", Text("UITitleText"));
	}

	[Fact]
	public void TheVultureIsNotForSaleAndBackClosesThePopupFirst()
	{
		Open(ePlayMode.playmode_career, 1000000);
		Fresh.Tap("UIMainLeftArrowBtn");
		Assert.Equal("VULTURE", Text("UICarNameText"));
		Fresh.Tap("UIPurchaseBtn");
		Assert.Equal("TEXT_UNLOCK_VULTURE", Fresh.PopupText("UITextBody"));
		// With the popup open, Escape closes only the popup; the screen stays loaded, nothing is
		// bought, and the money is unchanged.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal(SELECT, Application.loadedLevelName);
		Assert.True(CAR_SPECS.IsCarLocked(20));
		Assert.Equal(1000000, GameManager.Instance.Player.Money);

		// Its parts cannot be browsed while it is locked; the lite app skips it altogether.
		Fresh.Tap("UIWheelsBtn");
		Fresh.Tap("UIMainRightArrowBtn");
		// While VULTURE is locked, the wheel arrow stays on STOCK WHEELS instead of moving to
		// WHEELS 1.
		Assert.Equal("STOCK WHEELS", Text("UICarNameText"));
		Fresh.Tap("UICarSelectBtn");
		ksConstManager.APP_TYPE = eAppType.lite;
		// With the app type set to lite, right from VULTURE reaches TOMAHAWK 600GT, and left from
		// it skips VULTURE to land on NAMAZU GTS.
		Fresh.Tap("UIMainRightArrowBtn");
		Assert.Equal("TOMAHAWK 600GT", Text("UICarNameText"));
		Fresh.Tap("UIMainLeftArrowBtn");
		Assert.Equal("NAMAZU GTS", Text("UICarNameText"));
	}

	[Fact]
	public void WhatWasBoughtIsStillThereAfterARestart()
	{
		// 9000 covers exactly the $8,000 car plus the $1,000 first wheels, so 0 is expected after
		// the restart.
		Open(ePlayMode.playmode_career, 9000);
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UIPurchaseBtn");
		Fresh.Tap("UIRightBtn");
		Fresh.Tap("UIWheelsBtn");
		Fresh.Tap("UIMainRightArrowBtn");
		Fresh.Tap("UIPurchaseBtn");
		Fresh.Tap("UIRightBtn");
		// The data path is kept across the quit and handed to Relaunch, so the new launch reads
		// the same saved profile.
		string saves = Application.persistentDataPath;
		Application.Quit();

		Fresh.Relaunch(saves);
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		Assert.Equal(0, GameManager.Instance.Player.Money);
		Assert.Equal(1, CAR_SPECS.GetCurrentCarIndex());
		Assert.False(UNLOCKING.IsLocked(eItemKeys.car_first + 1));
		// Only the wheel bought is unlocked; the next wheel stays locked, and the costume keeps
		// wheel 1 for the bought car.
		Assert.False(UNLOCKING.IsLocked(eItemKeys.wheel_first + 1));
		Assert.True(UNLOCKING.IsLocked(eItemKeys.wheel_first + 2));
		Assert.Equal(1, CAR_CUSTOMIZATION.GetCarCostume(eCarType.car_intenza_gs).wheel);
	}
}
