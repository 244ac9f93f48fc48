/*
 * A signal with no data; firing it alone informs subscribers.
 */
namespace Briralix.Ixvatec
{
    public class OnSharingZoominFinishedSignal
    {
    }
}
