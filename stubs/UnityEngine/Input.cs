// Stands in for the engine's Input: keys, axes, touches and the device sensors, read
// from what EngineHost feeds in (PressKey, HoldKey, SetAxis, SetJoystickNames).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
        RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278,
        End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
        RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309,
        RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
        Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
        Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19,
        Joystick3Button0 = 390, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4, Joystick3Button5, Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9,
        Joystick3Button10, Joystick3Button11, Joystick3Button12, Joystick3Button13, Joystick3Button14, Joystick3Button15, Joystick3Button16, Joystick3Button17, Joystick3Button18, Joystick3Button19,
        Joystick4Button0 = 410, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4, Joystick4Button5, Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9,
        Joystick4Button10, Joystick4Button11, Joystick4Button12, Joystick4Button13, Joystick4Button14, Joystick4Button15, Joystick4Button16, Joystick4Button17, Joystick4Button18, Joystick4Button19
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static readonly List<KeyCode> s_presses = new List<KeyCode>();
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static string[] s_joystickNames = new string[0];
        internal static Vector3 s_acceleration = new Vector3(0f, 0f, -1f);
        /// <summary>Fed touches by finger id: position, and whether the finger is still down.</summary>
        internal static readonly SortedDictionary<int, KeyValuePair<Vector2, bool>> s_fedTouches = new SortedDictionary<int, KeyValuePair<Vector2, bool>>();
        static readonly List<Touch> s_touches = new List<Touch>();
        static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_downBefore = new HashSet<KeyCode>();
        static Dictionary<string, KeyCode> s_names;

        /// <summary>
        /// Frame start: held keys are down; a fed press is down for this one frame (so up the next).
        /// A press of a key that was down last frame waits a frame, so that it still has its down edge.
        /// The open on-screen keyboard takes its keys first: the game does not see them.
        /// </summary>
        internal static void BeginFrame()
        {
            HashSet<KeyCode> swap = s_downBefore;
            s_downBefore = s_down;
            s_down = swap;
            s_down.Clear();
            foreach (KeyCode k in s_presses.ToArray())
            {
                if (TouchScreenKeyboard.Takes(k))
                {
                    TouchScreenKeyboard.Type(k);
                    s_presses.Remove(k);
                }
            }
            foreach (KeyCode k in s_held)
            {
                if (!TouchScreenKeyboard.Takes(k))
                    s_down.Add(k);
            }
            foreach (KeyCode k in s_presses.ToArray())
            {
                if (!s_downBefore.Contains(k) && !s_down.Contains(k))
                {
                    s_down.Add(k);
                    s_presses.Remove(k);
                }
            }
            BeginTouches();
        }

        /// <summary>A fed finger begins, then stays or moves while down; a lifted one ends and is gone the frame after.</summary>
        static void BeginTouches()
        {
            List<Touch> before = new List<Touch>(s_touches);
            s_touches.Clear();
            foreach (KeyValuePair<int, KeyValuePair<Vector2, bool>> fed in new List<KeyValuePair<int, KeyValuePair<Vector2, bool>>>(s_fedTouches))
            {
                int i = before.FindIndex(t => t.fingerId == fed.Key && t.phase != TouchPhase.Ended);
                Touch touch = new Touch();
                touch.fingerId = fed.Key;
                touch.position = fed.Value.Key;
                touch.deltaPosition = i >= 0 ? fed.Value.Key - before[i].position : Vector2.zero;
                // Every touch has a tap count of 1 here, and deltaTime is never set, so it stays
                // 0. The engine counts quick repeated taps and gives the time since the touch last
                // changed.
                touch.tapCount = 1;
                touch.phase = !fed.Value.Value ? TouchPhase.Ended : i < 0 ? TouchPhase.Began : touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                s_touches.Add(touch);
                if (!fed.Value.Value)
                    s_fedTouches.Remove(fed.Key);
            }
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_presses.Clear();
            TouchScreenKeyboard.LoseFocus();
            s_axes.Clear();
            s_down.Clear();
            s_downBefore.Clear();
            s_joystickNames = new string[0];
            s_acceleration = new Vector3(0f, 0f, -1f);
            s_fedTouches.Clear();
            s_touches.Clear();
        }

        #region keys

        public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key) && !s_downBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_down.Contains(key) && s_downBefore.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool anyKey { get { return s_down.Count > 0; } }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode k in s_down)
                {
                    if (!s_downBefore.Contains(k))
                        return true;
                }
                return false;
            }
        }

        /// <summary>The engine's key names: "a", "1", "space", "return", "up", "left shift", "joystick button 0", "joystick 1 button 0", "mouse 0" ...</summary>
        static KeyCode KeyFromName(string name)
        {
            if (s_names == null)
            {
                s_names = new Dictionary<string, KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                {
                    s_names[NameOf(k)] = k;
                }
            }
            KeyCode key;
            if (name != null && s_names.TryGetValue(name.ToLowerInvariant(), out key))
                return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static string NameOf(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.KeypadEnter: return "enter";
                case KeyCode.PageUp: return "page up";
                case KeyCode.PageDown: return "page down";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.RightShift: return "right shift";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightControl: return "right ctrl";
                case KeyCode.LeftAlt: return "left alt";
                case KeyCode.RightAlt: return "right alt";
                case KeyCode.LeftCommand: return "left cmd";
                case KeyCode.RightCommand: return "right cmd";
            }
            string s = k.ToString();
            if (s.Length == 1)
                return s.ToLowerInvariant();
            if (s.StartsWith("Alpha"))
                return s.Substring(5);
            if (s.StartsWith("Keypad") && char.IsDigit(s[6]))
                return "[" + s.Substring(6) + "]";
            if (s.StartsWith("Mouse"))
                return "mouse " + s.Substring(5);
            if (s.StartsWith("JoystickButton"))
                return "joystick button " + s.Substring(14);
            if (s.StartsWith("Joystick"))
            {
                int b = s.IndexOf("Button");
                return "joystick " + s.Substring(8, b - 8) + " button " + s.Substring(b + 6);
            }
            // Keypad keys other than digits fall through to here, so KeypadPlus gets the name
            // "keypadplus" where the engine's name is "[+]". Only the keypad digits get the
            // bracketed form.
            return s.ToLowerInvariant();
        }

        #endregion

        #region axes and joysticks

        /// <summary>A fed axis value; "Horizontal"/"Vertical" otherwise follow the arrow keys and WASD.</summary>
        public static float GetAxis(string axisName)
        {
            float v;
            if (s_axes.TryGetValue(axisName, out v) && v != 0f)
                return v;
            // Keys give exactly -1, 0 or 1 here, jumping at once. The engine's GetAxis eases a
            // keyboard axis in and out over a few frames; only its GetAxisRaw jumps like this.
            if (axisName == "Horizontal")
                return KeyAxis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical")
                return KeyAxis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
            // An axis name that is neither fed nor one of these two gives 0 here. The engine
            // throws an ArgumentException for an axis that is not set up.
            return 0f;
        }

        static float KeyAxis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            return (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
        }

        public static string[] GetJoystickNames() { return (string[])s_joystickNames.Clone(); }

        #endregion

        #region mouse, touch, sensors

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// Always zero in this stub, unlike the engine, which reports the mouse's current position
        /// in pixels; nothing feeds a position in.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        /// <summary>The fed touches (EngineHost.Touch), as of this frame.</summary>
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>A device lying flat and still, unless the host tilts it (EngineHost.SetAcceleration).</summary>
        public static Vector3 acceleration { get { return s_acceleration; } }

        /// <summary>The device has none (SystemInfo.supportsGyroscope): it stays off and reads still.</summary>
        public static Gyroscope gyro { get; } = new Gyroscope();

        #endregion
    }

    public class Gyroscope
    {
        /// <summary>
        /// Stays false whatever is assigned, and gravity below is always zero. In the engine,
        /// setting enabled to true on a device with a gyroscope turns it on, and gravity then gives
        /// the measured direction.
        /// </summary>
        public bool enabled { get { return false; } set { } }
        public Vector3 gravity { get { return Vector3.zero; } }
    }
}
