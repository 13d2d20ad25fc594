/*
 * Drives whole races through the engine host by feeding key, touch, axis and tilt input over
 * simulated seconds, then reading back the game's state. StartRace launches a fresh game, applies
 * the test's settings, reaches the main menu and loads the track scene. StartRunning then waits
 * for the intro and countdown to end. Each step starts from where the previous one left the car,
 * so the order of inputs inside a test matters. Results are read through GameController,
 * HUDController, the Session stats and the HUD's SpriteText labels.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public partial class RaceTests
{
	/// <summary>
	/// Scene name handed to LevelLoading and compared with Application.loadedLevelName to tell that
	/// the track has loaded.
	/// </summary>
	const string TRACK = "track_1";
	/// <summary>
	/// Name of the instantiated HUD root; Hud and Text look up children under it by path.
	/// </summary>
	const string HUD = "INGAMEHUD_1280(Clone)";

	// The race as the track selection starts it: car, track and mode set, the session reset, the
	// track's scene loaded through LevelLoading. Pedal control unless the settings say otherwise:
	// the car then stays put until driven. atMainMenu runs on the main menu, before the track loads.
	internal static void StartRace(ePlayMode mode = ePlayMode.playmode_career, System.Action settings = null, System.Action atMainMenu = null)
	{
		Fresh.Launch();
		// The pedal default is set before the settings callback runs, so a test's callback can
		// replace it.
		GAME_SETTINGS.ControlType = eControlType.pedal;
		if (settings != null)
		{
			settings();
		}
		// Settings are in place before the main menu is reached; atMainMenu runs only once the
		// menu is up, which BuyTopSpeedStages needs to open the upgrade screen from there.
		Fresh.StartToMainMenu();
		if (atMainMenu != null)
		{
			atMainMenu();
		}
		GameManager.Instance.PlayMode = mode;
		ksConstManager.TRACK_TYPE = eTrack.japan1;
		// The track type and the reset session are in place before the level load starts.
		ksConstManager.Session.Reset();
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(TRACK));
		// Waits at most 2 simulated seconds for the scene switch; the first test shows the race is
		// still at GameIntro when this returns.
		Fresh.RunUntil(() => Application.loadedLevelName == TRACK, 2);
	}

	static void StartRunning(ePlayMode mode = ePlayMode.playmode_career, System.Action settings = null, System.Action atMainMenu = null)
	{
		StartRace(mode, settings, atMainMenu);
		// The intro and countdown take several seconds, hence the 15-second limit; on return the
		// car answers to input.
		Fresh.RunUntil(() => State == GameState.GameRunning, 15);
	}

	static GameState State
	{
		get { return GameController.GetInstance().GameCurrentState; }
	}

	static carController Car
	{
		get { return GameController.GetInstance().GetPlayer(); }
	}

	static ComboController Combo
	{
		get { return HUDController.GetInstance().ComboController; }
	}

	static GameObject Hud(string path)
	{
		// Looks the HUD root up by name on each call, so it finds the HUD after a scene reload; if
		// the HUD is not there yet, Find returns null and the .transform access throws.
		return GameObject.Find(HUD).transform.Find(path).gameObject;
	}

	static string Text(string path)
	{
		// Reads the SpriteText's logical text, the value the game set, not the wrapped form the
		// TextMesh draws.
		return Hud(path).GetComponent<SpriteText>().Text;
	}

	static void Hold(KeyCode key, float seconds)
	{
		// Only this key is released at the end; keys held elsewhere stay down, which Drift relies
		// on to keep the throttle pressed.
		EngineHost.HoldKey(key, true);
		EngineHost.Seconds(seconds);
		EngineHost.HoldKey(key, false);
	}

	// The first arrow press makes the keyboard the controller in use; then up to speed (about 45 mph).
	internal static void DriveOff()
	{
		EngineHost.PressKey(KeyCode.UpArrow);
		// The three frames let the controller switch take effect before the two-second hold.
		EngineHost.Frames(3);
		Hold(KeyCode.UpArrow, 2f);
	}

	// At full throttle, a drift to the right (handbrake and full lock, then full lock alone), then
	// one to the left, which brings the car back along the road (or the other way round).
	internal static void Drift(KeyCode first = KeyCode.RightArrow, KeyCode then = KeyCode.LeftArrow)
	{
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		EngineHost.HoldKey(first, true);
		// The handbrake is held for 0.3 s while at full lock, then the lock alone stays on for
		// another 0.5 s.
		Hold(KeyCode.Space, 0.3f);
		EngineHost.Seconds(0.5f);
		EngineHost.HoldKey(first, false);
		// 0.8 s of opposite lock with the throttle still down; the throttle is released only after
		// it, so the car coasts once Drift returns.
		Hold(then, 0.8f);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
	}

	[Fact]
	public void TheRaceStartsWithTheIntroAndTheCountdownThenTheTimerCountsDown()
	{
		StartRace();
		List<GameState> states = new List<GameState>();
		List<string> countdown = new List<string>();
		Fresh.RunUntil(() =>
		{
			// A state is added only when it differs from the last one, so the list holds the
			// transitions, not one entry per frame.
			if (states.Count == 0 || states[states.Count - 1] != State)
			{
				states.Add(State);
			}
			// The && stops before Combo is read until the HUD reports isInit; the countdown shows
			// on the drift label, and each new text is added once.
			if (HUDController.GetInstance().isInit && Combo.TxtDrift.gameObject.activeInHierarchy && (countdown.Count == 0 || countdown[countdown.Count - 1] != Combo.TxtDrift.Text))
			{
				countdown.Add(Combo.TxtDrift.Text);
			}
			return State == GameState.GameRunning;
		}, 15);

		// Exactly these five transitions in this order, none skipped or repeated.
		Assert.Equal(new[] { GameState.GameIntro, GameState.GameIntroFade, GameState.GameCountDownFade, GameState.GameCountDown, GameState.GameRunning }, states);
		Assert.Equal(new[] { "count_down3", "count_down2", "count_down1", "count_down0" }, countdown);
		// Under pedal control nothing has been pressed, so the car is still on the start position.
		Assert.Equal(Car.transform.position, GameObject.Find("startposition_1").transform.position);
		// The timer starts at two minutes and runs with simulated time: 10 seconds later it reads
		// 1:50.
		Assert.Equal("2:00", Text("HUD_TEXTS/TEXT_TIMER"));
		EngineHost.Seconds(10f);
		Assert.Equal("1:50", Text("HUD_TEXTS/TEXT_TIMER"));
	}

	[Fact]
	public void TheKeyboardDrivesTheCarAndTheHudShowsSpeedProgressAndSlideAngle()
	{
		// Kilometres per hour, so the speed label below is checked against MySpeed passed through
		// MileToKm.
		StartRunning(ePlayMode.playmode_career, () => GAME_SETTINGS.UnitType = eSpeedUnit.kph);
		DriveOff();
		Assert.True(Car.transform.position.z > 30f);
		Assert.Equal(Mathf.RoundToInt(GameUtil.MileToKm(Car.MySpeed)).ToString(), Text("HUD_TEXTS/TEXT_SPEED"));
		// Progress is z as a share of 2000, floored: z = 130 gives 100 × 130 / 2000 = 6.5, shown
		// as 6%.
		Assert.Equal(Mathf.FloorToInt(100f * Car.transform.position.z / 2000f) + "%", Text("HUD_TEXTS/TEXT_PROGRESS"));

		EngineHost.HoldKey(KeyCode.RightArrow, true);
		EngineHost.Seconds(0.5f);
		// Full right lock gives Steer 1, and after half a second the heading has turned between 5
		// and 90 degrees.
		Assert.True(Car.Steer == 1f && Car.transform.eulerAngles.y > 5f && Car.transform.eulerAngles.y < 90f);
		Assert.True(Car.MyAngle < -5f);
		// The slide angle is negative for this right turn; the indicator holds it as its z
		// rotation, which Unity reports in 0 to 360, so 360 is taken off: 352 reads as -8.
		Assert.Equal(Car.MyAngle, Hud("HUD_CARANGLE_INDICATOR").transform.localEulerAngles.z - 360f, 3);
		EngineHost.HoldKey(KeyCode.RightArrow, false);

		// Two seconds of braking take the speed under 25.
		Hold(KeyCode.DownArrow, 2f);
		Assert.True(Car.MySpeed < 25f);
	}

	// The stage 1 of each top speed upgrade, bought on the upgrade screen with the game's cash.
	static void BuyTopSpeedStages()
	{
		GAME_SETTINGS.ShowUpgradeTip = 1;
		GAME_SETTINGS.ShowUnlockTip = 1;
		PopUpController.INSTANCE.StartCoroutine(PopUpController.INSTANCE.LoadLevelByName(eGameState.gamestate_perfmods));
		Fresh.WaitForScreen<RRVehicleUpgradeController>("upgrade_vehicle");
		string[] stages = { "UIEnginePanel/2_EXHAUST", "UIEnginePanel/3_ECU_MODULE", "UIDrivetrainPanel/2_LUBRICANTS", "UIDrivetrainPanel/3_TRANSMISSION" };
		foreach (string stage in stages)
		{
			// The path's prefix picks the engine or drivetrain tab, then the stage button is
			// tapped and the purchase is confirmed with Yes.
			Fresh.Tap(stage.StartsWith("UIEngine") ? "UIEngineBtn" : "UIDrivetrainBtn");
			Fresh.Tap(stage + "/STAGE_1/STAGE");
			Fresh.Tap("UIPopupPanel/UIButtonLayer/UIYesBtn");
		}
		// From 5000 starting cash, two stages at 500 and two at 400 leave 3200.
		Assert.Equal(5000 - 2 * 500 - 2 * 400, GameManager.Instance.Player.Money);
	}

	[Fact]
	public void TheCarRacesOnItsFiguresAndTheStagesBoughtRaiseItsTopSpeed()
	{
		int[] topSpeeds = new int[2];
		for (int i = 0; i < 2; i++)
		{
			// Two fresh races: the first with the car as it starts, the second after the stages
			// are bought from the main menu.
			StartRunning(ePlayMode.playmode_career, null, i == 0 ? null : BuyTopSpeedStages);
			DriveOff();
			// Fifteen more seconds at full throttle let the car reach the top speed it records in
			// topSpeed.
			Hold(KeyCode.UpArrow, 15f);
			topSpeeds[i] = Car.topSpeed;
		}
		// On no figures every car topped out at 30 m/s (108 km/h).
		Assert.True(topSpeeds[0] > 108);
		Assert.True(topSpeeds[1] > topSpeeds[0]);
	}

	[Fact]
	public void APluggedInGamepadDrivesTheCarWithItsButtonAndStick()
	{
		// The Windows player is set before the menu loads; the pad is only plugged in once the
		// race runs, and the input must switch to it within 5 seconds.
		StartRunning(ePlayMode.playmode_career, () => EngineHost.SetDevice(RuntimePlatform.WindowsPlayer, "PC"));
		EngineHost.SetJoystickNames(new[] { "Gamepad" });
		Fresh.RunUntil(() => RRInput.Instance.CurrentController.Type() == eControllerType.Joystick, 5);
		EngineHost.HoldKey(KeyCode.JoystickButton0, true);
		// Button 0 is held as the throttle, and a 0.6 stick deflection comes through as Steer 0.6
		// unchanged.
		EngineHost.SetAxis("Horizontal", 0.6f);
		EngineHost.Seconds(1.5f);
		Assert.Equal(0.6f, Car.Steer, 3);
		Assert.True(Car.MySpeed > 10f && Car.transform.position.x > 0.5f);
	}

	[Fact]
	public void TiltOrTheOnScreenWheelAndPedalsDriveTheCarAsTheSettingsChoose()
	{
		// Tilt steering and automatic acceleration: the car goes off by itself and turns with the device.
		StartRunning(ePlayMode.playmode_career, () => GAME_SETTINGS.ControlType = eControlType.autoaccel);
		// A sideways tilt of 0.3 comes through as Steer 0.6.
		EngineHost.SetAcceleration(new Vector3(0.3f, 0f, -1f));
		EngineHost.Seconds(1f);
		Assert.Equal(0.6f, Car.Steer, 3);
		Assert.True(Car.MySpeed > 20f && Car.transform.position.x > 1f);

		// The on-screen wheel and pedals: nothing moves until the gas pedal is touched.
		StartRunning(ePlayMode.playmode_career, () => GAME_SETTINGS.SteeringType = eSteeringType.virtual_wheel);
		EngineHost.Seconds(1f);
		Assert.Equal(0f, Car.MySpeed);
		// Finger 0 at 90% of the width and 20% of the height lands on the gas pedal.
		EngineHost.Touch(0, 0.9f * Screen.width, 0.2f * Screen.height);
		EngineHost.Seconds(2f);
		Assert.True(Car.MySpeed > 20f);
		// A second finger on the left of the screen turns the wheel, steering over 0.5 while the
		// pedal finger stays down.
		EngineHost.Touch(1, 0.3f * Screen.width, 0.2f * Screen.height);
		EngineHost.Seconds(0.5f);
		Assert.True(Car.Steer > 0.5f && Car.transform.position.x > 0.5f);
		// Lifting that finger brings the steering back to 0 within three frames.
		EngineHost.Lift(1);
		EngineHost.Frames(3);
		Assert.Equal(0f, Car.Steer);
	}

	[Fact]
	public void AHeldSlideScoresAComboAndACollisionLosesTheComboUnderWay()
	{
		StartRunning();
		DriveOff();
		Drift();
		// While sliding, the combo shows a x2 multiplier, but nothing is banked: TotalPoints stays
		// 0 until the combo ends.
		Assert.True(Hud("HUD_COMBO/TEXT_DRIFT").activeInHierarchy);
		Assert.EndsWith(" x2", Text("HUD_COMBO/TEXT_COMBO_POINTS"));
		Assert.Equal(0, Combo.TotalPoints);
		// Out of the slide, the combo waits for the next drift showing the points it will bank.
		Fresh.RunUntil(() => Mathf.Abs(Car.MyAngle) < 15f, 2);
		// One frame after the angle falls under 15 degrees, so the label has taken its waiting
		// value.
		EngineHost.Frame();
		string waiting = Text("HUD_COMBO/TEXT_COMBO_POINTS");
		EngineHost.Seconds(2.5f);
		Assert.Equal(waiting, Text("HUD_COMBO/TEXT_COMBO_POINTS"));
		long points = Combo.TotalPoints;
		Assert.True(points > 0);
		// The one combo so far is both the total and the best.
		Assert.Equal(points, Combo.BestCombo);
		Assert.True(Combo.LongestDrift > 0.5f);
		// N0 groups thousands in the current culture: 12345 reads 12,345 in an English-style
		// culture.
		Assert.Equal(points.ToString("N0"), Text("HUD_TEXTS/TEXT_TOTAL_SCORE"));

		// The next drift ends in the wall along the road's right edge: the car stops, damaged by the
		// impact's speed.
		Hold(KeyCode.UpArrow, 1f);
		Drift();
		EngineHost.Seconds(2.5f);
		// The combo under way at the impact is lost; the total keeps only the first combo's
		// points.
		Assert.Equal(points, Combo.TotalPoints);
		Assert.Equal("wall_0001_col", Car.lastCollider.name);
		Assert.True(Car.v3ImpactVelocity.magnitude > 10f && Car.MySpeed == 0f);
		// Damage is 0.004 per unit of impact speed: an impact at 20 gives 0.08.
		Assert.Equal(Car.v3ImpactVelocity.magnitude * 0.004f, Car.Damage, 3);
		Assert.False(Hud("HUD_COMBO/TEXT_DRIFT").activeInHierarchy);
	}

	static bool PauseMenuShown
	{
		// The pause menu object must exist for this lookup; only PAUSE_ROOT's own active flag
		// tells whether the menu shows.
		get { return GameObject.Find("HUD_PAUSE_MENU_1280(Clone)").transform.Find("PAUSE_ROOT").gameObject.activeSelf; }
	}

	static void Tap(string path)
	{
		// Two frames after each tap, so the asserts see the pause state and the menu after the
		// tap.
		Fresh.Tap(path, frames: 2);
	}

	[Fact]
	public void ThePauseButtonEscapeOrLosingFocusPauseTheRaceAndTheMenuResumesChangesCameraOrQuits()
	{
		StartRunning();
		DriveOff();
		Tap("HUD_PAUSE_BG");
		Assert.Equal(GameState.GamePaused, State);
		Assert.True(PauseMenuShown);
		string time = Text("HUD_TEXTS/TEXT_TIMER");
		Vector3 position = Car.transform.position;
		// Over 3 paused seconds neither the timer nor the car moves.
		EngineHost.Seconds(3f);
		Assert.Equal(time, Text("HUD_TEXTS/TEXT_TIMER"));
		Assert.Equal(position, Car.transform.position);
		Tap("UIResumeBtn");
		Assert.Equal(GameState.GameRunning, State);
		Assert.False(PauseMenuShown);
		EngineHost.Seconds(2f);
		Assert.NotEqual(time, Text("HUD_TEXTS/TEXT_TIMER"));

		// Escape toggles: the first press pauses, the second resumes and hides the menu.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frames(3);
		Assert.Equal(GameState.GamePaused, State);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frames(3);
		Assert.Equal(GameState.GameRunning, State);
		Assert.False(PauseMenuShown);

		// Losing and regaining the focus leaves the race paused with the menu shown; it does not
		// resume on its own.
		EngineHost.SetFocus(false);
		EngineHost.Frames(2);
		EngineHost.SetFocus(true);
		EngineHost.Frames(2);
		Assert.Equal(GameState.GamePaused, State);
		Assert.True(PauseMenuShown);

		eCameraMode camera = GAME_SETTINGS.CameraMode;
		Tap("UICameraBtn");
		// The camera button steps through four modes and wraps: mode 3 goes to 0.
		Assert.Equal((eCameraMode)(((int)camera + 1) % 4), GAME_SETTINGS.CameraMode);
		Tap("UIQuitBtn");
		// Quit asks first; the right button confirms and the main menu loads.
		Tap("UIRightBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 5);
		// After leaving from the pause menu, Time.timeScale is back at 2 on the main menu.
		Assert.Equal(2f, Time.timeScale);
	}

	[Fact]
	public void InPracticeTheAchievementsPanelShowsTheTracksAchievementsDoneOrNotWhileTheRaceWaits()
	{
		// 0x5 is binary 101, so flags 0 and 2 are set and rows 1 and 3 show ON.
		StartRunning(ePlayMode.playmode_practice, () => PlayerPrefsExt.SetInt("ACHIEVEMENT_" + eTrack.japan1, 0x5));
		Assert.False(Hud("ACHIEVEMENT/UIAchievementLayer").activeSelf);
		// The help button opens the panel and pauses the race.
		Tap("HelpBtnLeft");
		Assert.Equal(GameState.GamePaused, State);
		Assert.True(Hud("ACHIEVEMENT/UIAchievementLayer").activeSelf);
		string[] states = new string[5];
		for (int i = 0; i < 5; i++)
		{
			Transform row = Hud("ACHIEVEMENT/UIAchievementLayer/UIAchievements/" + (i + 1)).transform;
			// Each row's description is its text key, numbered from 1.
			Assert.Equal("achievement" + (i + 1) + "_text", row.Find("DESC").GetComponent<SpriteText>().Text);
			states[i] = row.Find("TOGGLE").GetComponent<UIStateToggleBtn>().StateName;
		}
		Assert.Equal(new[] { "ON", "OFF", "ON", "OFF", "OFF" }, states);
		// Closing the panel resumes the race.
		Tap("UICloseBtn");
		Assert.Equal(GameState.GameRunning, State);
		Assert.False(Hud("ACHIEVEMENT/UIAchievementLayer").activeSelf);
	}

	[Fact]
	public void AtTimeUpTheSessionIsFilledTheReplayPlaysAndAKeySkipsToTheResults()
	{
		StartRunning();
		DriveOff();
		Drift();
		EngineHost.Seconds(2.5f);
		// Into the wall, then backing away from it.
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Hold(KeyCode.RightArrow, 2f);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		Hold(KeyCode.DownArrow, 4f);
		// Waits out the rest of the two-minute race, up to 125 seconds.
		Fresh.RunUntil(() => State == GameState.GameFinished, 125);
		Assert.Equal("0:00", Text("HUD_TEXTS/TEXT_TIMER"));
		Assert.True(ksConstManager.Session.IS_TIME_UP);
		Assert.Equal(0, ksConstManager.Session.STAT.TIME_LEFT);
		// At time-up no time is left and the race time is the whole 120 seconds.
		Assert.Equal(120, ksConstManager.Session.STAT.RACE_TIME);
		Assert.True(Car.Damage > 0.01f);
		// Stored damage is the fraction times 100, truncated: 0.0347 stores 3.
		Assert.Equal((int)(Car.Damage * 100), ksConstManager.Session.STAT.VEHCLE_DMG);
		Assert.True(ksConstManager.Session.STAT.BEST_COMBO > 0 && ksConstManager.Session.STAT.BEST_COMBO == Combo.BestCombo);
		Assert.True(ksConstManager.Session.STAT.LONGEST_DRIFT > 0 && ksConstManager.Session.STAT.TOTAL_DRIFT_LEN >= ksConstManager.Session.STAT.LONGEST_DRIFT);
		Assert.Equal(Car.topSpeed, ksConstManager.Session.STAT.TOP_SPEED);
		Assert.True(Car.topSpeed > 40);
		// A race that ran out of time records neither a total score nor a cash gain.
		Assert.Equal(0, ksConstManager.Session.RECORD.TOTAL_SCORE);
		Assert.Equal(0, ksConstManager.Session.RECORD.GAIN);

		Fresh.RunUntil(() => State == GameState.GameReplay, 10);
		// After the finish the replay starts; the car's recorder plays, and the car moves under
		// it.
		Assert.Equal(eRecorderState.state_playing, Car.recRef.State);
		Vector3 start = Car.transform.position;
		EngineHost.Seconds(2f);
		Assert.NotEqual(start, Car.transform.position);
		Assert.Equal(GameState.GameReplay, State);
		// Space skips the rest of the replay to the results scene.
		EngineHost.PressKey(KeyCode.Space);
		Fresh.RunUntil(() => Application.loadedLevelName == "race_results", 5);
	}

	// Passing the last checkpoint finishes the race: the points, the bonus for the time left and the
	// cash are recorded, and the replay runs to its end and on to the results. Practice, with no race
	// time, goes to the results without a replay.
	[Fact]
	public void TheFinishRecordsTheTimeBonusAndPracticeGoesToTheResultsWithoutAReplay()
	{
		StartRunning();
		DriveOff();
		Drift();
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		// With the throttle held, the car passes the last checkpoint well before the time runs
		// out.
		Fresh.RunUntil(() => State == GameState.GameFinished, 60);
		Assert.False(ksConstManager.Session.IS_TIME_UP);
		int timeLeft = ksConstManager.Session.STAT.TIME_LEFT;
		// Time left plus race time make up the 120 seconds.
		Assert.True(timeLeft > 30 && timeLeft + ksConstManager.Session.STAT.RACE_TIME == 120);
		Assert.True(Combo.TotalPoints > 0);
		Assert.Equal(Combo.TotalPoints, ksConstManager.Session.RECORD.RACE_RESULT);
		// The total adds 500 for each second left: 3000 points with 40 seconds left give 23000.
		Assert.Equal(Combo.TotalPoints + timeLeft * 500, ksConstManager.Session.RECORD.TOTAL_SCORE);
		// The cash gain is the total × 1000 / 100000, truncated, at least 100: 23000 gives 230,
		// and 5000 gives 50, raised to 100.
		Assert.Equal(Mathf.Max(100, (int)(ksConstManager.Session.RECORD.TOTAL_SCORE * 1000 / 100000f)), ksConstManager.Session.RECORD.GAIN);
		Fresh.RunUntil(() => State == GameState.GameReplay, 10);
		// With no key pressed, the replay plays to its end and goes on to the results.
		Fresh.RunUntil(() => Application.loadedLevelName == "race_results", 60);

		// Practice with automatic acceleration: the car drives off on its own, with no input.
		StartRunning(ePlayMode.playmode_practice, () => GAME_SETTINGS.ControlType = eControlType.autoaccel);
		bool replayed = false;
		Fresh.RunUntil(() =>
		{
			// GameController is null once the track unloads, hence the check; the flag remembers
			// whether the replay state was ever seen.
			replayed |= GameController.GetInstance() != null && State == GameState.GameReplay;
			return Application.loadedLevelName == "race_results";
		}, 90);
		Assert.False(replayed);
		Assert.True(ksConstManager.Session.STAT.RACE_TIME > 20);
	}

	// Off the road to the left after the first checkpoint, the car is put back at the nearest spawn
	// point, behind that checkpoint: back on the road, it drives on.
	[Fact]
	public void LeavingTheTrackCountsOnceAndPutsTheCarBackAndTheWrongWayBreaksTheCombo()
	{
		StartRunning();
		DriveOff();
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => Car.transform.position.z > 260f, 5);
		Hold(KeyCode.LeftArrow, 1.2f);
		// Steers left until x is under -40, well off the road.
		Fresh.RunUntil(() => Car.transform.position.x < -40f, 5);
		EngineHost.Frames(2);
		// Two frames after leaving the road, it has been counted once.
		Assert.Equal(1, Car.offtrackCount);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		// The respawn shows as x back at exactly 0, and the spawn point lies at z 0.
		Fresh.RunUntil(() => Car.transform.position.x == 0f, 8);
		Assert.Equal(0f, Car.transform.position.z);
		Hold(KeyCode.UpArrow, 12f);
		Assert.True(Car.transform.position.z > 500f);
		Assert.Equal(Mathf.FloorToInt(100f * Car.transform.position.z / 2000f) + "%", Text("HUD_TEXTS/TEXT_PROGRESS"));
		// Twelve more seconds of driving, and the leaving is still counted once.
		Assert.Equal(1, Car.offtrackCount);

		// A combo under way, then backing: the wrong way breaks it.
		Drift();
		// Two seconds in reverse after the drift; the combo's points are lost, and the off-track
		// count is unchanged.
		Hold(KeyCode.DownArrow, 2f);
		EngineHost.Seconds(2.5f);
		Assert.Equal(0, Combo.TotalPoints);
		Assert.Equal(1, Car.offtrackCount);
	}
}
