/*
 * Holds the game's tuning constants and player settings as static members. Nearly every setting is
 * read and written straight through PlayerPrefsExt under a key built from a shared prefix plus an
 * eGameSettingsItem name; apart from the steering type and an in-memory music flag, nothing is
 * cached. Getters supply a default when the key is absent, and setters write through immediately.
 * Two flat tables give per-car sound volumes and per-track, per-difficulty AI score multipliers,
 * and a group of language functions derive prefab suffixes, text offset, character size, line
 * spacing and the default speed unit from the stored language, which the speed unit getter depends
 * on.
 */
using UnityEngine;

public class GAME_SETTINGS
{
	public const float c_audioDistanceIngame = 10;
	public const float c_audioDistanceReplay = 8;
	public const float c_audioMaxDistanceIngame = 500f;
	public const float c_audioMaxDistanceReplay = 150f;
	/// <summary>
	/// Fixed per-effect volume levels, all between 0 and 1 as set here.
	/// </summary>
	public const float c_volumeGear = 0.3f;
	public const float c_volumeDamage = 0.5f;         
	public const float c_volumeScrapeBarrier = 0.5f;
	public const float c_volumeBackfire = 0.4f;
	public const float c_volumeOffroadTransition = 0.4f;
	public const float c_volumeOffroadDrive = 0.9f;
	public const float c_volumeOffroadDrift = 0.65f;
	public const float c_volumeTireStart = 0.55f;
	public const float c_volumeTireSkid = 0.55f;
	public const float c_volumeComboSound = 0.4f;
    public const float c_volumeCountDown = 0.6f;
    public const float c_volumeMusic = 0.6f;

    public const float MIN_NEAR_CLIP = 0.3f;
    public const float MAX_NEAR_CLIP = 1.0f;

    /// <summary>
    /// Mutable at runtime and not persisted, unlike the PlayerPrefsExt-backed settings below.
    /// </summary>
    public static int MONEY_FACTOR = 1;
    /// <summary>
    /// Five volume entries per car sound type, 25 in all, so five car sound types fit.
    /// </summary>
    public static float[] ar_carVolumes = new float[]
    {
        0.5f,0.5f,0.5f,0.5f,0.3f,
        0.5f,0.5f,0.5f,0.5f,0.3f,
        0.5f,0.5f,0.5f,0.5f,0.3f,
        0.5f,0.5f,0.5f,0.5f,0.3f,
        0.75f,0.75f,0.5f,0.5f,0.3f
    };

    public static float GetCarVolume(eCarSoundType car, eCarVolumeType volumeType)
    {
	    // Row-major lookup: the car type selects a block of five and the volume type picks within
	    // it, so car 2 with volume type 4 gives index 14, which is 0.3. Values outside those
	    // ranges throw IndexOutOfRangeException.
	    return ar_carVolumes[(int)car * 5 + (int)volumeType];
    }

    /// <summary>
    /// Prefix for every stored key; concatenating an enum appends the member's name, so renaming an
    /// eGameSettingsItem member changes its key and the saved value is no longer found.
    /// </summary>
    private static readonly string KEY = "GAME_SETTINGS";

    //AI Multipliers
    public const float c_aiScoreFactorPerPlayerLoss = 0.02f; public const float c_aiMaxScoreFactor = 0.1f;
    /// <summary>
    /// Three entries per track in difficulty order, 39 in all, covering 13 tracks;
    /// GetAiCarScoreMultiplier indexes it.
    /// </summary>
    public static float[] c_arAiCarScoreMultiplicator = new float[]
    {
        0.30f,0.40f,0.65f, 0.40f,0.45f,0.75f, 0.20f,0.35f,0.60f, 0.30f,0.40f,0.65f, 0.30f,0.40f,0.65f,
        0.40f,0.45f,0.75f, 0.40f,0.45f,0.75f, 0.40f,0.45f,0.75f ,
        0.30f,0.40f,0.65f, 0.40f,0.50f,0.75f ,0.20f,0.35f,0.60f, 0.20f,0.35f,0.60f , 0.20f,0.35f,0.60f
    };
    /// <summary>
    /// Resets only the difficulty; the other settings keep their stored values.
    /// </summary>
    public static void FreshConfig() {
		GameDifficulty = eGameDifficulty.medium;
	}

