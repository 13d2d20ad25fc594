/*
 * Drives the race results scene: each test starts a fresh player on the main menu with Start,
 * fakes a finished race with Finish by filling the shared ksConstManager.Session stats and records
 * and loading the results scene, then waits for the payout with Paid and answers the popups by
 * tapping buttons found by path. Screen, Text and Shown read the results prefab's hierarchy, while
 * Popup and CloseAll read the popup prefab. The session's VALID flag is set by Finish and goes
 * false once the screen has paid, and most waits key on that. Tests check what the screen shows,
 * the player's money, and what SCORE, UNLOCKING, RRTracksManager and GAME_SETTINGS keep.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class RaceResultTests
{
	/// <summary>
	/// Scene that Finish loads and then waits for as the loaded level.
	/// </summary>
	const string RESULTS = "race_results";
	/// <summary>
	/// The info popups' close button sits under UIButtonLayer and the medal popup's under
	/// UIPopupLayer; both share the button name, so the layer picks which one is tapped.
	/// </summary>
	const string POPUP_CLOSE = "UIButtonLayer/UICloseBtn";
	const string MEDAL_CLOSE = "UIPopupLayer/UICloseBtn";

	// A fresh player (5,000 cash, the day's reward waiting) on the main menu, in the given mode.
	static void Start(ePlayMode mode = ePlayMode.playmode_career)
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		// Set once the main menu is reached; Finish never changes it, so every race faked
		// afterwards in the test runs in this mode.
		GameManager.Instance.PlayMode = mode;
	}

	// A race on the track has just ended as GameController leaves it (the stats, then the records
	// compiled from them; a finish earns at least 100 cash), and the race loads the results.
	static void Finish(long points, int timeLeft = 40, int damage = 10, int offTrack = 0, eTrack track = eTrack.japan1, System.Action race = null)
	{
		// The track is set in the constant, the manager's current index and its properties for the
		// difficulty before compiling, because the compile below reads the money gain of
		// eTrack.current.
		ksConstManager.TRACK_TYPE = track;
		RRTracksManager.SetCurrentTrackIndex(RRTracksManager.GetTrackIndex(track));
		RRTracksManager.InitTrackProperties(track, GAME_SETTINGS.GameDifficulty);
		// Reset clears the previous race's stats so one test can fake several races in a row;
		// VALID then marks the session as not yet paid.
		ksConstManager.Session.Reset();
		ksConstManager.Session.VALID = true;
		ksConstManager.Session.STAT.TIME_LEFT = timeLeft;
		// RACE_TIME is what is left of a 120 s race: the default 40 s left gives 80 s, which is
		// later saved with the local score and shown as 1:20.00 on the server's board.
		ksConstManager.Session.STAT.RACE_TIME = 120 - timeLeft;
		ksConstManager.Session.STAT.VEHCLE_DMG = damage;
		ksConstManager.Session.STAT.OFF_TRACK = offTrack;
		ksConstManager.Session.STAT.BEST_COMBO = 12000;
		ksConstManager.Session.STAT.TOP_SPEED = 160;
		ksConstManager.Session.STAT.LONGEST_DRIFT = 4;
		ksConstManager.Session.STAT.TOTAL_DRIFT_LEN = 900;
		// Compiles RECORD, including TOTAL_SCORE and GAIN, from the points and the track's money
		// gain; for example 150,000 points, 40 s left and 30% damage give 150,000 + 20,000 bonus -
		// 3,000 penalty = 167,000.
		ksConstManager.Session.CompileRecordsFromStats(points, RRTracksManager.GetTrackSpec(eTrack.current).m_moneyGain);
		// A floor of 100: a tiny score still earns the minimum cash, and a larger gain passes
		// through unchanged.
		ksConstManager.Session.RECORD.GAIN = Mathf.Max(ksConstManager.Session.RECORD.GAIN, 100);
		// The hook runs after compiling and before the scene loads, so whatever it changes (the
		// opponent's score, a raised total) is what the screen reads.
		if (race != null)
		{
			race();
		}
		// The game state is switched to race results before the scene loads.
		GameManager.Instance.GameState = eGameState.gamestate_race_results;
		Application.LoadLevel(RESULTS);
		// Waits up to 3 s for the load, then one frame more before the test looks at the screen.
		Fresh.RunUntil(() => Application.loadedLevelName == RESULTS, 3);
		EngineHost.Frame();
	}

	// Through the roll-up to the payout, then the day's reward popup (the first race's) closed: the
	// race's own popups follow.
	static void Paid()
	{
		// VALID turns false once the roll-up has paid; the roll-up is given up to 10 s.
		Fresh.RunUntil(() => !ksConstManager.Session.VALID, 10);
		// Popup returns null when nothing is open, so the comparison is then false and nothing is
		// tapped.
		if (Popup() == Shows("daily_reward_consumed"))
		{
			Tap(POPUP_CLOSE);
		}
	}

	static void Tap(string name, bool wanted = true)
	{
		Fresh.Tap(name, wanted, 0.5f);
	}

	static void Leave(string button, string scene)
	{
		Tap(button);
		// Leaving is judged by the scene that ends up loaded, not by the tap itself.
		Fresh.RunUntil(() => Application.loadedLevelName == scene, 3);
	}

	static Transform Screen(string path)
	{
		// Paths are relative to the instantiated results prefab, found by its clone name;
		// Transform.Find returns null for a missing path, so Text and Shown would throw on it.
		return GameObject.Find("RACE_RESULTS_1280(Clone)").transform.Find(path);
	}

	static string Text(string path)
	{
		return Screen(path).GetComponent<SpriteText>().Text;
	}

	// A button the screen has set up and shows (a part of the absent prefab that the screen never
	// looked at has none).
	static bool Shown(string path)
	{
		// GetComponents gives an empty array when there is no UIButton, so such an object reads as
		// not shown instead of needing a null check.
		UIButton[] button = Screen(path).GetComponents<UIButton>();
		return button.Length > 0 && button[0].gameObject.activeInHierarchy && !button[0].IsHidden();
	}

	// The open popup's body (upper case, as the popup shows it), or null.
	static string Popup()
	{
		if (!PopUpController.INSTANCE.IsPopupActive())
		{
			return null;
		}
		// Trim lets the body be compared directly with Shows.
		return GameObject.Find("POPUPS_1280(Clone)").transform.Find("UIRoot/UITextLayer/UITextBody").GetComponent<SpriteText>().Text.Trim();
	}

	static string Shows(string key)
	{
		// Popups show their body in upper case, so each expected body is built from the same
		// localisation key, upper-cased.
		return Language.Get(key).ToUpper();
	}

	// Closes the info popups one after another, returning their bodies.
	static string CloseAll()
	{
		string bodies = string.Empty;
		// Stops at the first popup that is not an info popup, such as the auto-submit question,
		// and leaves it open; every body ends in ';', so an empty result means none was open.
		while (Popup() != null && PopUpController.INSTANCE.currentPopUp == PopupType.InfoPopup)
		{
			bodies += Popup() + ";";
			Tap(POPUP_CLOSE);
		}
		return bodies;
	}

	static int Money
	{
		get { return GameManager.Instance.Player.Money; }
	}

	[Fact]
	public void TheResultsFillFromTheSessionAndRollUpToTheTotalTheGainAndTheCareerTotal()
	{
		Start();
		Finish(150000, timeLeft: 40, damage: 30, offTrack: 2);
		// Four frames into the roll-up the total is still blank, and the bonus and penalty rows
		// show their first step of 500.
		EngineHost.Frames(4);
		Assert.Equal(Language.Get("raceresult"), Text("UICommonLayer/UITextLayer/UITitleText"));
		Assert.Equal("150,000", Text("UIRecordsPanel/1_RACE_RESULT/VALUE"));
		Assert.Equal("", Text("UIRecordsPanel/4_TOTAL_SCORE/VALUE"));
		Assert.Equal("0:40.00", Text("UIStatsPanel/NORMAL_ROOT/1_TIME_LEFT/VALUE"));
		Assert.Equal("30%", Text("UIStatsPanel/NORMAL_ROOT/2_VECH_DMG/VALUE"));
		Assert.Equal("12,000", Text("UIStatsPanel/NORMAL_ROOT/3_BEST_COMBO/VALUE"));
		Assert.Equal("160", Text("UIStatsPanel/NORMAL_ROOT/4_TOP_SPEED/VALUE"));
		Assert.Equal("4", Text("UIStatsPanel/NORMAL_ROOT/5_LONGEST_DRIFT/VALUE"));
		Assert.Equal("2", Text("UIStatsPanel/NORMAL_ROOT/6_OFF_TRACK/VALUE"));
		// Rolling: the time bonus and the damage penalty count up together.
		Assert.Equal("500", Text("UIRecordsPanel/2_TIME_BONUS/VALUE"));
		Assert.Equal("-500", Text("UIRecordsPanel/3_DMG_PENALTY/VALUE"));

		// The total appears once the roll-up ends: 40 s left gives a 20,000 bonus and 30% damage a
		// 3,000 penalty, so 150,000 + 20,000 - 3,000 = 167,000.
		Fresh.RunUntil(() => Text("UIRecordsPanel/4_TOTAL_SCORE/VALUE") != "", 8);
		Assert.Equal("20,000", Text("UIRecordsPanel/2_TIME_BONUS/VALUE"));
		Assert.Equal("-3,000", Text("UIRecordsPanel/3_DMG_PENALTY/VALUE"));
		Assert.Equal("167,000", Text("UIRecordsPanel/4_TOTAL_SCORE/VALUE"));
		// The gain is the total scaled by 1,000 per 100,000, so 167,000 pays $1,670.
		Assert.Equal("$" + (167000 * 1000 / 100000).ToString("N0"), Text("UIRecordsPanel/5_GAIN/VALUE"));
		Assert.Equal("167,000", Text("UIRecordsPanel/6_CAREER/VALUE"));
		// After this single race the career total equals the race's total.
		Assert.Equal(167000, SCORE.CareerTotal);
	}

	[Fact]
	public void TheGainWithTheCashBonusIsPaidOnceHoweverThePlayerLeaves()
	{
		Start();
		// Set before Finish so that the payout doubles both the day's reward and the gain.
		PlayerProfile.IsDoubleCash = true;
		Finish(2000000);
		Fresh.RunUntil(() => !ksConstManager.Session.VALID, 10);
		// The day's reward and the gain, capped at 6,000, both doubled; the gain row shows it uncapped.
		int paid = 2 * 500 + 2 * 6000;
		Assert.Equal(5000 + paid, Money);
		Assert.Equal("+" + paid.ToString("N0"), Text("UICommonLayer/UITextLayer/UITextAddup"));
		Assert.Equal("$" + (2 * ksConstManager.Session.RECORD.GAIN).ToString("N0"), Text("UIRecordsPanel/5_GAIN/VALUE"));
		// Five more seconds and then a move to car selection add nothing, so the gain is paid only
		// once.
		EngineHost.Seconds(5);
		Assert.Equal(5000 + paid, Money);

		Tap(POPUP_CLOSE);
		Leave("UIButtonLayer/UICarSelectBtn", "select_vehicle");
		Assert.Equal(5000 + paid, Money);
	}

	[Fact]
	public void ACareerGoldSavesTheMedalTheBestScoreAndTheWinAndUnlocksUpgradesAndTheNextTrack()
	{
		Start();
		// With Finish's defaults (40 s left, 10% damage) the 150,000 points compile to 169,000,
		// which earns gold on the first track.
		Finish(150000);
		Paid();
		Assert.True(Shown("UIPopupLayer/UIMedals/GOLD"));
		Assert.False(Shown("UIPopupLayer/UIMedals/SILVER"));
		Assert.Equal(Language.Get("text_you_won_gold"), Text("UIPopupLayer/UITextBodyWinGold"));
		Assert.Equal(eMedal.gold, SCORE.GetMedalByTrack(eTrack.japan1));
		Assert.Equal(ksConstManager.Session.RECORD.TOTAL_SCORE, SCORE.GetBestScoreByTrack(eTrack.japan1));
		Assert.Equal(1, SCORE.EventWon);
		Assert.Equal(5, ACHIEVEMENT.GetAchievementCount(eTrack.japan1));

		Tap(MEDAL_CLOSE);
		// The gold unlocks three upgrades, one popup each, and then the next track, and CloseAll
		// returns the four bodies in that order.
		Assert.Equal(Shows("text_congrats_performance") + ";" + Shows("text_congrats_handling") + ";" + Shows("text_congrats_drivetrain") + ";"
			+ Shows("unlock_track_text") + ";", CloseAll());
		// Gold opens stage 2 of each of these upgrades but leaves stage 3 locked.
		foreach (eUpgrade upgrade in new[] { eUpgrade.AirFilter, eUpgrade.Tires, eUpgrade.Clutch })
		{
			Assert.False(UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage2));
			Assert.True(UNLOCKING.IsLocked(upgrade, eUpgradeStage.Stage3));
		}
		Assert.False(RRTracksManager.IsTrackLocked(1));
		// The left button closes the popup still open after the info popups before the arrow leads
		// to course selection, which then starts on track index 1.
		Tap("UIButtonLayer/UILeftBtn");
		Leave("UICommonLayer/UIBotBar/UIRightArrowBtn", "select_course");
		Assert.Equal(1, RRTracksManager.GetCurrentTrackIndex());
	}

	// With the keyboard in use, the popups' buttons are highlighted as they open: the medal's popup
	// still shows after the day's reward popup, and closes to the unlocks.
	[Fact]
	public void WithTheKeyboardInUseTheMedalPopupFollowsTheDaysReward()
	{
		Start();
		// A key press before the race puts the keyboard in use, and that is what makes the popups
		// highlight their buttons.
		EngineHost.PressKey(KeyCode.DownArrow);
		Finish(150000);
		Paid();
		Assert.True(Shown(MEDAL_CLOSE) && Shown("UIPopupLayer/UIMedals/GOLD"));
		Assert.False(Shown("UIPopupLayer/UIMedals/SILVER"));
		// OVER is the highlighted state that the medal popup's close button gets as it opens.
		Assert.Equal(UIButton.CONTROL_STATE.OVER, Screen(MEDAL_CLOSE).GetComponent<UIButton>().controlState);
		Tap(MEDAL_CLOSE);
		Assert.Equal(Shows("text_congrats_performance"), Popup());
	}

	// A medal's upgrades are given the first time only, a lower medal keeps the better one saved
	// and counts no win; the next track needs four achievements and the premium tracks are bought;
	// gold on every track unlocks the secret car.
	[Fact]
	public void MedalsGiveTheirUpgradesOnceAndTheNextTrackAndTheSecretCarFollowTheirRules()
	{
		Start();
		Finish(150000);
		Paid();
		Tap(MEDAL_CLOSE);
		CloseAll();
		Tap("UIButtonLayer/UILeftBtn");
		// 110,000 points with no time left and 10% damage compile to 109,000, a silver below the
		// saved 169,000.
		Finish(110000, timeLeft: 0, offTrack: 1);
		Paid();
		Assert.True(Shown("UIPopupLayer/UIMedals/SILVER"));
		Tap(MEDAL_CLOSE);
		// No popup follows the silver, because nothing new is unlocked.
		Assert.Equal("", CloseAll());
		Tap("UIButtonLayer/UILeftBtn");
		// The gold, the single win and the 169,000 best all remain from the first race.
		Assert.Equal(eMedal.gold, SCORE.GetMedalByTrack(eTrack.japan1));
		Assert.Equal(1, SCORE.EventWon);
		Assert.Equal(169000, SCORE.GetBestScoreByTrack(eTrack.japan1));

		// Bronze on the second track: its bronze upgrade only; finished late with the car off the
		// track and short drifts, two achievements: the third track stays locked.
		Finish(60000, timeLeft: 0, offTrack: 3, track: eTrack.japan2, race: () => ksConstManager.Session.STAT.TOTAL_DRIFT_LEN = 0);
		Paid();
		Assert.True(Shown("UIPopupLayer/UIMedals/BRONZE"));
		Tap(MEDAL_CLOSE);
		// Only the drivetrain upgrade popup appears, and there is no track unlock.
		Assert.Equal(Shows("text_congrats_drivetrain") + ";", CloseAll());
		Tap("UIButtonLayer/UILeftBtn");
		// Two achievements fall short of the four needed, so track index 2 stays locked.
		Assert.True(RRTracksManager.IsTrackLocked(2));

		// Gold everywhere else; the premium track after the eighth is not unlocked by achievements.
		for (int i = 0; i < RRTracksManager.GetNbTracks() - 1; i++)
		{
			// Gold on every track in unlock order except the last.
			SCORE.SetMedalByTrack(RRTracksManager.GetTrackUnlockOrder(i), eMedal.gold);
		}
		Finish(500000, track: eTrack.sanfrancisco2);
		Paid();
		Tap(MEDAL_CLOSE);
		// EndsWith because the popups before the last one vary; the list still ends with the
		// drivetrain upgrade.
		Assert.EndsWith(Shows("text_congrats_drivetrain") + ";", CloseAll());
		Tap("UIButtonLayer/UILeftBtn");
		// Track index 8 stays locked even with gold on the tracks before it.
		Assert.True(RRTracksManager.IsTrackLocked(8));
		Finish(500000, track: eTrack.alps3);
		Paid();
		Tap(MEDAL_CLOSE);
		// With alps3 gold as well, the last popup announces the secret car, and car 20 is then
		// unlocked.
		Assert.EndsWith(Shows("unlock_secret_car_text") + ";", CloseAll());
		Assert.False(CAR_SPECS.IsCarLocked(20));
	}

	[Fact]
	public void TheScoreIsSavedLocallyAndPostedToTheScoreServerAfterTheAutoSubmitQuestionAndTheName()
	{
		Start();
		Finish(150000);
		Paid();
		Tap(MEDAL_CLOSE);
		CloseAll();
		// After the medal and unlock popups, a player who has not set auto-submit is asked about
		// it.
		Assert.Equal(Shows("text_auto_submit_score"), Popup());
		// Accepting leads to name entry; the typed name is saved in upper case and auto-submit is
		// turned on.
		Tap("UIButtonLayer/UIRightBtn");
		Fresh.Type("drifter");
		Tap("UIConfirmBtn");
		Assert.Equal("DRIFTER", GameManager.Instance.Player.Name);
		Assert.Equal(eActiveState.enabled, GAME_SETTINGS.LBAutoMode);

		// The first local entry for track 0 holds the name, the compiled 169,000 total and the 80
		// s race time.
		RecordTemplate saved = (RecordTemplate)SCORE.GetLocalTrackScore(0)[0];
		Assert.Equal(("DRIFTER", 169000L, 80), (saved.name, saved.score, saved.time));
		Assert.Equal("DRIFTER", ((RecordTemplate)SCORE.GetLocalTrackCareer()[0]).name);
		// The combo table keeps the best combo, the 12,000 that Finish sets.
		Assert.Equal(12000, ((RecordTemplate)SCORE.GetLocalTrackCombo()[0]).score);

		// The server answers the track's board as the leaderboards ask for it.
		Hashtable board = null;
		// Posts the formatted data for track 1 and parses the reply text as JSON; the callback
		// sets board, which the wait watches.
		ServerManager.INSTANCE.UpdateLeaderBoard(SCORE.FormattedGetDataForTrack("DRIFTER", 1), r => board = r.m_requestedWWW.text.hashtableFromJson(),
			ksKeyManager.SCORE_URL_LIVE, "SCORE_AUTH_PLACEHOLDER", "SCORE_PASSWORD_PLACEHOLDER");
		Fresh.RunUntil(() => board != null, 1);
		// The board ranks the player first and gives the score and time as strings, with the 80 s
		// shown as 1:20.00.
		Assert.Equal("1", board["rank"]);
		Hashtable row = (Hashtable)((ArrayList)board["payload"])[0];
		Assert.Equal(("DRIFTER", "169000", "1:20.00"), ((string)row["name"], (string)row["score"], (string)row["time"]));
	}

	// With auto-submit on, the next race goes straight to the server; a total changed on its way
	// is saved locally but not posted; offline nothing is posted; declining submits nothing.
	[Fact]
	public void OnlyAValidScoreOnlineIsPostedAndDecliningSubmitsNothing()
	{
		Start();
		GameManager.Instance.Player.Name = "DRIFTER";
		// With the name and auto-submit set beforehand there is no question or name entry, and
		// CloseAll runs through to the post.
		GAME_SETTINGS.LBAutoMode = eActiveState.enabled;
		Finish(150000);
		Paid();
		Tap(MEDAL_CLOSE);
		Assert.Contains("scores (web server stand-in: OK)", Fresh.Logged(() => CloseAll()));
		Assert.Null(Popup());

		// The hook raises the compiled total by 1,000 after compiling, so it differs from what the
		// stats give.
		Finish(150000, race: () => ksConstManager.Session.RECORD.TOTAL_SCORE += 1000);
		Paid();
		Tap(MEDAL_CLOSE);
		Assert.DoesNotContain("driftgame/scores", Fresh.Logged(() => CloseAll()));
		// The changed total is still saved locally, as the second entry.
		Assert.Equal(2, SCORE.GetLocalTrackScore(0).Count);

		Finish(150000);
		// Set after Finish and before the payout, so the popups and the post run offline.
		Application.internetReachability = NetworkReachability.NotReachable;
		Paid();
		Tap(MEDAL_CLOSE);
		Assert.DoesNotContain("driftgame/scores", Fresh.Logged(() => CloseAll()));
		// Saved locally all the same, as the third entry.
		Assert.Equal(3, SCORE.GetLocalTrackScore(0).Count);

		GAME_SETTINGS.LBAutoMode = eActiveState.disabled;
		Finish(150000);
		Paid();
		Tap(MEDAL_CLOSE);
		CloseAll();
		// With auto-submit off the question comes back, and the left button declines it, so the
		// count stays at three.
		Tap("UIButtonLayer/UILeftBtn");
		Assert.Equal(3, SCORE.GetLocalTrackScore(0).Count);
	}

	[Fact]
	public void SharingByMailAndTwitterIsRefusedWithTheCodesPopups()
	{
		Start();
		Finish(150000);
		Paid();
		Tap(MEDAL_CLOSE);
		CloseAll();
		Tap("UIButtonLayer/UILeftBtn");

		// Mail only logs that there is no composer and opens no popup.
		Assert.Contains("RRMail: no mail composer", Fresh.Logged(() => Tap("UIEmailBtn")));
		Assert.Null(Popup());
		Assert.Contains("RRTwitter: sign-in refused", Fresh.Logged(() => Tap("UITwitterBtn")));
		Assert.Equal(Shows("text_login_fail"), Popup());
		// The popup's right button tries the sign-in again, with the same refusal and popup.
		Assert.Contains("RRTwitter: sign-in refused", Fresh.Logged(() => Tap("UIButtonLayer/UIRightBtn")));
		Assert.Equal(Shows("text_login_fail"), Popup());
		Tap("UIButtonLayer/UILeftBtn");

		Application.internetReachability = NetworkReachability.NotReachable;
		// Offline, mail is not tried at all, and an error popup opens instead.
		Assert.DoesNotContain("RRMail", Fresh.Logged(() => Tap("UIEmailBtn")));
		Assert.Equal(Shows("popup_inapp_error_text"), Popup());
		// 5,000 start + 500 day's reward + 1,690 gain (169,000 at 1,000 per 100,000): sharing paid
		// nothing.
		Assert.Equal(5000 + 500 + 1690, Money);
	}

	[Fact]
	public void LeavingGoesToEachScreenAndAtFullProgressToTheCongratulationsOnce()
	{
		Start();
		// Each pass fakes a race on japan3 and leaves by a different button, checking the scene it
		// reaches.
		foreach ((string button, string scene) in new[] { ("UIButtonLayer/UIMainMenuBtn", "main_menu"), ("UIButtonLayer/UILBBtn", "leaderboards"),
			("UICommonLayer/UIBotBar/UIRightArrowBtn", "select_course") })
		{
			Finish(10000, track: eTrack.japan3);
			Paid();
			// CloseAll and the left button clear the popups the race left open, so the leave
			// button can be tapped.
			CloseAll();
			Tap("UIButtonLayer/UILeftBtn");
			Leave(button, scene);
		}
		Assert.Equal(2, GAME_SETTINGS.LBDefaultIndex);

		// Unlocks everything and forces every track's achievements with no time off the track, no
		// race time, the largest combo, and the drift length set to int.MaxValue before each
		// track's update.
		UNLOCKING.UnlockAll();
		ksConstManager.Session.STAT.OFF_TRACK = 0;
		ksConstManager.Session.STAT.TOTAL_DRIFT_LEN = ksConstManager.Session.STAT.RACE_TIME = 0;
		ksConstManager.Session.STAT.BEST_COMBO = long.MaxValue;
		for (int i = 0; i < RRTracksManager.GetProgressTotal(); i++)
		{
			eTrack track = RRTracksManager.GetTrackUnlockOrder(i);
			ksConstManager.Session.STAT.TOTAL_DRIFT_LEN = int.MaxValue;
			ACHIEVEMENT.UpdateAchievement(track, RRTracksManager.GetTrackAchievement(track));
		}
		// Full progress sends the next leave from the results to the congratulations.
		Assert.Equal(100, GameManager.Instance.Player.Progress);
		Finish(10000);
		Fresh.RunUntil(() => !ksConstManager.Session.VALID, 10);
		Tap("UIButtonLayer/UILeftBtn");
		Leave("UIButtonLayer/UICarSelectBtn", "congratulations");
		// A second race at full progress leads to car selection instead.
		Finish(10000);
		Fresh.RunUntil(() => !ksConstManager.Session.VALID, 10);
		Tap("UIButtonLayer/UILeftBtn");
		Leave("UIButtonLayer/UICarSelectBtn", "select_vehicle");
	}

	[Fact]
	public void TheCongratulationsPayTheDifficultysPrizeAndContinueToTheMainMenu()
	{
		Start();
		GAME_SETTINGS.GameDifficulty = eGameDifficulty.hard;
		PlayerProfile.IsDoubleCash = true;
		Application.LoadLevel("congratulations");
		Fresh.RunUntil(() => Application.loadedLevelName == "congratulations", 3);
		EngineHost.Seconds(1);
		// hard takes index 2 of CAREER_REWARD_DIFF; the prize is doubled by the cash bonus and
		// paid within a second of loading.
		Assert.Equal(5000 + 2 * GAME_SETTINGS.CAREER_REWARD_DIFF[2], Money);
		Assert.Equal(Shows("text_cash_added"), Popup());
		Assert.Equal(Language.Get("text_congrats_career").ToUpper(),
			GameObject.Find("CONGRATULATIONS_1280(Clone)").transform.Find("UICommonLayer/UITextLayer/PROFILE_INFO/UIResultInfo").GetComponent<SpriteText>().Text);
		// The popup closes, then continue goes to the main menu.
		Tap(POPUP_CLOSE);
		Assert.Null(Popup());
		Assert.Equal("congratulations", Application.loadedLevelName);
		Leave("UIRightArrowBtn", "main_menu");
		// Continuing to the main menu pays nothing more.
		Assert.Equal(5000 + 2 * GAME_SETTINGS.CAREER_REWARD_DIFF[2], Money);
	}

	[Fact]
	public void PracticeShowsASummaryWithoutScoreOrMedalInTheChosenSpeedUnit()
	{
		Start(ePlayMode.playmode_practice);
		// With mph, the 160 top speed from Finish shows as 99.4.
		GAME_SETTINGS.UnitType = eSpeedUnit.mph;
		Finish(50000, timeLeft: 0);
		Fresh.RunUntil(() => !ksConstManager.Session.VALID, 10);
		Assert.Equal(Language.Get("text_summary"), Text("UICommonLayer/UITextLayer/UITitleText"));
		Assert.Equal("N/A", Text("UIRecordsPanel/2_TIME_BONUS/VALUE"));
		Assert.Equal("N/A", Text("UIRecordsPanel/4_TOTAL_SCORE/VALUE"));
		Assert.Equal(Language.Get("stats_practice_time"), Text("UIStatsPanel/NORMAL_ROOT/1_TIME_LEFT/ATTRIB"));
		// Practice shows the race time, 120 s when no time is left, as 2:00.00.
		Assert.Equal("2:00.00", Text("UIStatsPanel/NORMAL_ROOT/1_TIME_LEFT/VALUE"));
		Assert.Equal("99.4", Text("UIStatsPanel/NORMAL_ROOT/4_TOP_SPEED/VALUE"));
		// The email button cannot be tapped in practice.
		Assert.False(UIManager.Tap("UIRecordsPanel/UIEmailBtn"));
		Tap(POPUP_CLOSE);
		Assert.False(Shown(MEDAL_CLOSE));
		Assert.Equal(eMedal.none, SCORE.GetMedalByTrack(eTrack.japan1));
		Leave("UICommonLayer/UIBotBar/UIRightArrowBtn", "select_course");
	}

	[Fact]
	public void MultiplayerShowsWonOrLostPaysNothingAndReturnsToTheMatchmaking()
	{
		Start(ePlayMode.playmode_multiplayer);
		Finish(150000, race: () =>
		{
			ksConstManager.Session.STAT.OPPONENT_SCORE = 90000;
			ksConstManager.Session.STAT.PLAYER_WON = true;
		});
		Paid();
		// Multiplayer pays no gain, and the money stays at the 5,000 start.
		Assert.Equal("N/A", Text("UIRecordsPanel/5_GAIN/VALUE"));
		Assert.Equal("90,000", Text("UIStatsPanel/OPPT_ROOT/1_OPT_RESULT/VALUE"));
		Assert.True(Shown("UIPopupLayer/UIMedals/WON"));
		Assert.Equal(Language.Get("text_you_won"), Text("UIPopupLayer/UITextBodyWinLost"));
		Assert.Equal(5000, Money);
		Tap(MEDAL_CLOSE);
		Assert.Null(Popup());
		Assert.Equal(eMedal.none, SCORE.GetMedalByTrack(eTrack.japan1));
		Leave("UICommonLayer/UIBotBar/UIRightArrowBtn", "multiplayer");

		// Without the hook this race shows as lost.
		Finish(50000);
		Paid();
		Assert.True(Shown("UIPopupLayer/UIMedals/LOST"));
		Assert.Equal(Language.Get("text_you_lost"), Text("UIPopupLayer/UITextBodyWinLost"));
	}

	[Fact]
	public void TournamentRoundsAdvanceOnAWinRetryAfterALossAndTheFinalLeadsToTheCongratulations()
	{
		Start(ePlayMode.playmode_tournament);
		GAME_SETTINGS.TOURNAMENT_STAGE = eTournamentStage.quater_final;
		// The opponent's 169,000 equals the compiled total, and this counts as a win that moves
		// the stage from quarter-final to semi-final.
		Finish(150000, race: () => ksConstManager.Session.STAT.OPPONENT_SCORE = 169000);
		Paid();
		Assert.Equal(string.Format(Language.Get("text_torunament_win"), 1).ToUpper(), Popup());
		Assert.Equal(eTournamentStage.semi_final, GAME_SETTINGS.TOURNAMENT_STAGE);
		Assert.False(Shown("UIButtonLayer/UIMainMenuBtn"));
		Tap(POPUP_CLOSE);
		Tap("UIButtonLayer/UILeftBtn");
		Leave("UICommonLayer/UIBotBar/UIRightArrowBtn", "drift_battle");

		// 200,000 beats the player's 169,000: the lost popup opens and TIMES_LOST counts one.
		Finish(150000, race: () => ksConstManager.Session.STAT.OPPONENT_SCORE = 200000);
		Fresh.RunUntil(() => Popup() == Shows("text_tournament_lost"), 10);
		Assert.Equal(1, ksConstManager.Session.STAT.TIMES_LOST);
		Tap(POPUP_CLOSE);
		Assert.Equal(eTournamentStage.semi_final, GAME_SETTINGS.TOURNAMENT_STAGE);
		Leave("UICommonLayer/UIBotBar/UIRightArrowBtn", "drift_battle");

		GAME_SETTINGS.TOURNAMENT_STAGE = eTournamentStage.final;
		Finish(150000);
		Paid();
		Assert.True(Shown("UIPopupLayer/UIMedals/WON"));
		// Winning the final brings TIMES_LOST back to zero.
		Assert.Equal(0, ksConstManager.Session.STAT.TIMES_LOST);
		Tap(MEDAL_CLOSE);
		CloseAll();
		Tap("UIButtonLayer/UILeftBtn");
		// Money is sampled here, after the popups have closed, so only the congratulations' payout
		// is measured.
		int money = Money;
		Leave("UICommonLayer/UIBotBar/UIRightArrowBtn", "congratulations");
		// Finishing the final resets the stage to quarter-final, and the congratulations pay the
		// tournament reward for the difficulty.
		Assert.Equal(eTournamentStage.quater_final, GAME_SETTINGS.TOURNAMENT_STAGE);
		EngineHost.Seconds(1);
		Assert.Equal(money + GAME_SETTINGS.TOURNAMENT_REWARD_DIFF[(int)GAME_SETTINGS.GameDifficulty], Money);
	}
}
