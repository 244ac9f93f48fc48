/*
 * Classifies the device as a tablet by its smallest screen width in density-independent pixels,
 * read from Android display metrics over JNI.
 */
using UnityEngine;

namespace MopubWrapperPackage
{
    public class ScreenHelper
    {
        /// <summary>
        /// Null until the first IsTablet call; that result is then reused by every later call.
        /// </summary>
        private static bool? s_IsTablet = null;
        public static bool IsTablet()
        {
            if (!s_IsTablet.HasValue)
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject resources = currentActivity.Call<AndroidJavaObject>("getApplicationContext").Call<AndroidJavaObject>("getResources");
                AndroidJavaObject metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");

                float density = metrics.Get<float>("density");
                int widthPixels = metrics.Get<int>("widthPixels");
                int heightPixels = metrics.Get<int>("heightPixels");

                int minResolution = Mathf.Min(widthPixels, heightPixels);
                // For example, 1200x1920 at density 2 gives 600, a tablet, while 1080x2340 at
                // density 2.75 gives about 393, a phone.
                s_IsTablet = minResolution / density >= 600f;
            }

            return s_IsTablet.Value;
        }
    }
}
