/*
 * A signal with no fields; firing it is all it conveys.
 */
namespace Briralix.Ixvatec
{
    public class OnSharingZoomoutSignal
    {
    }
}
