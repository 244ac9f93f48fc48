/*
 * A signal carrying the toggle's new boolean value, read-only after construction.
 */
namespace Briralix.Ixvatec
{
    public class HideCompletedToggleSignal
    {
        public readonly bool Value;

        public HideCompletedToggleSignal(bool value)
        {
            Value = value;
        }
    }
}