    public static int[] CAREER_REWARD_DIFF  = new int[] {5000, 10000, 15000};
    public static int[] CAREER_REWARD_DIFF_LITE  = new int[] {2500, 5000, 7500};

    public static int[] TOURNAMENT_REWARD_DIFF = new int[] {1000, 1500, 2000};
    public static int[] TOURNAMENT_REWARD_DIFF_LITE = new int[] {1000, 1500, 2000};
    /// <summary>
    /// Kept only in memory, so it starts at none on each launch.
    /// </summary>
    public static eTournamentStage TOURNAMENT_STAGE = eTournamentStage.none;

	public static eGameDifficulty GameDifficulty {
		get {
			// A missing key defaults to medium, the same value FreshConfig writes.
			return (eGameDifficulty)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.difficulty, (int)eGameDifficulty.medium);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.difficulty, (int)value);
		}
	}

    public static float GetAiCarScoreMultiplier(eTrack track, eGameDifficulty diff)
    {
        // Track 1 on difficulty value 2 reads index 5, which is 0.75. With 3 recorded losses it
        // subtracts 0.06 to give 0.69, and with 5 or more losses the reduction stops at 0.1,
        // giving 0.65. The difficulty must be 0 to 2, or it reads into the next track's slots.
        return c_arAiCarScoreMultiplicator[3 * (int)track + (int)diff] - Mathf.Min(c_aiScoreFactorPerPlayerLoss * SESSION.STAT.TIMES_LOST, c_aiMaxScoreFactor);
    }
	
	public static eCameraMode CameraMode {
		get {
			return (eCameraMode)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.camera_mode, (int)eCameraMode.first_person);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.camera_mode, (int)value);
		}
	}
	
	public static eSensitivitySettings SensitivitySettings {
		get {
			return (eSensitivitySettings)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.sensitivity_settings, (int)eSensitivitySettings.normal);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.sensitivity_settings, (int)value);
		}
	}
	
	public static eActiveState StabilityState {
		get {
			return (eActiveState)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.stabilization_state, (int)eActiveState.on);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.stabilization_state, (int)value);
		}
	}

    /// <summary>
    /// Holds the last steering type read or written through SteeringType; before either happens it
    /// is the enum's default value, not the stored one.
    /// </summary>
    private static eSteeringType m_cachedSteeringType;
    public static eSteeringType SteeringType_Cached { get { return m_cachedSteeringType; } }
    public static eSteeringType SteeringType
    {
        get
        {
            // Reading the property refreshes the cache as a side effect.
            m_cachedSteeringType = (eSteeringType)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.steering_type, (int)eSteeringType.TILT);
            return (eSteeringType)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.steering_type, (int)eSteeringType.TILT);
        }
        set
        {
            m_cachedSteeringType = value;
            PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.steering_type, (int)value);
        }
    }
	
	public static eSpeedUnit UnitType {
		get {
			// With no stored unit, the default follows the current language, so it shifts if the
			// language changes; once a unit is written, the stored value wins.
			return (eSpeedUnit)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.unit_type, (int)GetUnitTypeLanguage());
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.unit_type, (int)value);
		}
    }

    public static eActiveState LBAutoMode
    {
        get
        {
            return (eActiveState)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.lb_auto_mode, (int)eActiveState.off);
        }
        set
        {
            PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.lb_auto_mode, (int)value);
        }
    }

    public static eLBType LBDefaultMode
    {
        get
        {
            return (eLBType)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.lb_default_type, (int)eLBType.friendsOnly);
        }
        set
        {
            PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.lb_default_type, (int)value);
        }
    }

	/// <summary>
	/// The tip and screen flags are stored as ints that read 0 when absent; this class puts no
	/// limit on the values written.
	/// </summary>
	public static int ShowTutorial {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.show_tutorial, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.show_tutorial, value);
		}
	}

	public static int ShowUpgradeTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.show_upgrade_tip, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.show_upgrade_tip, value);
		}
	}
	
	public static int ShowUnlockTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.show_unlock_upgrade_tip, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.show_unlock_upgrade_tip, value);
		}
	}
	
	public static int ShowTrackTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.show_unlock_track_tip, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.show_unlock_track_tip, value);
		}
	}
	
	public static int ShowMMTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.show_mm_tip, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.show_mm_tip, value);
		}
	}	
	
	/// <summary>
	/// Stored through the boolean accessors and false until set.
	/// </summary>
	public static bool HasShownCreateProfilePopup {
		get {
			return PlayerPrefsExt.GetBool(KEY + eGameSettingsItem.player_name_popup, false);
		}
		set {
			PlayerPrefsExt.SetBool(KEY + eGameSettingsItem.player_name_popup, value);
		}
	}
	
	public static int ShowCarUpgradeTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.CarSelect_Upgrade_Tip, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.CarSelect_Upgrade_Tip, value);
		}
	}
	
	public static int ShowSettingsTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.Seetings_adjust_tip, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.Seetings_adjust_tip, value);
		}
	}	
	
	public static int ShowMMPrivateHostTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.mm_private_host, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.mm_private_host, value);
		}
	}	
	
	public static int ShowMMPrivateJoinTip {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.mm_private_join, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.mm_private_join, value);
		}
	}	
	
	public static int CongratsScreen {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.congrats_has_shown, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.congrats_has_shown, value);
		}
	}	
	
	public static int ResetUILayout {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.reset_layout, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.reset_layout, value);
		}
	}
	
	public static int LBDefaultIndex {
		get {
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.lb_default_index, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.lb_default_index, value);
		}
	}	

    //Social Rewards
    public const int SHARE_IMAGE_REWARD = 500;
    public const int SHARE_RESULT_REWARD = 500;
    /// <summary>
    /// Share reward flags read false until set.
    /// </summary>
    public static bool GotSharePostReward {
        get {
            return PlayerPrefsExt.GetBool(KEY + eGameSettingsItem.got_share_post_reward, false);
        }
        set {
            PlayerPrefsExt.SetBool(KEY + eGameSettingsItem.got_share_post_reward, value);
        }
    }
    public static bool GotShareImageReward {
        get {
            return PlayerPrefsExt.GetBool(KEY + eGameSettingsItem.got_share_image_reward, false);
        }
        set {
            PlayerPrefsExt.SetBool(KEY + eGameSettingsItem.got_share_image_reward, value);
        }
	}
	
	public static eAppType AppType {
		get {
			// Defaults to the full app type when nothing is stored.
			return (eAppType)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.apptype, (int)eAppType.full);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.apptype, (int)value);
		}
	}
	
	//MUSIC (dynamically)
	public static eActiveState BOVSound {
		get {
			// The sound toggles default to on.
			return (eActiveState)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.bov_fx, (int)eActiveState.on);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.bov_fx, (int)value);
		}
	}
	
	public static eActiveState CommentrySound {
		get {
			return (eActiveState)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.comment_sound, (int)eActiveState.on);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.comment_sound, (int)value);
		}
	}
	
	public static eActiveState CrowSound {
		get {
			return (eActiveState)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.crowd_sound, (int)eActiveState.on);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.crowd_sound, (int)value);
		}
	}
	
	public static float MusicVolume {
		get {
			// The volume levels default to 0.5 when nothing is stored.
			return PlayerPrefsExt.GetFloat(KEY + eGameSettingsItem.music_value, 0.5f);
		}
		set {
			PlayerPrefsExt.SetFloat(KEY + eGameSettingsItem.music_value, value);
		}
	}
	
	public static float SoundFxVolume {
		get {
			return PlayerPrefsExt.GetFloat(KEY + eGameSettingsItem.sound_fx_value, 0.5f);
		}
		set {
			PlayerPrefsExt.SetFloat(KEY + eGameSettingsItem.sound_fx_value, value);
		}
	}
	
	public static float EngineFxValue {
		get {
			return PlayerPrefsExt.GetFloat(KEY + eGameSettingsItem.engine_fx_value, 0.5f);
		}
		set {
			PlayerPrefsExt.SetFloat(KEY + eGameSettingsItem.engine_fx_value, value);
		}
	}
	
    /// <summary>
    /// Not written to PlayerPrefsExt: the flag lasts only for the current run and starts false.
    /// </summary>
    private static bool _isOwnMusicPlaying = false;
    public static bool IsOwnMusicPlaying
    {
        get
        {
            return _isOwnMusicPlaying;
        }
        set
        {
            _isOwnMusicPlaying = value;
        }
    }
	
	public static eControlType ControlType {
		get {
			return (eControlType)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.accelerator_type, (int)eControlType.autoaccel);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.accelerator_type, (int)value);
		}
	}

	public static eThrottleStyle ThrottleStyle
	{
		get {
			return (eThrottleStyle)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.throttle_style, (int)eThrottleStyle.Classic);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.throttle_style, (int)value);
		}
	}

	public static eOpacitySettings HUDOpcacity {
		get {
			return (eOpacitySettings)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.opacity_settings, (int)eOpacitySettings.default_opacity);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.opacity_settings, (int)value);
		}
	}

	public static eHUDLayout HUDLayout {
		get {
			return (eHUDLayout)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.hud_layout, (int)eHUDLayout.default_layout);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.hud_layout, (int)value);
		}
	}
		
	//LANGUAGE settings start
	
	public static LanguageCode[] arNonLatinSupportedLanguages = new LanguageCode[] {
		LanguageCode.ru,
		LanguageCode.ko,
		LanguageCode.zh,
		LanguageCode.ja,
		};
	
	public static string GetPrefabLanguageSuffix( LanguageCode lang )
	{
		switch ( lang )
		{
		// English variants, Spanish, French, Dutch and any unlisted language use the base prefab
		// with no suffix.
		case LanguageCode.en:
		case LanguageCode.en_GB:
		case LanguageCode.en_US:
		case LanguageCode.es:
		case LanguageCode.fr:
		case LanguageCode.nl:
			return string.Empty;
		case LanguageCode.ru:
			return "_RU";
		case LanguageCode.ko:
			return "_KO";
		case LanguageCode.zh:
			return "_ZH";
		case LanguageCode.ja:
			return "_JA";
		default:
			return string.Empty;
		}
	}
	
	public static string IngamePrefabLanguageSuffix 
	{
		get 
		{
			var lang = Language;
            // Returns an empty string whatever the stored language is.
            return string.Empty;
		}
	}
	
	public static string PrefabLanguageSuffix 
	{ 
		get 
		{
			var lang = Language;
            // Returns an empty string whatever the stored language is.
            return string.Empty;
		}
	}
	
	public static float GetLanguageOffset()
	{
		// Reads the stored language on each call; the four listed languages get a small extra
		// offset and all others get 0.
		switch ( Language )
		{
		case LanguageCode.ru:
			return 0.05f;
		case LanguageCode.ko:
			return 0.06f;
		case LanguageCode.zh:
			return 0.05f;
		case LanguageCode.ja:
			return 0.05f;
		default:
			return 0f;
		}
	}
	
	public static float GetLanguageCharacterSizeRatio()
	{
		// A character size factor below 1 shrinks text, as with 0.9 for ru and ja.
		switch ( Language )
		{
		case LanguageCode.ru:
			return 0.9f;
		case LanguageCode.ko:
			return 0.95f;
		case LanguageCode.zh:
			return 1f;
		case LanguageCode.ja:
			return 0.9f;
		default:
			return 1f;
		}
	}
	
	public static float GetLanguageLineSpacing()
	{
		// The listed languages keep a line spacing of 1, while all others are tightened to 0.8.
		switch ( Language )
		{
		case LanguageCode.ja:
		case LanguageCode.ko:		
		case LanguageCode.ru:
		case LanguageCode.zh:
			return 1f;
		default:
			return 0.8f;
		}
	}	
	
	public static eSpeedUnit GetUnitTypeLanguage()
	{
		// Only en_US maps to mph; every other code, en_GB included, gets kph.
		switch ( Language )
		{
		case LanguageCode.en_US:
			return eSpeedUnit.mph;
		default:
			return eSpeedUnit.kph;
		}
	}

	public static LanguageCode Language {
		get {
			// Defaults to whichever LanguageCode has the value 0.
			return (LanguageCode)PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.language, 0);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.language, (int)value);
		}
	}

	public static int LastUnlockedTrack {
		get {
			// Reads -1 until a track has been stored as unlocked.
			return PlayerPrefsExt.GetInt(KEY + eGameSettingsItem.latest_unlocked_track, -1);
		}
		set {
			PlayerPrefsExt.SetInt(KEY + eGameSettingsItem.latest_unlocked_track, value);
		}
	}
}
