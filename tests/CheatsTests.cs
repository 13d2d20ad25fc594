using System;
using UnityEngine;
using Xunit;

public class CheatsTests
{
	const string TRACK = "track_1";

	// A race on a track scene, which holds a CHEATS object with its inspector defaults; given set, a
	// development scene's CHEATS object too, made before the scene's own (so the one GameController
	// finds), with the inspector values that set gives it. RaceTests' start, the scene builder
	// wrapped from the launch on (the scenes before the track pass through it unchanged).
	static void StartRace(Action<CHEATS> set = null)
	{
		RaceTests.StartRace(ePlayMode.playmode_career, () =>
		{
			Action<string> build = EngineHost.SceneBuilder;
			EngineHost.SceneBuilder = scene =>
			{
				if (scene == TRACK && set != null)
				{
					set(new GameObject("CHEATS").AddComponent<CHEATS>());
				}
				build(scene);
			};
		});
	}

	// A running race: the scene's CHEATS keys toggle from the speed it woke at, the race's.
	static void CheatInRunningRace()
	{
		StartRace();
		Fresh.RunUntil(() => GameController.GetInstance().GameCurrentState == GameState.GameRunning, 15);
	}

	// The music and UI sounds (the car's engine sets its own pitch from its revs each frame).
	static void AssertPitches(float pitch)
	{
		AudioSource[] sources = UISoundController.Instance.GetComponents<AudioSource>();
		Assert.NotEmpty(sources);
		Assert.All(sources, s => Assert.Equal(pitch, s.pitch));
	}

	[Fact]
	public void TheSceneCheatsSetTheRacesCarTimeModeCameraAndQualityAndSkipTheCountdown()
	{
		StartRace(c =>
		{
			c.m_car = eCarType.car_wada_r2;
			c.m_carStage = eCarStage.CARSTAGE_2;
			c.m_raceTime = 30f;
			c.m_forcePlayMode = ePlayMode.playmode_practice;
			c.m_camera = eCameraMode.High;
			c.m_skipCountDown = true;
			c.m_forceQualitySetting = eDeviceClassDMO.FastDevice;
			c.m_carWheel = 3;
		});
		// Past the intro's fly-by, no wait nor countdown.
		Fresh.RunUntil(() => GameController.GetInstance().GameCurrentState == GameState.GameIntroFade, 15);
		Fresh.RunUntil(() => GameController.GetInstance().GameCurrentState == GameState.GameRunning, 0.2f);
		Assert.Equal(eCarType.car_wada_r2, ksConstManager.CAR_TYPE);
		Assert.Equal(eCarStage.CARSTAGE_2, ksConstManager.CAR_STAGE);
		Assert.Equal(ePlayMode.playmode_practice, GameManager.Instance.PlayMode);
		Assert.Equal(CHEATS.s_forcePlayMode, GameManager.Instance.PlayMode);
		Assert.Equal(eCameraMode.High, GAME_SETTINGS.CameraMode);
		Assert.Equal(eDeviceClassDMO.FastDevice, ksConstManager.DEVICE_CLASS);
		Assert.Equal(3, CHEATS.s_carWheel);
		Assert.Equal("0:30", GameObject.Find("INGAMEHUD_1280(Clone)").transform.Find("HUD_TEXTS/TEXT_TIMER").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void F11PausesTheRaceAndResumesItWithTheSoundsPitchFollowing()
	{
		CheatInRunningRace();
		Fresh.Press(KeyCode.F11);
		Assert.Equal(0f, Time.timeScale);
		AssertPitches(0f);
		Fresh.Press(KeyCode.F11);
		Assert.Equal(2f, Time.timeScale);
		AssertPitches(2f);
	}

	[Fact]
	public void F10SlowsAndF12SpeedsUpOnlyFromTheStartingSpeed()
	{
		CheatInRunningRace();
		Fresh.Press(KeyCode.F10);
		Assert.Equal(0.1f, Time.timeScale);
		Fresh.Press(KeyCode.F12);
		Assert.Equal(0.1f, Time.timeScale);
		Fresh.Press(KeyCode.F10);
		Assert.Equal(2f, Time.timeScale);
		Fresh.Press(KeyCode.F12);
		Assert.Equal(6f, Time.timeScale);
		AssertPitches(6f);
	}

	[Fact]
	public void ALabelShowsForThreeRealSecondsAndPostingItAgainRestartsIt()
	{
		StartRace();
		CHEATS.AddGuiDisplay("drift", new CHEATS.CHEATSDisplay(1.5f));
		CHEATS.AddGuiDisplay("skip", new CHEATS.CHEATSDisplay(true));
		EngineHost.Frame();
		Assert.Equal(new[] { "     drift          1.5000", "      skip            True" }, GUI.Labels);

		// Real seconds: the race runs at twice the speed.
		EngineHost.Seconds(2f);
		CHEATS.AddGuiDisplay("drift", new CHEATS.CHEATSDisplay("again"));
		EngineHost.Seconds(1.1f);
		Assert.Equal(new[] { "     drift           again" }, GUI.Labels);
		EngineHost.Seconds(2f);
		Assert.Empty(GUI.Labels);
	}

	[Fact]
	public void UnlockingACategoryUnlocksItsFourUpgradesAtEveryStage()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		CHEATS.UnlockUpgradeByCategory(eUpgradeCategory.DriveTrain);
		for (eUpgrade upgrade = eUpgrade.AirFilter; upgrade < eUpgrade.qty; upgrade++)
		{
			bool driveTrain = upgrade >= eUpgrade.Clutch && upgrade <= eUpgrade.Flywheel;
			Assert.Equal(!driveTrain, UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage4));
			Assert.Equal(!driveTrain, UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage2));
		}

