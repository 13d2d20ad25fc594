// Stands in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle): nothing is drawn,
// values are kept, and buttons are never pressed. The labels of the last frame's OnGUI are kept
// as the screen would show them (GUI.Labels).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
            normal.textColor = other.normal.textColor;
            fontSize = other.fontSize;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;

        static List<string> s_labels = new List<string>();
        static int s_labelFrame = -1;

        /// <summary>The texts of the labels drawn in the last frame.</summary>
        public static IList<string> Labels
        {
            get { return s_labelFrame == Scheduler.Now ? s_labels : new List<string>(); }
        }

        internal static void Draw(string text)
        {
            if (s_labelFrame != Time.frameCount)
            {
                s_labels.Clear();
                s_labelFrame = Time.frameCount;
            }
            s_labels.Add(text);
        }

        public static void Label(Rect position, string text) { Draw(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw(text); }
        /// <summary>
        /// Always false in this stub, whereas Unity's GUI.Button returns true in the frame the
        /// button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// Layout calls do nothing here, and BeginScrollView hands back the given position
        /// unchanged, where Unity returns it as the user has scrolled.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
    }
}
