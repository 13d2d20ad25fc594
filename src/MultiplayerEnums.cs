/*
 * Multiplayer's enums. eMMType: how two players are paired (its int is the matchmaking screen's
 * connection type: 1 online). GameKitSessionMode: the side a player plays, Server (the host, who
 * fixes the track) or Client (the guest). eMessageKeys and eMessageTag: the keys and headers of the
 * messages the two sides exchange, sent by name.
 */

public enum eMMType
{
	none = 0,
	online,
	local
}

public enum eMMState
{
	none = 0,
	host,
	join
}

public enum eConnectionMode
{
	Public = 0,
	Private = 1
}

public enum eConnectionState
{
	Connecting = 0,
	Connected,
	Dosconnected
}

public enum GameKitSessionMode
{
	Server = 0,
	Client = 1
}

public enum eMessageKeys
{
	header = 0,
	payload
}

public enum eMessageTag
{
	skip_intro = 0,
	count_down,
	pause_game,
	resume_game,
	end_game,
	replay_done,
	timer_update,
	game_data,
	sending_token,
	player_config,
	level_info
}
