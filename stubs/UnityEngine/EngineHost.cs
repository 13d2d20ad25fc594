// Stands in for the engine's player loop and scene manager. Not an engine class: the handle the
// host and the tests drive the stand-in engine with (frames, scenes, input, reset).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Called when a scene loads (old scene gone, loadedLevelName set) to make its objects.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Called on each Instantiate of a placeholder prefab with (resource path, new instance).</summary>
        public static Action<string, GameObject> PrefabBuilder;

        static string s_prefsFolder;

        /// <summary>GAME_PREFS_DIR if set, else ~/.local/share/driftgame; also Application.persistentDataPath.</summary>
        public static string PrefsFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(s_prefsFolder))
                    return s_prefsFolder;
                string env = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
                if (!string.IsNullOrEmpty(env))
                    return env;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "driftgame");
            }
            set { s_prefsFolder = value; }
        }

        internal static bool s_inFrame;
        internal static bool s_inEndOfFrame;
        internal static string s_pendingScene;
        static bool s_started;

        /// <summary>
        /// One frame: pending Starts (on the first frame, then the application gains the focus, as on a
        /// device when it starts), FixedUpdate, Update, coroutines and Invoke timers, LateUpdate,
        /// OnGUI, then the end of frame (WaitForEndOfFrame, Destroy, a pending scene load) and the
        /// clock's step of 1/30 s (times timeScale for game time).
        /// </summary>
        public static void Frame()
        {
            s_inFrame = true;
            try
            {
                Input.BeginFrame();
                Engine.RunPendingStarts();
                if (!s_started)
                {
                    s_started = true;
                    SetFocus(true);
                }
                Engine.Broadcast("FixedUpdate");
                Rigidbody.Simulate();
                Engine.Broadcast("Update");
                Scheduler.RunFrame();
                Engine.Broadcast("LateUpdate");
                Engine.Broadcast("OnGUI");
                s_inEndOfFrame = true;
                Scheduler.RunEndOfFrame();
                Engine.ProcessDestroys();
                if (s_pendingScene != null)
                    LoadScene(s_pendingScene);
            }
            finally
            {
                s_inEndOfFrame = false;
                s_inFrame = false;
            }
            Time.Advance();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until s seconds of unscaled time have passed.</summary>
        public static void Seconds(float s)
        {
            double end = Time.s_unscaledTime + s;
            while (Time.s_unscaledTime < end - Time.Epsilon)
            {
                Frame();
            }
        }

        /// <summary>Loads a scene at once: roots not kept by DontDestroyOnLoad go, then SceneBuilder makes the new ones.</summary>
        public static void LoadScene(string name)
        {
            s_pendingScene = null;
            Engine.DestroyScene(false);
            Application.SetLoadedLevel(name);
            Time.s_levelLoadTime = Time.s_time;
            if (SceneBuilder != null)
            {
                try
                {
                    SceneBuilder(name);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Destroys every object, clears the engine's statics and reloads PlayerPrefs from its file.</summary>
        public static void Reset()
        {
            Scheduler.Clear();
            Engine.Clear();
            Scheduler.Clear(); // again: OnDisable/OnDestroy may have scheduled more
            Object.ResetIds();
            s_pendingScene = null;
            s_started = false;
            s_inFrame = false;
            s_inEndOfFrame = false;
            Time.Reset();
            Input.Reset();
            AndroidJavaObject.s_navigationHidden = 0;
            Application.Reset();
            Screen.Reset();
            Random.seed = 0;
            Resources.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause to every live object.</summary>
        public static void ApplicationPause(bool pause)
        {
            Engine.Send(new List<GameObject>(Engine.Objects), "OnApplicationPause", pause, true, SendMessageOptions.DontRequireReceiver);
        }

        #region input

        /// <summary>One press and release: down from the next frame, up the frame after.</summary>
        public static void PressKey(KeyCode k) { Input.s_presses.Add(k); }

        public static void HoldKey(KeyCode k, bool down)
        {
            if (down)
            {
                Input.s_held.Add(k);
            }
            else
            {
                Input.s_held.Remove(k);
            }
        }

        public static void SetAxis(string name, float v) { Input.s_axes[name] = v; }
        public static void SetJoystickNames(string[] names) { Input.s_joystickNames = names ?? new string[0]; }
        public static void SetAcceleration(Vector3 v) { Input.s_acceleration = v; }

        /// <summary>The application loses or regains the focus: OnApplicationFocus to every behaviour.</summary>
        public static void SetFocus(bool focus)
        {
            Engine.Send(new List<GameObject>(Engine.Objects), "OnApplicationFocus", focus, true, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>A finger down at a screen position (pixels from the bottom left), or moved there; Lift ends it.</summary>
        public static void Touch(int finger, float x, float y) { Input.s_fedTouches[finger] = new KeyValuePair<Vector2, bool>(new Vector2(x, y), true); }

        public static void Lift(int finger)
        {
            if (Input.s_fedTouches.ContainsKey(finger))
                Input.s_fedTouches[finger] = new KeyValuePair<Vector2, bool>(Input.s_fedTouches[finger].Key, false);
        }

        /// <summary>The platform and device model the game runs on (reset: Android, the stand-in model).</summary>
        public static void SetDevice(RuntimePlatform platform, string model)
        {
            Application.platform = platform;
            SystemInfo.deviceModel = model;
        }

        /// <summary>Android's Configuration.navigationHidden: 1 a slide-out pad is open, 2 it is shut (reset: 0).</summary>
        public static void SetNavigationHidden(int value) { AndroidJavaObject.s_navigationHidden = value; }

        #endregion
    }
}
