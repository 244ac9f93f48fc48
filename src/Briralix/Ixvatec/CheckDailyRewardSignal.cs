/*
 * A signal carrying one Force flag, fixed at construction.
 */
namespace Briralix.Ixvatec
{
    public class CheckDailyRewardSignal
    {
        public readonly bool Force;

        public CheckDailyRewardSignal(bool force)
        {
            Force = force;
        }
    }
}
