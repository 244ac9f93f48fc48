/*
 * A signal with no fields; its firing is the only message.
 */
namespace Briralix.Ixvatec
{
    public class OnSharingZoominSignal
    {
    }
}
