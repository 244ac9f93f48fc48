namespace Briralix
{
    public static class PlatformMethods
    {
#if UNITY_ANDROID
        public const string PlatformFolder = "Android";
#else
        public const string PlatformFolder = "iOS";
#endif
    }
}
