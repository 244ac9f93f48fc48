// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): the user id is recorded.
using Stubs;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult SetUserId(string userId)
        {
            StubLog.Record("UnityAnalytics", "user id " + userId);
            return AnalyticsResult.Ok;
        }
    }
}
