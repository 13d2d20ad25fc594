// Stands in for the engine's Debug (one line per message on standard output) and Random
// (a seeded System.Random, so a run repeats exactly).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Debug
    {
        /// <summary>
        /// Fixed at false here. In Unity it is true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        /// <summary>
        /// The context object is dropped here and in the other overloads that take one. Unity uses
        /// it to link the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogError(object message, Object context) { LogError(message); }

        /// <summary>"Error: Type: message (at Class.Method)", on one line.</summary>
        public static void LogException(Exception exception)
        {
            StackFrame frame = new StackTrace(exception).GetFrame(0);
            System.Reflection.MethodBase method = frame != null ? frame.GetMethod() : null;
            string at = method != null ? " (at " + (method.DeclaringType != null ? method.DeclaringType.Name + "." : string.Empty) + method.Name + ")" : string.Empty;
            LogError(exception.GetType().Name + ": " + exception.Message.Replace('\n', ' ') + at);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }

    public sealed class Random
    {
        static int s_seed;
        static System.Random s_random = new System.Random(0);

        public static int seed
        {
            get { return s_seed; }
            set
            {
                s_seed = value;
                s_random = new System.Random(value);
            }
        }

        /// <summary>min inclusive, max exclusive (min when max &lt;= min).</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }

        /// <summary>Both ends inclusive.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static float value { get { return s_random.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }
    }
}
