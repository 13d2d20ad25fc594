/*
 * The game's constants and run-wide values (used as CONST): scene names, save keys, the money limit,
 * the app and device type, where the UI prefabs are loaded from and how they are scaled to the
 * screen. InitGlobal does the global setup once per run: it counts the run, measures the screen,
 * picks the device class, reads the app type and loads the profile through GameManager. Session
 * (used as SESSION) holds the values of the current play session.
 */
using UnityEngine;

public class ksConstManager
{
	// Scenes
	public const string INTRO_LOADING = "intro_loading";
	public const string MAIN_MENU = "main_menu";
	public const string DUMMY_SCENE = "dummy_loader";

	// Save keys
	public const string KEY_LOADING_INDEX = "LOADING_INDEX";
	public const string KEY_PREV_SCENE = "PREV_SCENE";
	public const string KEY_CURRENT_SCENE = "CURRENT_SCENE";
	public const string KEY_GAME_PROGRESS = "GAME_PROGRESS";
	public const string KEY_PROFILE_NAME = "PROFILE_NAME";
	public const string KEY_PLAYER_MONEY = "PLAYER_MONEY";
	public const string KEY_PLAYER_HAS_CAR = "PLAYER_HAS_CAR";
	public const string KEY_APP_RUN_COUNT = "APP_RUN_COUNT";
	/// <summary>
	/// The camera mode, where the settings keep it (GAME_SETTINGS.CameraMode).
	/// </summary>
	public static readonly string KEY_CAMERA_LEVEL = "GAME_SETTINGS" + eGameSettingsItem.camera_mode;
	public const string KEY_DRIFT_TYPE = "DRIFT_TYPE";

	// Money: the stored amount is hashed with this key, and never exceeds the limit.
	public const string CASH_SECRET_KEY = "ks_drift_cash";
	public const int MAX_CASH_LIMIT = 99999999;

	/// <summary>
	/// The run on which the game asks for a review.
	/// </summary>
	public const int SHOW_POP_UP_AFTER = 5;

	/// <summary>
	/// Seconds a store purchase may take before the screen stops waiting and unlocks its input.
	/// </summary>
	public const float IAP_TIME_OUT = 10f;

	/// <summary>
	/// Pixels a finger must move in its last frame for a swipe to change the selection.
	/// </summary>
	public const float SHORT_SWIPE_LEN = 20f;

	public const string APP_PLATFORM = "android";
	public const string APP_VERSION_TYPE = "release";

	public static bool isGlobalInit = false;
	/// <summary>
	/// 1 on the first launch.
	/// </summary>
	public static int APP_RUN_COUNT = 0;
	public static eAppType APP_TYPE = eAppType.full;
	public static eDeviceClassDMO DEVICE_CLASS = eDeviceClassDMO.None;

	// Race set-up, overridable by CHEATS.
	public static eCarType CAR_TYPE = eCarType.car_tomahawk_600gt;
	public static eCarStage CAR_STAGE = eCarStage.CARSTAGE_BASIC;
	public static eTrack TRACK_TYPE = eTrack.japan1;
	/// <summary>
	/// Length of a race, in seconds.
	/// </summary>
	public static float RACE_TIME = 120f;
	public static eCarType AICAR_TYPE = eCarType.car_tomahawk_600gt;
	/// <summary>
	/// The race styles: in the first (the default) the race time starts when the race does.
	/// </summary>
	public const string DRIFT_TYPE1 = "drift_type1";
	public const string DEFAULT_DRIFT_TYPE = DRIFT_TYPE1;
	/// <summary>
	/// Score needed for each medal on the current track at the chosen difficulty (TRACKS.InitTrackProperties).
	/// </summary>
	public static long GOLDEN_CUP_PTS = 0;
	public static long SILVER_CUP_PTS = 0;
	public static long BRONZE_CUP_PTS = 0;
	/// <summary>
	/// Steering per unit of sideways tilt.
	/// </summary>
	public static float TILT_FACTOR = 2.0f;
	/// <summary>
	/// The scene the tutorial drive returns to.
	/// </summary>
	public static string TUTORIAL_LOADED_BY = MAIN_MENU;
	/// <summary>
	/// The tournament's AI car and track are picked already; false makes the next battle pick them.
	/// </summary>
	public static bool AI_HAS_COSTUME = false;
	/// <summary>
	/// The scene that the upgrade screen goes on to.
	/// </summary>
	public static string NEXT_LOADING = string.Empty;

