// Stands in for the device's on-screen keyboard. None is shown on this machine: while it is open,
// the letter and digit keys that the host feeds type into it (lower case, as without shift), and
// so do @ . - _ (for e-mail addresses); Backspace deletes the last character and Return closes it
// (done). The keys it takes go to it alone: the game's Input does not see them while it is open.
// Keys pressed in the frame it opens belong to what was before. A tap on the game's screen is a
// tap outside it: it closes without being done.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress
    }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard s_open;
        static readonly HashSet<KeyCode> s_signs = new HashSet<KeyCode> { KeyCode.At, KeyCode.Period, KeyCode.Minus, KeyCode.Underscore, KeyCode.Backspace, KeyCode.Return };

        string m_text;
        bool m_done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
            keyboard.m_text = text ?? string.Empty;
            s_open = keyboard;
            return keyboard;
        }

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public bool done { get { return m_done; } }

        public bool active { get { return s_open == this; } }

        /// <summary>Whether the open keyboard takes that key (so the game does not see it).</summary>
        internal static bool Takes(KeyCode k)
        {
            return s_open != null && (k >= KeyCode.A && k <= KeyCode.Z || k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 || s_signs.Contains(k));
        }

        /// <summary>A press of a key the open keyboard takes.</summary>
        internal static void Type(KeyCode k)
        {
            TouchScreenKeyboard keyboard = s_open;
            if (k == KeyCode.Return)
            {
                keyboard.m_done = true;
                s_open = null;
            }
            else if (k == KeyCode.Backspace)
            {
                if (keyboard.m_text.Length > 0)
                    keyboard.m_text = keyboard.m_text.Substring(0, keyboard.m_text.Length - 1);
            }
            else
            {
                keyboard.m_text += (char)k;
            }
        }

        /// <summary>A tap outside the keyboard closes it, not done.</summary>
        internal static void LoseFocus()
        {
            s_open = null;
        }
    }
}
