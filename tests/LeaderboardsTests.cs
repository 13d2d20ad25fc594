/*
 * Drives the leaderboards scene from the main menu and reads the rendered rows and rank labels to
 * check the career, per-track, combo and world boards. Local scores come from setting the
 * session's score, combo and race time and saving them against a player name and track. World
 * scores are posted through ServerManager to the test score server, which keeps them across a
 * relaunch. The lookup helpers search under the instantiated leaderboards prefab, so they work
 * only while that scene is loaded. WebServer switches make the server silent or slow to bring up
 * the warning popup.
 */
using UnityEngine;
using Xunit;

public class LeaderboardsTests
{
	const string RIVAL = "RIVAL";

	// A race's end as the results save it: the session's score and combo on the track (unlock order).
	static void Race(string name, int trackIndex, long score, long combo)
	{
		ksConstManager.Session.RECORD.TOTAL_SCORE = score;
		ksConstManager.Session.STAT.BEST_COMBO = combo;
		// 95 seconds of race time is what the track board later shows as 1:35.00.
		ksConstManager.Session.STAT.RACE_TIME = 95;
		SCORE.SaveLocalScore(name, trackIndex, true);
	}

	static void Post(string data)
	{
		// Posts to the live score URL with no callback, then steps two frames before the caller
		// goes on.
		ServerManager.INSTANCE.UpdateLeaderBoard(data, null, ksKeyManager.SCORE_URL_LIVE, "k", "p");
		EngineHost.Frames(2);
	}

	// The leaderboards, reached from the main menu's button (the career board first).
	static void Leaderboards()
	{
		Tap("UIButtonLayer/UILeaderboardsBtn");
		Fresh.WaitForScreen<RRLeaderboardsController>("leaderboards");
	}

	static void Tap(string path)
	{
		// Every tap is followed by two frames so the board has redrawn before it is read.
		Fresh.Tap(path, frames: 2);
	}

	static SpriteText Text(string path)
	{
		return GameObject.Find("LEADERBOARDS_1280(Clone)").transform.Find("UIScoreLayer/" + path).GetComponent<SpriteText>();
	}

	static string Row(int row, string column)
	{
		SpriteText text = Text("UILBPanelLayer/UIRows/" + row + "/" + column);
		// A hidden cell and an empty one both read as null, so rows past the end compare equal to
		// null.
		return text.IsHidden() || text.Text == "" ? null : text.Text;
	}

	static string Rank()
	{
		// The rank has two labels, VALUE_MM and VALUE_T, and whichever is not hidden is read;
		// Board does the same for the title.
		return Text("_WorldRankInfo/VALUE_MM").IsHidden() ? Text("_WorldRankInfo/VALUE_T").Text : Text("_WorldRankInfo/VALUE_MM").Text;
	}

	static string Board()
	{
		return Text("_OnlineLBInfo/VALUE_MM").IsHidden() ? Text("_OnlineLBInfo/VALUE_T").Text : Text("_OnlineLBInfo/VALUE_MM").Text;
	}

	[Fact]
	public void LocalBoardsShowTheSavedScoresBestFirstWithThePlayersRank()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		string me = GameManager.Instance.Player.Name;
		// The player is saved at 4000 and later at 5000 but shows once with 5000, and RIVAL shows
		// once with 4000: one career row per name, highest first.
		SCORE.CareerTotal = 4000;
		Race(RIVAL, 0, 900, 80);
		Race(me, 0, 700, 120);
		Race(RIVAL, 0, 300, 10);
		SCORE.CareerTotal = 5000;
		Race(me, 1, 100, 5);
		Leaderboards();

		Assert.Equal("CAREER_STATUS", Board());
		Assert.Equal(new[] { me, "5,000 " }, new[] { Row(1, "2_NAME"), Row(1, "5_HIGH_SCORE") });
		Assert.Equal(new[] { RIVAL, "4,000 " }, new[] { Row(2, "2_NAME"), Row(2, "5_HIGH_SCORE") });
		Assert.Null(Row(3, "2_NAME"));
		Assert.Equal("1", Rank());