	// Multiplayer: how the players were paired and this player's side; seconds the online and the
	// local pairing wait for the other player.
	public static eMMType MM_TYPE = eMMType.none;
	public static GameKitSessionMode SESSION_MODE = GameKitSessionMode.Server;
	public const float ONLINE_MM_TIME_OUT = 20f;
	public const float LOCAL_MM_TIME_OUT = 30f;
	// The leaderboards' wait for the score server's answer.
	public const float LB_TIME_OUT = 15f;

	// Chase camera of the current camera mode (InitCameraProperty).
	public static float CAMERA_HEIGHT = -2.0f;
	public static float CAMERA_DIST = 0.55f;
	public static float CAMERA_INIT_FOV = 60f;
	/// <summary>
	/// Height, distance and field of view per selectable eCameraMode (Low, Medium, High, first_person).
	/// The distance is the share of the car's camera node offset (9 m up, 10 m back) the camera
	/// stands at, and the height is added to it; a negative distance puts the camera on the hood.
	/// </summary>
	private static readonly float[,] ar_cameraProperties = new float[,]
	{
		{ -1.5f, 0.45f, 60f },
		{ -2.0f, 0.55f, 60f },
		{ -2.5f, 0.7f, 55f },
		{ 1.2f, -0.05f, 70f }
	};
	// The chase camera's tuning (CameraFollow): the smoothing of its position, the pitch added to
	// its look at the car (degrees), the farthest it trails the car (m), the field of view added at
	// the top speed (degrees), the smoothing and the most (degrees) of its roll with the steering.
	public const float CAMERA_SMOOTH = 20f;
	public const float CAMERA_X_FACTOR = -8f;
	public const float CAMERA_MAX_DISTANCE = 9f;
	public const float CAMERA_MAX_FOV_OFFSET = 20f;
	public const float CAMERA_STEER_SMOOTH = 3f;
	public const float MAX_CAMERA_TILT = 8f;
	/// <summary>
	/// The fastest any car goes, mph (the chase camera's widest field of view).
	/// </summary>
	public const float CAR_MAX_POSSIBLE_SPEED = 135f;
	/// <summary>
	/// The chance (0 to 1) that the crowd cheers a combo.
	/// </summary>
	public const float COMBO_SOUND_PLAY_PROBABILITY = 0.5f;

	// UI prefabs
	public static readonly eUIResourceLoader UI_LOADER_TYPE = eUIResourceLoader.ResourcesDirectory;
	public const string UI_PREFAB_BASE_RESOURCES_PATH = "UI/";
	public static string UI_PREFAB_BASE_LOCAL_PATH { get { return Application.persistentDataPath + "/UI/"; } }
	public static string UI_PREFAB_BASE_STREAMING_PATH { get { return "file://" + Application.persistentDataPath + "/UI/"; } }
	/// <summary>
	/// The device's UI class; UIInvalid leaves it to the screen (see GetResolutionText).
	/// </summary>
	public static UIType GAME_UI = UIType.UIInvalid;

	// Sharing a photo: the game's page named in the post, and how long an upload may take (seconds).
	public const string EmailAppURL = "http://localhost/driftgame/app";
	public const string TwitterAppURL = "http://localhost/driftgame/app";
	public const float IMAGE_UPLOAD_TIME = 30f;

	/// <summary>
	/// The UI prefabs' scale: the screen against the design size of the prefabs it gets.
	/// </summary>
	public static float WIDTH_RATIO = 1f;
	public static float HEIGHT_RATIO = 1f;
	/// <summary>
	/// The screen's shape against the prefabs' design shape (WIDTH_RATIO / HEIGHT_RATIO).
	/// </summary>
	public static float DELTA_RATIO = 1f;

