/*
 * Runs the track selection screen inside the live game and checks what it shows and what it
 * changes. Open launches fresh, reaches the main menu, lets the caller write settings or saves,
 * then loads select_course through the game's loader. Screen, Text, Hidden, Course and Detail all
 * look up widgets by path under the same cloned screen root, so they only work while that screen
 * is loaded. Taps, swipes and the back key let the engine run real frames before anything is
 * asserted. Purchases are checked on screen and again after a relaunch on the saves folder that
 * Open returns.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TrackSelectionTests
{
	/// <summary>
	/// Scene name of the track selection. Tests also compare Application.loadedLevelName with it to
	/// prove that closing a panel or popup did not leave the screen.
	/// </summary>
	const string SELECT_COURSE = "select_course";

	// From the main menu to the track selection in the given mode, loaded as the game's screens
	// load a scene (through LevelLoading); setUp runs on the menu first. Returns the saves folder.
	static string Open(ePlayMode mode = ePlayMode.playmode_career, Action setUp = null)
	{
		// Launch returns the saves folder; Open hands it back so a test can relaunch on the same
		// saves and check what was persisted.
		string saves = Fresh.Launch();
		Fresh.StartToMainMenu();
		// Written before the scene loads, so the screen finds the tip flag already set when it
		// starts.
		GAME_SETTINGS.ShowTrackTip = 1;
		// The mode must be set before the load, because the screen builds its track list from it:
		// career opens on the first career track, practice on the parking lot.
		GameManager.Instance.PlayMode = mode;
		if (setUp != null)
		{
			// setUp runs with the menu up but before the load, so any medals, scores, unlocks or
			// settings it writes are what the screen reads when it starts.
			setUp();
		}
		Load(SELECT_COURSE);
		// isInit turns true once the controller has set itself up; the one-second limit fails the
		// test if that never happens.
		Fresh.RunUntil(() => UnityEngine.Object.FindObjectOfType<RRTrackSelectionController>().isInit, 1);
		// One more second lets the screen's opening transitions finish before any tap or read.
		EngineHost.Seconds(1);
		return saves;
	}

	static void Load(string scene)
	{
		// The coroutine runs on LevelLoading's own instance, the path the game's screens use to
		// change scene; RunUntil then waits up to three seconds for the new scene name.
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(scene));
		Fresh.RunUntil(() => Application.loadedLevelName == scene, 3);
	}

	static void Tap(string name, bool wanted = true)
	{
		// Passes wanted through, so a caller can expect a tap to be refused, such as Continue on a
		// locked track, with a one-second wait.
		Fresh.Tap(name, wanted, 1);
	}

	static Transform Screen(string path)
	{
		// GameObject.Find returns null when the screen is not loaded, so every helper built on
		// this throws outside select_course.
		return GameObject.Find("SELECT_COURSE_1280(Clone)").transform.Find(path);
	}

	static string Text(string path)
	{
		// Returns the text whether or not the label is visible; callers check visibility
		// separately through Hidden or activeSelf.
		return Screen(path).GetComponent<SpriteText>().Text;
	}

	static bool Hidden(string path)
	{
		return Screen(path).GetComponent<UIButton>().IsHidden();
	}

	static string Course()
	{
		// Holds the track name and country in capitals, such as HARUNA PASS, JAPAN, which tests
		// use to tell which track is shown.
		return Text("UISelectCourseLayer/UICourseName");
	}

	static string Detail(string row)
	{
		// Rows carry an ordinal prefix, from 1_LENGTH to 5_ALTITUDE; VALUE holds the number and
		// unit key, such as 1.7 detail_length_miles when mph is chosen.
		return Text("UIInfoLayer/UIDetails/UITextLayer/" + row + "/VALUE");
	}

	// A finger across the track's picture, dx pixels in one frame.
	static void Swipe(float dx)
	{
		// Touch down at the centre of the 1280 by 720 layout, then move by dx after one frame,
		// then lift.
		EngineHost.Touch(0, 640f, 360f);
		EngineHost.Frame();
		EngineHost.Touch(0, 640f + dx, 360f);
		EngineHost.Lift(0);
		// Two frames give the screen time to react to the release before the caller reads the
		// course name.
		EngineHost.Frames(2);
	}

	// The device's back key (Escape on the keyboard).
	static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		// One second lets the panel close or the scene change begin before the caller checks.
		EngineHost.Seconds(1);
	}

	// The language tables are absent (a text is its key); a key gets its line here where the
	// values formatted into it are to be seen.
	static void SetText(string key, string text)
	{
		// Called once before the reflection so that Language has run its lookup at least once; the
		// write below then adds or replaces the key's entry in the private static s_table.
		Language.Get(string.Empty);
		((Dictionary<string, string>)typeof(Language).GetField("s_table", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[key] = text;
	}

	// The achievements done on a track, one bit each, as the race saves them.
	static void SetAchievementsDone(eTrack track, int bits)
	{
		// The key is ACHIEVEMENT_ followed by the enum name, such as ACHIEVEMENT_japan1. Bit 0 is
		// the first achievement, so 0x15 (binary 10101) marks the first, third and fifth as done.
		PlayerPrefsExt.SetInt("ACHIEVEMENT_" + track, bits);
	}

	[Fact]
	public void ArrowsAndSwipesBrowseTheTracksWithTheirDetailsAndLockState()
	{
		// mph is chosen before the load, so length reads in miles and altitude in feet.
		Open(ePlayMode.playmode_career, () => GAME_SETTINGS.UnitType = eSpeedUnit.mph);
		// The career opens on the first track, which is unlocked: Continue is shown, while
		// Purchase and the lock banner are hidden.
		Assert.Equal("HARUNA PASS, JAPAN", Course());
		Assert.Equal("JAPAN", Screen("UISelectCourseLayer/UICountryFlag").GetComponent<UIStateToggleBtn>().StateName);
		Assert.Equal("1.7 detail_length_miles", Detail("1_LENGTH"));
		Assert.Equal("14", Detail("2_NUMBER_OF"));
		Assert.Equal("detail_easy", Detail("3_DIFFICULTY"));
		Assert.Equal("detail_day", Detail("4_DRY_TIME"));
		Assert.Equal("3609 mesure_feet", Detail("5_ALTITUDE"));
		Assert.False(Hidden("UICommonLayer/UIBotBar/UIRightArrowBtn"));
		Assert.True(Hidden("UICommonLayer/UIBotBar/UIPurchaseBtn"));
		Assert.True(Hidden("UICommonLayer/UILevelLocaked"));

		// The second track is locked, so Continue and Purchase swap places and the best-result
		// panel shows the lock texts.
		Tap("UIMainRightArrowBtn");
		Assert.Equal("IROHAZAKA, JAPAN", Course());
		Assert.Equal("2.1 detail_length_miles", Detail("1_LENGTH"));
		Assert.True(Hidden("UICommonLayer/UIBotBar/UIRightArrowBtn"));
		Assert.False(Hidden("UICommonLayer/UIBotBar/UIPurchaseBtn"));
		Assert.False(Hidden("UICommonLayer/UILevelLocaked"));
		Assert.Equal("TEXT_LOCKED", Text("UIInfoLayer/UIBestResult/UITitleText"));
		Assert.Equal("TEXT_TRACK_UNLOCK_INFO1", Text("UIInfoLayer/UIBestResult/LOCKED/UIInfoText"));

		// Two lefts from the second track pass the first and wrap around to the last career track.
		Tap("UIMainLeftArrowBtn");
		Tap("UIMainLeftArrowBtn");
		Assert.Equal("SUSTEN PASS, SWITZERLAND", Course());
		Assert.Equal("SWITZERLAND", Screen("UISelectCourseLayer/UICountryFlag").GetComponent<UIStateToggleBtn>().StateName);

		// A negative dx moves forward (Susten to Haruna) and a positive dx moves back; a 5-pixel
		// drag is too short to change track.
		Swipe(-200f);
		Assert.Equal("HARUNA PASS, JAPAN", Course());
		Swipe(200f);
		Assert.Equal("SUSTEN PASS, SWITZERLAND", Course());
		Swipe(-5f);
		Assert.Equal("SUSTEN PASS, SWITZERLAND", Course());
	}

	[Fact]
	public void BestResultShowsTheMedalAndScoreAndThePointsNeededAtTheChosenDifficulty()
	{
		// A silver medal, a best score and hard difficulty are all written before the screen reads
		// them.
		Open(ePlayMode.playmode_career, () =>
		{
			SCORE.SetMedalByTrack(eTrack.japan1, eMedal.silver);
			SCORE.SetBestScoreByTrack(eTrack.japan1, 123456);
			GAME_SETTINGS.GameDifficulty = eGameDifficulty.hard;
		});
		Assert.Equal("SELECTCOURSE_BEST_RESULT", Text("UIInfoLayer/UIBestResult/UITitleText"));
		Assert.True(Screen("UIInfoLayer/UIBestResult/UNLOCKED/UI_MEDAL").gameObject.activeSelf);
		Assert.False(Screen("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL").gameObject.activeSelf);
		Assert.Equal("SILVER", Screen("UIInfoLayer/UIBestResult/UNLOCKED/UI_MEDAL/UIMedals").GetComponent<UIStateToggleBtn>().StateName);
		Assert.Equal("selectcourse_silver_medal", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_MEDAL/UIMedalText"));
		Assert.Equal("123456 text_pts", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_MEDAL/UIPTSText"));

		// The requirements are for hard: gold 187500, silver 125000 and bronze 62500, so gold is
		// three times bronze and silver twice.
		Tap("UIMedalsBtn");
		Assert.False(Hidden("UIPointReqLayer/UICloseBtn"));
		Assert.Equal("187500 TEXT_PTS", Text("UIPointReqLayer/UITextLayer/1_GOLD/VALUE"));
		Assert.Equal("125000 TEXT_PTS", Text("UIPointReqLayer/UITextLayer/2_SILVER/VALUE"));
		Assert.Equal("62500 TEXT_PTS", Text("UIPointReqLayer/UITextLayer/3_BRONZE/VALUE"));
		Tap("UIPointReqLayer/UICloseBtn");
		Assert.True(Hidden("UIPointReqLayer/UICloseBtn"));
	}

	[Fact]
	public void WithoutAMedalTheBestScoreOrNeverCompletedShowsAndPracticeShowsTheParkingLot()
	{
		// A score of 900 without a medal shows the score under TEXT_NOT_QUALIFIED instead of a
		// medal.
		Open(ePlayMode.playmode_career, () => SCORE.SetBestScoreByTrack(eTrack.japan1, 900));
		Assert.False(Screen("UIInfoLayer/UIBestResult/UNLOCKED/UI_MEDAL").gameObject.activeSelf);
		Assert.Equal("TEXT_NOT_QUALIFIED", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL/UIinfoText"));
		Assert.Equal("900 text_pts", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL/UIPTSText"));
		// Track 1 is unlocked after the screen has opened; the arrow then reaches a playable track
		// with no score, which shows the never-completed texts.
		RRTracksManager.UnlockTrack(1);
		Tap("UIMainRightArrowBtn");
		Assert.Equal("TEXT_NEVER_COMPLETED", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL/UIinfoText"));
		Assert.Equal("TEXT_NO_SCORE_AVAILABLE", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL/UIPTSText"));

		// Practice reopens from a fresh launch on the parking lot; the info text, the requirements
		// and the three per-track buttons are hidden, while Continue stays available.
		Open(ePlayMode.playmode_practice);
		Assert.Equal("PARKING LOT, PRACTICE", Course());
		Assert.Equal("PRACTICE", Text("UIInfoLayer/UIBestResult/UITitleText"));
		Assert.Equal("TEXT_PARKING_LOT", Text("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL/UIPracticeText"));
		Assert.False(Screen("UIInfoLayer/UIBestResult/UNLOCKED/UI_NOT_MEDAL/UIinfoText").gameObject.activeSelf);
		Assert.False(Screen("UIInfoLayer/UIBestResult/UNLOCKED/UIRequirementsBtn").gameObject.activeSelf);
		Assert.False(Hidden("UICommonLayer/UIBotBar/UIRightArrowBtn"));
		foreach (string button in new[] { "UIAchievementsBtn", "UIMedalsBtn", "UILeaderboardsBtn" })
		{
			Assert.True(Hidden("UIButtonLayer/" + button));
		}
	}

	[Fact]
	public void AchievementsPanelShowsTheFiveOfTheTrackDoneOrNotAndCloses()
	{
		// With 0x15, achievements 1, 3 and 5 are done, so the toggles read ON for even loop
		// indices 0, 2 and 4.
		Open(ePlayMode.playmode_career, () => SetAchievementsDone(eTrack.japan1, 0x15));
		// Only achievements 3 to 5 take a value, so they get formats that show what the screen
		// puts in (1:30, 150, 10000); 1 and 2 stay as bare keys.
		SetText("achievement3_text", "Finish under {0}");
		SetText("achievement4_text", "Drift {0} m");
		SetText("achievement5_text", "Combo of {0}");
		Tap("UIAchievementsBtn");
		string[] texts = { "achievement1_text", "achievement2_text", "Finish under 1:30", "Drift 150 m", "Combo of 10000" };
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal(texts[i], Text("UIAchievementLayer/UIAchievements/" + (i + 1) + "/DESC"));
			Assert.Equal(i % 2 == 0 ? "ON" : "OFF", Screen("UIAchievementLayer/UIAchievements/" + (i + 1) + "/TOGGLE").GetComponent<UIStateToggleBtn>().StateName);
		}
		Assert.False(Hidden("UIAchievementLayer/UICloseBtn"));

		Tap("UIAchievementLayer/UICloseBtn");
		Assert.True(Hidden("UIAchievementLayer/UICloseBtn"));

		// Back closes the panel first, and only then leaves the screen.
		Tap("UIAchievementsBtn");
		Back();
		Assert.True(Hidden("UIAchievementLayer/UICloseBtn"));
		Assert.Equal(SELECT_COURSE, Application.loadedLevelName);
	}

	[Fact]
	public void BuyingALockedTrackTakesTheCashAndIsSaved()
	{
		// The saves folder is kept for the relaunch at the end of the test.
		string saves = Open();
		Tap("UIMainRightArrowBtn");
		Tap("UIPurchaseBtn");
		Assert.Equal(PopupType.QueryPopUp, PopUpController.INSTANCE.currentPopUp);
		Assert.Equal("TEXT_SPEED_PASS_BODY", Fresh.PopupText("UITextBody"));
		// Starting with 5000 (as the shop test shows), the second track costs 4000, which leaves
		// 1000, shown with a thousands separator.
		Tap("UIRightBtn");
		Assert.Equal(1000, GameManager.Instance.Player.Money);
		Assert.Equal("1,000", Text("UICommonLayer/UITextLayer/PROFILE_INFO/UITextCashValue"));
		Assert.False(Hidden("UICommonLayer/UIBotBar/UIRightArrowBtn"));
		Assert.True(Hidden("UICommonLayer/UIBotBar/UIPurchaseBtn"));
		// The bought track becomes the current one, index 1, and Continue replaces Purchase.
		Assert.Equal(1, RRTracksManager.GetCurrentTrackIndex());

		// After a quit and relaunch on the same saves, track 1 is still unlocked, track 2 is still
		// locked and the cash is unchanged, so all three were persisted.
		Application.Quit();
		Fresh.Relaunch(saves);
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		Assert.False(RRTracksManager.IsTrackLocked(1));
		Assert.True(RRTracksManager.IsTrackLocked(2));
		Assert.Equal(1000, GameManager.Instance.Player.Money);
	}

	[Fact]
	public void TooLittleCashLeadsToTheShopAndBackToTheSameTrack()
	{
		Open();
		Tap("UIMainRightArrowBtn");
		Tap("UIMainRightArrowBtn");
		Tap("UIPurchaseBtn");
		// The third track costs 8000, more than the 5000 held; the price text keeps its leading
		// space.
		Assert.Equal(" $8,000", GameObject.Find("POPUPS_1280(Clone)").transform.Find("UIRoot/UITextTrack/UITextPrice").GetComponent<SpriteText>().Text);
		// Accepting leads to the shop instead of buying, so both the cash and the lock are
		// unchanged.
		Tap("UIRightBtn");
		Assert.Equal("shop", Application.loadedLevelName);
		Assert.Equal(5000, GameManager.Instance.Player.Money);
		Assert.True(RRTracksManager.IsTrackLocked(2));

		// Reloading the selection brings back the track that was shown, HAKONE, not the first
		// track.
		Load(SELECT_COURSE);
		EngineHost.Seconds(1);
		Assert.Equal("HAKONE TURNPIKE, JAPAN", Course());
	}

	[Fact]
	public void PremiumTracksTellTheirCostOrAskToBuyTheCircuit()
	{
		Open();
		// The premium cost text takes the price as a formatted value, so a format is given to make
		// it visible.
		SetText("underground_premium_track_cost", "Costs {0}");
		// Four lefts from the first track wrap around to TWIN PEAKS, the premium track checked as
		// index 8 below.
		for (int i = 0; i < 4; i++)
		{
			Tap("UIMainLeftArrowBtn");
		}
		Assert.Equal("TWIN PEAKS, SAN FRANCISCO", Course());
		Assert.Equal("Costs $40,000", Text("UIInfoLayer/UIBestResult/LOCKED/UITextCost"));
		Assert.Equal("TEXT_TRACK_UNLOCK_INFO2", Text("UIInfoLayer/UIBestResult/LOCKED/UIInfoText"));

		// Exactly 40000 makes the purchase affordable; the query asks to buy the circuit instead
		// of the single track, and the cash drops to 0.
		GameManager.Instance.Player.Money = 40000;
		Tap("UIPurchaseBtn");
		Assert.Equal("TEXT_BUY_CIRCUIT", Fresh.PopupText("UITextBody"));
		Tap("UIRightBtn");
		Assert.Equal(0, GameManager.Instance.Player.Money);
		Assert.False(RRTracksManager.IsTrackLocked(8));
	}

	[Fact]
	public void LiteVersionBrowsesOnlyTheFirstThreeTracksAndThePracticeLot()
	{
		// APP_TYPE is set in setUp so the screen applies the lite limits as it loads.
		Open(ePlayMode.playmode_career, () => ksConstManager.APP_TYPE = eAppType.lite);
		List<string> seen = new List<string>();
		// In the career, three rights from Haruna go Irohazaka, Hakone and back to Haruna, so only
		// three tracks cycle; one left returns to Hakone.
		for (int i = 0; i < 3; i++)
		{
			Tap("UIMainRightArrowBtn");
			seen.Add(Course());
		}
		Tap("UIMainLeftArrowBtn");
		seen.Add(Course());
		Assert.Equal(new[] { "IROHAZAKA, JAPAN", "HAKONE TURNPIKE, JAPAN", "HARUNA PASS, JAPAN", "HAKONE TURNPIKE, JAPAN" }, seen);

		// In practice the same three tracks and the parking lot cycle, starting from the lot.
		Open(ePlayMode.playmode_practice, () => ksConstManager.APP_TYPE = eAppType.lite);
		seen.Clear();
		for (int i = 0; i < 4; i++)
		{
			Tap("UIMainRightArrowBtn");
			seen.Add(Course());
		}
		Assert.Equal(new[] { "HARUNA PASS, JAPAN", "IROHAZAKA, JAPAN", "HAKONE TURNPIKE, JAPAN", "PARKING LOT, PRACTICE" }, seen);
	}

	[Fact]
	public void TrackWithFourAchievementsUnlocksAndTheTrackARaceUnlockedOpensFirst()
	{
		// Four achievements (0x0F) are done on canyon1; track 2 is unlocked and recorded as the
		// last unlocked, so the screen opens on it.
		Open(ePlayMode.playmode_career, () =>
		{
			SetAchievementsDone(eTrack.canyon1, 0x0F);
			RRTracksManager.UnlockTrack(2);
			GAME_SETTINGS.LastUnlockedTrack = 2;
		});
		Assert.Equal("HAKONE TURNPIKE, JAPAN", Course());
		Assert.Equal(2, RRTracksManager.GetCurrentTrackIndex());
		Assert.False(RRTracksManager.HasAnyUnlockedTrack());

		// The next track, RED ROCK ROAD at index 3, is open because of the four achievements on
		// canyon1, and it becomes the current track.
		Tap("UIMainRightArrowBtn");
		Assert.Equal("RED ROCK ROAD, USA", Course());
		Assert.False(RRTracksManager.IsTrackLocked(3));
		Assert.Equal(3, RRTracksManager.GetCurrentTrackIndex());
		// Index 4 stays locked and the current index stays 3, so Continue is refused.
		Tap("UIMainRightArrowBtn");
		Assert.True(RRTracksManager.IsTrackLocked(4));
		Assert.Equal(3, RRTracksManager.GetCurrentTrackIndex());
		Tap("UIRightArrowBtn", false);
	}

	[Fact]
	public void ContinueResetsTheSessionAndLoadsTheTrackSceneInTheChosenMode()
	{
		Open();
		// The slow Android class makes Continue load the low-resolution scene, track_1_lowres.
		ksConstManager.DEVICE_CLASS = eDeviceClassDMO.AndroidSlowDevice;
		// VALID is cleared first so the assertion proves that Continue sets it.
		ksConstManager.Session.VALID = false;
		Tap("UIRightArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == "track_1_lowres", 3);
		Assert.True(ksConstManager.Session.VALID);
		Assert.Equal(eTrack.japan1, ksConstManager.TRACK_TYPE);
		Assert.Equal(GameManager.Instance.Player.GetCurrentCar(), ksConstManager.CAR_TYPE);
		// CAR_STAGE is the current car's body kit cast to eCarStage.
		Assert.Equal((eCarStage)CAR_CUSTOMIZATION.GetCarCostume(ksConstManager.CAR_TYPE).bodyKit, ksConstManager.CAR_STAGE);
		Assert.Equal(ePlayMode.playmode_career, GameManager.Instance.PlayMode);
		Assert.Equal(eGameState.gamestate_track_1, GameManager.Instance.GameState);

		// Practice on the parking lot loads track_13 and keeps the practice mode.
		Open(ePlayMode.playmode_practice);
		Tap("UIRightArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == "track_13", 3);
		Assert.Equal(eTrack.parking, ksConstManager.TRACK_TYPE);
		Assert.Equal(ePlayMode.playmode_practice, GameManager.Instance.PlayMode);
	}

	[Fact]
	public void BackGoesToVehicleSelectionAndLeaderboardsOpenOnTheTrack()
	{
		Open();
		Tap("UIMainRightArrowBtn");
		// The leaderboards open on the second track, the one shown when the button is tapped.
		Tap("UILeaderboardsBtn");
		Fresh.WaitForScreen<RRLeaderboardsController>("leaderboards");
		// The leaderboards open on the board of the track shown (the second).
		Assert.Equal(RRTracksManager.GetTrackName(RRTracksManager.GetTrackUnlockOrder(1), true).ToUpper(),
			GameObject.Find("LEADERBOARDS_1280(Clone)").transform.Find("UIScoreLayer/_OnlineLBInfo/VALUE_MM").GetComponent<SpriteText>().Text);

		// With the purchase query open, Back closes only the popup and stays on select_course; the
		// bottom bar's left arrow then goes to the vehicle selection.
		Open();
		Tap("UIMainRightArrowBtn");
		Tap("UIPurchaseBtn");
		Back();
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal(SELECT_COURSE, Application.loadedLevelName);
		Tap("UICommonLayer/UIBotBar/UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == "select_vehicle", 3);
	}
}
