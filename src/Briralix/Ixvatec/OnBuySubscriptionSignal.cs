/*
 * A signal with no data; subscribers react only to its firing.
 */
namespace Briralix.Ixvatec
{
    public class OnBuySubscriptionSignal
    {
    }
}