	public class Session
	{
		/// <summary>
		/// A race was set up (through Reset) and its results are still to be shown.
		/// </summary>
		public static bool VALID = false;

		/// <summary>
		/// Game time at the end of the intro and at the end of the race (scaled time: the race runs at
		/// timeScale 2, so real seconds are half the difference).
		/// </summary>
		public static float START_TIME = 0f;
		public static float END_TIME = 0f;
		public static bool IS_TIME_UP = false;
		public static float KAMCORD_BEGIN_TIME = 0f;
		public static float KAMCORD_END_TIME = 0f;

		/// <summary>
		/// Points taken per percent of damage, and points given per second left.
		/// </summary>
		private const int DMG_PENALTY_PER_PERCENT = 100;
		private const int TIME_BONUS_PER_SECOND = 500;
		/// <summary>
		/// Cash per point scored, as a share of the track's money gain per 100000 points.
		/// </summary>
		private const float GAIN_PER_POINTS = 100000f;

		public class STAT
		{
			/// <summary>
			/// Races lost this session; each eases the AI a little.
			/// </summary>
			public static int TIMES_LOST = 0;
			/// <summary>
			/// Percent, 0 to 100.
			/// </summary>
			public static int VEHCLE_DMG = 0;
			/// <summary>
			/// Points of the best combo.
			/// </summary>
			public static long BEST_COMBO = 0;
			/// <summary>
			/// Kilometres per hour.
			/// </summary>
			public static int TOP_SPEED = 0;
			/// <summary>
			/// Seconds.
			/// </summary>
			public static int LONGEST_DRIFT = 0;
			public static int TOTAL_DRIFT_LEN = 0;
			public static int OFF_TRACK = 0;
			/// <summary>
			/// Seconds.
			/// </summary>
			public static int TIME_LEFT = 0;
			public static int RACE_TIME = 0;
			public static float PLAY_TIME = 0f;
			public static long OPPONENT_SCORE = 0;
			public static bool PLAYER_WON = false;
		}

		public class RECORD
		{
			/// <summary>
			/// The drift points, then the bonus for the time left and the penalty (negative) for the
			/// damage; their sum, and the cash it earns.
			/// </summary>
			public static long RACE_RESULT = 0;
			public static int TIME_BONUS = 0;
			public static int DMG_PENALTY = 0;
			public static long TOTAL_SCORE = 0;
			public static int GAIN = 0;
		}

		/// <summary>
		/// A new race: stats and records back to zero (the tournament's losses are kept).
		/// </summary>
		public static void Reset()
		{
			START_TIME = END_TIME = 0f;
			IS_TIME_UP = false;
			STAT.VEHCLE_DMG = STAT.TOP_SPEED = STAT.LONGEST_DRIFT = STAT.TOTAL_DRIFT_LEN = STAT.OFF_TRACK = 0;
			STAT.TIME_LEFT = STAT.RACE_TIME = 0;
			STAT.BEST_COMBO = STAT.OPPONENT_SCORE = 0;
			STAT.PLAY_TIME = 0f;
			STAT.PLAYER_WON = false;
			RECORD.RACE_RESULT = RECORD.TOTAL_SCORE = 0;
			RECORD.TIME_BONUS = RECORD.DMG_PENALTY = RECORD.GAIN = 0;
		}

		/// <summary>
		/// The records from the stats: the points scored, a bonus for the time left, a penalty for the
		/// damage, and the cash: the track's money gain for each 100000 points of the total. The total
		/// adds to the career total (SCORE), which the results show after it.
		/// </summary>
		public static void CompileRecordsFromStats(long points, int moneyGain)
		{
			RECORD.RACE_RESULT = points;
			RECORD.TIME_BONUS = points > 0 ? STAT.TIME_LEFT * TIME_BONUS_PER_SECOND : 0;
			RECORD.DMG_PENALTY = points > 0 ? -STAT.VEHCLE_DMG * DMG_PENALTY_PER_PERCENT : 0;
			RECORD.TOTAL_SCORE = SumOfRecords();
			RECORD.GAIN = (int)(RECORD.TOTAL_SCORE * moneyGain / GAIN_PER_POINTS);
			SCORE.CareerTotal += RECORD.TOTAL_SCORE;
		}

