using System;
using System.Collections;
using System.IO;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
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
		Fresh.StartToMainMenu();
		GameManager.Instance.PlayMode = ePlayMode.playmode_multiplayer;
		LevelLoading.INSTANCE.StartCoroutine(LevelLoading.INSTANCE.LoadLevelByName(MM));
		Fresh.WaitForScreen<RRMMController>(MM);
	}

	static void Tap(string name, bool wanted = true)
	{
		Assert.True(wanted == UIManager.Tap(name), "tap " + name);
		EngineHost.Seconds(0.5f);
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

	static string Logged(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { run(); } finally { Console.SetOut(console); }
		return log.ToString();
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
		string log = Logged(() => Tap("UIRightArrowBtn"));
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
		string log = Logged(() => Tap("UIRightArrowBtn"));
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
		string log = Logged(() => Tap("UIRightArrowBtn"));
		Assert.Equal(GameManager.Instance.Player.GetCurrentCar(), ksConstManager.CAR_TYPE);
		Assert.Equal(eTrack.japan1, ksConstManager.TRACK_TYPE);
		Assert.Equal(eMMType.online, ksConstManager.MM_TYPE);
		Assert.Equal("The Lobby", SmartFoxConnection.Connection.LastJoinedRoom.Name);
		Assert.Contains("extension request host_game {private=False, host_id=DEFAULT_PLAYER_NAME}", log);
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

		string log = Logged(() => { Tap("UIRoot/UIButtonLayer/UIRightBtn"); EngineHost.Seconds(1); });
		Assert.Contains("SmartFox: connect to 203.0.113.10:9933", log);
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
		string log = Logged(() => PairIn("game_HOSTNAME"));
		Assert.Equal(GameKitSessionMode.Client, ksConstManager.SESSION_MODE);
		Assert.Contains("extension request sendUserInfo {payload={", log);
		Assert.Contains("\"name\":\"DEFAULT_PLAYER_NAME\"", log);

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

		string log = Logged(() => Reply("userinfo", 99, RIVAL));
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
		Assert.Contains("onPeerConnected-> peer1", Logged(() => Peer("onPeerConnected", "peer1")));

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
}
