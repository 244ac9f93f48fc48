/*
 * Empty message type whose arrival alone marks that a reward finished.
 */
namespace Briralix.Ixvatec
{
    public class OnRewardFinishedSignal
    {
        public OnRewardFinishedSignal()
        {
        }
    }
}
