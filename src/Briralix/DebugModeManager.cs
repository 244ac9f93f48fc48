/*
 * Debug mode is on in Unity debug builds, or when PlayerPrefs holds 1 under the manual key.
 * SetDebug saves at once so the choice persists; isDisableAds lives in memory only.
 */
using UnityEngine;

namespace Briralix
{
    public static class DebugModeManager
    {
        private const string ManualDebugKey = "manual_debug_build";

        public static bool isManualDebugBuild => PlayerPrefs.GetInt(ManualDebugKey, 0) == 1;

        public static bool isDebugBuild => Debug.isDebugBuild || isManualDebugBuild;

        public static bool isDisableAds { get; set; }

        public static void SetDebug(bool value)
        {
            PlayerPrefs.SetInt(ManualDebugKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
