// Stands in for the engine's Java bridge on Android (AndroidJavaClass, AndroidJavaObject) and
// AndroidInput. The only Java objects reached are the player's activity (it has the window focus),
// its resources and their configuration, whose navigationHidden is what EngineHost feeds in. There
// is no secondary touch pad.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static int s_navigationHidden;

        readonly string m_name;

        internal AndroidJavaObject(string name)
        {
            m_name = name;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getResources": return (T)(object)new AndroidJavaObject("Resources");
                case "getConfiguration": return (T)(object)new AndroidJavaObject("Configuration");
                case "hasWindowFocus": return (T)(object)true;
            }
            throw new NotSupportedException("Java method " + m_name + "." + methodName + " is not in the stand-in");
        }

        public T Get<T>(string fieldName)
        {
            if (fieldName == "navigationHidden")
                return (T)(object)s_navigationHidden;
            throw new NotSupportedException("Java field " + m_name + "." + fieldName + " is not in the stand-in");
        }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("Activity");
            throw new NotSupportedException("Java field " + m_name + "." + fieldName + " is not in the stand-in");
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public sealed class AndroidInput
    {
        public static bool secondaryTouchEnabled { get { return false; } }
        public static int secondaryTouchWidth { get { return 0; } }
        public static int secondaryTouchHeight { get { return 0; } }
    }
}
