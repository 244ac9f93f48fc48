/*
 * A signal with no fields; subscribers respond just to its arrival.
 */
namespace Briralix.Ixvatec
{
    public class OnRewardedVideoShowSignal
    {
    }
}
