/*
 * A signal with no payload: subscribers react only to its firing.
 */
namespace Briralix.Ixvatec
{
    public class OpenMainTabPageSignal
    {
    }
}
