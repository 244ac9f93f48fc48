/*
 * Immutable signal carrying one progress value set once by its constructor.
 */
namespace Briralix.Ixvatec
{
    public class ProgressImageItemsSignal
    {
        public readonly float Progress;

        public ProgressImageItemsSignal(float progress)
        {
            Progress = progress;
        }
    }
}
