// Stand-in for the Unity engine (UnityEngine): only what this project calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    // Writes one line per message to standard output, prefixed with the game time.
    public static class Debug
    {
        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.000}] {1}{2}", Time.time, prefix, text));
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("WARNING: ", message);
        public static void LogError(object message) => Write("ERROR: ", message);
    }
}
