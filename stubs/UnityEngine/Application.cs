// Stands in for the engine's Application (scenes, platform, hand-offs to the device, which are
// logged), Screen, SystemInfo and Time (a fixed 1/30 s frame step; no wall clock).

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

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { return EngineHost.PrefsFolder; } }
        /// <summary>The game's data folder: the program's own folder, where the build copies src/Resources.</summary>
        public static string dataPath { get { return System.AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar); } }
        public static string loadedLevelName { get { return s_loadedLevelName; } }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadLevel(string name) { EngineHost.s_pendingScene = name; }

        internal static void SetLoadedLevel(string name) { s_loadedLevelName = name; }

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
            platform = RuntimePlatform.Android;
            SystemInfo.deviceModel = SystemInfo.StandInModel;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, true);
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device-0000000000000001"; } }
        internal const string StandInModel = "Stand-in Android Device";
        /// <summary>The stand-in device's model unless EngineHost.SetDevice names another.</summary>
        public static string deviceModel { get; internal set; } = StandInModel;
        public static bool supportsGyroscope { get { return false; } }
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
        public static float unscaledTime { get { return (float)s_unscaledTime; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }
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
