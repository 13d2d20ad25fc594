// Stands in for the device's on-screen keyboard. None is shown on this machine: while it is open,
// the letter and digit keys that the host feeds type into it (lower case, as without shift), and
// so do @ . - _ (for e-mail addresses); Return closes it (done). Keys pressed in the frame it opens
// belong to what was before.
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
        string m_text;
        bool m_done;
        int m_lastFrame;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
            keyboard.m_text = text ?? string.Empty;
            keyboard.m_lastFrame = Time.frameCount;
            return keyboard;
        }

        public string text
        {
            get { TakeKeys(); return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public bool done { get { TakeKeys(); return m_done; } }

        public bool active { get { return !done; } }

        // The keys pressed since it last looked, once a frame.
        void TakeKeys()
        {
            if (m_done || m_lastFrame == Time.frameCount)
                return;
            m_lastFrame = Time.frameCount;
            for (KeyCode k = KeyCode.A; k <= KeyCode.Z; k++)
            {
                if (Input.GetKeyDown(k))
                    m_text += (char)k;
            }
            for (KeyCode k = KeyCode.Alpha0; k <= KeyCode.Alpha9; k++)
            {
                if (Input.GetKeyDown(k))
                    m_text += (char)('0' + (k - KeyCode.Alpha0));
            }
            foreach (KeyCode k in new[] { KeyCode.At, KeyCode.Period, KeyCode.Minus, KeyCode.Underscore })
            {
                if (Input.GetKeyDown(k))
                    m_text += (char)k;
            }
            if (Input.GetKeyDown(KeyCode.Return))
                m_done = true;
        }
    }
}