		/// <summary>
		/// The total the records add up to: the points, the time bonus and the damage penalty, not below 0.
		/// </summary>
		public static long SumOfRecords()
		{
			return System.Math.Max(0, RECORD.RACE_RESULT + RECORD.TIME_BONUS + RECORD.DMG_PENALTY);
		}
	}

	public static void InitGlobal()
	{
		if (isGlobalInit)
		{
			return;
		}
		isGlobalInit = true;

		APP_RUN_COUNT = PlayerPrefsExt.GetInt(KEY_APP_RUN_COUNT, 0) + 1;
		PlayerPrefsExt.SetInt(KEY_APP_RUN_COUNT, APP_RUN_COUNT);
		PlayerPrefsExt.Save();

		RefreshScreenRatio();

		// A class forced beforehand (CHEATS) is kept.
		if (DEVICE_CLASS == eDeviceClassDMO.None)
		{
			DEVICE_CLASS = PickDeviceClass();
		}

		APP_TYPE = GAME_SETTINGS.AppType;

		GameManager.Instance.Initialize();
	}

	/// <summary>
	/// Phones and tablets are sorted into classes by their hardware; this build runs on a desktop
	/// machine, which counts as a high-end device.
	/// </summary>
	private static eDeviceClassDMO PickDeviceClass()
	{
		return eDeviceClassDMO.HighEndDevice;
	}

	public static void InitCameraProperty(eCameraMode mode)
	{
		if (mode < eCameraMode.Low || mode > eCameraMode.first_person)
		{
			return;
		}
		CAMERA_HEIGHT = ar_cameraProperties[(int)mode, 0];
		CAMERA_DIST = ar_cameraProperties[(int)mode, 1];
		CAMERA_INIT_FOV = ar_cameraProperties[(int)mode, 2];
	}

	public static void RefreshScreenRatio()
	{
		string resolution = GetResolutionText(UIType.UIInvalid);
		float designWidth = 1280f;
		float designHeight = 720f;
		switch (resolution)
		{
			case "960": designWidth = 960f; designHeight = 640f; break;
			case "1024": designWidth = 1024f; designHeight = 768f; break;
			case "1136": designWidth = 1136f; designHeight = 640f; break;
		}
		WIDTH_RATIO = Mathf.Max(Screen.width, Screen.height) / designWidth;
		HEIGHT_RATIO = Mathf.Min(Screen.width, Screen.height) / designHeight;
		DELTA_RATIO = WIDTH_RATIO / HEIGHT_RATIO;
	}

	/// <summary>
	/// The resolution class in the UI prefabs' names: "960" (3:2), "1024" (4:3), "1136" (iPhone 5) or
	/// "1280" (any other screen). UIInvalid gives the class of the current screen.
	/// </summary>
	public static string GetResolutionText(UIType type)
	{
		switch (type)
		{
			case UIType.UIRetina:
				return "960";
			case UIType.UIIpad:
			case UIType.UIIpadRetina:
				return "1024";
			case UIType.UIIphone5:
				return "1136";
		}

		float ratio = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
		if (Mathf.Abs(ratio - 1.5f) < 0.01f)
		{
			return "960";
		}
		if (Mathf.Abs(ratio - 4f / 3f) < 0.01f)
		{
			return "1024";
		}
		if (Mathf.Abs(ratio - 1.775f) < 0.002f)
		{
			return "1136";
		}
		return "1280";
	}

	/// <summary>
	/// The resource path of a UI prefab for a resolution class.
	/// </summary>
	public static string GetPrefabNameComplete(UIType type, string prefabName)
	{
		return UI_PREFAB_BASE_RESOURCES_PATH + prefabName + "_" + GetResolutionText(type) + GAME_SETTINGS.PrefabLanguageSuffix;
	}
}
