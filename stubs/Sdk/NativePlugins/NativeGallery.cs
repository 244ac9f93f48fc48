// Stand-in for the NativeGallery plugin (gallery access permission): permission is granted; the checks are recorded.
using Stubs;

public static class NativeGallery
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2
    }

    public static Permission CheckPermission()
    {
        StubLog.Record("NativeGallery", "check permission: Granted");
        return Permission.Granted;
    }

    public static Permission RequestPermission()
    {
        StubLog.Record("NativeGallery", "request permission: Granted");
        return Permission.Granted;
    }
}
