/*
 * Carries one read-only flag telling whether the in-app purchase initialization completed.
 */
using Briralix.Ixvatec;

namespace Briralix.Ixvatec
{
    public class IAPInitializeSignal
    {
        public readonly bool IsComplete;

        public IAPInitializeSignal(bool isComplete)
        {
            IsComplete = isComplete;
        }
    }
}
