using System.Collections;
using System.Collections.Generic;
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

	// From the main menu to the matchmaking screen in multiplayer mode, loaded as the screens load it.
	static void Open()
	{
		Fresh.Launch();
		GAME_SETTINGS.ControlType = eControlType.pedal;
		Fresh.StartToMainMenu();
		GameManager.Instance.PlayMode = ePlayMode.playmode_multiplayer;
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(MM));
		Fresh.WaitForScreen<RRMMController>(MM);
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

	// The server's part: an event it sends this player's client, delivered in the next physics step.
	static void Server(string type, Hashtable args)
	{
		SmartFoxConnection.Connection.DispatchEvent(new SFSEvent(type, args));
		EngineHost.Frame();
	}

	// An extension's answer: sent by the user of that id, with payload under data.
	static void Reply(string cmd, int senderId, string payload)
	{
		SFSObject data = new SFSObject();
		data.PutUtfString("payload", payload);
		SFSObject args = new SFSObject();
		args.PutInt("id", senderId);
		args.PutSFSObject("data", data);
		Server(SFSEvent.EXTENSION_RESPONSE, new Hashtable { { "cmd", cmd }, { "params", args } });
	}

	const string RIVAL = "{\"name\":\"RIVAL\",\"car_index\":\"2\",\"car_body_kit\":\"1\",\"car_body_color\":\"3\",\"car_wheel\":\"0\",\"car_wheel_color\":\"2\",\"car_window_tint\":\"1\",\"car_spoiler\":\"0\"}";

	// The server puts the player in a game room (its name holds the host's user name).
	static void PairIn(string roomName)
	{
		Server(SFSEvent.ROOM_JOIN, new Hashtable { { "room", new Room(7, roomName, true) } });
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
		Fresh.Launch();
		Fresh.StartToMainMenu();
		GAME_SETTINGS.ShowCarUpgradeTip = 1;
		Tap("UIMultiplayerBtn");
		Fresh.WaitForScreen<RRVehicleSelectController>("select_vehicle");
		Tap("UIBotBar/UIRightArrowBtn");
		Fresh.WaitForScreen<RRMMController>(MM);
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

		SmartFox other = new SmartFox(false);
		other.Connect("localhost", 9933);
		other.ProcessEvents();
		other.Send(new LoginRequest("OTHER", "", "Driftoutlaw"));
		other.Send(new JoinRoomRequest("The Lobby"));
		other.ProcessEvents();
		EngineHost.Seconds(2);
		Assert.Equal(1, OnlineConnectionManager.INSTANCE.UserCount());
		Assert.Equal("mm_player_online_single", Text(SCREEN + "UIGameSettingsPanel/JOINMODE/UIPlayerCount"));

		Tap("UIJoinModeBtn");
		Assert.False(Shown("UIGameSettingsPanel/JOINMODE/UIPlayerCount"));
	}

	[Fact]
	public void WithNoAnswerTheWaitTimesOutRetryConnectsAgainAndNoStaysOnTheScreen()
	{
		Open();
		Tap("UIRightArrowBtn");
		EngineHost.Seconds(19);
		Assert.True(PopupShown("MM_LOOKING_OPPONENT\n\n01"));
		EngineHost.Seconds(2);
		Assert.True(PopupShown("TEXT_UNABLE_MM_CONNECT"));

		string log = Fresh.Logged(() => { Tap("UIRoot/UIButtonLayer/UIRightBtn"); EngineHost.Seconds(1); });
		Assert.Contains("SmartFox: connect to localhost:9933", log);
		Assert.Contains("extension request join_game", log);
		Assert.True(PopupShown("MM_LOOKING_OPPONENT"));

		EngineHost.Seconds(21);
		Tap("UIRoot/UIButtonLayer/UILeftBtn");
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Tap("UIHostBtn");
		Assert.Equal("ON", Toggle("UIConnectionPanel/UIHostBtn"));
	}

	[Fact]
	public void AGuestKeepsTheHostsProfileAndLoadsTheLevelTheHostNames()
	{
		Open();
		Tap("UIRightArrowBtn");
		string log = Fresh.Logged(() => PairIn("game_HOSTNAME"));
		Assert.Equal(GameKitSessionMode.Client, ksConstManager.SESSION_MODE);
		Assert.Contains("extension request sendUserInfo {payload={", log);
		Assert.Contains("\"name\":\"PLAYER\"", log);

		Reply("userinfo", 99, RIVAL);
		Assert.Equal("RIVAL", ConnectionManager.INSTANCE.RemotePlayerName);
		Assert.Equal(2, ConnectionManager.INSTANCE.RemoteCarIndex);
		Assert.Equal(3, ConnectionManager.INSTANCE.RemoteCarCostume.bodyColor);
		Assert.Equal(MM, Application.loadedLevelName);

		Reply("loadlevel", 99, "track_5");
		Assert.Equal(eConnectionState.Connected, OnlineConnectionManager.INSTANCE.m_connection);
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
		Tap("UIRightArrowBtn");
		PairIn("game_" + SmartFoxConnection.Connection.MySelf.Name);
		Assert.Equal(GameKitSessionMode.Server, ksConstManager.SESSION_MODE);

		string log = Fresh.Logged(() => Reply("userinfo", 99, RIVAL));
		Assert.Contains("extension request loadLevel {payload=track_12}", log);
		Assert.Equal("RIVAL", ConnectionManager.INSTANCE.RemotePlayerName);
		Fresh.RunUntil(() => Application.loadedLevelName == "track_12", 5);
	}

	[Fact]
	public void ThePlayersOwnEchoesAreIgnored()
	{
		Open();
		Tap("UIRightArrowBtn");
		PairIn("game_HOSTNAME");
		Reply("userinfo", SmartFoxConnection.Connection.MySelf.Id, RIVAL);
		Assert.Equal(string.Empty, ConnectionManager.INSTANCE.RemotePlayerName);
		Reply("loadlevel", SmartFoxConnection.Connection.MySelf.Id, "track_2");
		Assert.NotEqual(eConnectionState.Connected, OnlineConnectionManager.INSTANCE.m_connection);

		Reply("loadlevel", 99, "track_2");
		Fresh.RunUntil(() => Application.loadedLevelName == "track_2", 5);
	}

	[Fact]
	public void ALostConnectionWhileWaitingEndsTheWait()
	{
		Open();
		Tap("UIRightArrowBtn");
		Server(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", "unknown" } });
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		Assert.Null(OnlineConnectionManager.INSTANCE.GetSmartFox);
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
	// or as the guest (the host's level arrives). The server's extension requests are collected.
	static List<ExtensionRequest> Race(bool host, string rival = RIVAL)
	{
		Open();
		List<ExtensionRequest> sent = new List<ExtensionRequest>();
		SmartFox.ExtensionRequestSent += (client, request) => sent.Add(request);
		if (host)
		{
			Tap("UIHostBtn");
		}
		Tap("UIRightArrowBtn");
		PairIn(host ? "game_" + SmartFoxConnection.Connection.MySelf.Name : "game_HOSTNAME");
		Reply("userinfo", 99, rival);
		if (!host)
		{
			Reply("loadlevel", 99, "track_1");
		}
		Fresh.RunUntil(() => Application.loadedLevelName == "track_1" && GameController.GetInstance() != null && GameController.GetInstance().GetRemoteCar() != null, 5);
		return sent;
	}

	static GameController Game
	{
		get { return GameController.GetInstance(); }
	}

	static GameState State
	{
		get { return Game.GameCurrentState; }
	}

	static int Count(List<ExtensionRequest> sent, string cmd)
	{
		return sent.FindAll(r => r.Command == cmd).Count;
	}

	// The opponent's side of the race start: its countdown, then the race runs.
	static void OpponentCountsDown()
	{
		Fresh.RunUntil(() => State == GameState.GameCountDownStart, 15);
		Reply("startcountdown", 99, "countdown");
		Fresh.RunUntil(() => State == GameState.GameRunning, 10);
	}

	// A snapshot of the other car as the server relays it.
	static void Transform(long timestamp, Vector3 position, float angle)
	{
		snapShot snap = new snapShot();
		snap.position = position;
		snap.rotation = Quaternion.identity;
		snap.angle = angle;
		snap.speed = 40f;
		SFSObject payload = new SFSObject();
		payload.PutUtfString("payload", snap.SerializedJSON().toJson());
		SFSObject args = new SFSObject();
		args.PutInt("id", 99);
		args.PutLong("timestamp", timestamp);
		args.PutSFSObject("snapshot", payload);
		Server(SFSEvent.EXTENSION_RESPONSE, new Hashtable { { "cmd", "transform" }, { "params", args } });
	}

	[Fact]
	public void TheRemoteCarIsMadeFromTheOpponentsDataAtTheOtherStart()
	{
		List<ExtensionRequest> sent = Race(false);
		carRemote remote = Game.GetRemoteCar();
		Assert.Equal(CAR_SPECS.CARNAME_REMOTE, remote.name);
		Assert.Equal(GameObject.Find("startposition_1").transform.position, remote.transform.position);
		Assert.Equal(GameObject.Find("startposition_2").transform.position, Game.GetPlayer().transform.position);
		Fresh.RunUntil(() => State == GameState.GameCountDownStart, 15);
		EngineHost.Seconds(3);
		Assert.True(Count(sent, "skipIntro") >= 2);
		Assert.Equal("RIVAL", GameObject.Find("INGAMEHUD_1280(Clone)").transform.Find("HUD_TEXTS/TEXT_OPPONENT").GetComponent<SpriteText>().Text);

		Race(true);
		Assert.Equal(GameObject.Find("startposition_2").transform.position, Game.GetRemoteCar().transform.position);
		Assert.Equal(GameObject.Find("startposition_1").transform.position, Game.GetPlayer().transform.position);
	}

	[Fact]
	public void TheOpponentsSkipAndCountdownMoveTheStartAndSnapshotsGoBothWays()
	{
		List<ExtensionRequest> sent = Race(true);
		Assert.Equal(GameState.GameIntro, State);
		Reply("skipintro", 99, string.Empty);
		Assert.Equal(GameState.GameIntroFade, State);
		Fresh.RunUntil(() => State == GameState.GameCountDownStart, 15);
		Assert.Equal(1, Count(sent, "startCountDown"));
		EngineHost.Seconds(5);
		Assert.Equal(GameState.GameCountDownStart, State);
		Assert.Equal(0, Count(sent, "skipIntro"));
		Reply("startcountdown", 99, "countdown");
		Fresh.RunUntil(() => State == GameState.GameRunning, 10);

		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		int before = Count(sent, "sendTransform");
		EngineHost.Seconds(2);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		Assert.InRange(Count(sent, "sendTransform") - before, 19, 21);
		snapShot mine = new snapShot();
		mine.DeserializedJSON(sent.FindLast(r => r.Command == "sendTransform").Parameters.GetUtfString("payload"));
		Assert.True(mine.position.z > 5f && mine.speed > 10f);

		carRemote remote = Game.GetRemoteCar();
		Transform(1000, new Vector3(4f, 0f, 30f), 25f);
		EngineHost.Seconds(1);
		Assert.True(Vector3.Distance(remote.transform.position, new Vector3(4f, 0f, 30f)) < 0.5f);
		Assert.Equal(25f, remote.MyAngle);
		Transform(900, new Vector3(4f, 0f, 0f), 0f);
		EngineHost.Seconds(1);
		Assert.True(remote.transform.position.z > 29f);

		Assert.Equal(0.0, TimeManager.Instance.AveragePing);
		SFSObject time = new SFSObject();
		time.PutInt("id", 0);
		time.PutLong("t", 123456L);
		EngineHost.Seconds(2.5f);
		Server(SFSEvent.EXTENSION_RESPONSE, new Hashtable { { "cmd", "time" }, { "params", time } });
		Assert.True(TimeManager.Instance.AveragePing > 0.0);
	}

	static void OpponentEnds(string score, string timeLeft)
	{
		Reply("endgame", 99, "{\"final_score\":\"" + score + "\",\"time_left\":\"" + timeLeft + "\"}");
	}

	// At time up the player's end goes out and the race waits for the opponent's, whose higher score
	// wins. Both cars replay, and the end of the replay is sent.
	[Fact]
	public void TheRaceWaitsForTheOpponentsEndAndTheReplayShowsBothCars()
	{
		List<ExtensionRequest> sent = Race(true);
		ksConstManager.RACE_TIME = 5f;
		OpponentCountsDown();
		Transform(1000, new Vector3(4f, 0f, 20f), 0f);
		Fresh.RunUntil(() => State == GameState.GameFinished, 7);
		Hashtable end = sent.Find(r => r.Command == "sendEndGame").Parameters.GetUtfString("payload").hashtableFromJson();
		Assert.Equal("0", end["final_score"]);
		Assert.Equal("0", end["time_left"]);
		EngineHost.Seconds(10);
		Assert.Equal(GameState.GameFinished, State);

		OpponentEnds("100", "0");
		Assert.Equal(100, ksConstManager.Session.STAT.OPPONENT_SCORE);
		Assert.False(ksConstManager.Session.STAT.PLAYER_WON);
		Fresh.RunUntil(() => State == GameState.GameReplay, 10);
		carRemote remote = Game.GetRemoteCar();
		Assert.Equal(eRecorderState.state_playing, remote.recRef.State);
		EngineHost.Seconds(1);
		Assert.True(remote.transform.position.z > 1f);
		Transform(2000, new Vector3(50f, 0f, 0f), 0f);
		EngineHost.Seconds(1);
		Assert.True(remote.transform.position.x < 5f);

		EngineHost.PressKey(KeyCode.Space);
		Fresh.RunUntil(() => Application.loadedLevelName == "race_results", 10);
		Assert.Equal(1, Count(sent, "sendReplayDone"));
	}

	// Equal scores go to the one with more time left.
	[Fact]
	public void AnOpponentWhoRanOutOfTimeLosesToTheFinishAtEqualScores()
	{
		Race(false);
		OpponentCountsDown();
		OpponentEnds("0", "0");
		Assert.Equal(GameState.GameRunning, State);
		EngineHost.PressKey(KeyCode.UpArrow);
		EngineHost.HoldKey(KeyCode.UpArrow, true);
		Fresh.RunUntil(() => State == GameState.GameFinished, 90);
		EngineHost.HoldKey(KeyCode.UpArrow, false);
		Assert.Equal(0, ksConstManager.Session.RECORD.TOTAL_SCORE);
		Assert.True(ksConstManager.Session.STAT.TIME_LEFT > 0);
		Assert.True(ksConstManager.Session.STAT.PLAYER_WON);
		Fresh.RunUntil(() => State == GameState.GameReplay, 10);
	}

	// The opponent as a second client of this process, in the race's game room.
	static SmartFox Opponent()
	{
		SmartFox other = new SmartFox(false);
		other.Connect("localhost", 9933);
		other.Send(new LoginRequest("RIVAL", "", "Driftoutlaw"));
		other.DispatchEvent(new SFSEvent(SFSEvent.ROOM_JOIN, new Hashtable { { "room", SmartFoxConnection.Connection.LastJoinedRoom } }));
		other.ProcessEvents();
		return other;
	}

	// A message the opponent sets as its user variables (header and payload), which its room gets.
	static void Say(SmartFox other, eMessageTag header, string payload)
	{
		other.Send(new SetUserVariablesRequest(new List<UserVariable>
		{
			new SFSUserVariable("header", header.ToString()), new SFSUserVariable("payload", payload)
		}));
		EngineHost.Frame();
	}

	[Fact]
	public void PauseResumeAndSnapshotsWithoutUdpGoThroughTheRoomsUserVariables()
	{
		Race(true);
		OpponentCountsDown();
		SmartFox other = Opponent();
		Say(other, eMessageTag.pause_game, "pause");
		Assert.Equal(GameState.GamePaused, State);
		Assert.True(PauseMenuController.INSTANCE.m_pauseRoot.activeSelf);
		Say(other, eMessageTag.resume_game, "resume");
		Assert.Equal(GameState.GameRunning, State);
		Assert.False(PauseMenuController.INSTANCE.m_pauseRoot.activeSelf);

		// The game sends its own pause and resume nowhere (pausing is off in multiplayer); sent, they reach the opponent.
		other.ProcessEvents();
		List<string> heard = new List<string>();
		other.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, e => heard.Add(((User)e.Params["user"]).GetVariable("header").GetStringValue()));
		Game.SendPauseRequest();
		Game.SendResumeRequest();
		EngineHost.Frame();
		other.ProcessEvents();
		Assert.Equal(new[] { "pause_game", "resume_game" }, heard);
		Assert.Equal(GameState.GameRunning, State);

		OnlineConnectionManager.USE_UDP = false;
		snapShot snap = new snapShot();
		snap.position = new Vector3(4f, 0f, 12f);
		snap.rotation = Quaternion.identity;
		Say(other, eMessageTag.game_data, snap.SerializedJSON().toJson());
		EngineHost.Seconds(1);
		Assert.True(Game.GetRemoteCar().transform.position.z > 11.5f);
		heard.Clear();
		other.ProcessEvents();
		Assert.Contains("game_data", heard);
	}

	[Fact]
	public void ALostConnectionInTheRacePausesItAndItsPopupLeadsBackToTheLobby()
	{
		Race(true);
		OpponentCountsDown();
		SmartFox lost = SmartFoxConnection.Connection;
		Server(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", "unknown" } });
		Assert.Equal(GameState.GamePaused, State);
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
			Transform(i * 1000, new Vector3(4f, 0f, 10f * i), 0f);
		}
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		EngineHost.Seconds(55);
		Assert.False(PopUpController.INSTANCE.IsPopupActive());
		EngineHost.Seconds(15);
		Assert.True(PopupShown("MM_PEER_DISCONNECTED"));
	}
}
