// Stand-in for UnityEngine.Debug (Unity engine): log output to the console.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild
        {
            // This stub reads the value from an environment variable. In Unity it is true in the
            // Editor and in development builds.
            get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; }
        }

        private static void Write(string prefix, object message)
        {
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        private static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        public static void Log(object message) { Write("Log: ", message); }
        /// <summary>
        /// Every overload here ignores the context argument. Unity uses it to link the console
        /// entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log: ", message); }
        public static void LogFormat(string format, params object[] args) { Write("Log: ", Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write("Log: ", Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write("Warning: ", Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write("Error: ", Format(format, args)); }
        public static void LogException(Exception exception) { Write("Error: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Error: ", exception); }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write("Error: ", "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write("Error: ", message);
            }
        }
    }
}
