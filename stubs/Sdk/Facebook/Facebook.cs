// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): init on a later frame, app events and purchases recorded.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Stubs;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        private const string Who = "Facebook";

        static FB()
        {
            UnityEngine.Engine.OnReset += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// onHideUnity is never called and authResponse is ignored here, whereas the SDK calls
        /// onHideUnity when the app is hidden and shown again.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            StubLog.Record(Who, "init");
            SdkFrames.After(1, () =>
            {
                IsInitialized = true;
                StubLog.Record(Who, "initialized");
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            StubLog.Record(Who, "activate app");
        }

        /// <summary>
        /// Records only and does not check that Init ran; the SDK throws when FB.Init has not been
        /// called, and sends the event to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            StubLog.Record(Who, "event " + logEvent + (valueToSum.HasValue ? " value " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            StubLog.Record(Who, "purchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + Format(parameters));
        }

        private static string Format(Dictionary<string, object> parameters)
        {
            return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }

        public static class Mobile
        {
            public static void SetAdvertiserIDCollectionEnabled(bool advertiserIDCollectionEnabled)
            {
                StubLog.Record(Who, "advertiser id collection " + (advertiserIDCollectionEnabled ? "on" : "off"));
            }

            public static void SetAutoLogAppEventsEnabled(bool autoLogAppEventsEnabled)
            {
                StubLog.Record(Who, "auto log app events " + (autoLogAppEventsEnabled ? "on" : "off"));
            }
        }
    }
}
