/*
 * Keeps the player's persistent profile: name, money, purchase flags, unlocks, upgrades and
 * progress totals. Most values are read and written straight through PlayerPrefsExt, and other
 * values come from static game tables such as TRACKS, CAR_SPECS and UNLOCKING, so the class stores
 * little state of its own. Money is saved together with a hash and reset to zero when the two
 * disagree. Setting any unlock-all flag runs SyncIAPUnlocks, which unlocks content and marks
 * upgrades as purchased. LoadProfile reads the name and upgrades, and Reset wipes all preferences
 * but keeps a few values.
 */
using System.Collections;
using RRPlugin;
using UnityEngine;

public class PlayerProfile
{
    /// <summary>
    /// Set by the first InitWidget call, so later calls return early.
    /// </summary>
    bool                m_widgetInitialized = false;
	Upgrades            m_Upgrades = new Upgrades();
    /// <summary>
    /// A cached name. The Name getter reads preferences rather than this field, and SaveProfile
    /// writes this field back.
    /// </summary>
    string m_PlayerName = string.Empty;

    public static int BASE_MONEY = 5000;
    private static string PROFILE_KEY = "PROFILE_KEY_";

    /// <summary>
    /// Uses the game network alias only when one exists, passes GameUtil.ValidateName and is not a
    /// placeholder word. Otherwise it uses the localized default. The result is always upper case.
    /// </summary>
    public static string GetDefaultPlayerName()
    {
        string defaultPlayerName = Language.Get("default_player_name");

        if (RRPlugins.GetInstance().GameNetwork.IsImplemented())
        {
            string playerAlias = RRPlugins.GetInstance().GameNetwork.GetPlayerAlias();
            Debug.Log("Player Alias=" + playerAlias);

            if (!string.IsNullOrEmpty(playerAlias))
            {
                string validatedPlayerAlias = GameUtil.ValidateName(playerAlias);
                Debug.Log("Valid Player Alias=" + validatedPlayerAlias);

                if (IsValidPlayerName(validatedPlayerAlias))
                {
                    defaultPlayerName = validatedPlayerAlias;
                }
            }
        }
        return defaultPlayerName.ToUpper();
    }

