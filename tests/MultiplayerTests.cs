using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	const string MM = "multiplayer";
	const string SCREEN = "MULTIPLAYER_1280(Clone)/";
	const string POPUP = "POPUPS_1280(Clone)/UIRoot/";
	const string COURSE = "UIGameSettingsPanel/SETTINGS/UISelectCourse/";

	static GameServer s_server;
	static SmartFox s_rival;
	// What the rival got from the game: its extension replies, its user variables' headers.
	static List<KeyValuePair<string, SFSObject>> s_heard;
	static List<string> s_headers;

	// A fresh launch with a stand-in game server of its own on a free port (up, or gone again).
	static void Launch(bool serverUp = true)
	{
		Fresh.Launch();
		if (s_server != null)
		{
			s_server.Stop();
		}
		s_rival = null;
		s_server = new GameServer(0);
		s_server.Start();
		Environment.SetEnvironmentVariable("SMARTFOX_PORT", s_server.Port.ToString());
		if (!serverUp)
		{
			s_server.Stop();
		}
	}

	// From the main menu to the matchmaking screen in multiplayer mode, loaded as the screens load
	// it; with the server up, until the player is in the lobby.
	static void Open(bool serverUp = true)
	{
		Launch(serverUp);
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartToMainMenu();
		GameManager.Instance.PlayMode = ePlayMode.playmode_multiplayer;
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(MM));
		Fresh.WaitForScreen<RRMMController>(MM);
		if (serverUp)
		{
			Until(() => SmartFoxConnection.Connection.LastJoinedRoom != null);
		}
	}

	// Runs frames (the rival's events delivered too; without frames, only those) until the condition
	// holds: answers cross a socket, so the bound is a minute of real time.
	static void Until(Func<bool> condition, bool frames = true)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 60, "no answer within a minute");
			if (frames)
			{
				EngineHost.Frame();
			}
			if (s_rival != null)
			{
				s_rival.ProcessEvents();
			}
			Thread.Sleep(1);
		}
	}

	static void Tap(string name, bool wanted = true)
	{
		Fresh.Tap(name, wanted, 0.5f);
	}

	static Transform Find(string path)
	{
		GameObject go = GameObject.Find(path);
		return go != null ? go.transform : null;
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<SpriteText>().Text;
	}

	static string Toggle(string path)
	{
		return Find(SCREEN + path).GetComponent<UIStateToggleBtn>().StateName;
	}

	static bool Shown(string path)
	{
		Transform t = Find(SCREEN + path);
		SpriteText text = t != null ? t.GetComponent<SpriteText>() : null;
		return t != null && t.gameObject.activeInHierarchy && !(text != null ? text.IsHidden() : t.GetComponent<SpriteRoot>().IsHidden());
	}

	static bool PopupShown(string body)
	{
		return PopUpController.INSTANCE.IsPopupActive() && Text(POPUP + "UITextLayer/UITextBody").StartsWith(body);
	}

	// The other player: a second client of the server, RIVAL in the lobby, keeping what the game sends it.
	static void Rival()
	{
		s_rival = new SmartFox(false);
		s_heard = new List<KeyValuePair<string, SFSObject>>();
		s_headers = new List<string>();
		s_rival.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e =>
		{
			SFSObject args = (SFSObject)e.Params["params"];
			if (args.GetInt("id") == SmartFoxConnection.Connection.MySelf.Id)
			{
				s_heard.Add(new KeyValuePair<string, SFSObject>((string)e.Params["cmd"], args));
			}
		});
		s_rival.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, e =>
		{
			User user = (User)e.Params["user"];
			if (user != s_rival.MySelf)
			{
				s_headers.Add(user.GetVariable("header").GetStringValue());
			}
		});
		s_rival.Connect(ksKeyManager.MM_SERVER_HOST, 9933);
		Until(() => s_rival.IsConnected);
		s_rival.Send(new LoginRequest("RIVAL", "", "Driftoutlaw"));
		s_rival.Send(new JoinRoomRequest("The Lobby"));
		Until(() => s_rival.LastJoinedRoom != null);
	}

	// The rival's extension request with these parameters.
	static void Ask(string cmd, params (string key, object value)[] parameters)
	{
		SFSObject data = new SFSObject();
		foreach ((string key, object value) in parameters)
		{
			if (value is bool b)
			{
				data.PutBool(key, b);
			}
			else
			{
				data.PutUtfString(key, (string)value);
			}
		}
		s_rival.Send(new ExtensionRequest(cmd, data));
	}

	const string RIVAL = "{\"name\":\"RIVAL\",\"car_index\":\"2\",\"car_body_kit\":\"1\",\"car_body_color\":\"3\",\"car_wheel\":\"0\",\"car_wheel_color\":\"2\",\"car_window_tint\":\"1\",\"car_spoiler\":\"0\"}";

	// The rival's message to the room, with its payload.
	static void Say(string cmd, string payload)
	{
		Ask(cmd, ("payload", payload));
	}

	// The game asks (host or join, as chosen) and the rival takes the other part: it joins the room
	// the game opened, or it hosts first. The server puts both into the game room.
	static void Pair(bool gameHosts)
	{
		Rival();
		if (gameHosts)
		{
			Tap("UIRightArrowBtn");
			Until(() => s_rival.GetRoomByName("game_" + SmartFoxConnection.Connection.MySelf.Name) != null);
			Ask("join_game", ("private", false), ("host_id", string.Empty));
		}
		else
		{
			Ask("host_game", ("private", false), ("host_id", "RIVAL"));
			Until(() => SmartFoxConnection.Connection.GetRoomByName("game_RIVAL") != null);
			Tap("UIRightArrowBtn");
		}
		Until(() => s_rival.LastJoinedRoom.IsGame && SmartFoxConnection.Connection.LastJoinedRoom.IsGame);
	}

	[Fact]
	public void TheScreenJoinsByDefaultAndHostsTheChosenCourse()
	{
		Open();
		Assert.Equal("ON", Toggle("UIConnectionPanel/UIJoinBtn"));
		Assert.True(Shown("UIGameSettingsPanel/JOINMODE/UIJoinModeBtn"));
		Assert.False(Shown("UIGameSettingsPanel/SETTINGS/UISelCourseRightBtn"));
		Assert.Equal(GameKitSessionMode.Client, ksConstManager.SESSION_MODE);

		Tap("UIHostBtn");
		Assert.Equal(GameKitSessionMode.Server, ksConstManager.SESSION_MODE);
		Assert.False(Shown("UIGameSettingsPanel/JOINMODE/UIJoinModeBtn"));
		Assert.Equal("HARUNA PASS, JAPAN", Text(SCREEN + COURSE + "UICourseNameText"));
		Assert.Equal("japan1", Toggle(COURSE + "UICourseToggle"));
		Assert.Equal("JAPAN", Toggle(COURSE + "UIFlagToggle"));
		Assert.False(Shown(COURSE + "UICourseLock"));

		Tap("UISelCourseRightBtn");
		Assert.Equal("japan2", Toggle(COURSE + "UICourseToggle"));
		Assert.True(Shown(COURSE + "UICourseLock"));
		Tap("UISelCourseLeftBtn");
		Tap("UISelCourseLeftBtn");
		Assert.Equal("alps3", Toggle(COURSE + "UICourseToggle"));
		Assert.Equal("SWITZERLAND", Toggle(COURSE + "UIFlagToggle"));
	}

	[Fact]
	public void ALockedCourseCannotBeHosted()
	{
		Open();
		Tap("UIHostBtn");
		Tap("UISelCourseRightBtn");
		string log = Fresh.Logged(() => Tap("UIRightArrowBtn"));
		Assert.True(PopupShown("TEXT_MM_TRACK_LOCKED"));
		Assert.DoesNotContain("host_game", log);
		Assert.Equal(eMMType.none, ksConstManager.MM_TYPE);
	}

	[Fact]
	public void PrivateModesShowTheirTipOnceAndAPrivateJoinNeedsTheHostsName()
	{
		Open();
		Tap("UIJoinModeBtn");
		Assert.Equal(eConnectionMode.Private, RRMMController.GUEST_CONNECTION_MODE);
		Assert.True(Shown("UIGameSettingsPanel/JOINMODE/JOINPRIVATE/UINameBtn"));
		Assert.True(PopupShown("MM_JION_PRIVATE_TIP"));
		Tap("UIRoot/UIButtonLayer/UICloseBtn");
		Tap("UIJoinModeBtn");
		Assert.False(Shown("UIGameSettingsPanel/JOINMODE/JOINPRIVATE/UINameBtn"));
		Tap("UIJoinModeBtn");
		Assert.False(PopUpController.INSTANCE.IsPopupActive());

		Tap("UIRightArrowBtn");
		Assert.True(PopupShown("TEXT_NOT_VALID_NAME"));
		Tap("UIRoot/UIButtonLayer/UICloseBtn");

		Tap("UINameBtn");
		foreach (KeyCode k in new[] { KeyCode.B, KeyCode.O, KeyCode.B, KeyCode.Return })
		{
			EngineHost.PressKey(k);
			EngineHost.Frames(2);
		}
		Tap("PROFILE_INPUT_1280(Clone)/UIButtonLayer/UIConfirmBtn");
		Assert.Equal("BOB", Text(SCREEN + "UIGameSettingsPanel/JOINMODE/JOINPRIVATE/UIPlayerNameText"));
		string log = Fresh.Logged(() => Tap("UIRightArrowBtn"));
		Assert.Contains("extension request join_game {private=True, host_id=BOB}", log);
		Assert.True(PopupShown("TEXT_MM_LOOKING_POPUP_TEXT"));

		Open();
		Tap("UIHostBtn");
		Tap("UIHostModeBtn");
		Assert.Equal(eConnectionMode.Private, RRMMController.HOST_CONNECTION_MODE);
		Assert.True(PopupShown("MM_HOST_PRIVATE_TIP"));
		Tap("UIRoot/UIButtonLayer/UICloseBtn");
		Tap("UIHostModeBtn");
		Tap("UIHostModeBtn");
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
	}

	[Fact]
	public void ContinueSetsTheCarAndTrackThenConnectsJoinsTheLobbyAndAsksToHost()
	{
		Launch();
		Fresh.StartToMainMenu();
		GAME_SETTINGS.ShowCarUpgradeTip = 1;
		Tap("UIMultiplayerBtn");
		Fresh.WaitForScreen<RRVehicleSelectController>("select_vehicle");
		Tap("UIBotBar/UIRightArrowBtn");
		Fresh.WaitForScreen<RRMMController>(MM);
		Until(() => SmartFoxConnection.Connection.LastJoinedRoom != null);
		Assert.True(SmartFoxConnection.Connection.IsConnected);

		Tap("UIHostBtn");
		string log = Fresh.Logged(() => Tap("UIRightArrowBtn"));
		Assert.Equal(GameManager.Instance.Player.GetCurrentCar(), ksConstManager.CAR_TYPE);
		Assert.Equal(eTrack.japan1, ksConstManager.TRACK_TYPE);
		Assert.Equal(eMMType.online, ksConstManager.MM_TYPE);
		Assert.Equal("The Lobby", SmartFoxConnection.Connection.LastJoinedRoom.Name);
		Assert.Contains("extension request host_game {private=False, host_id=PLAYER}", log);
		Assert.Equal("TEXT_PLEASE_WAIT", Text(POPUP + "UITextLayer/UITextTitle"));
		Assert.True(PopupShown("MM_LOOKING_OPPONENT\n\n20"));
	}

	[Fact]
	public void TheJoinPanelCountsTheOtherUsersInTheLobby()
	{
		Open();
		EngineHost.Seconds(2);
		Assert.True(Shown("UIGameSettingsPanel/JOINMODE/UIPlayerCount"));
		Assert.Equal("mm_player_online", Text(SCREEN + "UIGameSettingsPanel/JOINMODE/UIPlayerCount"));

		Rival();
		Until(() => Text(SCREEN + "UIGameSettingsPanel/JOINMODE/UIPlayerCount") == "mm_player_online_single");
		Assert.Equal(1, OnlineConnectionManager.INSTANCE.UserCount());

		Tap("UIJoinModeBtn");
		Assert.False(Shown("UIGameSettingsPanel/JOINMODE/UIPlayerCount"));
	}

	// With no server the connection fails, and the wait ends in the game's failure message.
	[Fact]
	public void WithNoServerTheWaitTimesOutRetryConnectsAgainAndNoStaysOnTheScreen()
	{
		Open(serverUp: false);
		Tap("UIRightArrowBtn");
		EngineHost.Seconds(19);
		Assert.False(SmartFoxConnection.Connection.IsConnected);
		Assert.True(PopupShown("TEXT_MM_WAITING\n\n01"));
		EngineHost.Seconds(2);
		Assert.True(PopupShown("TEXT_UNABLE_MM_CONNECT"));

		string log = Fresh.Logged(() => { Tap("UIRoot/UIButtonLayer/UIRightBtn"); Until(() => !SmartFoxConnection.Connection.IsConnecting); });
		Assert.Contains("SmartFox: connect to localhost:", log);
		Assert.Contains("On Connection callback got: False", log);
		Assert.True(PopupShown("TEXT_MM_WAITING"));

		EngineHost.Seconds(21);
		Tap("UIRoot/UIButtonLayer/UILeftBtn");
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Tap("UIHostBtn");
		Assert.Equal("ON", Toggle("UIConnectionPanel/UIHostBtn"));
	}

	// With the server up but no host to join, the wait ends in the failure message and the player
	// leaves the server.
	[Fact]
	public void AWaitThatRunsOutWhileConnectedLeavesTheServer()
	{
		Open();
		Rival();
		Assert.Equal(2, s_rival.GetRoomByName(GameServer.LOBBY).UserCount);
		Tap("UIRightArrowBtn");
		Until(() => PopupShown("TEXT_UNABLE_MM_CONNECT"));
		Until(() => s_rival.GetRoomByName(GameServer.LOBBY).UserCount == 1);
	}

	[Fact]
	public void LeavingTheScreenLeavesTheServer()
	{
		Open();
		Rival();
		Assert.Equal(2, s_rival.GetRoomByName(GameServer.LOBBY).UserCount);
		Tap("UILeftArrowBtn");
		Until(() => s_rival.GetRoomByName(GameServer.LOBBY).UserCount == 1);
		Assert.Equal("select_vehicle", Application.loadedLevelName);
	}

	[Fact]
	public void AGuestKeepsTheHostsProfileAndLoadsTheLevelTheHostNames()
	{
		Open();
		string log = Fresh.Logged(() => Pair(false));
		Assert.Equal(GameKitSessionMode.Client, ksConstManager.SESSION_MODE);
		Assert.Contains("extension request sendUserInfo {payload={", log);
		Assert.Contains("\"name\":\"PLAYER\"", log);

		Say("sendUserInfo", RIVAL);
		Until(() => ConnectionManager.INSTANCE.RemotePlayerName == "RIVAL");
		Assert.Equal(2, ConnectionManager.INSTANCE.RemoteCarIndex);
		Assert.Equal(3, ConnectionManager.INSTANCE.RemoteCarCostume.bodyColor);
		Assert.Equal(MM, Application.loadedLevelName);

		Say("loadLevel", "track_5");
		Until(() => OnlineConnectionManager.INSTANCE.m_connection == eConnectionState.Connected);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Equal(eTrack.canyon2, ksConstManager.TRACK_TYPE);
		Fresh.RunUntil(() => Application.loadedLevelName == "track_5", 5);
	}

	[Fact]
	public void TheHostAnswersTheGuestsProfileWithItsLevelAndLoadsIt()
	{
		Open();
		RRTracksManager.UnlockTrack(11);
		Tap("UIHostBtn");
		Tap("UISelCourseLeftBtn");
		Pair(true);
		Assert.Equal(GameKitSessionMode.Server, ksConstManager.SESSION_MODE);

		Say("sendUserInfo", RIVAL);
		Until(() => s_heard.Any(r => r.Key == "loadlevel"));
		Assert.Equal("track_12", s_heard.Find(r => r.Key == "loadlevel").Value.GetSFSObject("data").GetUtfString("payload"));
		Assert.Equal("RIVAL", ConnectionManager.INSTANCE.RemotePlayerName);
		Fresh.RunUntil(() => Application.loadedLevelName == "track_12", 5);
	}

	// The server gives the room's users everyone's messages, the sender's own too.
	[Fact]
	public void ThePlayersOwnEchoesAreIgnored()
	{
		Open();
		Pair(false);
		Until(() => s_heard.Any(r => r.Key == "userinfo"));
		Say("loadLevel", "track_2");
		Until(() => Application.loadedLevelName == "track_2");
		Assert.Equal(string.Empty, ConnectionManager.INSTANCE.RemotePlayerName);
	}

	[Fact]
	public void ALostConnectionWhileWaitingEndsTheWait()
	{
		Open();
		Tap("UIRightArrowBtn");
		s_server.Stop();
		Until(() => OnlineConnectionManager.INSTANCE.GetSmartFox == null);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Tap("UIHostBtn");
	}

	// The device's peer link: its callbacks and the other device's messages reach the manager's object by name.
	static void Peer(string method, string arg)
	{
		GameObject.Find("LocalConnectionManager").SendMessage(method, arg);
	}

	[Fact]
	public void ALocalGuestTakesThePeersProfileAndLoadsTheLevelItIsGiven()
	{
		Open();
		ksConstManager.SESSION_MODE = GameKitSessionMode.Client;
		LocalConnectionManager.INSTANCE.Connect();
		Assert.True(PopupShown("TEXT_MM_WAITING"));
		Assert.Contains("onPeerConnected-> peer1", Fresh.Logged(() => Peer("onPeerConnected", "peer1")));

		Peer("SendReceiveMessage", "{\"header\":\"player_config\",\"payload\":" + RIVAL + "}");
		Assert.Equal("RIVAL", ConnectionManager.INSTANCE.RemotePlayerName);
		Peer("SendReceiveMessage", "{\"header\":\"level_info\",\"payload\":\"track_4\"}");
		Assert.Equal(eConnectionState.Connected, LocalConnectionManager.INSTANCE.m_connection);
		Assert.Equal(eTrack.canyon1, ksConstManager.TRACK_TYPE);
		Fresh.RunUntil(() => Application.loadedLevelName == "track_4", 5);
	}

	[Fact]
	public void ALocalWaitTimesOutOffersRetryAndClosingItIgnoresLatePeers()
	{
		Open();
		LocalConnectionManager.INSTANCE.Connect();
		EngineHost.Seconds(31);
		Assert.True(PopupShown("TEXT_UNABLE_MM_CONNECT"));
		Tap("UIRoot/UIButtonLayer/UIRightBtn");
		Assert.True(PopupShown("TEXT_MM_WAITING"));

		Tap("UIRoot/UIButtonLayer/UICloseBtn");
		Assert.Equal(eConnectionState.Dosconnected, LocalConnectionManager.INSTANCE.m_connection);
		Peer("onPeerConnected", "peer1");
		EngineHost.Seconds(31);
		Assert.Equal(eConnectionState.Dosconnected, LocalConnectionManager.INSTANCE.m_connection);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
	}

	// A paired online race on track_1: as the host (its room is named after it, it sends the level)
	// or as the guest (the host's level arrives), with the rival as the other player.
	static void Race(bool host)
	{
		Open();
		if (host)
		{
			Tap("UIHostBtn");
		}
		Pair(host);
		Say("sendUserInfo", RIVAL);
		if (!host)
		{
			Say("loadLevel", "track_1");
		}
		Until(() => Application.loadedLevelName == "track_1" && GameController.GetInstance() != null && GameController.GetInstance().GetRemoteCar() != null);
	}

	static GameController Game
	{
		get { return GameController.GetInstance(); }
	}

	static GameState State
	{
		get { return Game.GameCurrentState; }
	}

	// The game's messages of that reply that the rival got, once all that the game sent so far has
	// arrived (its pause message, sent now, comes after them). No frames run meanwhile, so the game
	// sends nothing more however long the answer takes.
	static List<SFSObject> Heard(string cmd)
	{
		int before = s_headers.Count;
		Game.SendPauseRequest();
		Until(() => s_headers.Count > before, false);
		return s_heard.FindAll(r => r.Key == cmd).ConvertAll(r => r.Value);
	}

	// The opponent's side of the race start: its countdown, then the race runs.
	static void OpponentCountsDown()
	{
		Fresh.RunUntil(() => State == GameState.GameCountDownStart, 15);
		Say("startCountDown", "countdown");
		Until(() => State == GameState.GameRunning);
	}

	// A snapshot of the rival's car, sent for the server to pass on.
	static void Transform(Vector3 position, float angle)
	{
		snapShot snap = new snapShot();
		snap.position = position;
		snap.rotation = Quaternion.identity;
		snap.angle = angle;
		snap.speed = 40f;
		Say("sendTransform", snap.SerializedJSON().toJson());
	}

	[Fact]
	public void TheRemoteCarIsMadeFromTheOpponentsDataAtTheOtherStart()
	{
		Race(false);
		carRemote remote = Game.GetRemoteCar();
		Assert.Equal(CAR_SPECS.CARNAME_REMOTE, remote.name);
		Assert.Equal(GameObject.Find("startposition_1").transform.position, remote.transform.position);
		Assert.Equal(GameObject.Find("startposition_2").transform.position, Game.GetPlayer().transform.position);
		Fresh.RunUntil(() => State == GameState.GameCountDownStart, 15);
		EngineHost.Seconds(3);
		Until(() => s_heard.Count(r => r.Key == "skipintro") >= 2);
		Assert.Equal("RIVAL", GameObject.Find("INGAMEHUD_1280(Clone)").transform.Find("HUD_TEXTS/TEXT_OPPONENT").GetComponent<SpriteText>().Text);

		Race(true);
		Assert.Equal(GameObject.Find("startposition_2").transform.position, Game.GetRemoteCar().transform.position);
		Assert.Equal(GameObject.Find("startposition_1").transform.position, Game.GetPlayer().transform.position);
	}

	[Fact]
	public void TheOpponentsSkipAndCountdownMoveTheStartAndSnapshotsGoBothWays()
	{
		Race(true);
		Assert.Equal(GameState.GameIntro, State);
		Say("skipIntro", string.Empty);
		Until(() => State != GameState.GameIntro);
		Assert.Equal(GameState.GameIntroFade, State);
		Fresh.RunUntil(() => State == GameState.GameCountDownStart, 15);
		EngineHost.Seconds(5);
		Assert.Equal(GameState.GameCountDownStart, State);
		Assert.Single(Heard("startcountdown"));
		Assert.Empty(Heard("skipintro"));
		Say("startCountDown", "countdown");
		Until(() => State == GameState.GameRunning);

		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		int before = Heard("transform").Count;
		EngineHost.Seconds(2);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		List<SFSObject> transforms = Heard("transform");
		Assert.InRange(transforms.Count - before, 19, 21);
		snapShot mine = new snapShot();
		mine.DeserializedJSON(transforms.Last().GetSFSObject("snapshot").GetUtfString("payload"));
		Assert.True(mine.position.z > 5f && mine.speed > 10f);

		carRemote remote = Game.GetRemoteCar();
		Transform(new Vector3(4f, 0f, 30f), 25f);
		Until(() => remote.MyAngle == 25f);
		EngineHost.Seconds(1);
		Assert.True(Vector3.Distance(remote.transform.position, new Vector3(4f, 0f, 30f)) < 0.5f);

		// The server's clock answers the race's time requests.
		Until(() => TimeManager.Instance.AveragePing > 0.0);
	}

	// At time up the player's end goes out and the race waits for the opponent's, whose higher score
	// wins. Both cars replay, and the end of the replay is sent.
	[Fact]
	public void TheRaceWaitsForTheOpponentsEndAndTheReplayShowsBothCars()
	{
		Race(true);
		ksConstManager.RACE_TIME = 5f;
		OpponentCountsDown();
		Transform(new Vector3(4f, 0f, 20f), 0f);
		Fresh.RunUntil(() => State == GameState.GameFinished, 7);
		Until(() => s_heard.Any(r => r.Key == "endgame"));
		Hashtable end = s_heard.Find(r => r.Key == "endgame").Value.GetSFSObject("data").GetUtfString("payload").hashtableFromJson();
		Assert.Equal("0", end["final_score"]);
		Assert.Equal("0", end["time_left"]);
		EngineHost.Seconds(10);
		Assert.Equal(GameState.GameFinished, State);

		Say("sendEndGame", "{\"final_score\":\"100\",\"time_left\":\"0\"}");
		Until(() => ksConstManager.Session.STAT.OPPONENT_SCORE == 100);
		Assert.False(ksConstManager.Session.STAT.PLAYER_WON);
		Fresh.RunUntil(() => State == GameState.GameReplay, 10);
		carRemote remote = Game.GetRemoteCar();
		Assert.Equal(eRecorderState.state_playing, remote.recRef.State);
		EngineHost.Seconds(1);
		Assert.True(remote.transform.position.z > 1f);
		// What still arrives is ignored: the rival's end of replay, sent after it, is seen first.
		Transform(new Vector3(50f, 0f, 0f), 0f);
		Say("sendReplayDone", "endofreplay");
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			Until(() => log.ToString().Contains("oppoenetReplayDone"));
		}
		finally
		{
			Console.SetOut(console);
		}
		EngineHost.Seconds(1);
		Assert.True(remote.transform.position.x < 5f);

		EngineHost.PressKey(KeyCode.Space);
		Fresh.RunUntil(() => Application.loadedLevelName == "race_results", 10);
		Until(() => s_heard.Any(r => r.Key == "replaydone"));
		Assert.Single(s_heard.FindAll(r => r.Key == "replaydone"));
	}

	// Equal scores go to the one with more time left.
	[Fact]
	public void AnOpponentWhoRanOutOfTimeLosesToTheFinishAtEqualScores()
	{
		Race(false);
		OpponentCountsDown();
		Say("sendEndGame", "{\"final_score\":\"0\",\"time_left\":\"0\"}");
		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => State == GameState.GameFinished, 90);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		Assert.Equal(0, ksConstManager.Session.RECORD.TOTAL_SCORE);
		Assert.True(ksConstManager.Session.STAT.TIME_LEFT > 0);
		Until(() => State == GameState.GameReplay);
		Assert.True(ksConstManager.Session.STAT.PLAYER_WON);
	}

	// A player who has finished waits with the time still shown; its running out ends nothing again,
	// and the opponent's time-up end then decides.
	[Fact]
	public void AFinishedPlayerKeepsItsResultWhenTheWaitingTimeRunsOut()
	{
		Race(false);
		// Short enough that the wait stays within the two minutes without word from the opponent.
		ksConstManager.RACE_TIME = 50f;
		OpponentCountsDown();
		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => State == GameState.GameFinished, 90);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		int timeLeft = ksConstManager.Session.STAT.TIME_LEFT;
		Assert.True(timeLeft > 0);
		Fresh.RunUntil(() => HUDController.GetInstance().Timer.getTime() == 0, 40);
		EngineHost.Seconds(1);
		Assert.Equal(GameState.GameFinished, State);
		Assert.Equal(timeLeft, ksConstManager.Session.STAT.TIME_LEFT);
		Say("sendEndGame", "{\"final_score\":\"100\",\"time_left\":\"0\"}");
		Until(() => State == GameState.GameReplay);
		Assert.Equal(100, ksConstManager.Session.STAT.OPPONENT_SCORE);
		Assert.Equal(timeLeft, ksConstManager.Session.STAT.TIME_LEFT);
	}

	// A message the rival sets as its user variables (header and payload), which its room gets.
	static void Set(eMessageTag header, string payload)
	{
		s_rival.Send(new SetUserVariablesRequest(new List<UserVariable>
		{
			new SFSUserVariable("header", header.ToString()), new SFSUserVariable("payload", payload)
		}));
	}

	[Fact]
	public void PauseResumeAndSnapshotsWithoutUdpGoThroughTheRoomsUserVariables()
	{
		Race(true);
		OpponentCountsDown();
		OnlineConnectionManager.USE_UDP = false;
		snapShot snap = new snapShot();
		snap.position = new Vector3(4f, 0f, 12f);
		snap.rotation = Quaternion.identity;
		Set(eMessageTag.game_data, snap.SerializedJSON().toJson());
		Until(() => Game.GetRemoteCar().transform.position.z > 11.5f);
		Until(() => s_headers.Contains("game_data"));

		Set(eMessageTag.pause_game, "pause");
		Until(() => State == GameState.GamePaused);
		Assert.True(PauseMenuController.INSTANCE.m_pauseRoot.activeSelf);
		Set(eMessageTag.resume_game, "resume");
		Until(() => State == GameState.GameRunning);
		Assert.False(PauseMenuController.INSTANCE.m_pauseRoot.activeSelf);

		// The game sends its own pause and resume nowhere (pausing is off in multiplayer); sent, they reach the opponent.
		Game.SendPauseRequest();
		Game.SendResumeRequest();
		Until(() => s_headers.Contains("resume_game"));
		Assert.Equal(new[] { "pause_game", "resume_game" }, s_headers.Where(h => h != "game_data"));
		Assert.Equal(GameState.GameRunning, State);
	}

	[Fact]
	public void ALostConnectionInTheRacePausesItAndItsPopupLeadsBackToTheLobby()
	{
		Race(true);
		OpponentCountsDown();
		SmartFox lost = SmartFoxConnection.Connection;
		s_server.Stop();
		Until(() => State == GameState.GamePaused);
		Assert.Equal("TEXT_DISCONNECTED", Text(POPUP + "UITextLayer/UITextTitle"));
		Assert.True(PopupShown("MM_PEER_DISCONNECTED"));
		Tap("UIRoot/UIButtonLayer/UICloseBtn");
		Fresh.WaitForScreen<RRMMController>(MM);
		Assert.Equal(eGameState.gamestate_multiplayer, GameManager.Instance.GameState);
		Assert.NotSame(lost, OnlineConnectionManager.INSTANCE.GetSmartFox);
	}

	// Only the opponent's snapshots (or messages) count as word from it: two game minutes without.
	[Fact]
	public void TwoMinutesWithoutWordFromTheOpponentEndTheRaceAsALostConnection()
	{
		Race(true);
		ksConstManager.RACE_TIME = 600f;
		OpponentCountsDown();
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.Seconds(20);
			Transform(new Vector3(4f, 0f, 10f * i), 0f);
		}
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		EngineHost.Seconds(55);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		EngineHost.Seconds(15);
		Assert.True(PopupShown("MM_PEER_DISCONNECTED"));
	}
}
