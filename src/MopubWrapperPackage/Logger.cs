/*
 * Filters package log messages by one shared static level, then forwards them with a
 * "[MopubWrapperPackage]" prefix to Unity's debug, warning or error log.
 */
using UnityEngine;

namespace MopubWrapperPackage
{
    public class Logger
    {
        /// <summary>
        /// Each method logs only when the integer value of CurrentLogLevel is at or below its
        /// threshold. A level of 30 passes warnings and errors but drops Log calls, and a level
        /// above 50 drops all three. MPLogLevelNone silences everything, whatever its value.
        /// </summary>
        private const int DebugLevel = 20;
        private const int WarningLevel = 40;
        private const int ErrorLevel = 50;

        /// <summary>
        /// Shared by every caller; MopubWrapper sets it from its settings at startup through
        /// SetLogLevel.
        /// </summary>
        public static MoPubBase.LogLevel CurrentLogLevel { get; set; }

        public static void Log(string message)
        {
            if (CurrentLogLevel == MoPubBase.LogLevel.MPLogLevelNone) return;

            if ((int)CurrentLogLevel <= DebugLevel)
            {
                Debug.LogFormat("[MopubWrapperPackage] {0}", message);
            }
        }
        public static void LogWarning(string message)
        {
            if (CurrentLogLevel == MoPubBase.LogLevel.MPLogLevelNone) return;

            if ((int)CurrentLogLevel <= WarningLevel)
            {
                Debug.LogWarningFormat("[MopubWrapperPackage]  {0}", message);
            }
        }
        public static void LogError(string message)
        {
            if (CurrentLogLevel == MoPubBase.LogLevel.MPLogLevelNone) return;

            if ((int)CurrentLogLevel <= ErrorLevel)
            {
                Debug.LogErrorFormat("[MopubWrapperPackage]  {0}", message);
            }
        }
    }
}