		// The engine panel (Performance, also named TurboCharger) is the first four.
		CHEATS.UnlockUpgradeByCategory(eUpgradeCategory.Performance);
		Assert.False(UNLOCKING.IsLocked(eUpgrade.AirFilter, eUpgradeStage.Stage4));
		Assert.False(UNLOCKING.IsLocked(eUpgrade.EngineOil, eUpgradeStage.Stage3));
		Assert.True(UNLOCKING.IsLocked(eUpgrade.Tires, eUpgradeStage.Stage2));
	}

	[Fact]
	public void UnlockEverythingAndCheatMoneyGiveAFirstLaunchAllAndAMillion()
	{
		Fresh.Launch();
		CHEATS.UNLOCK_EVERYTHING = 1;
		CHEATS.CHEATMONEY = true;
		Fresh.StartToMainMenu();
		PlayerProfile player = GameManager.Instance.Player;
		Assert.Equal(1000000, player.Money);
		Assert.True(player.AreAllCarsUnlocked());
		Assert.True(player.AreAllTracksUnlocked());
		Assert.False(UNLOCKING.IsLocked(eUpgrade.WeightReduction, eUpgradeStage.Stage4));
	}

	[Fact]
	public void ResetAndFreshInstallStartAPlayedProfileAfreshAtLaunch()
	{
		string prefs = Fresh.Launch();
		Fresh.StartToMainMenu();
		PlayerProfile player = GameManager.Instance.Player;
		player.Name = "drifter";
		player.Money = 12345;
		CAR_SPECS.UnlockCar(3);
		Application.Quit();

		// Reset keeps the name and the run count; the tutorial comes again.
		Fresh.Relaunch(prefs);
		CHEATS.RESET = 1;
		Fresh.StartTo("tutorial");
		player = GameManager.Instance.Player;
		Assert.Equal(PlayerProfile.BASE_MONEY, player.Money);
		Assert.Equal("DRIFTER", player.Name);
		Assert.True(CAR_SPECS.IsCarLocked(3));
		Assert.Equal(2, ksConstManager.APP_RUN_COUNT);
		player.Money = 12345;
		Application.Quit();

		// A fresh install also gives back the default name.
		Fresh.Relaunch(prefs);
		CHEATS.FRESH_INSTALL = 1;
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		player = GameManager.Instance.Player;
		Assert.Equal(PlayerProfile.BASE_MONEY, player.Money);
		Assert.Equal("PLAYER", player.Name);
	}
}
