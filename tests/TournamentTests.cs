using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class TournamentTests
{
	const string BATTLE = "drift_battle";
	const string HUD = "INGAMEHUD_1280(Clone)";

	// The tournament's round screen as the vehicle selection opens it.
	static void OpenBattle(eTournamentStage stage, System.Action settings = null)
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartToMainMenu();
		if (settings != null)
		{
			settings();
		}
		GameManager.Instance.PlayMode = ePlayMode.playmode_tournament;
		GAME_SETTINGS.TOURNAMENT_STAGE = stage;
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(BATTLE));
		Fresh.WaitForScreen<RRDriftBattleController>(BATTLE);
	}

	static Transform Screen(string path)
	{
		return GameObject.Find("DRIFT_BATTLE_1280(Clone)").transform.Find(path);
	}

	static string Toggle(string name)
	{
		return Screen("UIStageLayer/" + name).GetComponent<UIStateToggleBtn>().StateName;
	}

	static GameController Race
	{
		get { return GameController.GetInstance(); }
	}

	static void Continue()
	{
		Assert.True(UIManager.Tap("UIRightArrowBtn"));
		string track = RRTracksManager.GetSceneNameFromTrack(ksConstManager.TRACK_TYPE);
		Fresh.RunUntil(() => Application.loadedLevelName == track, 3);
	}

	static long OpponentScore()
	{
		return long.Parse(GameObject.Find(HUD).transform.Find("HUD_TEXTS/TEXT_TOTAL_SCORE_OPPONENT").GetComponent<SpriteText>().Text, NumberStyles.AllowThousands);
	}

	[Theory]
	[InlineData(eTournamentStage.quater_final, "ON", "OFF", "OFF", "text_tournament_round1", new[] { eTrack.japan3, eTrack.japan2, eTrack.canyon1 })]
	[InlineData(eTournamentStage.semi_final, "OFF", "ON", "OFF", "text_tournament_round2", new[] { eTrack.sanfrancisco3, eTrack.japan1, eTrack.alps2, eTrack.canyon2 })]
	[InlineData(eTournamentStage.final, "OFF", "OFF", "ON", "text_tournament_round3", new[] { eTrack.sanfrancisco2, eTrack.alps3, eTrack.alps1, eTrack.canyon3 })]
	public void TheBattleScreenShowsTheRoundAndDrawsTheAisCarAndTrackFromItsPools(eTournamentStage stage, string quarter, string semi, string final, string title, eTrack[] tracks)
	{
		OpenBattle(stage);
		Assert.Equal(new[] { quarter, semi, final }, new[] { Toggle("QUARTER_FINAL"), Toggle("SEMI_FINAL"), Toggle("FINAL") });
		Assert.Equal(title, Screen("UIStageLayer/UIPanelTitle").GetComponent<SpriteText>().Text);
		Assert.Equal(final == "ON", Screen("UIStageLayer/FINAL/FINAL_ON").gameObject.activeSelf);
		Assert.Contains(ksConstManager.TRACK_TYPE, tracks);
		Assert.Equal(GameManager.Instance.Player.GetCurrentCar(), ksConstManager.CAR_TYPE);
		Assert.NotEqual(eCarType.car_current, ksConstManager.AICAR_TYPE);
	}

	// Continue: a fresh, valid session; the round's track with the AI car at the first start, the
	// player at the second, the AI held still until the race runs. Then it drives the track's shipped
	// replay up the road, the HUD showing its score so far; the replay's last score (the track's
	// bronze points) at the track's multiplier is the one to beat.
	[Fact]
	public void ContinueResetsTheSessionAndLoadsTheRoundsTrackWithTheAiAtItsStart()
	{
		OpenBattle(eTournamentStage.quater_final);
		ksConstManager.Session.STAT.OPPONENT_SCORE = 99;
		Continue();
		Assert.True(ksConstManager.Session.VALID);
		Assert.Equal(0, ksConstManager.Session.STAT.OPPONENT_SCORE);
		Fresh.RunUntil(() => Race.GetAI() != null, 5);
		Assert.Equal(CAR_SPECS.CARNAME_AI, Race.GetAI().name);
		Assert.Equal(GameObject.Find("startposition_1").transform.position, Race.GetAI().transform.position);
		Assert.Equal(GameObject.Find("startposition_2").transform.position, Race.GetPlayer().transform.position);
		Fresh.RunUntil(() => Race.GameCurrentState == GameState.GameRunning, 15);
		eTrack track = ksConstManager.TRACK_TYPE;
		Assert.Equal((long)(RRTracksManager.GetTrackDiffSpec(track, eGameDifficulty.medium).m_bronzeCupPts * GAME_SETTINGS.GetAiCarScoreMultiplier(track, eGameDifficulty.medium)), ksConstManager.Session.STAT.OPPONENT_SCORE);
		EngineHost.Seconds(6f);
		float z = Race.GetAI().transform.position.z;
		long score = OpponentScore();
		EngineHost.Seconds(10f);
		Assert.True(z > 0f && Race.GetAI().transform.position.z > z);
		Assert.True(score > 0 && OpponentScore() > score);
	}

	// A round driven without a drift scores nothing and is lost, offering to try again; one with a
	// drift on the way to the finish beats the quarter final's opponent and is won.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ARoundDrivenBadlyIsLostAndOneDrivenWellIsWon(bool drift)
	{
		OpenBattle(eTournamentStage.quater_final);
		Continue();
		Fresh.RunUntil(() => Race.GameCurrentState == GameState.GameRunning, 20);
		RaceTests.DriveOff();
		if (drift)
		{
			// To the left first, away from the wall on the right (the player starts right of the AI);
			// the combo is banked while the car coasts, then a touch of left steering. Should the car
			// slide off the road on the left, it is put back on it and goes on to the finish.
			RaceTests.Drift(KeyCode.LeftArrow, KeyCode.RightArrow);
			EngineHost.Seconds(2.5f);
			EngineHost.HoldKey(KeyCode.LeftArrow, true);
			EngineHost.Frames(2);
			EngineHost.HoldKey(KeyCode.LeftArrow, false);
		}
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => Race.GameCurrentState == GameState.GameFinished, 60);
		Fresh.RunUntil(() => Application.loadedLevelName == "race_results", 60);
		Fresh.RunUntil(() => !ksConstManager.Session.VALID, 20);
		if (Fresh.PopupText("UITextBody") == Language.Get("daily_reward_consumed").ToUpper())
		{
			Fresh.Tap("UIButtonLayer/UICloseBtn", seconds: 0.5f);
		}
		string body = drift ? string.Format(Language.Get("text_torunament_win"), 1) : Language.Get("text_tournament_lost");
		Fresh.RunUntil(() => Fresh.PopupText("UITextBody") == body.ToUpper(), 10);
		Assert.Equal(drift ? eTournamentStage.semi_final : eTournamentStage.quater_final, GAME_SETTINGS.TOURNAMENT_STAGE);
		Assert.Equal(drift ? 0 : 1, ksConstManager.Session.STAT.TIMES_LOST);
	}

	// A race driven in the RecordingAI mode is written as its track's AI replay, where the replays
	// are read from (a track that ships none); its last score at the track's multiplier (lowered by
	// the player's losses) is the one to beat.
	[Fact]
	public void ARecordedRaceIsTheReplayTheAiReadsAndItsLastScoreIsTheOneToBeat()
	{
		Fresh.Launch();
		Fresh.StartToMainMenu();
		CHEATS.s_debugMode = eDebugMode.RecordingAI;
		GameManager.Instance.PlayMode = ePlayMode.playmode_career;
		ksConstManager.TRACK_TYPE = eTrack.sanfrancisco1;
		ksConstManager.Session.Reset();
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName("track_7"));
		Fresh.RunUntil(() => Application.loadedLevelName == "track_7" && Race.GameCurrentState == GameState.GameRunning, 20);
		EngineHost.Seconds(1f);
		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		EngineHost.Seconds(3f);
		EngineHost.HoldKey(KeyCode.RightArrow, true);
		EngineHost.HoldKey(KeyCode.Space, true);
		EngineHost.Seconds(0.3f);
		EngineHost.HoldKey(KeyCode.Space, false);
		EngineHost.Seconds(0.5f);
		EngineHost.HoldKey(KeyCode.RightArrow, false);
		EngineHost.HoldKey(KeyCode.LeftArrow, true);
		EngineHost.Seconds(0.8f);
		EngineHost.HoldKey(KeyCode.LeftArrow, false);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		Fresh.RunUntil(() => Race.GameCurrentState == GameState.GameFinished, 125);
		Assert.Null(Race.GetAI());
		string file = Path.Combine(Application.dataPath, "Resources", "AIReplays", "replay_sanfrancisco1.xml");
		try
		{
			ReplayXML recorded = (ReplayXML)new XmlSerializer(typeof(ReplayXML)).Deserialize(File.OpenRead(file));
			long last = recorded.m_arSnapshots.Last().score;
			Assert.True(last > 0);

			ksConstManager.Session.STAT.TIMES_LOST = 3;
			AICar.Replayer replayer = new AICar.Replayer();
			replayer.ReadReplay();
			Assert.Equal((long)(last * (0.45f - 0.06f)), replayer.FinalScore());
		}
		finally
		{
			File.Delete(file);
		}
	}

	// Back leaves for the main menu at once in the quarter final; in the later rounds it asks first,
	// and yes leaves.
	[Fact]
	public void BackLeavesTheTournamentAskingFirstInTheLaterRounds()
	{
		OpenBattle(eTournamentStage.quater_final);
		Assert.True(UIManager.Tap("UILeftArrowBtn"));
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);

		OpenBattle(eTournamentStage.final);
		Assert.True(UIManager.Tap("UILeftArrowBtn"));
		EngineHost.Seconds(1f);
		Assert.Equal(PopupType.QueryPopUp, PopUpController.INSTANCE.currentPopUp);
		Assert.Equal(BATTLE, Application.loadedLevelName);
		Assert.True(UIManager.Tap("UIButtonLayer/UIRightBtn"));
		Fresh.RunUntil(() => Application.loadedLevelName == ksConstManager.MAIN_MENU, 3);
	}
}
