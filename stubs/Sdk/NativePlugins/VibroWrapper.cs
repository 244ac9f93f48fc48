// Stand-in for the native vibration plugin (VibroWrapper): the device vibrates on request; each vibration is recorded.
using Stubs;

public static class VibroWrapper
{
    public static bool IsVibroAvailable()
    {
        return true;
    }

    public static void PlayVibroLite(int milliseconds)
    {
        StubLog.Record("Vibro", "lite " + milliseconds + " ms");
    }

    public static void PlayVibroHeavy(int milliseconds)
    {
        StubLog.Record("Vibro", "heavy " + milliseconds + " ms");
    }
}
