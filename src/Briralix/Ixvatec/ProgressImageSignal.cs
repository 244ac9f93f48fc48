/*
 * Signal holding a single readonly float progress fixed at construction.
 */
namespace Briralix.Ixvatec
{
    public class ProgressImageSignal
    {
        public readonly float Progress;

        public ProgressImageSignal(float progress)
        {
            Progress = progress;
        }
    }
}
