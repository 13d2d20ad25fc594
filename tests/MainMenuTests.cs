/*
 * Checks the main menu's buttons, start-up popups and showroom car by launching the game fresh,
 * reaching the menu and tapping UI paths through Fresh. OpenMenu and StartMenu set the settings
 * that decide which start-up popups appear: the tutorial offer, the name prompt or the daily
 * reward. StartMenu waits for the menu controller's isInit before any tap. Text finds an active
 * SpriteText by the end of its path, so a closed popup's text reads null. Some tests relaunch with
 * the same prefs to check what persists, and one runs the game in a separate Host process fed
 * commands on standard input to see it exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MainMenuTests
{
	// The popups' path from the root, as look prints it (taps take it whole).
	const string POPUP = "POPUPS_1280(Clone)/UIRoot/";
	/// <summary>
	/// The name prompt's root; TrimEnd('/') turns it into the name of the prompt's root object.
	/// </summary>
	const string INPUT = "PROFILE_INPUT_1280(Clone)/";

	// A launch to the main menu past the tutorial, with the day's reward popup closed.
	static RRMainMenuController OpenMenu()
	{
		Fresh.Launch();
		GAME_SETTINGS.ShowTutorial = 1;
		return StartMenu(true);
	}

	// Closing the day's reward, the first run's name prompt is passed over as answered before.
	static RRMainMenuController StartMenu(bool closeDailyReward)
	{
		if (closeDailyReward)
		{
			GAME_SETTINGS.HasShownCreateProfilePopup = true;
		}
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		RRMainMenuController menu = Object.FindObjectOfType<RRMainMenuController>();
		// Taps before isInit would reach a menu that has not finished setting up.
		Fresh.RunUntil(() => menu.isInit, 1);
		if (closeDailyReward)
		{
			// Fails if a popup other than the daily reward comes first, before closing it.
			Assert.Equal("DAILY_REWARD_TITLE", Text(POPUP + "UITextLayer/UITextTitle"));
			Fresh.Tap(POPUP + "UIButtonLayer/UICloseBtn");
		}
		return menu;
	}

	static string Text(string path)
	{
		// Returns the text of the first active SpriteText whose path ends with the given path, or
		// null when none matches. Tests use that null to see that a popup or prompt is gone.
		foreach (SpriteText text in Object.FindObjectsOfType<SpriteText>())
		{
			if (UIManager.PathOf(text.transform).EndsWith(path) && text.gameObject.activeInHierarchy)
			{
				return text.Text;
			}
		}
		return null;
	}

	static bool PopupShown()
	{
		return PopUpController.INSTANCE.IsPopupActive();
	}

	static GameObject Wheel(string name)
	{
		return GameUtil.FindChildByName(GameObject.Find("car_ROOT"), name);
	}

	[Theory]
	[InlineData("UICareerBtn", ePlayMode.playmode_career)]
	[InlineData("UIPracticeBtn", ePlayMode.playmode_practice)]
	[InlineData("UITournamentBtn", ePlayMode.playmode_tournament)]
	public void AModeRunsTheCarSelectAnimationThenLoadsVehicleSelection(string button, ePlayMode mode)
	{
		OpenMenu();
		// Set to non-default values so the checks at the end show which mode resets them. Only
		// tournament sets TIMES_LOST to 0, clears the costume flag and sets the quarter-final
		// stage.
		ksConstManager.Session.STAT.TIMES_LOST = 3;
		ksConstManager.AI_HAS_COSTUME = true;

		Fresh.Tap(button);
		Assert.Equal(mode, GameManager.Instance.PlayMode);
		Animation road = GameObject.Find("car_ROOT").transform.parent.GetComponent<Animation>();
		Assert.True(road.IsPlaying("Selection_mainmenu"));
		// The road animation runs once at half speed.
		Assert.Equal(0.5f, road["Selection_mainmenu"].speed);
		Assert.Equal(WrapMode.Once, road.wrapMode);

		// The blank clip gives the wait its one added second, half a real one at the game's speed.
		EngineHost.Seconds(0.4f);
		// At 0.4 seconds the menu is still waiting, and then vehicle selection loads within the
		// limit of 2.
		Assert.Equal(eGameState.gamestate_main_menu, GameManager.Instance.GameState);
		Fresh.RunUntil(() => Application.loadedLevelName == "select_vehicle", 2);
		Assert.Equal(eGameState.gamestate_select_vehicle, GameManager.Instance.GameState);

		bool tournament = mode == ePlayMode.playmode_tournament;
		Assert.Equal(tournament ? eTournamentStage.quater_final : eTournamentStage.none, GAME_SETTINGS.TOURNAMENT_STAGE);
		Assert.Equal(tournament ? 0 : 3, ksConstManager.Session.STAT.TIMES_LOST);
		Assert.Equal(!tournament, ksConstManager.AI_HAS_COSTUME);
	}

	[Fact]
	public void AKeyPressSkipsTheCarSelectWait()
	{
		OpenMenu();
		Fresh.Tap("UICareerBtn");
		// Any key cuts the wait short; two frames later the state is already vehicle selection.
		EngineHost.PressKey(KeyCode.Space);
		EngineHost.Frames(2);
		Assert.Equal(eGameState.gamestate_select_vehicle, GameManager.Instance.GameState);
	}

	[Fact]
	public void DuringTheCarSelectAnimationTheEngineRevsAndTheWheelsSpeedUp()
	{
		OpenMenu();
		CarSoundController sound = GameObject.Find("car_ROOT").GetComponentInChildren<CarSoundController>();
		AudioSource engine = sound.GetComponent<AudioSource>();
		AutoRotate wheel = Wheel("wheel_RL").GetComponent<AutoRotate>();
		ParticleSystem smoke = GameObject.Find("car_ROOT").GetComponentInChildren<ParticleSystem>();
		// At rest the wheel turns at 0.06, the engine multiplier is 0 and there is no smoke.
		Assert.Equal(0.06f, wheel.m_rotationSpeed);
		Assert.Equal(0f, sound.VolumeEngineMult);
		Assert.False(smoke.isPlaying);
		float idlePitch = engine.pitch;

		Fresh.Tap("UIPracticeBtn");
		EngineHost.Seconds(0.25f);
		// Half-way through the wait: the loudest point, the revs and the wheels on their way up.
		Assert.InRange(sound.VolumeEngineMult, 1.1f, 1.2f);
		Assert.InRange(wheel.m_rotationSpeed, 0.2f, 0.26f);
		Assert.True(engine.pitch > idlePitch);
		Assert.True(engine.volume > 0f);
		Assert.True(smoke.isPlaying);
		Assert.True(smoke.startColor.a > 0f);

		Fresh.RunUntil(() => GameManager.Instance.GameState == eGameState.gamestate_select_vehicle, 1);
		// Once vehicle selection starts, the engine multiplier is back to 0.
		Assert.Equal(0f, sound.VolumeEngineMult);
	}

	[Fact]
	public void MultiplayerLoadsVehicleSelectionInTheFullVersionAndTheUpgradeInTheLite()
	{
		OpenMenu();
		Assert.Equal(eAppType.full, ksConstManager.APP_TYPE);
		Fresh.Tap("UIMultiplayerBtn");
		Assert.Equal(ePlayMode.playmode_multiplayer, GameManager.Instance.PlayMode);
		Fresh.RunUntil(() => Application.loadedLevelName == "select_vehicle", 2);

		// A second launch as the lite app relabels the button. Tapping it sets the main menu as
		// the next loading and loads the upgrade scene, leaving the play mode unchanged.
		Fresh.Launch();
		GAME_SETTINGS.ShowTutorial = 1;
		GAME_SETTINGS.AppType = eAppType.lite;
		StartMenu(true);
		Assert.Equal("mainmenu_upgrade_button", Text("UIButtonLayer/UIMultiplayerBtn"));
		Fresh.Tap("UIMultiplayerBtn");
		Assert.Equal(ksConstManager.MAIN_MENU, ksConstManager.NEXT_LOADING);
		Assert.NotEqual(ePlayMode.playmode_multiplayer, GameManager.Instance.PlayMode);
		Fresh.RunUntil(() => Application.loadedLevelName == "upgrade", 2);
	}

	[Theory]
	[InlineData("UIGetCashBtn", "shop")]
	[InlineData("UIOptionsBtn", "game_options")]
	[InlineData("UIBonusBtn", "extra")]
	public void MenuButtonsLoadTheirScenes(string button, string scene)
	{
		OpenMenu();
		Fresh.Tap(button);
		Fresh.RunUntil(() => Application.loadedLevelName == scene, 2);
		// Each of these scenes is loaded with the main menu recorded as the previous scene.
		Assert.Equal(ksConstManager.MAIN_MENU, PlayerPrefs.GetString(ksConstManager.KEY_PREV_SCENE));
	}

	[Fact]
	public void LeaderboardsOpenTheCareerBoardAndGameCenterAsksForASignIn()
	{
		OpenMenu();
		RRPlugin.RRGameNetwork network = RRPlugin.RRPlugins.GetInstance().GameNetwork;
		// Counted before the tap, because each refused sign-in adds one and the count is not reset
		// between launches.
		int refused = network.LoginFailedCount;
		Fresh.Tap("UIGameCenterBtn");
		Assert.Equal(refused + 1, network.LoginFailedCount);
		Assert.Equal(ksConstManager.MAIN_MENU, Application.loadedLevelName);

		Fresh.Tap("UILeaderboardsBtn");
		// The leaderboards button sets the career board as default before the scene loads.
		Assert.Equal(RRLeaderboardsController.LB_CAREER_INDEX, GAME_SETTINGS.LBDefaultIndex);
		Fresh.RunUntil(() => Application.loadedLevelName == "leaderboards", 2);
	}

	[Fact]
	public void MoreHandsTheLinkToTheDeviceOnlyOnConfirm()
	{
		OpenMenu();
		Fresh.Tap("UIMoreRRBtn");
		Assert.True(PopupShown());
		// The left button cancels without any OpenURL in the log; the right one logs the panel
		// URL.
		Assert.DoesNotContain("OpenURL", Fresh.Logged(() => Fresh.Tap(POPUP + "UIButtonLayer/UILeftBtn")));
		Assert.False(PopupShown());

		Fresh.Tap("UIMoreRRBtn");
		string log = Fresh.Logged(() => Fresh.Tap(POPUP + "UIButtonLayer/UIRightBtn"));
		Assert.Contains("Application.OpenURL: " + RRPlugin.RRCONST.RRPanelURL, log);
	}

	[Fact]
	public void BackAsksToExitAndBackAgainClosesTheQuestion()
	{
		OpenMenu();
		// Backspace opens the exit question within three frames, and a second Backspace closes it
		// with the menu still loaded.
		EngineHost.PressKey(KeyCode.Backspace);
		EngineHost.Frames(3);
		Assert.True(PopupShown());
		Assert.Equal("TEXT_DO_YOU_WANT", Text(POPUP + "UITextLayer/UITextBody"));
		Assert.Equal(new[] { "CANCEL", "CONFIRM" }, new[] { Text(POPUP + "UIButtonLayer/UILeftBtn"), Text(POPUP + "UIButtonLayer/UIRightBtn") });
		EngineHost.PressKey(KeyCode.Backspace);
		EngineHost.Frames(3);
		Assert.False(PopupShown());
		Assert.Equal(ksConstManager.MAIN_MENU, Application.loadedLevelName);
	}

	[Fact]
	public void ExitConfirmedEndsTheProgram()
	{
		// A unique temporary prefs directory, seeded with one setting, keeps this run apart from
		// other tests.
		string prefs = Path.Combine(Path.GetTempPath(), "drift-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(prefs);
		File.WriteAllText(Path.Combine(prefs, "playerprefs.json"), "{\"Ints\":{\"GAME_SETTINGSshow_tutorial\":1}}");
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		start.Environment["GAME_PREFS_DIR"] = prefs;
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		using (Process host = Process.Start(start))
		{
			// The script dismisses two popups, taps exit, then confirms; the final wait and look
			// must never run.
			host.StandardInput.Write("wait 4\ntap UICancelBtn\ntap UICloseBtn\ntap UIExitBtn\nwait 0.5\ntap UIRightBtn\nwait 1\nlook\n");
			host.StandardInput.Flush();
			// ReadToEnd returns only once the process closes its output, and WaitForExit then
			// allows up to 30 seconds.
			string output = host.StandardOutput.ReadToEnd();
			Assert.True(host.WaitForExit(30000));
			Assert.Contains("tapped UIExitBtn", output);
			Assert.Contains("UI: tap POPUPS_1280(Clone)/UIRoot/UIButtonLayer/UIRightBtn", output);
			// The missing wait 1 line shows the program ended on the confirm tap, and a nonzero
			// exit code is expected.
			Assert.DoesNotContain("$ wait 1", output);
			Assert.NotEqual(0, host.ExitCode);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheFirstRunOffersTheTutorial(bool accept)
	{
		Fresh.Launch();
		// A device class whose start skips the tutorial leaves the offer to the main menu.
		ksConstManager.DEVICE_CLASS = eDeviceClassDMO.AndroidFastDevice;
		StartMenu(false);
		Assert.Equal("TEXT_TUTORIAL_TITLE", Text(POPUP + "UITextLayer/UITextTitle"));
		Assert.Equal(1, GAME_SETTINGS.ShowTutorial);

		// Accepting loads the tutorial scene in tutorial mode; declining moves on to the name
		// prompt.
		Fresh.Tap(POPUP + "UIButtonLayer/" + (accept ? "UIRightBtn" : "UILeftBtn"));
		if (accept)
		{
			Fresh.RunUntil(() => Application.loadedLevelName == "tutorial", 1);
			Assert.Equal(ePlayMode.playmode_tutorial, GameManager.Instance.PlayMode);
		}
		else
		{
			// On to the next start-up popup: the name, as the default one is not valid.
			Assert.Equal("PROFILE_NAME_TITLE", Text(INPUT + "UITextLayer/UITextTitle"));
		}
	}

	// The first run past the tutorial: the default name, PLAYER, is not a valid one.
	static void StartWithUnnamedProfile()
	{
		Fresh.Launch();
		GAME_SETTINGS.ShowTutorial = 1;
		StartMenu(false);
		Assert.Equal("PROFILE_NAME_TITLE", Text(INPUT + "UITextLayer/UITextTitle"));
		// One more frame after the prompt appears, before typing starts.
		EngineHost.Frame();
	}

	static void Type(params KeyCode[] keys)
	{
		foreach (KeyCode k in keys)
		{
			EngineHost.PressKey(k);
			// Two frames per key so each press is handled before the next.
			EngineHost.Frames(2);
		}
	}

	// The name is kept in the profile after the program quits and starts again: no prompt then.
	[Fact]
	public void AConfirmedNameIsSavedInTheProfile()
	{
		StartWithUnnamedProfile();
		// Return ends typing but saves nothing; only the confirm button stores the name.
		Type(KeyCode.P, KeyCode.E, KeyCode.T, KeyCode.E, KeyCode.Alpha7, KeyCode.Return);
		Assert.Equal("PETE7", Text(INPUT + "UITextLayer/UITextInput"));
		Fresh.Tap(INPUT + "UIButtonLayer/UIConfirmBtn");

		Assert.Equal("PETE7", PlayerPrefsExt.GetString(ksConstManager.KEY_PROFILE_NAME, null));
		// The prompt is gone and the daily reward comes next.
		Assert.False(GameObject.Find(INPUT.TrimEnd('/')) != null);
		Assert.Equal("DAILY_REWARD_TITLE", Text(POPUP + "UITextLayer/UITextTitle"));

		Application.Quit();
		// The relaunch reuses the same data path, and StartMenu(false) shows no prompt because the
		// saved name is loaded.
		Fresh.Relaunch(Application.persistentDataPath);
		StartMenu(false);
		Assert.Equal("PETE7", GameManager.Instance.Player.Name);
		Assert.Null(Text(INPUT + "UITextLayer/UITextTitle"));
	}

	[Fact]
	public void AnEmptyOrReservedNameIsRefusedAndAskedAgain()
	{
		StartWithUnnamedProfile();
		// An empty entry brings up the not-valid popup, and closing it returns to the prompt.
		Fresh.Tap(INPUT + "UIButtonLayer/UIConfirmBtn");
		Assert.Equal("TEXT_NOT_VALID_NAME", Text(POPUP + "UITextLayer/UITextBody"));
		Fresh.Tap(POPUP + "UIButtonLayer/UICloseBtn");
		Assert.Equal("PROFILE_NAME_TITLE", Text(INPUT + "UITextLayer/UITextTitle"));

		Type(KeyCode.P, KeyCode.L, KeyCode.A, KeyCode.Y, KeyCode.E, KeyCode.R, KeyCode.Return);
		Fresh.Tap(INPUT + "UIButtonLayer/UIConfirmBtn");
		Assert.Equal("TEXT_NOT_VALID_NAME", Text(POPUP + "UITextLayer/UITextBody"));
		// Typing PLAYER is refused too, and the stored name stays the default.
		Assert.Equal("PLAYER", PlayerPrefsExt.GetString(ksConstManager.KEY_PROFILE_NAME, null));
	}

	[Fact]
	public void TheDailyRewardIsAnnouncedOnceADay()
	{
		string prefs = Fresh.Launch();
		GAME_SETTINGS.ShowTutorial = 1;
		StartMenu(true);
		Assert.False(PopupShown());

		Application.Quit();
		Fresh.Relaunch(prefs);
		// The relaunch uses the same prefs and closes nothing, so no popup means no second reward.
		StartMenu(false);
		Assert.False(PopupShown());
	}

	[Fact]
	public void APendingRewardIsCreditedWithItsPopup()
	{
		Fresh.Launch();
		GAME_SETTINGS.ShowTutorial = 1;
		// The name prompt is marked as shown so the reward popup comes first. Closing it credits
		// ApplyCashBonus(700), shows the success popup and clears the pending amount to 0.
		RRMediation.RRMediationController.PendingReward = 700;
		GAME_SETTINGS.HasShownCreateProfilePopup = true;
		StartMenu(false);
		int money = GameManager.Instance.Player.Money;
		Fresh.Tap(POPUP + "UIButtonLayer/UICloseBtn");

		Assert.Equal(money + PlayerProfile.ApplyCashBonus(700), GameManager.Instance.Player.Money);
		Assert.Equal("TEXT_SUCESS", Text(POPUP + "UITextLayer/UITextTitle"));
		Fresh.Tap(POPUP + "UIButtonLayer/UICloseBtn");
		Assert.False(PopupShown());
		Assert.Equal(0, RRMediation.RRMediationController.PendingReward);
	}

	// Popups queued after a wait popup without a close button (the matchmaking's) close one by one.
	[Fact]
	public void QueuedPopupsAfterAWaitPopupCloseOneByOne()
	{
		OpenMenu();
		PopUpController popup = PopUpController.INSTANCE;
		// A wait popup is shown and hidden first; after it, each close brings the next queued
		// popup until none are left.
		popup.ShowInfoPopup("text_please_wait", "text_mm_waiting", null, null, true);
		popup.HidePopup();

		popup.AddQueuedInfoPopup("unlocked_title_text", "text_congrats_handling");
		popup.AddQueuedInfoPopup("unlocked_title_text", "unlock_track_text");
		popup.ShowQueuedPopup(null, null);
		Assert.Equal("TEXT_CONGRATS_HANDLING", Text(POPUP + "UITextLayer/UITextBody"));
		Fresh.Tap(POPUP + "UIButtonLayer/UICloseBtn");
		Assert.Equal("UNLOCK_TRACK_TEXT", Text(POPUP + "UITextLayer/UITextBody"));
		Fresh.Tap(POPUP + "UIButtonLayer/UICloseBtn");
		Assert.False(PopupShown());
	}

	[Fact]
	public void TheShowroomHasTheStockCarUntilThePlayerHasOne()
	{
		OpenMenu();
		// First run: the stock car with bodykit_0, spoiler_1 and wheel_10.
		Transform car = GameObject.Find("car_ROOT").transform.GetChild(0);
		Assert.Equal("car_tomahawk_600gt(Clone)", car.name);
		Assert.True(car.Find("bodykit_0").gameObject.activeSelf);
		Assert.True(car.Find("spoiler_1").gameObject.activeSelf);
		Assert.False(car.Find("spoiler_2").gameObject.activeSelf);
		Assert.Equal("wheel_10(Clone)", car.Find("wheel_FL").GetChild(0).name);

		// A later run, by a player who has bought a car and dressed it.
		Fresh.Launch();
		GAME_SETTINGS.ShowTutorial = 1;
		// Run count and has-car are set before the menu starts, so the chosen car and its costume
		// load. The body colour is set but not checked.
		PlayerPrefsExt.SetInt(ksConstManager.KEY_APP_RUN_COUNT, 1);
		PlayerPrefsExt.SetInt(ksConstManager.KEY_PLAYER_HAS_CAR, 1);
		CAR_SPECS.SetCurrentCarIndex(CAR_SPECS.GetCarIndex(eCarType.car_wada_r2));
		CarCostume costume = new CarCostume();
		costume.bodyKit = 2;
		costume.spoiler = 3;
		costume.wheel = 5;
		costume.bodyColor = 4;
		CAR_CUSTOMIZATION.SetCarCostume(eCarType.car_wada_r2, costume);
		StartMenu(true);
		car = GameObject.Find("car_ROOT").transform.GetChild(0);
		Assert.Equal("car_wada_r2(Clone)", car.name);
		Assert.Equal(eCarType.car_wada_r2, ksConstManager.CAR_TYPE);
		Assert.True(car.Find("bodykit_2").gameObject.activeSelf);
		Assert.False(car.Find("bodykit_0").gameObject.activeSelf);
		Assert.True(car.Find("spoiler_3").gameObject.activeSelf);
		Assert.Equal("wheel_5(Clone)", car.Find("wheel_RR").GetChild(0).name);
	}

	[Fact]
	public void ResumingTheAppChecksTheVersion()
	{
		OpenMenu();
		// Pausing logs no version check; resuming logs one against the dev version URL.
		Assert.DoesNotContain("RRVersionCheck", Fresh.Logged(() => EngineHost.ApplicationPause(true)));
		Assert.Contains("RRVersionCheck: android release at " + ksKeyManager.VERSION_URL_DEV, Fresh.Logged(() => EngineHost.ApplicationPause(false)));
	}
}
