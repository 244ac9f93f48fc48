/*
 * The static IsComplete becomes true once Zenject calls Initialize, and nothing shown resets it.
 */
using Zenject;

namespace Briralix.Ixvatec
{
    public class BranchManager : IInitializable
    {
        public static bool IsComplete { get; private set; }

        public void Initialize()
        {
            IsComplete = true;
        }
    }
}
