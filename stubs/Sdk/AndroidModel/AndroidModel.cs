// Stand-in for AndroidModel (the Android ad bridge the game's AdsManager calls): each request is recorded.
using Stubs;

public static class AndroidModel
{
    public static void AdShowVideoAd()
    {
        StubLog.Record("AndroidModel", "show video ad");
    }

    public static void AdShowFailed()
    {
        StubLog.Record("AndroidModel", "ad show failed");
    }
}
