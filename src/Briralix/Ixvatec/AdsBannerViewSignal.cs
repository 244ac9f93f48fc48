/*
 * A signal carrying two flags: whether to show the ad banner and whether one exists.
 */
namespace Briralix.Ixvatec
{
    public class AdsBannerViewSignal
    {
        public readonly bool Show;
        public readonly bool HasBanner;

        public AdsBannerViewSignal(bool show, bool hasBanner)
        {
            Show = show;
            HasBanner = hasBanner;
        }
    }
}
