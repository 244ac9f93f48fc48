/*
 * Counts any reachability other than NotReachable as online, which shows that a network exists.
 * OpenURL logs the address before opening it.
 */
using UnityEngine;

namespace Briralix
{
    public class InternetManager
    {
        public static bool CheckInternetConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void OpenURL(string url)
        {
            DebugManager.LogFormat("OpenURL: {0}", url);
            Application.OpenURL(url);
        }
    }
}
