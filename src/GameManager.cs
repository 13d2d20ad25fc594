/*
 * Holds the game-wide state: the current and previous scene state, the play mode and the player
 * profile, all reached through a single instance created on first access. Scene names and
 * eGameState values are tied by position, so a name's array index is its state's numeric value,
 * and the lookups, range checks and ForceUpdateGameState all depend on that order. Initialize
 * creates the profile, so Player is null until it has run.
 */
using System;
using UnityEngine;

public class GameManager
{
	private PlayerProfile m_PlayerProfile;

	private eGameState m_CurrentGameState = eGameState.gamestate_none;

	private eGameState m_PreviousGameState = eGameState.gamestate_none;

	private ePlayMode m_PlayMode = ePlayMode.playmode_none;

	private static GameManager INSTANCE = null;

	/// <summary>
	/// Each name's position must equal its eGameState value, and the track states must stay
	/// contiguous for the range checks below.
	/// </summary>
	public static string[] arSceneNames = new string[]
	{
		"main_menu",
		"select_vehicle",
		"upgrade_vehicle",
		"select_course",
		"congratulations",
		"drift_battle",
		"game_options",
		"leaderboards",
		"multiplayer",
		"race_results",
		"shop",
		"extra",
		"dummy_loader",
		"tutorial",
		"upgrade",
		"track_1",
		"track_2",
		"track_3",
		"track_4",
		"track_5",
		"track_6",
		"track_7",
		"track_8",
		"track_9",
		"track_10",
		"track_11",
		"track_12",
		"track_13"
	};

	public static GameManager Instance
	{
		get
		{
			if (GameManager.INSTANCE == null)
			{
				GameManager.INSTANCE = new GameManager();
			}
			return GameManager.INSTANCE;
		}
	}

	public eGameState GameState
	{
		get
		{
			return this.m_CurrentGameState;
		}
		set
		{
			this.m_CurrentGameState = value;
		}
	}

	public eGameState GamePrevState
	{
		get
		{
			return this.m_PreviousGameState;
		}
		set
		{
			this.m_PreviousGameState = value;
		}
	}

	public ePlayMode PlayMode
	{
		get
		{
			return this.m_PlayMode;
		}
		set
		{
			this.m_PlayMode = value;
		}
	}

	public PlayerProfile Player
	{
		get
		{
			return this.m_PlayerProfile;
		}
	}

	public bool IsPlayingLevel
	{
		get
		{
			// Assumes the track states are numbered contiguously from track_1 to track_13.
			return this.GameState >= eGameState.gamestate_track_1 && this.GameState <= eGameState.gamestate_track_13;
		}
	}

	public bool IsInMenu
	{
		get
		{
			// Any state numbered below track_1 counts as a menu, except the tutorial.
			return this.GameState < eGameState.gamestate_track_1 && this.GameState != eGameState.gamestate_tutorial;
		}
	}

	public bool IsPracticeMode
	{
		get
		{
			return this.PlayMode == ePlayMode.playmode_practice || this.PlayMode == ePlayMode.playmode_tutorial;
		}
	}

	public bool IsPlaymodeWithOpponent()
	{
		return this.m_PlayMode == ePlayMode.playmode_multiplayer || this.m_PlayMode == ePlayMode.playmode_tournament;
	}

	public int GetDevicePlaymodeOffset()
	{
		// An unset play mode is overwritten with career, so this call also changes PlayMode for
		// later readers.
		if (this.m_PlayMode == ePlayMode.playmode_none)
		{
			Debug.LogWarning("Playmode is " + this.m_PlayMode + " ... Forcing career!");
			this.m_PlayMode = ePlayMode.playmode_career;
		}
		// The device class times 5, plus the play mode value: a device class of 1 and a play mode
		// value of 2 give 7.
		return (int)CONST.DEVICE_CLASS * 5 + (int)this.m_PlayMode;
	}

	public static string GetLevelName(eGameState state)
	{
		return GameManager.arSceneNames[(int)state];
	}

	/// <summary>
	/// Linear reverse of GetLevelName; an unknown name returns gamestate_none.
	/// </summary>
	public static eGameState GetLevelState(string levelName)
	{
		for (int i = 0; i < GameManager.arSceneNames.Length; i++)
		{
			if (GameManager.arSceneNames[i] == levelName)
			{
				return (eGameState)i;
			}
		}
		return eGameState.gamestate_none;
	}

	public void Initialize()
	{
		this.m_PlayerProfile = new PlayerProfile();
		// The reset and fresh-install setup run before the unlocking and upgrade data are
		// initialised and the profile is loaded; unlock-all runs only after loading.
		if (CHEATS.RESET == 1)
		{
			this.Player.Reset();
			GameUtil.MarkGreen();
			GameUtil.UpdateCache();
		}
		if (CONST.APP_RUN_COUNT == 1 || CHEATS.FRESH_INSTALL == 1)
		{
			UNLOCKING.SetFreshProfile();
			CAR_CUSTOMIZATION.SetFreshProfile();
			this.Player.SetFreshAccount();
		}
		UNLOCKING.Initialize();
		UPGRADES.InitValues();
		this.m_PlayerProfile.LoadProfile();
		if (CHEATS.UNLOCK_EVERYTHING == 1)
		{
			UNLOCKING.UnlockAll();
		}
		Debug.Log(string.Concat(new object[]
		{
			"App Version type: ",
			CONST.APP_VERSION_TYPE,
			" App type: ",
			CONST.APP_TYPE
		}));
	}

	public void ForceUpdateGameState()
	{
		string sceneName = Application.loadedLevelName;
		// Removing the _lowres and _large variants lets "track_3_lowres" match "track_3"; if no
		// name matches, GameState keeps its old value.
		sceneName = sceneName.Replace("_lowres", string.Empty);
		sceneName = sceneName.Replace("_large", string.Empty);
		for (eGameState state = eGameState.gamestate_main_menu; state <= eGameState.gamestate_track_13; state++)
		{
			if (GameManager.GetLevelName(state) == sceneName)
			{
				this.GameState = state;
				return;
			}
		}
	}

	private void TestCases()
	{
		CHEATS.UnlockUpgradeByCategory(eUpgradeCategory.Performance);
	}
}
