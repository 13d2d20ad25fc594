using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TutorialTests
{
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

	// The first launch opens the slides.
	static void FirstLaunchToTheSlides()
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartTo("tutorial");
		Fresh.WaitForScreen<RRTutorialController>("tutorial");
	}

	// The options' how-to-play, answered yes, opens the slides.
	static void HowToPlay()
	{
		Fresh.Tap("UIHowToPlayBtn");
		Fresh.Tap("UIRightBtn");
		Fresh.WaitForScreen<RRTutorialController>("tutorial");
	}

	static void Slide(string arrow)
	{
		Fresh.Tap(BAR + arrow);
		EngineHost.Seconds(1.1f);
	}

	// Through the slides to the last, and Continue: the drive, up to the running race.
	static void ContinueToTheDrive()
	{
		for (int i = 2; i <= 8; i++)
		{
			Slide("UIRightArrowBtn");
		}
		Fresh.Tap(BAR + "UIRightArrowBtn");
		WaitForTheRunningDrive();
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

	// Continue on the last slide sets up the drive on the parking track with the player's car and its
	// body kit; the drive starts without the intro or countdown, with the low camera and the intro
	// popup of a tutorial opened from the main menu, and its end returns to the main menu that the
	// first launch named.
	[Fact]
	public void TheFirstLaunchsSlidesTurnBothWaysAndTheLastStartsTheDriveOnTheParkingTrackWhoseEndReturnsToTheMainMenu()
	{
		FirstLaunchToTheSlides();
		GameManager.Instance.Player.SetCurrentCarIndex(1);
		eCarType car = GameManager.Instance.Player.GetCurrentCar();
		CAR_CUSTOMIZATION.SetCarCostumePart(car, "BodyKit", 2);
		GameManager.Instance.PlayMode = ePlayMode.playmode_career;
		ksConstManager.Session.VALID = false;
		Assert.Equal("TUTORIAL_TITLE1", Title);
		Assert.True(Hidden("UILeftArrowBtn"));
		for (int i = 2; i <= 8; i++)
		{
			Slide("UIRightArrowBtn");
			Assert.Equal("TUTORIAL_TITLE" + i, Title);
			Assert.False(Hidden("UILeftArrowBtn"));
		}
		Slide("UILeftArrowBtn");
		Assert.Equal("TUTORIAL_TITLE7", Title);
		Slide("UIRightArrowBtn");
		Fresh.Tap(BAR + "UIRightArrowBtn");

		Assert.Equal(ePlayMode.playmode_tutorial, GameManager.Instance.PlayMode);
		Assert.Equal(eTrack.parking, ksConstManager.TRACK_TYPE);
		Assert.Equal(car, ksConstManager.CAR_TYPE);
		Assert.Equal((eCarStage)2, ksConstManager.CAR_STAGE);
		Assert.True(ksConstManager.Session.VALID);
		Fresh.RunUntil(() => Application.loadedLevelName == "track_13", 3);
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
		Assert.Equal(eCameraMode.Low, Camera.main.GetComponent<CameraFollow>().m_curCamMode);
		Assert.Equal("TEXT_POPUP_TUTORIAL_INTRO", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UICloseBtn");
		DriveToTheFinishAndBackTo(ksConstManager.MAIN_MENU);
	}

	[Fact]
	public void FromTheOptionsTheArrowsWaitForTheSlideTheCancelKeyTurnsBackToTheOptionsAndTheirDriveReturnsThere()
	{
		GameSettingsTests.Open();
		HowToPlay();
		Fresh.Tap(BAR + "UIRightArrowBtn");
		Fresh.Tap(BAR + "UIRightArrowBtn", false);
		Fresh.Tap(BAR + "UILeftArrowBtn", false);
		EngineHost.Seconds(1.1f);
		Assert.Equal("TUTORIAL_TITLE2", Title);

		EngineHost.PressKey(KeyCode.Backspace);
		EngineHost.Seconds(1.1f);
		Assert.Equal("TUTORIAL_TITLE1", Title);
		Assert.True(Hidden("UILeftArrowBtn"));
		Assert.Equal("tutorial", Application.loadedLevelName);
		// The back arrow is hidden on the first slide: the cancel key goes back to the options.
		EngineHost.PressKey(KeyCode.Backspace);
		Fresh.WaitForScreen<RRGameSettingsController>("game_options");

		HowToPlay();
		ContinueToTheDrive();
		Assert.Equal("game_options", ksConstManager.TUTORIAL_LOADED_BY);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
	}

	[Fact]
	public void LeavingTheDriveAsksFirstNoResumesAndYesReturnsToTheScreenThatOpenedTheTutorial()
	{
		FirstLaunchToTheSlides();
		ContinueToTheDrive();
		Fresh.Tap("UICloseBtn");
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
		Fresh.WaitForScreen<RRMainMenuController>(ksConstManager.MAIN_MENU);
		Assert.Equal(2f, Time.timeScale);
	}

	// The offer loads the slides without the loader, so the scene before the menu is still the
	// previous one; the offer names the menu for the drive to return to.
	[Fact]
	public void TheMainMenusOfferOpensTheSlidesWhoseDriveReturnsToTheMenu()
	{
		Fresh.Launch();
		// A device class whose start skips the tutorial leaves the offer to the main menu.
		ksConstManager.DEVICE_CLASS = eDeviceClassDMO.AndroidFastDevice;
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		Fresh.RunUntil(() => PopUpController.INSTANCE.IsPopupActive(), 3);
		Assert.Equal("TEXT_TUTORIAL_BODY", Fresh.PopupText("UITextBody"));
		Fresh.Tap("UIRightBtn");
		Fresh.WaitForScreen<RRTutorialController>("tutorial");
		ContinueToTheDrive();
		Assert.Equal(ksConstManager.MAIN_MENU, ksConstManager.TUTORIAL_LOADED_BY);
	}
}