    /// <summary>
    /// The match is exact and case-sensitive, so names should be compared in upper case, which is
    /// how Name stores them. For example, PLAYER is rejected but Player passes.
    /// </summary>
    public static bool IsValidPlayerName(string name)
    {
        string[] badwords = new string[]
        {
            "PLAYER",
            "JOUEUR",
            "SPIELER",
            "JUGADOR",
            "GIOCATORE",
            "JOGADORES",
        };

        foreach (string s in badwords)
        {
            if (s.Equals(name))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The setter stores the value in upper case, for example ace becomes ACE. The getter falls
    /// back to the localized default name when nothing has been saved.
    /// </summary>
    public string Name
    {
        get
        {
            return PlayerPrefsExt.GetString(CONST.KEY_PROFILE_NAME, Language.Get("default_player_name"));
        }
        set
        {
            m_PlayerName = value.ToUpper();
            PlayerPrefsExt.SetString(CONST.KEY_PROFILE_NAME, m_PlayerName);
        }
    }

    /// <summary>
    /// True once the stored name is no longer one of the placeholder words.
    /// </summary>
    public bool IsUpdatedName 
    {
        get { return IsValidPlayerName(this.Name); }
    }

    /// <summary>
    /// Unlimited cash skips storage and always reports CONST.MAX_CASH_LIMIT.
    /// </summary>
    public int Money
    {
        get
        {
            if (IsUnlimitedCash == true)
            {
                return CONST.MAX_CASH_LIMIT;
            }

            string hash = PlayerPrefsExt.GetString("HK_PTS_STUFF", string.Empty);
            int money = PlayerPrefsExt.GetInt(CONST.KEY_PLAYER_MONEY, 0);
            int points = 0;
            // The hash input is the secret key, the money value and a zero points value written
            // one after another. It must stay identical to the setter's format, or every read will
            // reset the money.
            string key = string.Format("{0}{1}{2}", CONST.CASH_SECRET_KEY, money, points);
            string currentHash = Encription.Md5Sum(key);
            // A missing or mismatched hash writes zero back through the setter and returns zero.
            if (hash != currentHash)
            {
                Money = 0;
                money = 0;
                Debug.LogWarning("Cheat Money!!!!");
            }
            money = Mathf.Clamp(money, 0, CONST.MAX_CASH_LIMIT);
            return money;
        }

        // Clamps to 0..CONST.MAX_CASH_LIMIT and writes the hash and the amount together, so the
        // next read matches. For example, a negative value is stored as 0.
        set
        {
            if (IsUnlimitedCash == true)
            {
                value = CONST.MAX_CASH_LIMIT;
            }

            int clamped = Mathf.Clamp(value, 0, CONST.MAX_CASH_LIMIT);
            string key = string.Format("{0}{1}{2}", CONST.CASH_SECRET_KEY, clamped, 0);
            string hash = Encription.Md5Sum(key);

            PlayerPrefsExt.SetString("HK_PTS_STUFF", hash);
            PlayerPrefsExt.SetInt(CONST.KEY_PLAYER_MONEY, clamped);
        }
    }

    public string Email
    {
        get
        {
            return PlayerPrefsExt.GetString("PLAYER_EMAIL", string.Empty);
        }
        set
        {
            PlayerPrefsExt.SetString("PLAYER_EMAIL", value);
        }
    }

    /// <summary>
    /// Quad cash takes precedence over double cash. For example, 100 becomes 400 with quad cash,
    /// 200 with only double cash, and stays 100 otherwise.
    /// </summary>
    public static int ApplyCashBonus(int aExp)
    {
        if (PlayerProfile.IsQuadCash == true)
        {
            return aExp * 4;
        }
        else if (PlayerProfile.IsDoubleCash == true)
        {
            return aExp * 2;
        }
        
        return aExp;
    }

    public static bool IsDoubleCash
    {
        get
        {
            return PlayerPrefsExt.GetBool("DOUBLE_CASH", false);
        }

        set
        {
            PlayerPrefsExt.SetBool("DOUBLE_CASH", value);
        }
    }

    public static bool IsQuadCash
    {
        get
        {
            return PlayerPrefsExt.GetBool("QUAD_CASH", false);
        }
        set
        {
            PlayerPrefsExt.SetBool("QUAD_CASH", value);
        }
    }

    public static bool IsUnlimitedCash
    {
        get
        {
            return PlayerPrefsExt.GetBool("UNLIMITED_CASH", false);
        }
        set
        {
            PlayerPrefsExt.SetBool("UNLIMITED_CASH", value);
        }
    }

    /// <summary>
    /// This setter and the two below it run SyncIAPUnlocks after saving the flag. Setting a flag to
    /// false only saves it and locks nothing again.
    /// </summary>
    public static bool IsUnlockAllTracks
    {
        get
        {
            return PlayerPrefsExt.GetBool("UNLOCK_ALL_TRACKS", false);
        }
        set
        {
            PlayerPrefsExt.SetBool("UNLOCK_ALL_TRACKS", value);
            SyncIAPUnlocks();
        }
    }

    public static bool IsUnlockAllCars
    {
        get
        {
            return PlayerPrefsExt.GetBool("UNLOCK_ALL_CARS", false);
        }
        set
        {
            PlayerPrefsExt.SetBool("UNLOCK_ALL_CARS", value);
            SyncIAPUnlocks();
        }
    }

    public static bool IsUnlockAllUpgrades
    {
        get
        {
            return PlayerPrefsExt.GetBool("UNLOCK_ALL_UPGRADES", false);
        }
        set
        {
            PlayerPrefsExt.SetBool("UNLOCK_ALL_UPGRADES", value);
            SyncIAPUnlocks();
        }
    }

    public static bool HasShownRewardAvailablePopup
    {
        get
        {
            return PlayerPrefsExt.GetBool("HAS_SHOWN_REWARD_AVAILABLE_POPUP", false);
        }
        set
        {
            PlayerPrefsExt.SetBool("HAS_SHOWN_REWARD_AVAILABLE_POPUP", value);
        }
    }

    #region Unlocks

    /// <summary>
    /// Only unlocks: for each flag that is set, it unlocks a fixed range of indices (21 cars, 12
    /// tracks, 12 upgrades at Stage1 to Stage4).
    /// </summary>
    public static void SyncIAPUnlocks()
    {
        if (PlayerProfile.IsUnlockAllCars == true)
        {
            for (int i = 0; i < 21; i++)
            {
                CAR_SPECS.UnlockCar(i);
            }
        }

        if (PlayerProfile.IsUnlockAllTracks == true)
        {
            for (int i = 0; i < 12; i++)
            {
                TRACKS.UnlockTrack(i);
            }
        }

        if (PlayerProfile.IsUnlockAllUpgrades == true)
        {
            for (int i = 0; i < 12; i++)
            {
                UNLOCKING.UnlockUpgrade((eUpgrade)i, eUpgradeStage.Stage1);
                UNLOCKING.UnlockUpgrade((eUpgrade)i, eUpgradeStage.Stage2);
                UNLOCKING.UnlockUpgrade((eUpgrade)i, eUpgradeStage.Stage3);
                UNLOCKING.UnlockUpgrade((eUpgrade)i, eUpgradeStage.Stage4);
            }

            // Also marks stages 0 to 4 of every upgrade as purchased for each of the 21 car types.
            // This is skipped when GameManager or its Player does not exist yet, for example
            // during early loading.
            for (int i = 0; i < 21; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    for (int k = 0; k < 5; k++)
                    {
                        if (GameManager.Instance != null && GameManager.Instance.Player != null)
                        {
                            GameManager.Instance.Player.SetUpgradeStagePurchased((eCarType)i, (eUpgrade)j, (eUpgradeStage)k);
                        }
                    }
                }
            }
        }
    }

    #endregion Unlocks

    public string FBemail
	{
        get
        {
	        return PlayerPrefsExt.GetString("PLAYER_FBEMAIL", string.Empty);
        }
        set
        {
	        PlayerPrefsExt.SetString("PLAYER_FBEMAIL", value);
        }
	}
	
	/// <summary>
	/// Stored in SCORE, not in this profile.
	/// </summary>
	public long CareerTotal
	{
        get 
        {
            return SCORE.CareerTotal;
        }
        set 
        {
            SCORE.CareerTotal = value;
        }
	}

	public int EventWon
	{
        get 
        {
            return SCORE.EventWon;
		}
        set 
        {
            SCORE.EventWon = value;
		}
	}
	
    /// <summary>
    /// Sums the achievement counts of the tracks that count toward progress, taken in unlock order.
    /// </summary>
    public int TotalAchievement
    {
        get
        {
            int totalAchievement = 0;
            for( int i = 0, num = TRACKS.GetProgressTotal(); i < num; i++)
            {
                eTrack track = TRACKS.GetTrackUnlockOrder( i );
                totalAchievement += ACHIEVEMENT.GetAchievementCount( track );
            }
            return totalAchievement;
        }
    }
    
    /// <summary>
    /// Counts unlocked cars among the progress cars and subtracts one. Five unlocked cars report 4,
    /// and none unlocked reports -1. The totals in Progress use the same minus one.
    /// </summary>
    public int TotalUnlockedCar
    {
        get 
        {
	        int carUnlocked = 0;
	        for( int i = 0, num = CAR_SPECS.GetProgressTotal(); i < num; i++)
	        {
	            eCarType car = CAR_SPECS.GetCarUnlockOrder( i );
	            int carindex = CAR_SPECS.GetCarIndex( car );
	            if( !CAR_SPECS.IsCarLocked( carindex ) )
	            {
	                carUnlocked++;
	            }
	        }
	        return carUnlocked - 1;
        }
    }

    /// <summary>
    /// Uses the same minus-one count as TotalUnlockedCar, but for tracks.
    /// </summary>
    public int TotalUnlockedTrack
    {
        get 
        {
            int trackUnlocked = 0;
            for( int i = 0, num = TRACKS.GetProgressTotal(); i < num; i++)
            {
                eTrack track = TRACKS.GetTrackUnlockOrder( i );
                int trackindex = TRACKS.GetTrackIndex( track );
                if( !TRACKS.IsTrackLocked( trackindex ) )
                {
                    trackUnlocked++;        
                }
            }
            return trackUnlocked - 1 ;
        }
    }

    /// <summary>
    /// Percentage of finished items out of totals for cars, tracks, achievements (five per track)
    /// and a fixed 36 upgrades.
    /// </summary>
    public int Progress
    {
        get
        {
            float progress = 0f;
        
            int totalCar = CAR_SPECS.GetProgressTotal() - 1;
            int totalTrack = TRACKS.GetProgressTotal() - 1;
            int totalAch = (totalTrack + 1) * 5;
            int totalUpgrade= 36;
            
            int totalFinishedProgress = TotalUnlockedCar + TotalUnlockedTrack + TotalAchievement + GetTotalUpgradeCount();
            int totalProgress = totalCar + totalTrack + totalAch + totalUpgrade;
            progress = ( totalFinishedProgress / (float)totalProgress );
            
            int prog = Mathf.RoundToInt( progress * 100f );
            // Rounding could report 100 while items remain. With a total of 300, finishing 299
            // gives 99.67, which rounds to 100, so it returns 99.
            if( prog == 100 )
            {
                // Only return 100 if the user really has 100.
                if ( totalFinishedProgress == totalProgress )
                {
                    return 100;
                }
                else
                {
                    return 99;
                }
            }
            return Mathf.RoundToInt( progress * 100f );
        }
    }
    
    /// <summary>
    /// Builds the six progress titles and descriptions once. The lite app counts one car fewer and
    /// exactly 2 tracks, so these totals can differ from the ones in Progress.
    /// </summary>
    public void InitWidget()
    {
        if( m_widgetInitialized )
        {
            return;
        }
        m_widgetInitialized = true;
        
        int totalCar = CAR_SPECS.GetProgressTotal() - 2;
        int totalTrack = TRACKS.GetProgressTotal() - 1;
        if( CONST.APP_TYPE == eAppType.lite )
        {
            totalCar = CAR_SPECS.GetProgressTotal() - 3;
            totalTrack = 2;
        }
        int totalAch = (totalTrack + 1) * 5;
        int totalUpgrade= 36;
        
        int totalFinishedProgress = TotalUnlockedCar + TotalUnlockedTrack + TotalAchievement + GetTotalUpgradeCount();
        int totalProgress = totalCar + totalTrack + totalAch + totalUpgrade;
    
        string[] TITLE = { "Game Progress", "Events Won", "Achievements Completed", "Tracks Unlocked", "Cars Unlocked", "Upgrades Unlocked" }; /* unlocalized */
        string[] DESC  = { "You completed " + this.Progress + "% of the game progress.", 
            "You've won " + this.EventWon + " events.", 
            "You unlocked " + TotalAchievement + " out of " + totalAch + " achievements.", 
            "You unlocked " + TotalUnlockedTrack + " out of " + totalTrack + " tracks.", 
            "You unlocked " + TotalUnlockedCar + " out of " + totalCar + " cars.",
            "You unlocked " + GetTotalUpgradeCount() + " out of " + totalUpgrade + " upgrades."
            }; /* unlocalized */
    }
    
    /// <summary>
    /// Same calculation as InitWidget, but it has no once-only guard and runs on every call.
    /// </summary>
    public void UpdateWidget()
    {
        int totalCar = CAR_SPECS.GetProgressTotal() - 2;
        int totalTrack = TRACKS.GetProgressTotal() - 1;
        if( CONST.APP_TYPE == eAppType.lite )
        {
            totalCar = CAR_SPECS.GetProgressTotal() - 3;
            totalTrack = 2;
        }
        int totalAch = (totalTrack + 1) * 5;
        int totalUpgrade= 36;
        
        int totalFinishedProgress = TotalUnlockedCar + TotalUnlockedTrack + TotalAchievement + GetTotalUpgradeCount();
        int totalProgress = totalCar + totalTrack + totalAch + totalUpgrade;
    
        string[] TITLE = { "Game Progress", "Events Won", "Achievements Completed", "Tracks Unlocked", "Cars Unlocked", "Upgrades Unlocked" }; /* unlocalized */
        string[] DESC  = { "You completed " + this.Progress + "% of the game progress.", 
            "You've won " + this.EventWon + " events.", 
            "You unlocked " + TotalAchievement + " out of " + totalAch + " achievements.", 
            "You unlocked " + TotalUnlockedTrack + " out of " + totalTrack + " tracks.", 
            "You unlocked " + TotalUnlockedCar + " out of " + totalCar + " cars.",
            "You unlocked " + GetTotalUpgradeCount() + " out of " + totalUpgrade + " upgrades."
            }; /* unlocalized */
    }
    
    /// <summary>
    /// Returns only the finished count that Progress divides. The totals it computes do not affect
    /// the result.
    /// </summary>
    public int ProgressCount
    {
        get
        {
            float progress = 0f;
            
            int totalCar = CAR_SPECS.GetProgressTotal() - 1;
            int totalTrack = TRACKS.GetProgressTotal() - 1;
            int totalAch = (totalTrack + 1) * 5;
            int totalUpgrade= 36;
            
            int totalFinishedProgress = TotalUnlockedCar + TotalUnlockedTrack + TotalAchievement + GetTotalUpgradeCount();
            int totalProgress = totalCar + totalTrack + totalAch + totalUpgrade;
            
            return totalFinishedProgress;
        }
    }
    
    /// <summary>
    /// The key is PROFILE_KEY, then ALL_UNLOCK_COUNT, then the category's enum name, so each
    /// category has its own counter.
    /// </summary>
    public void SetUnlockAllCount( eUpgradeCategory category, int value )
    {
        PlayerPrefsExt.SetInt( PROFILE_KEY + "ALL_UNLOCK_COUNT" + category.ToString(), value );
    }
    
    public int GetUnlockAllCount( eUpgradeCategory category )
    {
        return PlayerPrefsExt.GetInt( PROFILE_KEY + "ALL_UNLOCK_COUNT" + category.ToString(), 0 );
    }
    
    /// <summary>
    /// Only an exact stored value of 63 for the upgrade's category counts as unlocked by force.
    /// </summary>
    public bool HasUnlockedByForce( eUpgrade upgrade )
    {
        int num = GetUnlockAllCount( UPGRADES.GetUpgradeCategory( upgrade ) );
        if( num == 63 )
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Counts stages from Stage2 up to the last stage for every upgrade. Stage1 never counts. A
    /// stage counts when it is unlocked or when its category is unlocked by force.
    /// </summary>
    public int GetTotalUpgradeCount()
    {
        int totalUpgradeCount = 0;
        for( int i = 0; i < (int)eUpgrade.qty; i++ )
        {
            for( int j = (int)eUpgradeStage.Stage2; j < (int)eUpgradeStage.qty; j++ )
            {
                bool locked = UNLOCKING.IsLocked( (eUpgrade)i, (eUpgradeStage)j );
                if( !locked || HasUnlockedByForce( (eUpgrade)i ) )
                {
                    totalUpgradeCount++;
                }
            }
        }
        
        return totalUpgradeCount;
    }
    
    /// <summary>
    /// Writes the default name and the starting money. CHEATS.CHEATMONEY replaces BASE_MONEY with
    /// 1000000.
    /// </summary>
    public void SetFreshAccount()
    {
        Name = GetDefaultPlayerName();
        
        if ( CHEATS.CHEATMONEY )
        {
            Money = 1000000;
        }
        else 
        {
            Money = PlayerProfile.BASE_MONEY;
        }
    }
    
    /// <summary>
    /// Run count, name and scene names are read before the wipe and written back after it. License
    /// info is saved and restored around it in the same way.
    /// </summary>
    public void Reset()
    {
        int runCount = PlayerPrefsExt.GetInt( CONST.KEY_APP_RUN_COUNT, 0 );
        string name = PlayerPrefsExt.GetString( CONST.KEY_PROFILE_NAME, m_PlayerName );
        string prevSceneName = PlayerPrefs.GetString( CONST.KEY_PREV_SCENE, CONST.MAIN_MENU );
        string curSceneName = PlayerPrefs.GetString( CONST.KEY_CURRENT_SCENE, CONST.MAIN_MENU );
        
        GameUtil.SaveLicenseInfo();
        
        // Everything below rebuilds a new profile on top of the empty preferences. SetFreshAccount
        // writes a default name and money, and the saved name then overwrites that default.
        PlayerPrefsExt.DeleteAll();
        PlayerPrefsExt.Save(); 
        UNLOCKING.SetFreshProfile();
        CAR_CUSTOMIZATION.SetFreshProfile();
        m_Upgrades.Reset();
        m_Upgrades.SaveValuesToPlayerPrefsExt( -1 );
        TRACKS.SetCurrentTrackIndex( 0 );
        CAR_SPECS.SetCurrentCarIndex( 0 );
        SetHasCar( false );
        SetFreshAccount();
        
        PlayerPrefsExt.SetInt( CONST.KEY_APP_RUN_COUNT, runCount );
        m_PlayerName = name;
        PlayerPrefsExt.SetString( CONST.KEY_PROFILE_NAME, name );
        PlayerPrefs.SetString( CONST.KEY_PREV_SCENE, prevSceneName );
        PlayerPrefs.SetString( CONST.KEY_CURRENT_SCENE, curSceneName );
        
        GameUtil.RestoreLicenseInfo();
    }
    
    /// <summary>
    /// The comparison uses minus one because TotalUnlockedTrack does too.
    /// </summary>
    public bool AreAllTracksUnlocked()
    {
        return ( this.TotalUnlockedTrack == TRACKS.GetProgressTotal() - 1 );
    }
    
    public bool AreAllCarsUnlocked()
    {
        return ( this.TotalUnlockedCar == CAR_SPECS.GetProgressTotal() - 1 );
    }
    
    /// <summary>
    /// Must stay equal to the fixed total of 36 used in Progress.
    /// </summary>
    public bool AreAllUpgradesUnlocked()
    {
        return ( this.GetTotalUpgradeCount() == 36 );
    }
    
    /// <summary>
    /// Reads the cached name and upgrades, then runs SyncIAPUnlocks again so flags bought earlier
    /// take effect after a restart.
    /// </summary>
    public void LoadProfile()
    {
        this.m_PlayerName = PlayerPrefsExt.GetString( CONST.KEY_PROFILE_NAME, Language.Get( "default_player_name" ) );
        m_Upgrades.LoadValuesFromPlayerPrefsExt();
        SyncIAPUnlocks();
    }
    
    public void SaveProfile()
    {
        PlayerPrefsExt.SetString( CONST.KEY_PROFILE_NAME, this.m_PlayerName );
        m_Upgrades.SaveValuesToPlayerPrefsExt( -1 );
    }
    public void SetCurrentTrackIndex( int index )
    {
        TRACKS.SetCurrentTrackIndex( index );
    }

    public eTrack GetCurrentTrack()
    {
        return TRACKS.GetCurrentTrack();
    }

    public void SetCurrentCarIndex( int index )
    {
        CAR_SPECS.SetCurrentCarIndex( index );
    }

    /// <summary>
    /// Stored as 1 or 0. GetHasCar treats any value other than 1 as false.
    /// </summary>
    public void SetHasCar( bool hasCar )
    {
        PlayerPrefsExt.SetInt( CONST.KEY_PLAYER_HAS_CAR, hasCar ? 1 : 0 );
    }
    public bool GetHasCar()
    {
        return PlayerPrefsExt.GetInt( CONST.KEY_PLAYER_HAS_CAR, 0 ) == 1;
    }

    public eCarType GetCurrentCar()
    {
        return CAR_SPECS.GetCurrentCar();
    }

    public CarCostume GetCarConfig( eCarType car )
    { 
        return CAR_CUSTOMIZATION.GetCarCostume( car ); 
    }

    /// <summary>
    /// The car's maximum stat with its largest possible upgrade share removed. A maximum of 200
    /// with an upgrade share of 0.25 gives 150.
    /// </summary>
    public float GetCarBaseValue( eCarType car, eUpgradeType type )
    {
        return CAR_SPECS.GetCarMaxStats( car ).GetStat( type ) * ( 1f - UPGRADES.GetCarUpgradeMaxValue( car, type ) );
    }

    public float GetCarUpgradeAdd( eCarType car, eUpgradeType type )
    { 
        return m_Upgrades.GetCarUpgradeAdd( car, type ); 
    }
    /// <summary>
    /// Turns the car's acceleration setting into a signed offset: 0.75 becomes 0.5, and 0.5 gives
    /// zero. The offset is negated for Acceleration and kept for TopSpeed, so the two stats always
    /// move in opposite directions. Other types get 0.
    /// </summary>
    public float GetUpgradeTypeSettingOffset( eCarType car, eUpgradeType type )
    {
        float val = 0f;
        if( type == eUpgradeType.Acceleration )
        { 
            val = CAR_SPECS.GetAcceleration( car );
            val = ( val * 2f ) - 1f;
            val *= -UPGRADES.SLIDER_ACCEL_TS_VALUE;
        }
        else if( type == eUpgradeType.TopSpeed )
        { 
            val = CAR_SPECS.GetAcceleration( car );
            val = ( val * 2f ) - 1f;
            val *= UPGRADES.SLIDER_ACCEL_TS_VALUE;
        }
        
        return val;
    }
    /// <summary>
    /// Base value plus purchased upgrades plus the setting offset.
    /// </summary>
    public float GetCarCurrentValue( eCarType car, eUpgradeType type )
    { 
        return GetCarBaseValue( car, type ) + GetCarUpgradeAdd( car, type ) + GetUpgradeTypeSettingOffset( car, type ); 
    }

    public float GetCarMaxValue( eCarType car, eUpgradeType type )
    { 
        return CAR_SPECS.GetCarMaxStats( car ).GetStat( type ); 
    }

    public float GetPreviewUpgradeStage( eCarType car, eUpgrade upgrade, eUpgradeStage stage )
    { 
        return UPGRADES.GetUpgradeValueRatio( upgrade, stage ) 
            * UPGRADES.GetCarUpgradeMaxValue( car, UPGRADES.GetUpgradeType( upgrade ) ) 
            * CAR_SPECS.GetCarMaxStats( car ).GetStat( UPGRADES.GetUpgradeType( upgrade ) ); 
    }

    public bool IsUpgradeStagePurchased( eCarType car, eUpgrade upgrade, eUpgradeStage stage )
    { 
        return m_Upgrades.GetUpgradeProgress( car ).IsUpgradeStagePurchased( upgrade, stage ); 
    }

    /// <summary>
    /// A stage can be bought only after the stage before it. Stage1 is always purchasable.
    /// </summary>
    public bool IsUpgradeStagePurchasable( eCarType car, eUpgrade upgrade, eUpgradeStage stage )
    { 
        if( stage == eUpgradeStage.Stage1 )
        {
            return true;
        }
        return IsUpgradeStagePurchased( car, upgrade, stage - 1 ); 
    }

    public void SetUpgradeStagePurchased( eCarType car, eUpgrade upgrade, eUpgradeStage stage )
    { 
        m_Upgrades.GetUpgradeProgress( car ).SetUpgradeStagePurchased( upgrade, stage ); 
    }

    public bool IsUpgradeAllUnlocked( eCarType car, eUpgrade upgrade )
    { 
        return m_Upgrades.GetUpgradeProgress( car ).IsUpgradeAllUnlocked( upgrade ); 
    }

    public void SetUpgradeAllUnlocked( eCarType car, eUpgrade upgrade, bool isUnlocked = true )
    { 
        m_Upgrades.GetUpgradeProgress( car ).SetUpgradeAllUnlocked( upgrade, isUnlocked ); 
    }

    /// <summary>
    /// Resets the car properties and then loads the four current values in the order the CarStats
    /// constructor takes: acceleration, top speed, handling, braking.
    /// </summary>
    public void ApplyCarUpgrades( eCarType car )
    {
        CAR_SPECS.initCarProperty();
        CarStats stats = new CarStats
        (
            GetCarCurrentValue( car, eUpgradeType.Acceleration ),
            GetCarCurrentValue( car, eUpgradeType.TopSpeed ),
            GetCarCurrentValue( car, eUpgradeType.Handling ),
            GetCarCurrentValue( car, eUpgradeType.Braking )
        );
        CAR_SPECS.initCarStats( stats );
    }

    /// <summary>
    /// Converts a position in the unlock order into a car type before looking up its costume.
    /// </summary>
    public CarCostume GetCarCostume(int carIndex)
    {
        return CAR_CUSTOMIZATION.GetCarCostume(CAR_SPECS.GetCarUnlockOrder(carIndex));
    }

    /// <summary>
    /// Every value is converted to a string. The car index is the current position in the unlock
    /// order, and the costume comes from the car at that position. The keys must stay distinct,
    /// because Hashtable.Add throws on a duplicate key.
    /// </summary>
    public System.Collections.Hashtable GetMMSerializedData()
    {
        int curCarIndex = CAR_SPECS.GetCurrentCarIndex();
        eCarType curCar = CAR_SPECS.GetCarUnlockOrder( curCarIndex );
        CarCostume curCarCostume = GetCarCostume( curCarIndex );
        
        System.Collections.Hashtable profileInfo = new System.Collections.Hashtable();
        profileInfo.Add( "name", this.Name );
        profileInfo.Add( "car_index", curCarIndex.ToString() );
        profileInfo.Add( "car_body_kit", curCarCostume.bodyKit.ToString() );
        profileInfo.Add( "car_body_color", curCarCostume.bodyColor.ToString() );
        profileInfo.Add( "car_wheel", curCarCostume.wheel.ToString() );
        profileInfo.Add( "car_wheel_color", curCarCostume.wheelColor.ToString() );
        profileInfo.Add( "car_window_tint", curCarCostume.windowColor.ToString() );
        profileInfo.Add( "car_spoiler", curCarCostume.spoiler.ToString() );

        return profileInfo;
    }
}