		// One step right from the career board is the board of unlock-order track 0. It holds the
		// three scores saved there, best first, so the player's 700 ranks 2.
		Tap("UIButtonLayer/UIMainRightArrowBtn");
		Assert.Equal(RRTracksManager.GetTrackName(RRTracksManager.GetTrackUnlockOrder(0), true).ToUpper(), Board());
		Assert.Equal(new[] { "900 ", "700 ", "300 ", null }, new[] { Row(1, "5_HIGH_SCORE"), Row(2, "5_HIGH_SCORE"), Row(3, "5_HIGH_SCORE"), Row(4, "5_HIGH_SCORE") });
		Assert.Equal(new[] { "2", me, "1:35.00" }, new[] { Row(2, "1_RANK"), Row(2, "2_NAME"), Row(2, "4_TIME") });
		Assert.Equal("2", Rank());

		// Two steps left reach the combo board, which orders all four races by combo: 120, 80, 10
		// and then the 5 from track 1.
		Tap("UIButtonLayer/UIMainLeftArrowBtn");
		Tap("UIButtonLayer/UIMainLeftArrowBtn");
		Assert.Equal("BEST_COMBO", Board());
		Assert.Equal(new[] { me, RIVAL, RIVAL, me }, new[] { Row(1, "2_NAME"), Row(2, "2_NAME"), Row(3, "2_NAME"), Row(4, "2_NAME") });
		Assert.Equal("1", Rank());
	}

	[Fact]
	public void WorldBoardsShowWhatWasPostedBestFirstWithTheRank()
	{
		string prefs = Fresh.Launch();
		Fresh.StartToMainMenu();
		// The name is longer than 12 letters, so the world board's cut can be checked.
		GameManager.Instance.Player.Name = "DRIFTKINGOFTHEHILLS";
		string me = GameManager.Instance.Player.Name;
		// 80 seconds is shown on the world board as 1:20.00.
		ksConstManager.Session.STAT.RACE_TIME = 80;
		ksConstManager.Session.RECORD.TOTAL_SCORE = 2000000;
		Post(SCORE.FormattedPostDataForTrack(RIVAL, 3));
		ksConstManager.Session.RECORD.TOTAL_SCORE = 1000000;
		Post(SCORE.FormattedPostDataForTrack(me, 3));
		// A lower score does not replace the player's best.
		ksConstManager.Session.RECORD.TOTAL_SCORE = 10;
		Post(SCORE.FormattedPostDataForTrack(me, 3));
		// The server keeps its boards over a restart of the game.
		Application.Quit();
		Fresh.Relaunch(prefs);
		Fresh.StartTo(ksConstManager.MAIN_MENU);
		EngineHost.Seconds(1);
		// Set after the relaunch and before opening the scene, so the world board is the one shown
		// first.
		GAME_SETTINGS.LBDefaultMode = eLBType.online;
		Leaderboards();

		Assert.Equal("ON", GameObject.Find("UIWorldBtn").GetComponent<UIStateToggleBtn>().StateName);
		Assert.Equal("ONLINE_LEADERBOARDS", Text("_OnlineLBInfo/ATTRIB").Text);
		// Three steps right from the career board reach the board the posts above went to.
		for (int i = 0; i < 3; i++)
		{
			Tap("UIButtonLayer/UIMainRightArrowBtn");
		}
		Assert.Equal(new[] { RIVAL, "2,000,000 ", "1:20.00" }, new[] { Row(1, "2_NAME"), Row(1, "5_HIGH_SCORE"), Row(1, "4_TIME") });
		// The world board cuts names to 12 letters.
		Assert.Equal(new[] { me.Substring(0, 12), "1,000,000 " }, new[] { Row(2, "2_NAME"), Row(2, "5_HIGH_SCORE") });
		Assert.Equal("2", Rank());
		Assert.False(PopUpController.INSTANCE.IsPopupActive());

		// The player's own local board of that track is empty.
		Tap("UIButtonLayer/UILocalBtn");
		Assert.Equal("ON", GameObject.Find("UILocalBtn").GetComponent<UIStateToggleBtn>().StateName);
		Assert.Null(Row(1, "2_NAME"));
		// The local board reads not_ranked in lower case, while the world board reads NOT_RANKED.
		Assert.Equal("not_ranked", Rank());
	}

	[Fact]
	public void AnEmptyAnswerShowsTheWarningAndTheNextVisitOpensTheWorldBoard()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		Leaderboards();
		// The finally block resets the static switch even if the tap throws, so later tests get
		// answers again.
		WebServer.ScoreServerSilent = true;
		try
		{
			Tap("UIButtonLayer/UIWorldBtn");
		}
		finally
		{
			WebServer.ScoreServerSilent = false;
		}
		Assert.True(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal(PopupType.InfoPopup, PopUpController.INSTANCE.currentPopUp);
		// Closing the warning leaves the leaderboards scene loaded.
		PopUpController.INSTANCE.OnDone();
		EngineHost.Frame();
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal("leaderboards", Application.loadedLevelName);

		// The board the error came from is the one shown next time, whatever the settings say.
		Tap("UIButtonLayer/UILocalBtn");
		// The back arrow returns to the main menu, which gets a second before the leaderboards
		// button is tapped again.
		Tap("UICommonLayer/UIBotBar/UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
		EngineHost.Seconds(1);
		Leaderboards();
		Assert.Equal("ON", GameObject.Find("UIWorldBtn").GetComponent<UIStateToggleBtn>().StateName);
	}

	[Fact]
	public void NoAnswerWithinTheTimeOutShowsTheWarningAndALateAnswerStillFillsTheBoard()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		Leaderboards();
		// The answer is delayed 5 seconds past the time-out.
		WebServer.ScoreServerDelay = ksConstManager.LB_TIME_OUT + 5;
		try
		{
			Tap("UIButtonLayer/UIWorldBtn");
			// One second before the time-out there is no popup; two more seconds pass the time-out
			// and the warning shows.
			EngineHost.Seconds(ksConstManager.LB_TIME_OUT - 1);
			Assert.False(PopUpController.INSTANCE.IsPopupActive());
			EngineHost.Seconds(2);
			Assert.True(PopUpController.INSTANCE.IsPopupActive());
			Assert.Equal(PopupType.InfoPopup, PopUpController.INSTANCE.currentPopUp);
			PopUpController.INSTANCE.OnDone();
			// With these five seconds, LB_TIME_OUT + 6 seconds have passed, which is past the
			// LB_TIME_OUT + 5 delay, so the late answer has arrived.
			EngineHost.Seconds(5);
		}
		finally
		{
			WebServer.ScoreServerDelay = 0;
		}
		// The late answer (an empty board) filled the world board's rank.
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal("NOT_RANKED", Rank());
	}

	[Fact]
	public void TheGameNetworksBoardAsksForASignInThatIsRefused()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		Leaderboards();
		// Captures the log written during the tap; a refused sign-in leaves the leaderboards scene
		// in place.
		string log = Fresh.Logged(() => Tap("UIButtonLayer/UIGameCenterBtn"));
		Assert.Contains("RRGameNetwork: sign-in refused", log);
		Assert.Equal("leaderboards", Application.loadedLevelName);
	}

	[Fact]
	public void BackReturnsToTheSceneItCameFrom()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		Leaderboards();
		// Opened from the main menu, the back arrow loads the main menu again within the limit of
		// 3.
		Tap("UICommonLayer/UIBotBar/UILeftArrowBtn");
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
	}
}
