// Stands in for the engine's Application (scenes, platform, hand-offs to the device, which are
// logged), Screen, SystemInfo and Time (a fixed 1/30 s frame step; no wall clock).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11,
        NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15, LinuxEditor = 16, WebGLPlayer = 17,
        MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21,
        BlackBerryPlayer = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSM = 26, XboxOne = 27
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // The web player's socket policy (never a web player here): there is nothing to fetch.
    public sealed class Security
    {
        public static bool PrefetchSocketPolicy(string ip, int atPort, int timeout) { return true; }
    }

    public sealed class Application
    {
        static string s_loadedLevelName = string.Empty;
        static int s_loadedLevel = -1;
        /// <summary>Scene indices as the scenes are first loaded (there are no build settings here).</summary>
        static readonly List<string> s_sceneIndex = new List<string>();

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { return EngineHost.PrefsFolder; } }
        /// <summary>The project's assets folder: here the game's data folder too.</summary>
        public static string dataPath { get { return EngineHost.PrefsFolder; } }
        public static string loadedLevelName { get { return s_loadedLevelName; } }
        public static int loadedLevel { get { return s_loadedLevel; } }
        public static bool isLoadingLevel { get { return EngineHost.s_pendingScene != null; } }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadLevel(string name) { EngineHost.s_pendingScene = name; }

        public static void LoadLevel(int index)
        {
            if (index >= 0 && index < s_sceneIndex.Count)
            {
                LoadLevel(s_sceneIndex[index]);
            }
            else
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded (the stand-in knows only scenes loaded by name before)");
            }
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            AsyncOperation op = new AsyncOperation();
            op.m_done = false;
            EngineHost.s_sceneOperations.Add(op);
            return op;
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return index >= 0 && index < s_sceneIndex.Count ? LoadLevelAsync(s_sceneIndex[index]) : new AsyncOperation();
        }

        internal static void SetLoadedLevel(string name)
        {
            s_loadedLevelName = name;
            if (!s_sceneIndex.Contains(name))
                s_sceneIndex.Add(name);
            s_loadedLevel = s_sceneIndex.IndexOf(name);
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>Writes the (blank) screen as a PNG file; a relative name lands in persistentDataPath, as on the device.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Debug.Log("Application.CaptureScreenshot: " + filename);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(persistentDataPath, filename), new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        }

        /// <summary>Logged; PlayerPrefs are written as the engine does on quit. The program goes on.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
        }

        internal static void Reset()
        {
            s_loadedLevelName = string.Empty;
            s_loadedLevel = -1;
            s_sceneIndex.Clear();
            platform = RuntimePlatform.Android;
            SystemInfo.deviceModel = SystemInfo.StandInModel;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, true);
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device-0000000000000001"; } }
        internal const string StandInModel = "Stand-in Android Device";
        /// <summary>The stand-in device's model unless EngineHost.SetDevice names another.</summary>
        public static string deviceModel { get; internal set; } = StandInModel;
        public static string deviceName { get { return "stand-in"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static int systemMemorySize { get { return 2048; } }
    }

    public sealed class Time
    {
        internal const float Step = 1f / 30f;
        /// <summary>Tolerance for comparing accumulated times with due times.</summary>
        internal const double Epsilon = 1e-6;

        internal static double s_time;
        internal static double s_unscaledTime;
        internal static double s_levelLoadTime;
        static float s_timeScale = 1f;
        static int s_frameCount;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return Step * s_timeScale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledTime { get { return (float)s_unscaledTime; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }
        public static float fixedTime { get { return (float)s_time; } }
        public static int frameCount { get { return s_frameCount; } }

        /// <summary>FixedUpdate runs once a frame, so its step is the frame's scaled step (a set value is ignored).</summary>
        public static float fixedDeltaTime { get { return Step * s_timeScale; } set { } }

        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }

        internal static void Advance()
        {
            s_time += Step * s_timeScale;
            s_unscaledTime += Step;
            s_frameCount++;
        }

        internal static void Reset()
        {
            s_time = 0;
            s_unscaledTime = 0;
            s_levelLoadTime = 0;
            s_timeScale = 1f;
            s_frameCount = 0;
        }
    }
}
