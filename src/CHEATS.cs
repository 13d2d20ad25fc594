/*
 * Holds developer debug overrides as inspector fields, and ApplyCheats copies them into static
 * fields and into CONST, GameManager and GAME_SETTINGS, where other code reads them. Hotkey
 * actions and timed on-screen labels live in static dictionaries, so every instance shares them.
 * Awake records the starting time scale and binds F10, F11 and F12 to toggles. Update polls the
 * bound keys each frame, LateUpdate drops labels that have expired, and OnGUI draws the labels
 * that remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class CHEATS : MonoBehaviour
{
    /// <summary>
    /// A labelled debug value stamped with Time.realtimeSinceStartup, which ignores timeScale, so
    /// labels still expire while time is paused with F11.
    /// </summary>
    public class CHEATSDisplay
    {
        private const float TTL = 3f;
        
        public string value;
        public float createTime;
        public CHEATSDisplay(string aValue)
        {
            value = aValue;
            createTime = Time.realtimeSinceStartup;
        }
        public CHEATSDisplay(float aValue)
        {
            // Floats always show four decimals, for example 1.5f becomes "1.5000".
            value = aValue.ToString("0.0000");
            createTime = Time.realtimeSinceStartup;
        }
        public CHEATSDisplay(bool aValue)
        {
            value = aValue.ToString();
            createTime = Time.realtimeSinceStartup;
        }

        public bool ShouldDestroy
        {
            // The comparison is strict, so a label created at 10.0 seconds is removed once real
            // time passes 13.0.
            get { return Time.realtimeSinceStartup > createTime + TTL; }
        }

    }

    //statics
    private static Dictionary<KeyCode, System.Action> m_arKeyCheats = new Dictionary<KeyCode, System.Action>();
    /// <summary>
    /// Keyed by label, so posting the same key again replaces the value and restarts its
    /// three-second timer.
    /// </summary>
    private static Dictionary<string, CHEATSDisplay> m_arGuiDisplays = new Dictionary<string, CHEATSDisplay>();
    public static eDebugMode s_debugMode = eDebugMode.None;
    public static ePlayMode s_forcePlayMode = ePlayMode.playmode_none;
    public static bool s_skipCountDown = false;
    public static bool s_superCar = false;
    public static bool s_superPoints = false;
    public static bool s_easyAchievements = false;
    public static bool s_cheatLap = false;
    public static bool s_hasMusic = true;
    public static LanguageCode s_forcedLanguage = default(LanguageCode);
    public static int UNLOCK_EVERYTHING = 0;
    public static int FRESH_INSTALL = 0;
    public static int RESET = 0;

    public static bool CHEATMONEY = false;

    public eDebugMode m_debugMode = eDebugMode.None;
    public eDeviceClassDMO m_forceQualitySetting = eDeviceClassDMO.None;
    public ePlayMode m_forcePlayMode = ePlayMode.playmode_none;
    public eCameraMode m_camera = eCameraMode.None;
    public eCarType m_car = eCarType.car_current;
    public eCarStage m_carStage = eCarStage.stage_current;
    public eCarType m_aiCar = eCarType.car_current;
    public eCarStage m_aiCarStage = eCarStage.stage_current;
    public int m_carWindow = -1;
    public int m_carSpoiler = -1;
    public int m_carWheel = -1;
    public int m_aiWindow = -1;
    public int m_aiSpoiler = -1;
    public int m_aiWheel = -1;
    public int m_forceReplayScore = -1;
    public bool m_superCar = false;
    public bool m_skipCountDown = false;
    public bool m_blockMusic = false;
    public float m_raceTime;
    public bool m_clipThroughWalls;
    public GameObject m_carSpawnNode;

    private float m_defaultTimeScale = 1f;

    public static eCarType s_car = eCarType.car_current;
    public static eCarStage s_carStage = eCarStage.stage_current;
    public static eCarType s_aiCar = eCarType.car_current;
    public static eCarStage s_aiCarStage = eCarStage.stage_current;
    public static int s_carWindow = -1;
    public static int s_carSpoiler = -1;
    public static int s_carWheel = -1;
    public static int s_aiWindow = -1;
    public static int s_aiSpoiler = -1;
    public static int s_aiWheel = -1;
    public static int s_forceReplayScore = -1;
    public static bool s_clipThroughWalls;
    public static GameObject s_carSpawnNode = null;

    /// <summary>
    /// The six part fields are copied every time, so the statics always mirror this instance. The
    /// other settings are applied only when they differ from their None or current default, so any
    /// earlier value is left as it was.
    /// </summary>
    public void ApplyCheats()
    {
        s_car = m_car;
        s_carStage = m_carStage;
        s_aiCar = m_aiCar;
        s_aiCarStage = m_aiCarStage;
        s_carWindow = m_carWindow;
        s_carSpoiler = m_carSpoiler;
        s_carWheel = m_carWheel;
        s_aiWindow = m_aiWindow;
        s_aiSpoiler = m_aiSpoiler;
        s_aiWheel = m_aiWheel;
        // A value of -1 here keeps whatever replay score the static already holds.
        if (m_forceReplayScore != -1)
            s_forceReplayScore = m_forceReplayScore;

        s_clipThroughWalls = m_clipThroughWalls;
        s_carSpawnNode = m_carSpawnNode;

        if (m_car != eCarType.car_current)
            CONST.CAR_TYPE = m_car;
        // Reads s_carStage, which was just set from m_carStage above, so this is the same test as
        // checking m_carStage.
        if (s_carStage != eCarStage.stage_current)
            CONST.CAR_STAGE = s_carStage;
        // A race time of zero or less leaves CONST.RACE_TIME unchanged.
        if (m_raceTime > 0)
            CONST.RACE_TIME = m_raceTime;
        // Super car and blocked music only ever switch one way here, so clearing these fields
        // later does not undo them.
        if (m_superCar)
            s_superCar = true;
        if (m_blockMusic)
            s_hasMusic = false;

        s_skipCountDown = m_skipCountDown;

        if (m_forceQualitySetting != eDeviceClassDMO.None)
            CONST.DEVICE_CLASS = m_forceQualitySetting;
        if (m_debugMode != eDebugMode.None)
        {
            s_debugMode = m_debugMode;
        }
        if (m_forcePlayMode != ePlayMode.playmode_none)
        {
            s_forcePlayMode = m_forcePlayMode;
            // GameManager.Instance must already exist whenever a play mode is forced.
            GameManager.Instance.PlayMode = m_forcePlayMode;
        }
        if (m_camera != eCameraMode.None)
        {
            GAME_SETTINGS.CameraMode = m_camera;
            CONST.InitCameraProperty(m_camera);
        }
    }

    /// <summary>
    /// Maps a category to four consecutive eUpgrade values and unlocks each one at stages 0 to 4,
    /// which makes 20 unlocks. DriveTrain gives values 4 to 7, and any category other than
    /// TurboCharger or DriveTrain gives 8 to 11.
    /// </summary>
    public static void UnlockUpgradeByCategory(eUpgradeCategory category)
    {
        int start = 0;
        if (category == eUpgradeCategory.TurboCharger)
            start = 0;
        else if (category == eUpgradeCategory.DriveTrain)
            start = 4;
        else
            start = 8;

        for (int i = start; i < start + 4; i++)
        {
            eUpgrade type = (eUpgrade)i;
            for (int j = 0; j < 5; j++)
            {
                eUpgradeStage stage = (eUpgradeStage)j;
                UNLOCKING.UnlockUpgrade(type, stage);
            }
        }
    }

    void Awake()
    {
        // Toggles return to this scale, so it must be captured before any hotkey changes it.
        m_defaultTimeScale = Time.timeScale;
        AddKeyCheat(KeyCode.F10, () => { ToggleTimescale(0.1f); });
        AddKeyCheat(KeyCode.F11, () => { ToggleTimescale(0); });
        AddKeyCheat(KeyCode.F12, () => { ToggleTimescale(6); });
    }

    void Update()
    {
        // Actions run inside this loop over the dictionary, so they must not add or remove key
        // cheats.
        foreach (KeyValuePair<KeyCode,System.Action> pair in m_arKeyCheats)
        {
            if (Input.GetKeyDown(pair.Key))
                pair.Value();
        }
    }

    void LateUpdate()
    {
        // Expired keys are collected first because removing entries while enumerating the
        // dictionary throws.
        List<string> colls = new List<string>();
        foreach (var key in m_arGuiDisplays.Keys)
        {
            if (m_arGuiDisplays[key].ShouldDestroy)
                colls.Add(key);
        }
        for (int i = 0; i < colls.Count; i++)
        {
            m_arGuiDisplays.Remove(colls[i]);
        }
    }

    Vector2 ScrollPosition = Vector2.zero;
    private static Texture2D s_background;
    void OnGUI()
    {
        if (m_arGuiDisplays.Count > 0)
        {
            // The area is a quarter of the screen wide and half of it tall. At 1920x1080 it is
            // 480x540, placed at x 0 and y 270, which puts it on the left edge and centred
            // vertically.
            Vector2 loggerArea = new Vector2(Screen.width / 4, Screen.height / 2);
            Vector2 center = new Vector2(0, Screen.height / 2);
            Rect rect = new Rect();
            rect.min = center - loggerArea;
            rect.max = center + loggerArea;

            GUIStyle backgroundstyle = new GUIStyle();
            // A 600x1 semi-transparent black texture stretched behind the list, made once.
            if (s_background == null)
                s_background = MakeTex(600, 1, new Color(0f, 0f, 0f, 0.7f));
            backgroundstyle.normal.background = s_background;
            GUILayout.BeginArea(new Rect(center.x, center.y - loggerArea.y / 2, loggerArea.x, loggerArea.y));
            GUILayout.BeginVertical(backgroundstyle);

            ScrollPosition = GUILayout.BeginScrollView(ScrollPosition);
            foreach (var key in m_arGuiDisplays.Keys)
            {
                // The key is right-aligned to 10 characters and the value to 15.
                GUILayout.Label(string.Format("{0,10} {1,15}", key, m_arGuiDisplays[key].value));
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }
    private Texture2D MakeTex(int width, int height, Color col) 
    { 
        Color[] pix = new Color[width * height]; 
        for (int i = 0; i < pix.Length; i++) 
            pix[i] = col; 

        Texture2D result = new Texture2D(width, height); 
        result.SetPixels(pix); 
        result.Apply(); 
        return result; 
    }

    private void ToggleTimescale(float fTimeScale)
    {
        // The scale switches from the default to the requested one, and from the requested one
        // back to the default. Any other current scale is left alone, so after F10 sets 0.1,
        // pressing F12 does nothing until F10 restores 1.
        if (Time.timeScale == m_defaultTimeScale)
        {
            Time.timeScale = fTimeScale;
        }
        else if (Time.timeScale == fTimeScale)
        {
            Time.timeScale = m_defaultTimeScale;
        }

        //audio
        foreach(AudioSource src in FindObjectsOfType<AudioSource>())
        {
            // Pitch follows the time scale, so pausing sets it to 0. Only audio sources that exist
            // at the time of the toggle are changed.
            src.pitch = Time.timeScale;
        }
    }

    public static void AddGuiDisplay(string key, CHEATSDisplay display)
    {
        m_arGuiDisplays[key] = display;
    }

    public static void AddKeyCheat(KeyCode keyCode, System.Action cheat)
    {
        // Removing an existing binding first stops Add from throwing on a duplicate key, so the
        // latest binding wins. This also lets a second Awake rebind the same F keys.
        if (m_arKeyCheats.ContainsKey(keyCode))
            RemoveKeyCheat(keyCode);
        m_arKeyCheats.Add(keyCode,cheat);
    }

    public static void RemoveKeyCheat(KeyCode keyCode)
    {
        // Removing a key that was never bound has no effect.
        m_arKeyCheats.Remove(keyCode);
    }
}
