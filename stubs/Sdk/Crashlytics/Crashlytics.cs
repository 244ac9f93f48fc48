// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): the forced test crash is recorded and crashes, as on a device.
using System;
using Stubs;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash()
        {
            StubLog.Record("Crashlytics", "forced crash");
            // This stub only throws, which a caller can catch, while the real Crash ends the app.
            throw new InvalidOperationException("Crashlytics.Crash: forced test crash");
        }
    }
}
