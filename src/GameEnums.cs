/*
 * The game's flow enums: scenes (eGameState, in the order of GameManager.arSceneNames), play modes,
 * the in-race states, the device classes, the app type, the debug modes and the languages.
 */

/// <summary>
/// One value per scene, in the order of GameManager.arSceneNames, so (int)state indexes that list.
/// gamestate_none lies outside it.
/// </summary>
public enum eGameState : int
{
	gamestate_none = -1,
	gamestate_main_menu = 0,
	gamestate_select_vehicle,
	gamestate_perfmods,			// scene "upgrade_vehicle": the performance mods of the current car
	gamestate_select_course,
	gamestate_congratulations,
	gamestate_drift_battle,
	gamestate_game_options,
	gamestate_leaderboards,
	gamestate_multiplayer,
	gamestate_race_results,
	gamestate_shop,
	gamestate_extra,
	gamestate_dummy_loader,
	gamestate_tutorial,
	gamestate_upgrade,
	gamestate_track_1,
	gamestate_track_2,
	gamestate_track_3,
	gamestate_track_4,
	gamestate_track_5,
	gamestate_track_6,
	gamestate_track_7,
	gamestate_track_8,
	gamestate_track_9,
	gamestate_track_10,
	gamestate_track_11,
	gamestate_track_12,
	gamestate_track_13
}

/// <summary>
/// playmode_none lies below the five modes, so GameManager.GetDevicePlaymodeOffset gives five slots
/// per device class.
/// </summary>
public enum ePlayMode : int
{
	playmode_none = -1,
	playmode_career = 0,
	playmode_practice,
	playmode_tutorial,
	playmode_multiplayer,
	playmode_tournament
}

/// <summary>
/// The states of a race, in the order GameController passes through them.
/// </summary>
public enum GameState : int
{
	GameIntro = 0,
	GameIntroFade,
	GameCountDownFade,
	GameCountDownStart,
	GameCountDown,
	GameRunning,
	GamePaused,
	GameFinished,
	GameEnding,
	GameReplay
}

/// <summary>
/// Device quality classes. The real classes run from AndroidSlowDevice (0) to HighEndDevice without a
/// gap; None (no class forced) and Unknown lie below them.
/// </summary>
public enum eDeviceClassDMO : int
{
	None = -2,
	Unknown = -1,
	AndroidSlowDevice = 0,
	AndroidSlowLargeDevice,
	AndroidMediDevice,
	AndroidMediLargeDevice,
	AndroidFastDevice,
	AndroidFastLargeDevice,
	MetroRTDevice,
	MetroDevice,
	WP8LowDevice,
	WP8HighDevice,
	SlowDevice,
	MediumDevice,
	MediumDevice_Large,
	FastDevice,
	FastDevice_Large,
	HighEndDevice
}

public enum eAppType : int
{
	lite = 0,
	full = 1
}

public enum eDebugMode : int
{
	None = 0,
	RecordingAI
}

/// <summary>
/// Stored by value under the language setting; en is 0, the default.
/// </summary>
public enum LanguageCode : int
{
	en = 0,
	en_GB,
	en_US,
	fr,
	de,
	es,
	it,
	pt,
	nl,
	ru,
	ja,
	ko,
	zh
}
