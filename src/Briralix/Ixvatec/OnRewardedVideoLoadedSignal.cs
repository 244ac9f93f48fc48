/*
 * A signal with no data; only the act of firing matters.
 */
namespace Briralix.Ixvatec
{
    public class OnRewardedVideoLoadedSignal
    {
    }
}
