/*
 * A signal without fields; receiving it is the entire message.
 */
namespace Briralix.Ixvatec
{
    public class OnInterstitialClosedSignal
    {
    }
}
