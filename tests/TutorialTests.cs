using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	const string SLIDES = "tutorial_slides";
	const string BAR = "UIBotBar/";

	static GameState State
	{
		get { return GameController.GetInstance().GameCurrentState; }
	}

	static string Title
	{
		get { return GameObject.Find("TUTORIAL_1280(Clone)/UICommonLayer/UITitleText").GetComponent<SpriteText>().Text; }
	}

	static bool Hidden(string button)
	{
		return GameObject.Find("TUTORIAL_1280(Clone)/UICommonLayer/" + BAR + button).GetComponent<UIButton>().IsHidden();
	}

	// Scenes open one another through LevelLoading.
	static void Load(string scene)
	{
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(scene));
	}

	static void OpenSlidesFromTheExtraScreen()
	{
		Load("extra");
		Fresh.WaitForScreen<RRExtraController>("extra");
		Load(SLIDES);
		Fresh.WaitForScreen<RRTutorialController>(SLIDES);
	}

	static void Slide(string arrow)
	{
		Fresh.Tap(BAR + arrow);
		EngineHost.Seconds(1.1f);
	}

	// The first launch's tutorial drive, up to the running race with the intro popup closed.
	static void StartDrive()
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartTo("tutorial");
		WaitForTheRunningDrive();
		Fresh.RunUntil(() => PopUpController.INSTANCE.IsPopupActive(), 1);
		PopUpController.INSTANCE.OnDone();
		EngineHost.Frame();
	}

	static void WaitForTheRunningDrive()
	{
		Fresh.RunUntil(() => GameController.GetInstance() != null && State == GameState.GameRunning, 10);
	}

	// Full throttle to the finish, which closes the tutorial: the given scene loads.
	static void DriveToTheFinishAndBackTo(string scene)
	{
		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.Frames(3);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => State == GameState.GameFinished, 60);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		Fresh.RunUntil(() => Application.loadedLevelName == scene, 5);
	}

	[Fact]
	public void ContinueAndBackTurnTheSlidesAndBackOnTheFirstReturnsToTheOpeningScene()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		OpenSlidesFromTheExtraScreen();
		Assert.Equal("TUTORIAL_TITLE1", Title);
		Assert.True(Hidden("UILeftArrowBtn"));

		for (int i = 2; i <= 8; i++)
		{
			Slide("UIRightArrowBtn");
			Assert.Equal("TUTORIAL_TITLE" + i, Title);
			Assert.False(Hidden("UILeftArrowBtn"));
		}
		for (int i = 7; i >= 1; i--)
		{
			Slide("UILeftArrowBtn");
			Assert.Equal("TUTORIAL_TITLE" + i, Title);
		}
		Assert.True(Hidden("UILeftArrowBtn"));
		Assert.Equal(SLIDES, Application.loadedLevelName);

		// The back arrow is hidden on the first slide: the cancel key goes back to the screen that opened it.
		EngineHost.PressKey(KeyCode.Backspace);
		Fresh.RunUntil(() => Application.loadedLevelName == "extra", 3);
	}

	[Fact]
	public void WhileASlideMovesTheArrowsAreRefusedAndTheCancelKeyTurnsBack()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		OpenSlidesFromTheExtraScreen();
		Fresh.Tap(BAR + "UIRightArrowBtn");
		Fresh.Tap(BAR + "UIRightArrowBtn", false);
		Fresh.Tap(BAR + "UILeftArrowBtn", false);
		EngineHost.Seconds(1.1f);
		Assert.Equal("TUTORIAL_TITLE2", Title);

		EngineHost.PressKey(KeyCode.Backspace);
		EngineHost.Seconds(1.1f);
		Assert.Equal("TUTORIAL_TITLE1", Title);
		Assert.Equal(SLIDES, Application.loadedLevelName);
	}

	// Continue on the last slide sets up the tutorial drive on the parking track with the player's car
	// and its body kit, and the drive's end returns to the screen that opened the slides.
	[Fact]
	public void ContinueOnTheLastSlideStartsTheDriveOnTheParkingTrackAndItsEndReturnsToTheOpener()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		GameManager.Instance.Player.SetCurrentCarIndex(1);
		eCarType car = GameManager.Instance.Player.GetCurrentCar();
		CAR_CUSTOMIZATION.SetCarCostumePart(car, "BodyKit", 2);
		GameManager.Instance.PlayMode = ePlayMode.playmode_career;
		ksConstManager.Session.VALID = false;
		OpenSlidesFromTheExtraScreen();
		for (int i = 2; i <= 8; i++)
		{
			Slide("UIRightArrowBtn");
		}
		Fresh.Tap(BAR + "UIRightArrowBtn");

		Assert.Equal(ePlayMode.playmode_tutorial, GameManager.Instance.PlayMode);
		Assert.Equal(eTrack.parking, ksConstManager.TRACK_TYPE);
		Assert.Equal(car, ksConstManager.CAR_TYPE);
		Assert.Equal((eCarStage)2, ksConstManager.CAR_STAGE);
		Assert.True(ksConstManager.Session.VALID);
		Assert.Equal("extra", ksConstManager.TUTORIAL_LOADED_BY);
		Fresh.RunUntil(() => Application.loadedLevelName == "track_13", 3);

		// Not opened from the main menu: no intro popup.
		WaitForTheRunningDrive();
		Assert.True(TutorialController.INSTANCE != null);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		DriveToTheFinishAndBackTo("extra");
	}

	[Fact]
	public void TheFirstLaunchsDriveStartsWithoutTheIntroOrCountdownWithTheLowCameraAndTheIntroPopup()
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartTo("tutorial");
		Assert.True(TutorialController.INSTANCE != null);
		List<GameState> states = new List<GameState>();
		Fresh.RunUntil(() =>
		{
			if (GameController.GetInstance() != null && (states.Count == 0 || states[states.Count - 1] != State))
			{
				states.Add(State);
			}
			return states.Count > 0 && State == GameState.GameRunning;
		}, 10);
		Assert.Null(GameController.GetInstance().GetComponent<GameIntro>());
		Assert.Equal(new[] { GameState.GameIntroFade, GameState.GameCountDownFade, GameState.GameRunning }, states.GetRange(states.Count - 3, 3));
		Assert.DoesNotContain(GameState.GameCountDown, states);
		Assert.Null(GameObject.Find("INGAMEHUD_1280(Clone)"));
		EngineHost.Frame();
		// The low chase camera.
		Assert.Equal(eCameraMode.Low, Camera.main.GetComponent<CameraFollow>().m_curCamMode);
		Fresh.RunUntil(() => PopUpController.INSTANCE.IsPopupActive(), 1);
		Assert.Equal("TEXT_POPUP_TUTORIAL_INTRO", Fresh.PopupText("UITextBody"));
	}

	[Fact]
	public void LeavingTheDriveAsksFirstNoResumesAndYesReturnsToThePreviousScene()
	{
		StartDrive();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frames(3);
		Assert.Equal(GameState.GamePaused, State);
		Assert.Equal("TEXT_EXIT_TUTORIAL_POPUP", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UILeftBtn");
		Assert.Equal(GameState.GameRunning, State);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frames(3);
		Fresh.Tap("UIRightBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 5);
		Assert.Equal(2f, Time.timeScale);
	}

	[Fact]
	public void TheDrivesEndReturnsToTheSceneThatOpenedTheTutorial()
	{
		StartDrive();
		DriveToTheFinishAndBackTo(ksConstManager.MAIN_MENU);
	}

	// The settings' how-to-play names its own scene in LOADED_FROM before loading the drive (issue 11).
	[Fact]
	public void TheDriveReturnsToTheSceneNamedByItsOpener()
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartToMainMenu();
		Load("extra");
		Fresh.WaitForScreen<RRExtraController>("extra");
		TutorialController.LOADED_FROM = Application.loadedLevelName;
		GameManager.Instance.PlayMode = ePlayMode.playmode_tutorial;
		Load("tutorial");
		WaitForTheRunningDrive();
		Assert.Equal(string.Empty, TutorialController.LOADED_FROM);
		DriveToTheFinishAndBackTo("extra");
	}

	[Fact]
	public void TheMainMenusTutorialOfferOpensTheDriveWhichReturnsToTheMenu()
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		// A device class whose start skips the tutorial leaves the offer to the main menu.
		ksConstManager.DEVICE_CLASS = eDeviceClassDMO.AndroidFastDevice;
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		Fresh.RunUntil(() => PopUpController.INSTANCE.IsPopupActive(), 3);
		Assert.Equal("TEXT_TUTORIAL_BODY", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UIRightBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == "tutorial", 1);
		WaitForTheRunningDrive();
		Assert.True(TutorialController.INSTANCE != null);
		PopUpController.INSTANCE.OnDone();
		DriveToTheFinishAndBackTo(ksConstManager.MAIN_MENU);
	}
}
