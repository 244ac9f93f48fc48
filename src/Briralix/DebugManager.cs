/*
 * Forwards every call to Unity's Debug log at the matching level. LogExceptionFormat writes two
 * entries: the formatted message as an error, then the exception itself. InitializedAnalytics is
 * only a flag stored here, with no effect on logging.
 */
using System;
using UnityEngine;

namespace Briralix
{
    public static class DebugManager
    {
        public static bool InitializedAnalytics { get; set; }

        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Debug.LogFormat(format, args);
        }

        public static void LogWarning(object message)
        {
            Debug.LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Debug.LogWarningFormat(format, args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat(format, args);
        }

        public static void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }

        public static void LogExceptionFormat(Exception exception, string format, params object[] args)
        {
            Debug.LogErrorFormat(format, args);
            LogException(exception);
        }
    }
}
