/*
 * The race's events, handed with the race messages (OnGameStart, OnGamePause, OnGameResume,
 * OnGameEnd) to GameController, the HUD and the cars. An event is its type, one of GameEvent's names.
 */
public class DMEvent
{
	private string m_type;

	public DMEvent(string type)
	{
		m_type = type;
	}

	public string Type
	{
		get { return m_type; }
	}
}

public class GameEvent : DMEvent
{
	public const string START_GAME = "START_GAME";
	public const string PAUSE_GAME = "PAUSE_GAME";
	public const string RESUME_GAME = "RESUME_GAME";
	/// <summary>The race time ran out (Timer).</summary>
	public const string GAME_TIME_UP = "GAME_TIME_UP";
	/// <summary>The car passed the last checkpoint in a race.</summary>
	public const string GAME_FINISHED = "GAME_FINISHED";
	/// <summary>The car passed the last checkpoint in practice, which has no race time.</summary>
	public const string PRACTICE_END = "PRACTICE_END";

	public GameEvent(string type) : base(type)
	{
	}
}
