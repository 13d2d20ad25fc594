/*
 * The settings' enums. eGameSettingsItem names are the keys GAME_SETTINGS stores the settings under,
 * so they are spelled exactly as GAME_SETTINGS uses them. The others are the settings' values; where
 * a toggle shows a value's name, the value order is the toggle's order.
 */

public enum eGameSettingsItem : int
{
	difficulty = 0,
	camera_mode,
	sensitivity_settings,
	stabilization_state,
	steering_type,
	unit_type,
	lb_auto_mode,
	lb_default_type,
	show_tutorial,
	show_upgrade_tip,
	show_unlock_upgrade_tip,
	show_unlock_track_tip,
	show_mm_tip,
	player_name_popup,
	CarSelect_Upgrade_Tip,
	Seetings_adjust_tip,
	mm_private_host,
	mm_private_join,
	congrats_has_shown,
	reset_layout,
	lb_default_index,
	got_share_post_reward,
	got_share_image_reward,
	apptype,
	bov_fx,
	comment_sound,
	crowd_sound,
	music_value,
	sound_fx_value,
	engine_fx_value,
	accelerator_type,
	throttle_style,
	opacity_settings,
	hud_layout,
	language,
	latest_unlocked_track
}

public enum eGameDifficulty : int
{
	easy = 0,
	medium,
	hard
}

/// <summary>
/// The four selectable modes are 0 to 3; None (no mode forced) lies outside them.
/// </summary>
public enum eCameraMode : int
{
	None = -1,
	Low = 0,
	Medium,
	High,
	first_person
}

public enum eSensitivitySettings : int
{
	very_low = 0,
	low,
	normal,
	high,
	very_high
}

/// <summary>
/// A switch setting. The settings store it as off/on and the option screens show it as
/// disabled/enabled: the same two values, and ToString gives the first name declared for a value.
/// </summary>
public enum eActiveState : int
{
	disabled = 0,
	enabled = 1,
	off = disabled,
	on = enabled
}

/// <summary>
/// TILT is the settings' name for steering by the accelerometer.
/// </summary>
public enum eSteeringType : int
{
	accelerometer = 0,
	virtual_wheel = 1,
	TILT = accelerometer
}

public enum eSpeedUnit : int
{
	mph = 0,
	kph
}

/// <summary>
/// The default board the options screen offers: local or online. friendsOnly, the settings' default,
/// is the board that is not public: the local one.
/// </summary>
public enum eLBType : int
{
	local = 0,
	online,
	friendsOnly = local
}

/// <summary>
/// The board the leaderboards screen shows.
/// </summary>
public enum eLeaderboardState
{
	None,
	LocalLB,
	WorldLB
}

public enum eControlType : int
{
	autoaccel = 0,
	pedal
}

public enum eThrottleStyle : int
{
	Classic = 0
}

public enum eOpacitySettings : int
{
	default_opacity = 0
}

public enum eHUDLayout : int
{
	default_layout = 0,
	layout_left
}

public enum eTournamentStage : int
{
	none = 0,
	quater_final,
	semi_final,
	final,
	qty
}

/// <summary>
/// The options screen's tabs.
/// </summary>
public enum eOptionState : int
{
	GameSettingsState = 0,
	AudioSettingsState,
	ProfileState,
	LanguageState
}
