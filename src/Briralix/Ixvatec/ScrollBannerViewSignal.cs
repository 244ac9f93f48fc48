/*
 * Immutable message carrying whether the scrolling banner should be shown.
 */
namespace Briralix.Ixvatec
{
    public class ScrollBannerViewSignal
    {
        public readonly bool Show;

        public ScrollBannerViewSignal(bool show)
        {
            Show = show;
        }
    }
}
