/*
 * A signal with no data; receivers react only to its firing.
 */
namespace Briralix.Ixvatec
{
    public class OnSharingZoomoutFinishedSignal
    {
    }
}
